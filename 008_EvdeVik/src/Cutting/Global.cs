/*
 * Describes a named global setting: its text value, its data and edit types, a measurement
 * category, and whether and how it is output as binary. Static helpers turn configuration text
 * into these settings. ParseMeasurementType maps a unit label to the enum and throws on labels it
 * does not know. ParseOutputType fills the binary fields of an existing Global and falls back to
 * plain string output for anything it does not recognize. GlobalMap keys globals by string.
 */
using System;
using System.Collections.Generic;

namespace Cutting
{
    public class Global : Base
    {        
        /// <summary>
        /// MT_ACCELERATION is both the first member and the value used whenever nothing else is
        /// chosen. MT_STEPS is reached from two different labels in ParseMeasurementType.
        /// </summary>
        public enum MeasurementTypeEnumeration
        {
            MT_ACCELERATION,
            MT_ANGLES,
            MT_BOOL,
            MT_BBOX,
            MT_DISTANCE,
            MT_NUMBER,
            MT_PERCENTAGE,
            MT_STEPS,
            MT_STRING,
            MT_TIME,
            MT_VELOCITY,
            MT_WEIGHT
        };

        private string m_sDescription;
        private string m_sValue;
        private string m_sDataType;
        private string m_sEditType;
        private MeasurementTypeEnumeration m_eMeasurementType;
        /// <summary>
        /// These three are always written together by ParseOutputType. IsMotorola picks Motorola
        /// (big-endian) rather than Intel (little-endian) byte order. BinarySize is a byte count,
        /// which that parser sets to 1, 2, 4 or 8.
        /// </summary>
        private bool m_bIsBinary;
        private bool m_bIsMotorola;
        private uint m_nBinarySize;

        /// <summary>
        /// The defaults are the same as the "String" case of ParseOutputType: not binary, Intel
        /// order, one byte. Strings start empty rather than null.
        /// </summary>
        public Global() : base("")
        {
            Description = "";
            Value = "";
            DataType = "";
            EditType = "";
            MeasurementType = MeasurementTypeEnumeration.MT_ACCELERATION;
            IsBinary = false;
            IsMotorola = false;
            BinarySize = 1;
        }

        /// <summary>
        /// Copies every property from That, and Name is assigned after the base constructor has
        /// received an empty string. Value goes through its setter again, so the unescaping step
        /// runs a second time on the copied text.
        /// </summary>
        public Global(Global That) : base("")
        {
            Name = That.Name;
            Description = That.Description;
            Value = That.Value;
            DataType = That.DataType;
            EditType = That.EditType;
            MeasurementType = That.MeasurementType;
            IsBinary = That.IsBinary;
            IsMotorola = That.IsMotorola;
            BinarySize = That.BinarySize;
        }

        public string Description
        {
            get { return m_sDescription; }
            set { m_sDescription = value; }
        }

        public string DataType
        {
            get { return m_sDataType; }
            set { m_sDataType = value; }
        }

        public string EditType
        {
            get { return m_sEditType; }
            set { m_sEditType = value; }
        }

        public MeasurementTypeEnumeration MeasurementType
        {
            get { return m_eMeasurementType; }
            set { m_eMeasurementType = value; }
        }

        public string Value
        {
            get { return m_sValue; }
            // Each two-character backslash-r or backslash-n sequence becomes a real CR or LF. For
            // example, the stored text Line1 backslash-r backslash-n Line2 becomes Line1, CRLF,
            // Line2. A null value throws at Replace.
            set
            {
                m_sValue = value;
                m_sValue = m_sValue.Replace("\\r", "\r");
                m_sValue = m_sValue.Replace("\\n", "\n");
            }
        }

        public bool IsBinary
        {
            get { return m_bIsBinary; }
            set { m_bIsBinary = value; }
        }

        public bool IsMotorola
        {
            get { return m_bIsMotorola; }
            set { m_bIsMotorola = value; }
        }

        public uint BinarySize
        {
            get { return m_nBinarySize; }
            set { m_nBinarySize = value; }
        }

