/*
 * Describes one parameter of the cutting process as a set of property-backed fields, each starting
 * from a default set in the private-variables region. Static parsers turn configuration text into
 * the ControlTypes, VariableTypes, MeasurementType and RoundingTypes values, and set the binary
 * output flags. A copy constructor and a field-by-field Equals let a Control be duplicated and
 * compared. CompositeControl adds a ControlMap of named child controls and a parent reference, and
 * copies or compares those as well. ControlMap is a string-keyed dictionary of controls whose copy
 * constructor shares the same Control objects with its source.
 */
using System;
using System.Collections.Generic;
using EvdeVik.Utilities.Serialization;
using EvdeVik.Utilities;

namespace Cutting
{
    /// <summary>
    /// Control defines a parameter of the cutting process. It may be a value directly used
    /// in the cutting process (e.g Power, Pulse Ratio...), or it may hold information used
    /// perhaps to calculate a response to another control.
    /// </summary>
    [SerializeBaseClass]
    public class Control : Base
    {
        /// <summary>
        /// Values that determine how the control should behave when parsing the queue tokens
        /// </summary>
        public enum ControlTypes
        {
            /// <summary>
            /// ParseControlType returns this value for any text it does not recognise, and
            /// m_eControlType starts at it, so it marks a type never set from configuration.
            /// </summary>
            CT_UNKNOWN,
            CT_BOOL,   /// Token stream value with a True or False
            CT_CUSTOM,  /// The generator will provide it's own parsing and UI
            CT_DOUBLE,  /// Token stream value which is numerical in nature
            CT_NUMBER_LIST,  /// Token stream values which are numerical in nature with a list selection in the UI
            CT_STRING,  /// Token stream value which is textual in nature (i.e. file name)
            CT_STRING_LIST,  /// Token stream values which are textual in nature with a list selection in the UI
            CT_LONG,         /// Token stream value which is numerical in integer form
            CT_COLOR,          /// Token stream value which is a color definition
            CT_FULL_COLOR,     /// Token stream value which is a numerical power ratio, power, freq, and speed parameter
            CT_FILTER_TAG      /// Token stream value which is a filter tag
        }

        /// <summary>
        /// Values that determine how the control should behave when parsing the queue files
        /// </summary>
        public enum VariableTypes
        {
            /// <summary>
            /// ParseVariableType returns this value for unrecognised text, and m_eVariableType
            /// starts at it.
            /// </summary>
            VT_UNKNOWN,
            VT_GENERIC,              /// Simple control usually settable via queue file
            VT_PAUSE,                /// Controls a PAUSE / UNPAUSE action
            VT_TOOL_TEMPLATE         /// Controls a command or calculation that is used inside another command or calculation
        };

        /// <summary>
        /// Passes an empty string to the Base constructor. Every field keeps its declared default,
        /// for example Multiplier 1.0, BinarySize 1, Visible false and both unknown enum values.
        /// </summary>
        public Control() : base("")
        {
        }

