/*
 * Holds a colour replacement as an ordered list of per-plane pairs, each an original value and a
 * new value, and supports comparing those lists, formatting them as text columns and writing them
 * to or reading them from XML. PlaneReplacement raises change notifications so bound list views
 * update when a value is edited. ColorReplacement.Equals and ColorReplacementEq both compare plane
 * lists item by item and in order. GetHashCode is built from the same three fields, so it stays
 * consistent with that comparison. SaveToXml and ReadFromXml use the same element and attribute
 * names and a "." decimal separator, so a saved list can be read back on any culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Xml;
using System.Globalization;
using EvdeVik.Utilities;

namespace EvdeVik
{
    /// <summary>
    /// One plane entry: Plane is the plane's name, Value the original amount and NewValue the
    /// replacement amount; only the two numeric setters raise PropertyChanged, so a change to Plane
    /// alone is not seen by bindings.
    /// </summary>
    public class PlaneReplacement : INotifyPropertyChanged
    {
        public string Plane { get; set; } = string.Empty;

        private double _value;
        public double Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        private double _newValue;
        public double NewValue
        {
            get => _newValue;
            set
            {
                _newValue = value;
                OnPropertyChanged(nameof(NewValue));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    public class ColorReplacement
    {
        /// <summary>
        /// Element and attribute names shared by SaveToXml and ReadFromXml; changing one breaks
        /// reading files written with the old name.
        /// </summary>
        private const string JOBPLANEREPLACEMENT = "JobPlaneReplacement";
        private const string PLANE = "Plane";
        private const string ORIGINAL = "Original";
        private const string NEW = "New";

        public bool SystemWide { get; set; }
        public bool SaveToQueue { get; set; }
        public int InputType { get; set; }

        // Dataset to show in the Cyan/Magenta/Yellow/Black listview control
        public List<PlaneReplacement> Planes { get; set; } = new List<PlaneReplacement>();

        /// <summary>
        /// Equality depends only on Planes; SystemWide, SaveToQueue and InputType are ignored. The
        /// exact type must match, so a subclass instance never equals a base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;
            ColorReplacement objCR = (ColorReplacement)obj;
            // Lists of different length are unequal at once, which also keeps the indexed loop
            // below inside both lists.
            if (this.Planes.Count != objCR.Planes.Count)
                return false;
            bool bEqualContents = true;
            for (int i = 0; i < this.Planes.Count; i++)
            {
                PlaneReplacement thisPR = this.Planes.ElementAt<PlaneReplacement>(i);
                PlaneReplacement objPR = objCR.Planes.ElementAt<PlaneReplacement>(i);
                // Order matters: the same planes in a different order compare unequal. Doubles are
                // compared exactly, so 12.3 and 12.30000001 differ.
                bEqualContents &= ((thisPR.Plane == objPR.Plane) && (thisPR.Value == objPR.Value) && (thisPR.NewValue == objPR.NewValue));
                if (!bEqualContents)
                    break;
            }
            return (bEqualContents);
        }

        /// <summary>
        /// Folds each plane's name, original and new value into the hash in list order, seeded with
        /// 31 and multiplied by 11 per step. For one plane the result is ((31*11 + h(Plane))*11 +
        /// h(Value))*11 + h(NewValue). Equal lists therefore give equal hashes, as Equals requires.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 31;
            for (int i = 0; i < this.Planes.Count; i++)
            {
                PlaneReplacement currentPR = this.Planes.ElementAt<PlaneReplacement>(i);
                hash = hash * 11 + currentPR.Plane.GetHashCode();
                hash = hash * 11 + currentPR.Value.GetHashCode();
                hash = hash * 11 + currentPR.NewValue.GetHashCode();
            }
            return (hash);
        }

        /// <summary>
        /// One line per plane with the original value. Trace: Cyan with 12.34 gives "Cyan", padded
        /// left-aligned to 10 characters, then a space, then "  12.3", which is 12.34 rounded to
        /// one decimal and right-aligned in 6 characters.
        /// </summary>
        public string OriginalItem
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (PlaneReplacement pr in Planes)
                {
                    sb.AppendFormat("{0,-10} {1,6:0.0}", pr.Plane, pr.Value);
                    sb.Append(Environment.NewLine);
                }
                // Drops the newline after the last plane, so the text has no trailing empty line;
                // an empty list gives an empty string.
                if (sb.Length > 0)
                    sb.Length -= Environment.NewLine.Length;
                return sb.ToString();
            }
        }

        /// <summary>
        /// Same layout as OriginalItem but shows NewValue, so the two strings line up row for row.
        /// </summary>
        public string NewItem
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (PlaneReplacement pr in Planes)
                {
                    sb.AppendFormat("{0,-10} {1,6:0.0}", pr.Plane, pr.NewValue);
                    sb.Append(Environment.NewLine);
                }
                if (sb.Length > 0)
                    sb.Length -= Environment.NewLine.Length;
                return sb.ToString();
            }
        }

        /// <summary>
        /// Saves out the current line to an XML file
        /// </summary>
        /// <param name="xw"></param>
        public void SaveToXml(XmlWriter xw)
        {
            // Fixes the decimal separator to "." regardless of the current culture, matching the
            // parsing in ReadFromXml.
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            foreach (PlaneReplacement plane in this.Planes)
            {
                xw.WriteStartElement(JOBPLANEREPLACEMENT);
                xw.WriteAttributeString(PLANE, plane.Plane);
                // "F1" keeps one decimal, so 45.678 is written as "45.7". After a save and reload
                // the values can differ from the in-memory ones, and Equals may then report a
                // difference.
                xw.WriteAttributeString(ORIGINAL, plane.Value.ToString("F1", nfi));
                xw.WriteAttributeString(NEW, plane.NewValue.ToString("F1", nfi));
                xw.WriteEndElement();
            }
        }

        /// <summary>
        /// Read data from an XML file and create a queue line
        /// from it
        /// </summary>
        /// <param name="xr"></param>
        public void ReadFromXml(XmlReader xr)
        {
            // Existing planes are cleared first, so the result holds only what is read here, and
            // nothing if no matching element is found.
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            // Clear the existing data before we read in new XML
            Planes.Clear();

            // Each call moves to the next sibling element with that name. The loop therefore reads
            // consecutive JobPlaneReplacement elements at the reader's current level and stops
            // when none is left.
            while (xr.ReadToNextSibling(JOBPLANEREPLACEMENT))
            {
                PlaneReplacement item = new PlaneReplacement();
                item.Plane = xr.GetAttribute(PLANE);
                item.Value = Convert.ToDouble(xr.GetAttribute(ORIGINAL), nfi);
                item.NewValue = Convert.ToDouble(xr.GetAttribute(NEW), nfi);
                Planes.Add(item);
            }
        }
    }

    /// <summary>
    /// External comparer for collections and lookups that applies the same ordered plane-by-plane
    /// rule as ColorReplacement.Equals, but also accepts nulls.
    /// </summary>
    public class ColorReplacementEq : EqualityComparer<ColorReplacement>
    {
        public override bool Equals(ColorReplacement b1, ColorReplacement b2)
        {
            // Two nulls are equal and a single null is unequal, so the member access below never
            // runs on null.
            if (b1 == null && b2 == null)
                return true;
            else if (b1 == null || b2 == null)
                return false;
            // Reference check only, since ColorReplacement does not overload ==; the same instance
            // short-circuits the loop.
            if (b1 == b2)
                return true;
            if (b1.Planes.Count != b2.Planes.Count)
                return false;
            bool bEqualContents = true;
            for (int i = 0; i < b1.Planes.Count; i++)
            {
                PlaneReplacement thisPR = b1.Planes.ElementAt<PlaneReplacement>(i);
                PlaneReplacement objPR = b2.Planes.ElementAt<PlaneReplacement>(i);
                bEqualContents &= ((thisPR.Plane == objPR.Plane) && (thisPR.Value == objPR.Value) && (thisPR.NewValue == objPR.NewValue));
                if (!bEqualContents)
                    break;
            }
            return (bEqualContents);
        }
        /// <summary>
        /// Delegates to ColorReplacement.GetHashCode, which hashes the same fields this Equals
        /// compares.
        /// </summary>
        public override int GetHashCode(ColorReplacement cr)
        {
            return (cr.GetHashCode());
        }
    }
}