        /// <summary>
        /// The label is lowercased and then compared literally, including spaces, dashes and unit
        /// suffixes, so "Distance - cm" matches but "distance-cm" does not.
        /// </summary>
        public static MeasurementTypeEnumeration ParseMeasurementType(string sMeasurementType)
        {
            MeasurementTypeEnumeration eMeasurementType = MeasurementTypeEnumeration.MT_ACCELERATION;

            // ToLower uses the current culture, and a null label throws here.
            sMeasurementType = sMeasurementType.ToLower();
            if (sMeasurementType.Equals("accerleration - cm/sec/sec"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_ACCELERATION;
            }
            else if (sMeasurementType.Equals("angles - degrees"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_ANGLES;
            }
            else if (sMeasurementType.Equals("bool"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_BOOL;
            }
            else if (sMeasurementType.Equals("bounding box nubs"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_BBOX;
            }
            else if (sMeasurementType.Equals("distance - cm"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_DISTANCE;
            }
            else if (sMeasurementType.Equals("number"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_NUMBER;
            }
            else if (sMeasurementType.Equals("percentage"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_PERCENTAGE;
            }
            else if (sMeasurementType.Equals("resolution - steps/inch"))
            {
                // Both the resolution label and the steps label map to MT_STEPS, so a measurement
                // type cannot be turned back into one unique label.
                eMeasurementType = MeasurementTypeEnumeration.MT_STEPS;
            }
            else if (sMeasurementType.Equals("steps - float"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_STEPS;
            }
            else if (sMeasurementType.Equals("string"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_STRING;
            }
            else if (sMeasurementType.Equals("velocity - cm/sec"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_VELOCITY;
            }
            else if (sMeasurementType.Equals("weight - gram"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_WEIGHT;
            }
            else if (sMeasurementType.Equals("time - sec"))
            {
                eMeasurementType = MeasurementTypeEnumeration.MT_TIME;
            }
            else
            {
                // An unlisted label throws instead of returning a default, so code that loads
                // settings has to handle the exception. The message shows the lowercased label.
                throw new Exception(string.Format(
                    "Error: Measurement Type {0} not a valid measurement type. Code may have to be updated to handle {0}",
                    sMeasurementType));
            }

            return eMeasurementType;
        }

        /// <summary>
        /// Unlike the other parsers, this match is case-sensitive and exact. The fields of That are
        /// changed in place, and the method returns the resulting IsBinary. For example, "Binary
        /// Intel 4 Byte" gives IsBinary true, IsMotorola false, BinarySize 4 and returns true.
        /// </summary>
        public static bool ParseOutputType(string sOutputType, ref Global That)
        {
            switch (sOutputType)
            {
                case "Binary Motorola 1 Byte":
                    {
                        That.IsBinary = true;
                        That.IsMotorola = true;
                        That.BinarySize = 1;
                        break;
                    }
                case "Binary Motorola 2 Byte":
                    {
                        That.IsBinary = true;
                        That.IsMotorola = true;
                        That.BinarySize = 2;
                        break;
                    }
                case "Binary Motorola 4 Byte":
                    {
                        That.IsBinary = true;
                        That.IsMotorola = true;
                        That.BinarySize = 4;
                        break;
                    }
                case "Binary Motorola 8 Byte":
                    {
                        That.IsBinary = true;
                        That.IsMotorola = true;
                        That.BinarySize = 8;
                        break;
                    }
                case "Binary Intel 1 Byte":
                    {
                        That.IsBinary = true;
                        That.IsMotorola = false;
                        That.BinarySize = 1;
                        break;
                    }
                case "Binary Intel 2 Byte":
                    {
                        That.IsBinary = true;
                        That.IsMotorola = false;
                        That.BinarySize = 2;
                        break;
                    }
                case "Binary Intel 4 Byte":
                    {
                        That.IsBinary = true;
                        That.IsMotorola = false;
                        That.BinarySize = 4;
                        break;
                    }
                case "Binary Intel 8 Byte":
                    {
                        That.IsBinary = true;
                        That.IsMotorola = false;
                        That.BinarySize = 8;
                        break;
                    }
                // "String", any unknown text and a null sOutputType all land here, because a
                // switch on a null string goes to default. The result is non-binary output with
                // one byte.
                case "String":
                default:
                    {
                        That.IsBinary = false;
                        That.IsMotorola = false;
                        That.BinarySize = 1;
                        break;
                    }
            }

            return That.IsBinary;
        }
    };

    /// <summary>
    /// Plain string-keyed dictionary; adding a duplicate key throws, as Dictionary.Add does.
    /// </summary>
    public class GlobalMap : Dictionary<string, Global>
    {
    };
}