        /// <summary>
        /// Builds a copy by passing That to the Base copy constructor and then assigning each
        /// property through its setter. Strings, enum values and numbers are assigned directly, so
        /// string fields refer to the same string instances as That.
        /// </summary>
        public Control(Control That)
            : base(That)
        {
            // DisplayName and Description go through their setters, so the already stored text
            // from That is passed to Translator.Translate once more.
            this.DisplayName = That.DisplayName;
            this.Description = That.Description;
            this.FunctionOf = That.FunctionOf;
            this.DefaultValue = That.DefaultValue;
            this.SendTerminator = That.SendTerminator;
            this.ProcessOrder = That.ProcessOrder;
            this.Visible = That.Visible;
            this.ShowSetByCuttingSystemCheckbox = That.ShowSetByCuttingSystemCheckbox;
            this.SetByCuttingSystem = That.SetByCuttingSystem;
            this.ControlType = That.ControlType;
            this.VariableType = That.VariableType;
            this.MeasurementType = That.MeasurementType;
            this.MinimumRange = That.MinimumRange;
            this.MaximumRange = That.MaximumRange;
            this.MachineUnits = That.MachineUnits;
            this.AlternativeUnits = That.AlternativeUnits;
            this.ConversionFromStandardUnit = That.ConversionFromStandardUnit;
            this.ConversionToStandardUnit = That.ConversionToStandardUnit;
            this.AlternativeDisplayUnits = That.AlternativeDisplayUnits;
            this.HelpString = That.HelpString;
            this.ParentControl = That.ParentControl;
            this.ListValues = That.ListValues;
            this.Prefix = That.Prefix;
            this.Suffix = That.Suffix;
            this.RoundingType = That.RoundingType;
            this.DecimalPlaces = That.DecimalPlaces;
            this.Multiplier = That.Multiplier;
            this.OnString = That.OnString;
            this.OffString = That.OffString;
            this.IsBinary = That.IsBinary;
            this.IsMotorola = That.IsMotorola;
            this.BinarySize = That.BinarySize;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~Control()
        {
        }

        /// <summary>
        /// The setter stores the result of Translator.Translate rather than the raw value, so the
        /// getter returns the translated text.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.m_sDisplayName;
            }

            set
            {
                this.m_sDisplayName = Translator.Translate(value);
            }
        }

        /// <summary>
        /// Like DisplayName, the setter stores the translated text. TooltipVisibility reads the
        /// stored value.
        /// </summary>
        public string Description
        {
            get
            {
                return this.m_sDescription;
            }

            set
            {
                this.m_sDescription = Translator.Translate(value);
            }
        }

        /// <summary>
        /// Derived from the stored Description, with nothing of its own behind it. An empty
        /// Description gives "Hidden"; any description of one or more characters, even a single
        /// space, gives "Visible".
        /// </summary>
        public string TooltipVisibility
        {
            get
            {
                if (this.m_sDescription.Length == 0)
                {
                    return "Hidden";
                }
                else
                {
                    return "Visible";
                }
            }
        }

        public string FunctionOf
        {
            get
            {
                return this.m_sFunctionOf;
            }
            set
            {
                this.m_sFunctionOf = value;
            }
        }

        public string DefaultValue
        {
            get
            {
                return this.m_sDefaultValue;
            }
            set
            {
                this.m_sDefaultValue = value;
            }
        }

        /// <summary>
        /// The copy constructor and Equals both carry this flag alongside the other fields.
        /// </summary>
        public bool SendTerminator
        {
            get
            {
                return this.m_bSendTerminator;
            }

            set
            {
                this.m_bSendTerminator = value;
            }
        }

        public uint ProcessOrder
        {
            get
            {
                return this.m_nProcessOrder;
            }

            set
            {
                this.m_nProcessOrder = value;
            }
        }

        public bool Visible
        {
            get
            {
                return this.m_bVisible;
            }

            set
            {
                this.m_bVisible = value;
            }
        }

        public bool ShowSetByCuttingSystemCheckbox
        {
            get
            {
                return this.m_bShowSetByCuttingSystemCheckbox;
            }

            set
            {
                this.m_bShowSetByCuttingSystemCheckbox = value;
            }
        }

        public bool SetByCuttingSystem
        {
            get
            {
                return this.m_bSetByCuttingSystem;
            }

            set
            {
                this.m_bSetByCuttingSystem = value;
            }
        }

        /// <summary>
        /// MinimumRange and MaximumRange both default to 0 and are stored as given. Equals compares
        /// them with the != operator.
        /// </summary>
        public double MinimumRange
        {
            get
            {
                return this.m_dMinimumRange;
            }
            set
            {
                this.m_dMinimumRange = value;
            }
        }

        public double MaximumRange
        {
            get
            {
                return this.m_dMaximumRange;
            }
            set
            {
                this.m_dMaximumRange = value;
            }
        }

        /// <summary>
        /// Usually set from the result of ParseControlType. It defaults to CT_UNKNOWN.
        /// </summary>
        public ControlTypes ControlType
        {
            get
            {
                return this.m_eControlType;
            }
            set
            {
                this.m_eControlType = value;
            }
        }

        public VariableTypes VariableType
        {
            get
            {
                return this.m_eVariableType;
            }
            set
            {
                this.m_eVariableType = value;
            }
        }

        /// <summary>
        /// Usually set from the result of ParseMeasurementType. It defaults to
        /// MeasurementTypes.None.
        /// </summary>
        public MeasurementType MeasurementType
        {
            get
            {
                return this.m_eMeasurementType;
            }
            set
            {
                this.m_eMeasurementType = value;
            }
        }

        public string MachineUnits
        {
            get
            {
                return this.m_sMachineUnits;
            }
            set
            {
                this.m_sMachineUnits = value;
            }
        }

        public string AlternativeUnits
        {
            get
            {
                return this.m_sAlternativeUnits;
            }
            set
            {
                this.m_sAlternativeUnits = value;
            }
        }

        public string ConversionFromStandardUnit
        {
            get
            {
                return this.m_sConversionFromStandardUnit;
            }
            set
            {
                this.m_sConversionFromStandardUnit = value;
            }
        }

        public string ConversionToStandardUnit
        {
            get
            {
                return this.m_sConversionToStandardUnit;
            }
            set
            {
                this.m_sConversionToStandardUnit = value;
            }
        }

        public string AlternativeDisplayUnits
        {
            get
            {
                return this.m_sAlternativeDisplayUnits;
            }
            set
            {
                this.m_sAlternativeDisplayUnits = value;
            }
        }

        public string HelpString
        {
            get
            {
                return this.m_sHelpString;
            }
            set
            {
                this.m_sHelpString = value;
            }
        }

        public string ParentControl
        {
            get
            {
                return this.m_sParentControl;
            }
            set
            {
                this.m_sParentControl = value;
            }
        }
        public string ListValues
        {
            get
            {
                return this.m_sListValues;
            }
            set
            {
                this.m_sListValues = value;
            }
        }

        public string Prefix
        {
            get
            {
                return this.m_sPrefix;
            }
            set
            {
                this.m_sPrefix = value;
            }
        }

        public string Suffix
        {
            get
            {
                return this.m_sSuffix;
            }
            set
            {
                this.m_sSuffix = value;
            }
        }

        /// <summary>
        /// Usually set from the result of ParseRoundingType. It defaults to RT_None. The copy
        /// constructor copies it, but Equals does not compare it.
        /// </summary>
        public RoundingTypes RoundingType
        {
            get
            {
                return this.m_eRoundingType;
            }
            set
            {
                this.m_eRoundingType = value;
            }
        }

        public uint DecimalPlaces
        {
            get
            {
                return this.m_nDecimalPlaces;
            }
            set
            {
                this.m_nDecimalPlaces = value;
            }
        }

        /// <summary>
        /// Defaults to 1.0 rather than 0. Like Prefix, Suffix, RoundingType and DecimalPlaces, it
        /// is copied by the copy constructor but not compared in Equals.
        /// </summary>
        public double Multiplier
        {
            get
            {
                return this.m_dMultiplier;
            }
            set
            {
                this.m_dMultiplier = value;
            }
        }

        public string OnString
        {
            get
            {
                return this.m_sOnString;
            }
            set
            {
                this.m_sOnString = value;
            }
        }

        public string OffString
        {
            get
            {
                return this.m_sOffString;
            }
            set
            {
                this.m_sOffString = value;
            }
        }

        /// <summary>
        /// IsBinary, IsMotorola and BinarySize are normally set together by ParseOutputType, which
        /// keeps the three values consistent with one output format string.
        /// </summary>
        public bool IsBinary
        {
            get
            {
                return this.m_bIsBinary;
            }
            set
            {
                this.m_bIsBinary = value;
            }
        }

        public bool IsMotorola
        {
            get
            {
                return this.m_bIsMotorola;
            }
            set
            {
                this.m_bIsMotorola = value;
            }
        }

        public uint BinarySize
        {
            get
            {
                return this.m_nBinarySize;
            }
            set
            {
                this.m_nBinarySize = value;
            }
        }

        /// <summary>
        /// Lowercases the input and compares it against each known name in turn; the first match
        /// wins and no match leaves CT_UNKNOWN. For example, "Number List" becomes "number list"
        /// and gives CT_NUMBER_LIST, while "numberlist" gives CT_UNKNOWN.
        /// </summary>
        public static ControlTypes ParseControlType(string sControlType)
        {
            ControlTypes CType = ControlTypes.CT_UNKNOWN;

            // Only the case is normalised. Surrounding spaces are not trimmed, so " bool" does not
            // match "bool" and yields CT_UNKNOWN.
            sControlType = sControlType.ToLower();
            if (sControlType.Equals("bool"))
            {
                CType = ControlTypes.CT_BOOL;
            }
            else if (sControlType.Equals("custom"))
            {
                CType = ControlTypes.CT_CUSTOM;
            }
            else if (sControlType.Equals("double"))
            {
                CType = ControlTypes.CT_DOUBLE;
            }
            else if (sControlType.Equals("long"))
            {
                CType = ControlTypes.CT_LONG;
            }
            else if (sControlType.Equals("number list"))
            {
                CType = ControlTypes.CT_NUMBER_LIST;
            }
            else if (sControlType.Equals("string"))
            {
                CType = ControlTypes.CT_STRING;
            }
            else if (sControlType.Equals("string list"))
            {
                CType = ControlTypes.CT_STRING_LIST;
            }
            else if (sControlType.Equals("color"))
            {
                CType = ControlTypes.CT_COLOR;
            }
            else if (sControlType.Equals("full color"))
            {
                CType = ControlTypes.CT_FULL_COLOR;
            }
            else if (sControlType.Equals("filter tag"))
            {
                CType = ControlTypes.CT_FILTER_TAG;
            }

            return CType;
        }

        /// <summary>
        /// Same pattern as ParseControlType: the input is lowercased but not trimmed. "Tool
        /// Template" gives VT_TOOL_TEMPLATE, and anything unmatched gives VT_UNKNOWN.
        /// </summary>
        public static VariableTypes ParseVariableType(string sVariableType)
        {
            VariableTypes VType = VariableTypes.VT_UNKNOWN;

            sVariableType = sVariableType.ToLower();
            if (sVariableType.Equals("generic"))
            {
                VType = VariableTypes.VT_GENERIC;
            }
            else if (sVariableType.Equals("pause"))
            {
                VType = VariableTypes.VT_PAUSE;
            }
            else if (sVariableType.Equals("tool template"))
            {
                VType = VariableTypes.VT_TOOL_TEMPLATE;
            }

            return VType;
        }

        /// <summary>
        /// Maps the lowercased text, including its unit suffix, to a MeasurementType. Unlike the
        /// other parsers, text that is not in the list throws instead of returning a default. For
        /// example, "Distance - cm" gives Length, but "distance" alone throws.
        /// </summary>
        public static MeasurementType ParseMeasurementType(string sMeasurementType)
        {
            // Only serves as the initial value; every branch below either assigns MType or throws.
            MeasurementType MType = MeasurementTypes.None;

            sMeasurementType = sMeasurementType.ToLower();
            if (sMeasurementType.Equals("acceleration - cm/sec/sec"))
            {
                MType = MeasurementTypes.Acceleration;
            }
            else if (sMeasurementType.Equals("gravities - g"))
            {
                // Several recognised names, such as gravities, bool, bounding box nubs, number,
                // steps and string, deliberately map to None. They are accepted without throwing
                // but carry no measurement type.
                MType = MeasurementTypes.None;
            }
            else if (sMeasurementType.Equals("angles - degrees"))
            {
                MType = MeasurementTypes.Angle;
            }
            else if (sMeasurementType.Equals("bool"))
            {
                MType = MeasurementTypes.None;
            }
            else if (sMeasurementType.Equals("bounding box nubs"))
            {
                MType = MeasurementTypes.None;
            }
            else if (sMeasurementType.Equals("distance - cm"))
            {
                MType = MeasurementTypes.Length;
            }
            else if (sMeasurementType.Equals("number"))
            {
                MType = MeasurementTypes.None;
            }
            else if (sMeasurementType.Equals("percentage"))
            {
                MType = MeasurementTypes.Percentage;
            }
            else if (sMeasurementType.Equals("resolution - steps/inch"))
            {
                MType = MeasurementTypes.Resolution;
            }
            else if (sMeasurementType.Equals("steps - float"))
            {
                MType = MeasurementTypes.None;
            }
            else if (sMeasurementType.Equals("string"))
            {
                MType = MeasurementTypes.None;
            }
            else if (sMeasurementType.Equals("time - sec"))
            {
                MType = MeasurementTypes.Time;
            }
            else if (sMeasurementType.Equals("velocity - cm/sec"))
            {
                MType = MeasurementTypes.Velocity;
            }
            else if (sMeasurementType.Equals("weight - gram"))
            {
                MType = MeasurementTypes.Weight;
            }
            else
            {
                // The message repeats the lowercased input. The caller receives a plain Exception,
                // so any Exception handler will catch it.
                throw new Exception(string.Format("Error: Measurement Type {0} not a valid measurement type. Code may have to be updated to handle {0}", sMeasurementType));
            }

            return MType;
        }
        
        /// <summary>
        /// Sets IsBinary, IsMotorola and BinarySize on That from an output format name and returns
        /// the resulting IsBinary. For example, "Binary Intel 4 Byte" sets true, false, 4 and
        /// returns true. Any other text, including an empty string, sets false, false, 1 and
        /// returns false.
        /// </summary>
        public static bool ParseOutputType(string sOutputType, ref Control That)
        {
            // The switch matches exactly, with case and spaces significant. "binary intel 4 byte"
            // therefore falls through to the default string output, unlike the lowercasing parsers
            // above.
            switch(sOutputType)
            {
                case "Binary Motorola 1 Byte":
                    That.IsBinary = true;
                    That.IsMotorola = true;
                    That.BinarySize = 1;
                    break;
                case "Binary Motorola 2 Byte":
                    That.IsBinary = true;
                    That.IsMotorola = true;
                    That.BinarySize = 2;
                    break;
                case "Binary Motorola 4 Byte":
                    That.IsBinary = true;
                    That.IsMotorola = true;
                    That.BinarySize = 4;
                    break;
                case "Binary Motorola 8 Byte":
                    That.IsBinary = true;
                    That.IsMotorola = true;
                    That.BinarySize = 8;
                    break;
                case "Binary Intel 1 Byte":
                    That.IsBinary = true;
                    That.IsMotorola = false;
                    That.BinarySize = 1;
                    break;
                case "Binary Intel 2 Byte":
                    That.IsBinary = true;
                    That.IsMotorola = false;
                    That.BinarySize = 2;
                    break;
                case "Binary Intel 4 Byte":
                    That.IsBinary = true;
                    That.IsMotorola = false;
                    That.BinarySize = 4;
                    break;
                case "Binary Intel 8 Byte":
                    That.IsBinary = true;
                    That.IsMotorola = false;
                    That.BinarySize = 8;
                    break;
                // The default always overwrites all three fields, so any binary settings already
                // on That are cleared. BinarySize returns to 1, which matches the field default.
                default:
                    //Default case is a String type
                    That.IsBinary = false;
                    That.IsMotorola = false;
                    That.BinarySize = 1;
                    break;
            }

            // The return value lets the caller branch on binary versus string output without
            // reading the property again.
            return That.IsBinary;
        }

        /// <summary>
        /// Lowercases and trims the input before matching, so " Floor " gives Floor. Unmatched text
        /// gives RT_None.
        /// </summary>
        public static RoundingTypes ParseRoundingType(string sRoundingType)
        {
            RoundingTypes RoundType = RoundingTypes.RT_None;
            
            sRoundingType = sRoundingType.ToLower().Trim();
            if (sRoundingType.Equals("average"))
            {
                RoundType = RoundingTypes.Average;
            }
            else if (sRoundingType.Equals("floor"))
            {
                RoundType = RoundingTypes.Floor;
            }
            else if (sRoundingType.Equals("ceiling"))
            {
                RoundType = RoundingTypes.Ceiling;
            }

            return RoundType;
        }

        /// <summary>
        /// Adds nothing to the Base text. No Control field appears in the result.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Runs every check without stopping early; each difference only clears eqReport. Prefix,
        /// Suffix, RoundingType, DecimalPlaces and Multiplier are not compared, so two controls
        /// that differ only in those fields are equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            bool eqReport = false;

            // A CompositeControl is also a Control, so it passes this test, and only the
            // Control-level fields are compared here. Any non-Control object, including null,
            // gives false.
            if (obj is Control)
            {
                eqReport = true;       
                Control That = obj as Control;

                // Base decides equality for its own state, and a false result there makes the
                // whole result false even if every field below matches.
                if (!base.Equals(obj))
                {
                    eqReport = false;
                }

                // String fields use string.Equals, which is ordinal and case-sensitive. Display
                // names differing only in case therefore make the controls unequal.
                if (!this.m_sDisplayName.Equals(That.m_sDisplayName))
                {
                    eqReport = false;
                }

                if (!this.m_sDescription.Equals(That.m_sDescription))
                {
                    eqReport = false;
                }

                if (!this.m_sFunctionOf.Equals(That.m_sFunctionOf))
                {
                    eqReport = false;
                }

                if (!this.m_sDefaultValue.Equals(That.m_sDefaultValue))
                {
                    eqReport = false;
                }

                if (this.m_bSendTerminator != That.m_bSendTerminator)
                {
                    eqReport = false;
                }

                if (this.m_nProcessOrder != That.m_nProcessOrder)
                {
                    eqReport = false;
                }

                if (this.m_bVisible != That.m_bVisible)
                {
                    eqReport = false;
                }

                if (this.m_bShowSetByCuttingSystemCheckbox != That.m_bShowSetByCuttingSystemCheckbox)
                {
                    eqReport = false;
                }

                if (this.m_bSetByCuttingSystem != That.m_bSetByCuttingSystem)
                {
                    eqReport = false;
                }

                if (this.m_dMinimumRange != That.m_dMinimumRange)
                {
                    eqReport = false;
                }

                if (this.m_dMaximumRange != That.m_dMaximumRange)
                {
                    eqReport = false;
                }

                if (this.m_eControlType != That.m_eControlType)
                {
                    eqReport = false;
                }

                if (this.m_eVariableType != That.m_eVariableType)
                {
                    eqReport = false;
                }

                if (this.m_eMeasurementType != That.m_eMeasurementType)
                {
                    eqReport = false;
                }

                if (!this.m_sMachineUnits.Equals(That.m_sMachineUnits))
                {
                    eqReport = false;
                }

                if (!this.m_sAlternativeUnits.Equals(That.m_sAlternativeUnits))
                {
                    eqReport = false;
                }

                if (!this.m_sConversionFromStandardUnit.Equals(That.m_sConversionFromStandardUnit))
                {
                    eqReport = false;
                }

                if (!this.m_sConversionToStandardUnit.Equals(That.m_sConversionToStandardUnit))
                {
                    eqReport = false;
                }

                if (!this.m_sAlternativeDisplayUnits.Equals(That.m_sAlternativeDisplayUnits))
                {
                    eqReport = false;
                }

                if (!this.m_sHelpString.Equals(That.m_sHelpString))
                {
                    eqReport = false;
                }

                if (!this.m_sParentControl.Equals(That.m_sParentControl))
                {
                    eqReport = false;
                }

                if (!this.m_sListValues.Equals(That.m_sListValues))
                {
                    eqReport = false;
                }

                if (!this.m_sOnString.Equals(That.m_sOnString))
                {
                    eqReport = false;
                }

                if (!this.m_sOffString.Equals(That.m_sOffString))
                {
                    eqReport = false;
                }

                // The binary output flags are compared as a group with BinarySize. Two controls
                // parsed from different output format strings differ here unless both fell to the
                // default string case.
                if (this.m_bIsBinary != That.m_bIsBinary)
                {
                    eqReport = false;
                }

                if (this.m_bIsMotorola != That.m_bIsMotorola)
                {
                    eqReport = false;
                }

                if (this.m_nBinarySize != That.m_nBinarySize)
                {
                    eqReport = false;
                }
            }

            return eqReport;
        }

        /// <summary>
        /// The hash comes from Base alone and uses none of the fields compared in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region Private variables

        /// <summary>
        /// These defaults define a freshly constructed Control. The parsers and setters only change
        /// them when called.
        /// </summary>
        private string m_sDisplayName = "";
        private string m_sDescription = "";
        private bool m_bSendTerminator = false;
        private uint m_nProcessOrder = 0;
        private string m_sFunctionOf = "";
        private string m_sDefaultValue = "";
        private bool m_bVisible = false;
        private bool m_bShowSetByCuttingSystemCheckbox = false;
        private bool m_bSetByCuttingSystem = false;
        private double m_dMinimumRange = 0;
        private double m_dMaximumRange = 0;
        private ControlTypes m_eControlType = ControlTypes.CT_UNKNOWN;
        private VariableTypes m_eVariableType = VariableTypes.VT_UNKNOWN;
        private MeasurementType m_eMeasurementType = MeasurementTypes.None;
        private string m_sMachineUnits = "";
        private string m_sAlternativeUnits = "";
        private string m_sConversionFromStandardUnit = "";
        private string m_sConversionToStandardUnit = "";
        private string m_sAlternativeDisplayUnits = "";
        private string m_sHelpString = "";
        private string m_sParentControl = "";
        private string m_sListValues = "";
        private string m_sPrefix = "";
        private string m_sSuffix = "";
        private RoundingTypes m_eRoundingType = RoundingTypes.RT_None;
        private uint m_nDecimalPlaces = 0;
        /// <summary>
        /// A multiplier of 1.0 makes the default a neutral factor, unlike the other numeric fields,
        /// which start at 0.
        /// </summary>
        private double m_dMultiplier = 1.0;
        private string m_sOnString = "";
        private string m_sOffString = "";
        private bool m_bIsBinary = false;
        private bool m_bIsMotorola = false;
        /// <summary>
        /// Starts at 1, the same size that the default case of ParseOutputType assigns, so a new
        /// control and one parsed as string output agree.
        /// </summary>
        private uint m_nBinarySize = 1;

        #endregion
    };

    /// <summary>
    /// CompositeControl extends the basic Control concept to include a ControlMap of child controls that allow for a
    /// composite control structure
    /// </summary>
    [SerializeBaseClass]
    public class CompositeControl : Control
    {
        /// <summary>
        /// Runs the parameterless Control constructor. Children is not created here, unlike in the
        /// copy constructor, so it must be assigned through Children before Equals or the copy
        /// constructor reads Children.Count or Keys.
        /// </summary>
        public CompositeControl()
        {
        }

        /// <summary>
        /// Copies every Control field from parentControl through the base copy constructor, then
        /// builds a new child map. If the source is itself a CompositeControl, the new object takes
        /// over that source's parent and child entries; otherwise the source becomes the parent.
        /// </summary>
        public CompositeControl(Control parentControl) : base(parentControl)
        {
            // A new map is created so that later adds or removes on this control do not change the
            // source's map. The Control objects inside it are still shared with the source.
            this.Children = new ControlMap();

            if (parentControl is CompositeControl)
            {
                CompositeControl That = parentControl as CompositeControl;
                // The new object shares the source's parent rather than pointing at the source.
                // Copying a composite whose parent is P therefore gives a sibling that also has
                // parent P.
                this.m_ParentControl = That.m_ParentControl;

                foreach (string sKey in That.Children.Keys)
                {
                    // Adds the same Control references under the same keys. The source is a
                    // dictionary and this map starts empty, so no key can collide.
                    this.Children.Add(sKey, That.Children[sKey]);
                }
            }
            else
            {
                // A plain Control used as the source becomes the parent of this composite, and
                // Children stays empty.
                this.m_ParentControl = parentControl;
            }
        }

        ~CompositeControl()
        {
        }

        public ControlMap Children
        {
            get
            {
                return this.m_Children;
            }
            set
            {
                this.m_Children = value;
            }
        }

        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Requires obj to be a CompositeControl; a plain Control gives false even when all shared
        /// fields match. It starts from the Control-level Equals result and then also checks the
        /// parent and the children.
        /// </summary>
        public override bool Equals(Object obj)
        {
            bool eqReport = false;

            if(obj is CompositeControl)
            {
                 eqReport = base.Equals(obj);                            
                 CompositeControl That = obj as CompositeControl;

                 // Parents are compared with the != operator rather than with Equals.
                 if (this.m_ParentControl != That.m_ParentControl)
                 {
                     eqReport = false;
                 }

                 // The count check and the key loop together require the same key set. For
                 // example, keys {a, b} against {a, c} have equal counts, but "b" is missing from
                 // the other map, so the result is false. Keys {a} against {a, b} fail on the
                 // count.
                 if (this.Children.Count != That.Children.Count)
                 {
                     eqReport = false;
                 }

                 // Every key of this control must exist in the other one and
                 // map to an equal child control.
                 foreach (string sKey in this.Children.Keys)
                 {
                     if (That.Children.ContainsKey(sKey))
                     {
                         // Each child is compared with its own Equals override, so a nested
                         // CompositeControl child compares its children too.
                         if (!this.Children[sKey].Equals(That.Children[sKey]))
                         {
                             eqReport = false;
                         }
                     }
                     else
                     {
                         eqReport = false;
                     }
                 }
            }

            return eqReport;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Created by the copy constructor or assigned through Children. It maps a child's name to
        /// its Control.
        /// </summary>
        private ControlMap m_Children;
        /// <summary>
        /// Set only by the copy constructor and read by Equals. No property exposes it.
        /// </summary>
        private Control m_ParentControl; // This child's parent control
    };

    /// <summary>
    /// Simple string to Control dictionary that allows for copy construction
    /// </summary>
    public class ControlMap : Dictionary<string, Control>
    {
        public ControlMap()
        {
        }

        /// <summary>
        /// A shallow copy: the new dictionary holds the same keys and the same Control objects as
        /// that, so changing a control through either map changes it for both. Adding or removing
        /// entries afterwards affects only one map.
        /// </summary>
        public ControlMap(ControlMap that)
        {
            foreach (KeyValuePair<string, Control> kvp in that)
            {
                this.Add(kvp.Key, kvp.Value);
            }
        }
    };
}
