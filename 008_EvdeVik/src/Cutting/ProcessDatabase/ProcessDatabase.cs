/*
 * Holds several kinds of process value: full color, filter tag, plain string, string list and
 * composite. Each one wraps a single value, exposes it as an object through Value, copies itself
 * through a copy constructor that Clone calls, and compares by combining the base Equals with its
 * own value. FullColorProcessValue keeps a text form such as "RGB,r,g,b" in step with parsed
 * component fields: setting ColorValue parses the text, and changing a type flag or a component
 * rebuilds the text and raises PropertyChanged for bindings. CompositeProcessValue holds child
 * values, and its Validate matches them by name against the child controls of a composite control.
 * Children whose type does not fit are converted or removed, and any control left without a value
 * gets a new value set to that control's default. ProcessValueCollection is the list those
 * children live in, with deep copy, lookup by name and equality that ignores order.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Linq;
using System.Text.RegularExpressions;

using System.Globalization;
using System.ComponentModel;
using EvdeVik.Utilities.Serialization;
using EvdeVik.Utilities;

using System.Drawing;

namespace Cutting.ProcessDatabase
{
    /// <summary>
    /// This is the custom full color process value.
    /// </summary>
    [SerializeBaseClass]
    public class FullColorProcessValue : ProcessValue, INotifyPropertyChanged
    {
        #region member variables
        /// <summary>
        /// Full Color Process Value.
        /// This value type is RGB,R,G,B || CMYK,C,M,Y,K || NAMED,Name
        /// </summary>
        private string m_sValue = null;
        /// <summary>
        /// The three flags choose which form of the color is active. Every path that changes them
        /// (the ColorValue setter, SetColorType and the constructors) leaves exactly one of them
        /// true.
        /// </summary>
        private bool m_bRGB = false;
        private bool m_bCMYK = false;
        private bool m_bNamedColor = false;
        /// <summary>
        /// The RGB components. The ColorValue setter zeroes the components of the forms it did not
        /// parse, while SetColorType leaves all components as they are.
        /// </summary>
        private Int32 m_nR = 0;
        private Int32 m_nG = 0;
        private Int32 m_nB = 0;
        /// <summary>
        /// The CMYK components. HexColorValue reads them as percentages from 0 to 100.
        /// </summary>
        private Int32 m_nC = 0;
        private Int32 m_nM = 0;
        private Int32 m_nY = 0;
        private Int32 m_nK = 0;
        /// <summary>
        /// The color name with any "NAMED," prefix removed, so "NAMED,Red" is stored as "Red".
        /// </summary>
        private string m_sNamedColor = null;
        #endregion
        #region properties
        /// <summary>
        /// Getter and Setter for full color pv
        /// </summary>
        public string ColorValue
        {
            set
            {
                // The raw text is stored before parsing, and the flags are cleared so that exactly
                // one of the three branches below sets one. This setter raises no PropertyChanged.
                m_sValue = value;
                m_bRGB = m_bCMYK = m_bNamedColor = false;

                // Extract all of the info from this string
                Regex cmykRegex = new Regex(@"CMYK,(\d*)(?:,\s*)(\d*)(?:,\s*)(\d*),\s*(\d*)");
                Match match = cmykRegex.Match(m_sValue);
                // A successful match always has five groups (the whole match plus four captures),
                // so the count test holds for any match. Because \d* may match nothing,
                // "CMYK,,1,2,3" still matches, and Int32.Parse of the empty first group then
                // throws FormatException.
                if (match.Success && match.Groups.Count == 5)
                {
                    // Components of the other forms are cleared so the fields describe only the
                    // parsed CMYK color.
                    m_nR = m_nG = m_nB = 0;
                    m_sNamedColor = "";

                    // The flag is set before the numbers are parsed, so if a Parse throws, CMYK
                    // stays the active type and m_sValue still holds the raw text.
                    m_bCMYK = true;
                    m_nC = Int32.Parse(match.Groups[1].Value);
                    m_nM = Int32.Parse(match.Groups[2].Value);
                    m_nY = Int32.Parse(match.Groups[3].Value);
                    m_nK = Int32.Parse(match.Groups[4].Value);
                }
                else
                {
                    // The RGB form needs three numbers. For example, "RGB,255,128,0" gives R=255,
                    // G=128 and B=0.
                    Regex rgbRegex = new Regex(@"RGB,(\d*)(?:,\s*)(\d*),\s*(\d*)");
                    Match matchRGB = rgbRegex.Match(m_sValue);
                    if (matchRGB.Success && matchRGB.Groups.Count == 4)
                    {
                        m_nC = m_nM = m_nY = m_nK = 0;
                        m_sNamedColor = "";

                        m_bRGB = true;
                        m_nR = Int32.Parse(matchRGB.Groups[1].Value);
                        m_nG = Int32.Parse(matchRGB.Groups[2].Value);
                        m_nB = Int32.Parse(matchRGB.Groups[3].Value);
                    }
                    else
                    {
                        // Any text that fits neither pattern becomes a named color. "CMYK,1,2,3"
                        // has only three numbers, fails both patterns, and ends up here as the
                        // name itself. An empty string becomes an empty name.
                        m_nR = m_nG = m_nB = 0;
                        m_nC = m_nM = m_nY = m_nK = 0;
                        string colorName = m_sValue;
                        // Replace removes every occurrence of the prefix, not only a leading one.
                        if (colorName.Contains("NAMED,"))
                        {
                            colorName = colorName.Replace("NAMED,", "");
                        }
                        m_sNamedColor = colorName;
                        m_bNamedColor = true;
                    }
                }
            }
            get
            {
                // Returns the stored text, which UpdateColorValue rewrites whenever a type flag or
                // a component changes.
                return m_sValue;
            }
        }

        /// <summary>
        /// Getter for hex color value, so it can be used as the background for the
        ///         combo box, so we have colors
        /// </summary>
        public string HexColorValue
        {
            get
            {
                // The empty result is returned only when no flag is set.
                string hexColor = "";
                if (m_bRGB)
                {
                    // X2 gives two uppercase hex digits per channel, so R=255, G=128, B=0 gives
                    // "#FF8000".
                    hexColor = string.Format("#{0}{1}{2}", m_nR.ToString("X2"), m_nG.ToString("X2"), m_nB.ToString("X2"));
                }
                else if (m_bCMYK)
                {
                    // Each channel is 255 × (1 − ink/100) × (1 − K/100), truncated by the cast.
                    // For example, C=0 and K=50 gives 255 × 1 × 0.5 = 127.5, which becomes 127, or
                    // "7F". C=0, M=100, Y=100, K=0 gives "#FF0000".
                    int r = (int)(255.0 * (1.0 - (m_nC / 100.0)) * (1.0 - (m_nK / 100.0)));
                    int g = (int)(255.0 * (1.0 - (m_nM / 100.0)) * (1.0 - (m_nK / 100.0)));
                    int b = (int)(255.0 * (1.0 - (m_nY / 100.0)) * (1.0 - (m_nK / 100.0)));
                    hexColor = string.Format("#{0}{1}{2}", r.ToString("X2"), g.ToString("X2"), b.ToString("X2"));
                }
                else if (m_bNamedColor)
                {
                    // Named colors are not looked up, so the preview is always white.
                    hexColor = "#FFFFFF";
                }
                return hexColor;
            }
        }

        public bool IsRGBType
        {
            get
            {
                return m_bRGB;
            }
            // The assigned value is ignored. Any assignment, even false, makes RGB the active type
            // through SetColorType.
            set
            {
                SetColorType(ref m_bRGB);
            }
        }
        /// <summary>
        /// Returns "Visible" or "Hidden", the names of two WPF Visibility values. SetColorType
        /// raises a change notification for this property whenever the type changes.
        /// </summary>
        public string RGBVisibility
        {
            get
            {
                if(m_bRGB)
                {
                    return "Visible";
                }
                return "Hidden";
            }
        }
        public bool IsCMYKType
        {
            get
            {
                return m_bCMYK;
            }
            // As with IsRGBType, any assignment selects CMYK whatever the value.
            set
            {
                SetColorType(ref m_bCMYK);
            }
        }
        public string CMYKVisibility
        {
            get
            {
                if (m_bCMYK)
                {
                    return "Visible";
                }
                return "Hidden";
            }
        }
        public bool IsNamedColorType
        {
            get
            {
                return m_bNamedColor;
            }
            // As with IsRGBType, any assignment selects the named color type whatever the value.
            set
            {
                SetColorType(ref m_bNamedColor);
            }
        }
        public string NamedColorVisibility
        {
            get
            {
                if (m_bNamedColor)
                {
                    return "Visible";
                }
                return "Hidden";
            }
        }

        /// <summary>
        /// The getter gives R as text. The setter goes through SetColorValue, so setting "300" and
        /// reading back gives "255", and ColorValue is rebuilt.
        /// </summary>
        public string RValue
        {
            get
            {
                return m_nR.ToString();
            }
            set
            {
                SetColorValue(ref m_nR, value);
            }
        }
        public string GValue
        {
            get
            {
                return m_nG.ToString();
            }
            set
            {
                SetColorValue(ref m_nG, value);
            }
        }
        public string BValue
        {
            get
            {
                return m_nB.ToString();
            }
            set
            {
                SetColorValue(ref m_nB, value);
            }
        }

        /// <summary>
        /// The CMYK components use the same SetColorValue path as R, G and B, including its 0–255
        /// clamp.
        /// </summary>
        public string CValue
        {
            get
            {
                return m_nC.ToString();
            }
            set
            {
                SetColorValue(ref m_nC, value);
            }
        }
        public string MValue
        {
            get
            {
                return m_nM.ToString();
            }
            set
            {
                SetColorValue(ref m_nM, value);
            }
        }
        public string YValue
        {
            get
            {
                return m_nY.ToString();
            }
            set
            {
                SetColorValue(ref m_nY, value);
            }
        }
        public string KValue
        {
            get
            {
                return m_nK.ToString();
            }
            set
            {
                SetColorValue(ref m_nK, value);
            }
        }

        /// <summary>
        /// The setter stores the name and rebuilds the text. The text only shows the new name while
        /// the named color type is active, because UpdateColorValue chooses its form from the
        /// flags.
        /// </summary>
        public string NamedColorValue
        {
            get
            {
                return m_sNamedColor;
            }
            set
            {
                m_sNamedColor = value;
                UpdateColorValue();
            }
        }
        #endregion

        /// <summary>
        /// Raised by SetColorType for the three flags and the three visibility strings, and by
        /// UpdateColorValue for HexColorValue.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// bType refers to one of the three flag fields. The flags must be cleared before it is
        /// set: because bType aliases one of them, setting it first would let the clearing wipe it
        /// and leave all three false. Components are not reset. So after parsing "RGB,10,20,30",
        /// which zeroed C, M, Y and K, switching to CMYK yields "CMYK,0,0,0,0".
        /// </summary>
        public void SetColorType(ref bool bType)
        {
            m_bRGB = false;
            m_bCMYK = false;
            m_bNamedColor = false;
            bType = true;

            // These six notifications refresh the bound flags and visibility strings.
            // UpdateColorValue then adds the notification for HexColorValue.
            OnPropertyChanged("IsRGBType");
            OnPropertyChanged("IsCMYKType");
            OnPropertyChanged("IsNamedColorType");
            OnPropertyChanged("RGBVisibility");
            OnPropertyChanged("CMYKVisibility");
            OnPropertyChanged("NamedColorVisibility");
            UpdateColorValue();
        }
        /// <summary>
        /// nCol refers to one component field. Int32.Parse throws FormatException for text such as
        /// "" or "abc", and OverflowException beyond the Int32 range, before the field is assigned,
        /// so the field keeps its old value on failure. The clamp turns "300" into 255 and "-5"
        /// into 0.
        /// </summary>
        public void SetColorValue(ref Int32 nCol, string value)
        {
            nCol = Int32.Parse(value);
            nCol = Math.Min(nCol, 255);
            nCol = Math.Max(nCol, 0);
            UpdateColorValue();
        }

        /// <summary>
        /// Helper function to build the color string for when they call save value.
        /// </summary>
        public void UpdateColorValue()
        {
            // Builds the text from the active flag, in the same form the ColorValue setter parses,
            // so a round trip keeps the components. For example, R=255, G=128, B=0 gives
            // "RGB,255,128,0".
            if(m_bRGB)
            {
                m_sValue = string.Format("RGB,{0},{1},{2}", m_nR, m_nG, m_nB);
            }
            else if(m_bCMYK)
            {
                m_sValue = string.Format("CMYK,{0},{1},{2},{3}", m_nC, m_nM, m_nY, m_nK);
            }
            else
            {
                // This branch also runs when no flag is set, which writes the named form.
                m_sValue = string.Format("NAMED,{0}", m_sNamedColor);
            }
            // Only HexColorValue is announced, so a bound color preview refreshes after any
            // component or type change.
            OnPropertyChanged("HexColorValue");
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FullColorProcessValue()
        {
            // Parsing "RGB,0,0,0" already makes RGB active with every component zero. The lines
            // after set the same state and an empty name.
            ColorValue = "RGB,0,0,0";
            m_bRGB = true;
            m_bCMYK = false;
            m_bNamedColor = false;
            m_nR = m_nG = m_nB = 0;
            m_nC = m_nM = m_nY = m_nK = 0;
            m_sNamedColor = "";
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="FullColorProcessValue That">Process value to copy from.</param>
        public FullColorProcessValue(FullColorProcessValue That)
            : base(That)
        {
            // because we override property, we use the property to ensure proper bindings.
            ColorValue = That.ColorValue;
        }

        /// <summary>
        /// CallerMemberName supplies the calling member's name when the argument is left out. Every
        /// call in this class passes a name explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// This function returns a new instance of this process value.  It is used when initializing 
        /// the json template to ensure each control has it's own unique process value.
        /// </summary>
        /// <returns></returns>
        public override ProcessValue Clone()
        {
            // The copy constructor re-parses the color text, so the clone shares no fields with
            // this instance, and its PropertyChanged starts with no subscribers.
            return new FullColorProcessValue(this);
        }
        /// <summary>
        /// Validate this process value.
        /// </summary>
        public override void Validate(Control control)
        {
            // Adds no checks of its own beyond the base validation.
            base.Validate(control);
        }

        /// <summary>
        /// Getter for the underlying fullcolor process values.  It returns rgb or named color strings.
        /// </summary>
        public override object Value
        {
            get
            {
                // Returns the same stored text as ColorValue.
                return m_sValue;
            }
            set
            {
                try
                {
                    // Convert.ToString turns null into an empty string. The string is parsed
                    // through ColorValue, which sets the type flags and components.
                    ColorValue = Convert.ToString(value);
                }
                catch (Exception e)
                {
                    // The parse error, such as the FormatException from an empty component, is
                    // kept as the inner exception.
                    throw new Exception(string.Format("Error converting '{0}' to string", value), e);
                }
            }
        }

        /// <summary>
        /// Used for comparing process values to make sure they are the same type and have the 
        /// same value.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // The base comparison is combined with an ordinal comparison of the color text. Text
            // that differs only in spacing, such as "RGB,0,0,0" and "RGB,0, 0,0", is therefore
            // unequal even though it names the same color.
            bool bResult = base.Equals(obj);
            if (obj is FullColorProcessValue)
            {
                bResult = bResult && this.ColorValue.Equals(((FullColorProcessValue)obj).ColorValue);
            }
            else
            {
                // Anything that is not a FullColorProcessValue, including null, compares unequal.
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Overide to stop warning.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the base class alone, without the color text.
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Tag support in the system.  this is mainly for devices.
    /// </summary>
    [SerializeBaseClass]
    public class FilterTagProcessValue : ProcessValue
    {
        #region member variables
        /// <summary>
        /// Holds the string value for this process value.
        /// </summary>
        private string m_sValue = null;
        #endregion
        #region properties
        /// <summary>
        /// Getter for string value of the process value.
        /// </summary>
        public string StringValue
        {
            get
            {
                return m_sValue;
            }
            set
            {
                // Stored as given, with no trimming or conversion.
                m_sValue = value;
            }
        }

        /// <summary>
        /// This getter returns the value with double dolars around it.
        /// </summary>
        public string TagValue
        {
            get
            {
                // Wraps the stored text in double dollars, so "abc" gives "$$abc$$" and a null
                // value gives "$$$$".
                return "$$" +  m_sValue + "$$";
            }
        }

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FilterTagProcessValue()
        {
            // An empty default makes TagValue "$$$$" until a value is set.
            StringValue = "";
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="StringProcessValue That">Process value to copy.</param>
        public FilterTagProcessValue(FilterTagProcessValue That)
            : base(That)
        {
            // Only the bare text is copied; the dollars are added each time TagValue or
            // GetFilterTagString is read.
            StringValue = That.StringValue;
        }

        /// <summary>
        /// This function returns a new instance of this process value.  It is used when initializing 
        /// the json template to ensure each control has it's own unique process value.
        /// </summary>
        /// <returns></returns>
        public override ProcessValue Clone()
        {
            // Goes through the copy constructor, so the new value is a separate object.
            return new FilterTagProcessValue(this);
        }

        /// <summary>
        /// Getter for the underlying string process value.
        /// </summary>
        public override object Value
        {
            get
            {
                return m_sValue;
            }
            set
            {
                try
                {
                    // Convert.ToString(object) turns null into an empty string and calls ToString
                    // on anything else, so 42 is stored as "42".
                    m_sValue = Convert.ToString(value);
                }
                catch (Exception e)
                {
                    // The failed conversion is kept as the inner exception.
                    throw new Exception(string.Format("Error converting '{0}' to string", value), e);
                }
            }
        }

        /// <summary>
        /// Used for comparing process values to make sure they are the same type and have the 
        /// same value.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // The base comparison is combined with an ordinal, case-sensitive comparison of the
            // bare text, so "Tag" and "tag" are unequal.
            bool bResult = base.Equals(obj);
            if (obj is FilterTagProcessValue)
            {
                bResult = bResult && this.StringValue.Equals(((FilterTagProcessValue)obj).StringValue);
            }
            else
            {
                // A value of any other type, including null, compares unequal.
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Overide to stop warning.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the base class alone, without the stored text.
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets the filter value that includes the double dollars
        /// </summary>
        public string GetFilterTagString()
        {
            // Gives the same result as TagValue, built by interpolation: "abc" gives "$$abc$$".
            return $"$${StringValue}$$";
        }
    }
    /// <summary>
    /// Process value for a string value.
    /// </summary>
    [SerializeBaseClass]
    public class StringProcessValue : ProcessValue
    {
        #region member variables
        /// <summary>
        /// Holds the string value for this process value.
        /// </summary>
        private string m_sValue = null;
        #endregion
        #region properties
        /// <summary>
        /// Getter for string value of the process value.
        /// </summary>
        public string StringValue
        {
            get
            {
                return m_sValue;
            }
            set
            {
                m_sValue = value;
            }
        }
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StringProcessValue()
        {
            // Starts as an empty string rather than null.
            StringValue = "";
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="StringProcessValue That">Process value to copy.</param>
        public StringProcessValue(StringProcessValue That)
            : base(That)
        {
            // Copies the text; strings are immutable, so the copy cannot be changed through the
            // original.
            StringValue = That.StringValue;
        }

        /// <summary>
        /// This function returns a new instance of this process value.  It is used when initializing 
        /// the json template to ensure each control has it's own unique process value.
        /// </summary>
        /// <returns></returns>
        public override ProcessValue Clone()
        {
            // Returns a new instance through the copy constructor.
            return new StringProcessValue(this);
        }

        /// <summary>
        /// Getter for the underlying string process value.
        /// </summary>
        public override object Value
        {
            get
            {
                return m_sValue;
            }
            set
            {
                try
                {
                    // null becomes an empty string, and other objects are stored as their ToString
                    // text, so 2.5 becomes "2.5" or "2,5" depending on the current culture.
                    m_sValue = Convert.ToString(value);
                }
                catch (Exception e)
                {
                    throw new Exception(string.Format("Error converting '{0}' to string", value), e);
                }
            }
        }

        /// <summary>
        /// Used for comparing process values to make sure they are the same type and have the 
        /// same value.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            bool bResult = base.Equals(obj);
            if (obj is StringProcessValue)
            {
                // The text is compared ordinally and case-sensitively, combined with the base
                // result.
                bResult = bResult && this.StringValue.Equals(((StringProcessValue)obj).StringValue);
            }
            else
            {
                // Values of other types, including null, are never equal to a string value.
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Overide to stop warning.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the base class alone, without the text.
            return base.GetHashCode();
        }
    }
    /// <summary>
    /// Process value for a string list value.
    /// </summary>
    [SerializeBaseClass]
    public class StringListProcessValue : ProcessValue
    {
        #region member variables
        /// <summary>
        /// Holds the string value for this process value.
        /// </summary>
        private string m_sValue = null;
        #endregion
        #region properties
        /// <summary>
        /// Getter/Setter for string list value of the process value.
        /// </summary>
        public string StringListValue
        {
            get
            {
                return m_sValue;
            }
            set
            {
                m_sValue = value;
            }
        }

        /// <summary>
        /// Builds a new list on every read, so changing the returned list changes nothing stored
        /// here.
        /// </summary>
        public List<string> StringListItems
        {
            get
            {
                List<string> items = new List<string>();
                // The items come from ListValues, not from StringListValue. Split keeps empty
                // pieces and does no trimming, so "a,,b" gives "a", "" and "b", "a, b" gives "a"
                // and " b", and an empty string gives one empty item.
                foreach(string s in ListValues.Split(','))
                {
                    items.Add(s);
                }
                return items;
            }
        }
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StringListProcessValue()
        {
            // Starts as an empty string rather than null.
            StringListValue = "";
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="StringListProcessValue That">Process value to copy.</param>
        public StringListProcessValue(StringListProcessValue That)
            : base(That)
        {
            // Copies the comma-separated text as a whole.
            StringListValue = That.StringListValue;
        }

        /// <summary>
        /// This function returns a new instance of this process value.  It is used when initializing 
        /// the json template to ensure each control has it's own unique process value.
        /// </summary>
        /// <returns></returns>
        public override ProcessValue Clone()
        {
            // Returns a new instance through the copy constructor.
            return new StringListProcessValue(this);
        }

        /// <summary>
        /// Getter for the underlying string list process value.
        /// </summary>
        public override object Value
        {
            get
            {
                return m_sValue;
            }
            set
            {
                try
                {
                    // The whole list is kept as one string; null becomes an empty string.
                    m_sValue = Convert.ToString(value);
                }
                catch (Exception e)
                {
                    // The failed conversion is kept as the inner exception.
                    throw new Exception(string.Format("Error converting '{0}' to string list", value), e);
                }
            }
        }

        /// <summary>
        /// Used for comparing process values to make sure they are the same type and have the 
        /// same value.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            bool bResult = base.Equals(obj);
            if (obj is StringListProcessValue)
            {
                // The whole comma-separated text is compared ordinally, so "a,b" and "b,a" are
                // unequal.
                bResult = bResult && this.StringListValue.Equals(((StringListProcessValue)obj).StringListValue);
            }
            else
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Overide to stop warning.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the base class alone, without the list text.
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Process value for a composite value.  A color mainly.
    /// </summary>
    [SerializeBaseClass]
    public class CompositeProcessValue : ProcessValue
    {
        #region members
        /// <summary>
        /// Holds the boolean value for this process value.
        /// </summary>
        private bool m_bValue = false;
        /// <summary>
        /// Child process values. Validate matches them to child controls by Name.
        /// </summary>
        private ProcessValueCollection m_Children;
        #endregion
        #region properties
        /// <summary>
        /// Getter for the Boolean value of the process value.
        /// </summary>
        public bool BooleanValue
        {
            get
            {
                return m_bValue;
            }
            set
            {
                m_bValue = value;
            }
        }
        /// <summary>
        /// Getter/Setter for the valid values for the process value.
        /// </summary>
        public ProcessValueCollection Children
        {
            get
            {
                return m_Children;
            }
            set
            {
                m_Children = value;
            }
        }
        #endregion
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CompositeProcessValue()
        {
            BooleanValue = false;
            // Starts with an empty collection so Validate can append defaults without a null
            // check.
            Children = new ProcessValueCollection();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="BooleanProcessValue That">Process value to copy.</param>
        public CompositeProcessValue(CompositeProcessValue That)
            : base(That)
        {
            BooleanValue = That.BooleanValue;
            // The collection copy constructor clones each child, so the copy's children are
            // separate objects from the original's.
            Children = new ProcessValueCollection(That.Children);
        }

        /// <summary>
        /// This function returns a new instance of this process value.  It is used when initializing 
        /// the json template to ensure each control has it's own unique process value.
        /// </summary>
        /// <returns></returns>
        public override ProcessValue Clone()
        {
            // Returns a copy made by the copy constructor, including copied children.
            return new CompositeProcessValue(this);
        }

        /// <summary>
        /// Getter for the underlying boolean process value.
        /// </summary>
        public override object Value
        {
            get
            {
                // Value exposes only the boolean; the children are reached through Children.
                return m_bValue;
            }
            set
            {
                try
                {
                    // The short forms are matched exactly and case-sensitively, so "T" is not
                    // taken as true here and goes on to Convert.ToBoolean, which rejects it.
                    if (value is string)
                    {
                        string sValue = value as string;
                        if (sValue.Equals("1") || sValue.Equals("0") || sValue.Equals("t") || sValue.Equals("f"))
                        {
                            // "1" and "t" give true; "0" and "f" give false.
                            m_bValue = sValue.Equals("1") || sValue.Equals("t") ? true : false;
                        }
                        else
                        {
                            // Convert.ToBoolean accepts "True" and "False" in any letter case; any
                            // other text throws FormatException.
                            m_bValue = Convert.ToBoolean(value);
                        }
                    }
                    else
                    {
                        // For non-strings, numbers map nonzero to true and zero to false, and null
                        // gives false.
                        m_bValue = Convert.ToBoolean(value);
                    }
                }
                catch (FormatException)
                {
                    // Only FormatException is rewrapped, and without the inner exception. Others,
                    // such as InvalidCastException for an object that cannot convert, pass through
                    // unchanged.
                    throw new Exception("String for boolean not valid, expecting \"1\",\"0\",\"t\", and \"f\" or \"True\" and \"False\"");
                }
            }
        }

        /// <summary>
        /// Validate this process value.
        /// </summary>
        public override void Validate(Control control)
        {
            // control must be a CompositeControl: the as-cast below yields null for any other
            // control, and reading Children from it then throws NullReferenceException.
            base.Validate(control);

            // Now validate our children
            foreach (Control child in (control as CompositeControl).Children.Values)
            {
                // Find and validate matching process value (if it exists)
                // NOTE: This list is going backwards so we can remove items without screwing 
                // up the for loop.
                bool bFoundMatch = false;
                // The search runs from the end and stops at the first name match. If two children
                // share a name, only the later one is checked and the earlier one is left as it
                // is.
                for (int i = Children.Count - 1; i >= 0; i--)
                {
                    ProcessValue child_pv = Children[i];
                    // Names are compared ordinally and case-sensitively.
                    if (child_pv.Name.Equals(child.Name))
                    {
                        // Validate against this control
                        child_pv.Validate(child);
                        bFoundMatch = true;

                        // Types are compared exactly, so a subclass of an accepted type counts as
                        // a mismatch.
                        Type pv_type = child_pv.GetType();
                        // If there is a type match, yay, otherwise...
                        if (child.ControlType == Control.ControlTypes.CT_BOOL)
                        {
                            // A boolean control accepts a Boolean or Composite value. Anything
                            // else is removed and marked unmatched, so the block after the loop
                            // adds a default in its place.
                            if (!(pv_type.Equals(typeof(BooleanProcessValue)) ||
                                    pv_type.Equals(typeof(CompositeProcessValue))))
                            {
                                Children.RemoveAt(i);
                                bFoundMatch = false;
                            }
                        }
                        else if (child.ControlType == Control.ControlTypes.CT_DOUBLE)
                        {
                            // A double control keeps a Double value, converts a Long or a parsable
                            // String, and otherwise removes the value and marks it unmatched.
                            if (!pv_type.Equals(typeof(DoubleProcessValue)))
                            {
                                if (pv_type.Equals(typeof(LongProcessValue)))
                                {
                                    // A long converts to double without loss for ordinary sizes: 5
                                    // becomes 5.0. bFoundMatch stays true, so the converted value
                                    // is not followed by a default.
                                    long lValue = (child_pv as LongProcessValue).LongValue;
                                    Children.RemoveAt(i);
                                    DoubleProcessValue dpv = new DoubleProcessValue();
                                    dpv.Validate(child);
                                    dpv.DoubleValue = Convert.ToDouble(lValue);
                                    Children.Add(dpv);
                                }
                                else if (pv_type.Equals(typeof(StringProcessValue)))
                                {
                                    double dValue;
                                    // NumberStyles.Any with the invariant culture reads "1,234.5"
                                    // as 1234.5, treating the comma as a thousands separator. Text
                                    // such as "abc" fails, and the control then gets a default.
                                    if (Double.TryParse((child_pv as StringProcessValue).StringValue,
                                                        NumberStyles.Any,
                                                        CultureInfo.InvariantCulture,
                                                        out dValue))
                                    {
                                        DoubleProcessValue dpv = new DoubleProcessValue();
                                        dpv.Validate(child);
                                        dpv.DoubleValue = dValue;
                                        Children.Add(dpv);
                                    }
                                    else
                                    {
                                        bFoundMatch = false;
                                    }
                                    // Add appends after index i, so i still points at the string
                                    // value when it is removed after the add.
                                    Children.RemoveAt(i);
                                }
                                else
                                {
                                    Children.RemoveAt(i);
                                    bFoundMatch = false;
                                }
                            }
                        }
                        else if (child.ControlType == Control.ControlTypes.CT_LONG)
                        {
                            if (!pv_type.Equals(typeof(LongProcessValue)))
                            {
                                if (pv_type.Equals(typeof(DoubleProcessValue)))
                                {
                                    // The double is read before its entry is removed.
                                    double dValue = (child_pv as DoubleProcessValue).DoubleValue;
                                    Children.RemoveAt(i);
                                    LongProcessValue lpv = new LongProcessValue();
                                    lpv.Validate(child);
                                    // Convert.ToInt64 rounds to the nearest whole number, with
                                    // halves going to the even one: 2.7 gives 3, 2.5 gives 2 and
                                    // 3.5 gives 4.
                                    lpv.LongValue = Convert.ToInt64(dValue);
                                    Children.Add(lpv);
                                }
                                else if (pv_type.Equals(typeof(StringProcessValue)))
                                {
                                    long lValue;
                                    // NumberStyles.Any with the invariant culture reads "1,000" as
                                    // 1000. Text such as "abc" fails, and the control then gets a
                                    // default.
                                    if (Int64.TryParse((child_pv as StringProcessValue).StringValue,
                                                                NumberStyles.Any,
                                                                CultureInfo.InvariantCulture,
                                                                out lValue))
                                    {
                                        LongProcessValue lpv = new LongProcessValue();
                                        lpv.Validate(child);
                                        lpv.LongValue = lValue;
                                        Children.Add(lpv);
                                    }
                                    else
                                    {
                                        bFoundMatch = false;
                                    }
                                    Children.RemoveAt(i);
                                }
                                else
                                {
                                    Children.RemoveAt(i);
                                    bFoundMatch = false;
                                }
                            }
                        }
                        else if (child.ControlType == Control.ControlTypes.CT_STRING)
                        {
                            // A string control converts Long, Double and StringList values to
                            // text. Any other type is removed and replaced by a default.
                            if (!pv_type.Equals(typeof(StringProcessValue)))
                            {
                                if (pv_type.Equals(typeof(LongProcessValue)))
                                {
                                    long lValue = (child_pv as LongProcessValue).LongValue;
                                    Children.RemoveAt(i);
                                    StringProcessValue spv = new StringProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = lValue.ToString();
                                    Children.Add(spv);
                                }
                                else if (pv_type.Equals(typeof(DoubleProcessValue)))
                                {
                                    double dValue = (child_pv as DoubleProcessValue).DoubleValue;
                                    Children.RemoveAt(i);
                                    StringProcessValue spv = new StringProcessValue();
                                    spv.Validate(child);
                                    // double.ToString uses the current culture, so 2.5 may become
                                    // "2,5".
                                    spv.StringValue = dValue.ToString();
                                    Children.Add(spv);
                                }
                                else if (pv_type.Equals(typeof(StringListProcessValue)))
                                {
                                    string sValue = (child_pv as StringListProcessValue).StringListValue;
                                    Children.RemoveAt(i);
                                    StringProcessValue spv = new StringProcessValue();
                                    spv.Validate(child);
                                    // The comma-separated list is carried over as one string,
                                    // unchanged.
                                    spv.StringValue = sValue;
                                    Children.Add(spv);
                                }
                                else
                                {
                                    Children.RemoveAt(i);
                                    bFoundMatch = false;
                                }
                            }
                        }
                        else if (child.ControlType == Control.ControlTypes.CT_STRING_LIST)
                        {
                            // A string-list control converts only a String value. Anything else is
                            // removed and replaced by a default.
                            if (!pv_type.Equals(typeof(StringListProcessValue)))
                            {
                                if (pv_type.Equals(typeof(StringProcessValue)))
                                {
                                    string sValue = (child_pv as StringProcessValue).StringValue;
                                    Children.RemoveAt(i);
                                    StringListProcessValue splpv = new StringListProcessValue();
                                    splpv.Validate(child);
                                    splpv.StringListValue = sValue;
                                    Children.Add(splpv);
                                }
                                else
                                {
                                    Children.RemoveAt(i);
                                    bFoundMatch = false;
                                }
                            }
                        }
                        else if (child.ControlType == Control.ControlTypes.CT_COLOR)
                        {
                            // A color control keeps a String or ColorProcessValue. Long, Double
                            // and StringList values become a StringProcessValue, not a
                            // ColorProcessValue, and any other type, such as a
                            // FullColorProcessValue, is replaced by a default ColorProcessValue.
                            if (!pv_type.Equals(typeof(StringProcessValue)) && !pv_type.Equals(typeof(ColorProcessValue)))
                            {
                                if (pv_type.Equals(typeof(LongProcessValue)))
                                {
                                    long lValue = (child_pv as LongProcessValue).LongValue;
                                    Children.RemoveAt(i);
                                    StringProcessValue spv = new StringProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = lValue.ToString();
                                    Children.Add(spv);
                                }
                                else if (pv_type.Equals(typeof(DoubleProcessValue)))
                                {
                                    double dValue = (child_pv as DoubleProcessValue).DoubleValue;
                                    Children.RemoveAt(i);
                                    StringProcessValue spv = new StringProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = dValue.ToString();
                                    Children.Add(spv);
                                }
                                else if (pv_type.Equals(typeof(StringListProcessValue)))
                                {
                                    string sValue = (child_pv as StringListProcessValue).StringListValue;
                                    Children.RemoveAt(i);
                                    StringProcessValue spv = new StringProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = sValue;
                                    Children.Add(spv);
                                }
                                else
                                {
                                    Children.RemoveAt(i);
                                    bFoundMatch = false;
                                }
                            }
                        }
                        else if (child.ControlType == Control.ControlTypes.CT_FULL_COLOR)
                        {
                            // A full-color control keeps a String or FullColorProcessValue.
                            // Numbers and lists are converted to a StringProcessValue holding
                            // their text, such as "255", rather than to a parsed color.
                            if (!pv_type.Equals(typeof(StringProcessValue)) && !pv_type.Equals(typeof(FullColorProcessValue)))
                            {
                                if (pv_type.Equals(typeof(LongProcessValue)))
                                {
                                    long lValue = (child_pv as LongProcessValue).LongValue;
                                    Children.RemoveAt(i);
                                    StringProcessValue spv = new StringProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = lValue.ToString();
                                    Children.Add(spv);
                                }
                                else if (pv_type.Equals(typeof(DoubleProcessValue)))
                                {
                                    double dValue = (child_pv as DoubleProcessValue).DoubleValue;
                                    Children.RemoveAt(i);
                                    StringProcessValue spv = new StringProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = dValue.ToString();
                                    Children.Add(spv);
                                }
                                else if (pv_type.Equals(typeof(StringListProcessValue)))
                                {
                                    string sValue = (child_pv as StringListProcessValue).StringListValue;
                                    Children.RemoveAt(i);
                                    StringProcessValue spv = new StringProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = sValue;
                                    Children.Add(spv);
                                }
                                else
                                {
                                    Children.RemoveAt(i);
                                    bFoundMatch = false;
                                }
                            }
                        }
                        else if (child.ControlType == Control.ControlTypes.CT_FILTER_TAG)
                        {
                            // A filter-tag control needs a FilterTagProcessValue. Long, Double and
                            // StringList values are carried over as the bare text, without the
                            // double dollars, which TagValue adds on read.
                            if (!pv_type.Equals(typeof(FilterTagProcessValue)))
                            {
                                if (pv_type.Equals(typeof(LongProcessValue)))
                                {
                                    long lValue = (child_pv as LongProcessValue).LongValue;
                                    Children.RemoveAt(i);
                                    FilterTagProcessValue spv = new FilterTagProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = lValue.ToString();
                                    Children.Add(spv);
                                }
                                else if (pv_type.Equals(typeof(DoubleProcessValue)))
                                {
                                    double dValue = (child_pv as DoubleProcessValue).DoubleValue;
                                    Children.RemoveAt(i);
                                    FilterTagProcessValue spv = new FilterTagProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = dValue.ToString();
                                    Children.Add(spv);
                                }
                                else if (pv_type.Equals(typeof(StringListProcessValue)))
                                {
                                    string sValue = (child_pv as StringListProcessValue).StringListValue;
                                    Children.RemoveAt(i);
                                    FilterTagProcessValue spv = new FilterTagProcessValue();
                                    spv.Validate(child);
                                    spv.StringValue = sValue;
                                    Children.Add(spv);
                                }
                                else
                                {
                                    Children.RemoveAt(i);
                                    bFoundMatch = false;
                                }
                            }
                        }
                        // Only the first match is handled. Control types with no branch above,
                        // such as CT_CUSTOM, are kept whatever the value's type.
                        break;
                    }
                }

                // If no matching process value, add in our new one
                if (!bFoundMatch)
                {
                    // Depending on our control type, create the appropriate process value
                    ProcessValue new_pv = null;
                    // The composite test comes before any ControlType test, so a composite child
                    // always gets a CompositeProcessValue. Calling Validate on that value below
                    // then fills in defaults for the nested child's own children.
                    if (child is CompositeControl)
                    {
                        new_pv = new CompositeProcessValue();
                    }
                    else if (child.ControlType == Control.ControlTypes.CT_BOOL)
                    {
                        new_pv = new BooleanProcessValue();
                    }
                    else if (child.ControlType == Control.ControlTypes.CT_DOUBLE)
                    {
                        new_pv = new DoubleProcessValue();
                    }
                    else if (child.ControlType == Control.ControlTypes.CT_LONG)
                    {
                        new_pv = new LongProcessValue();
                    }
                    else if (child.ControlType == Control.ControlTypes.CT_STRING)
                    {
                        new_pv = new StringProcessValue();
                    }
                    else if (child.ControlType == Control.ControlTypes.CT_STRING_LIST)
                    {
                        new_pv = new StringListProcessValue();
                    }
                    else if (child.ControlType == Control.ControlTypes.CT_CUSTOM)
                    {
                        // A custom control gets a string-list value.
                        new_pv = new StringListProcessValue();
                    }
                    else if (child.ControlType == Control.ControlTypes.CT_COLOR)
                    {
                        new_pv = new ColorProcessValue();
                    }
                    else if (child.ControlType == Control.ControlTypes.CT_FULL_COLOR)
                    {
                        new_pv = new FullColorProcessValue();
                    }
                    else if (child.ControlType == Control.ControlTypes.CT_FILTER_TAG)
                    {
                        new_pv = new FilterTagProcessValue();
                    }
                    // Any control type not listed above leaves new_pv null, and this call then
                    // throws NullReferenceException. Every child must be a CompositeControl or one
                    // of the listed types.
                    new_pv.Validate(child);

                    try
                    {
                        // The default goes through the new value's own Value setter and its
                        // conversion rules. For a composite value, a default of "t" becomes true.
                        new_pv.Value = child.DefaultValue;
                    }
                    catch (Exception e)
                    {
                        // A rejected default is only logged, with the value's Name and the
                        // exception message. The value is still added, keeping its constructor
                        // default.
                        AppLog.LogMsg(string.Format("CompositeProcessValue.Validate: error adding value {0} to children list, exception message follows:", 
                                                                                                                                    new_pv.Name));
                        AppLog.LogMsg(e.Message);
                    }
                    // The control's SetByCuttingSystem flag is carried over to the new value.
                    new_pv.SetByCuttingSystem = child.SetByCuttingSystem;

                    // New defaults go at the end of the collection, after any existing children.
                    Children.Add(new_pv);
                }
            }
        }

        /// <summary>
        /// Used for comparing process values to make sure they are the same type and have the 
        /// same value.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // The result starts from the base comparison; the children are examined only when
            // name, description and boolean all agree.
            bool bResult = base.Equals(obj);
            if (obj is CompositeProcessValue)
            {
                CompositeProcessValue comp = obj as CompositeProcessValue;

                if (Name.Equals(comp.Name) &&
                        Description.Equals(comp.Description))
                {
                    if (BooleanValue.Equals(comp.BooleanValue))
                    {
                        // Every child of obj must have an equal child somewhere in this
                        // collection, so order does not matter: children A, B match B, A.
                        foreach (ProcessValue child in comp.Children)
                        {
                            bool bFoundMatch = false;

                            // Find matching process value
                            foreach (ProcessValue lhs_child in Children)
                            {
                                if (child.Equals(lhs_child))
                                {
                                    bFoundMatch = true;
                                    break;
                                }
                            }

                            if (!bFoundMatch)
                            {
                                // One child of obj without an equal here is enough to make the
                                // values unequal, and the search stops.
                                bResult = false;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Overide to stop warning.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the base class alone, without the children.
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// A collection of ProcessValues.  The desient of each class does not override the Serialize 
    /// and the ToXml function so we only have one version for each collection.
    /// </summary>
    public class ProcessValueCollection : List<ProcessValue>
    {
        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public ProcessValueCollection() { }

        /// <summary>
        /// Copy constructor for legacy behavior.
        /// </summary>
        public ProcessValueCollection(ProcessValueCollection That)
        {
            // Clear has no effect on a new list. Each element is cloned, so the copy holds
            // separate objects. A null element makes pv.Clone() throw NullReferenceException,
            // whereas Clone below skips nulls.
            Clear();
            foreach (ProcessValue pv in That)
            {
                this.Add(pv.Clone());
            }
        }

        /// <summary>
        /// This function returns a deep copy of the data in this instance.  This replaces the old function
        /// which relied on MemberWiseCopy.
        /// </summary>
        public ProcessValueCollection Clone()
        {
            ProcessValueCollection clone = new ProcessValueCollection();

            foreach (ProcessValue pv in this)
            {
                // Null entries are dropped, so a list of three with one null clones to two
                // entries.
                if (pv != null)
                {
                    clone.Add(pv.Clone());
                }
            }
            return clone;
        }

        /// <summary>
        /// Legacy function ported from dictionary based object.
        /// </summary>
        public bool ContainsKey(string key)
        {
            // A linear scan comparing Name ordinally and case-sensitively; it returns on the first
            // hit.
            foreach (ProcessValue pv in this)
            {
                if (pv.Name.Equals(key))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Legacy function ported to this collection.
        /// </summary>
        public int IndexOf(string key)
        {
            // Returns the index of the first value whose Name matches, ordinally and
            // case-sensitively.
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Name.Equals(key))
                {
                    return i;
                }
            }
            // A missing name gives Count rather than -1. With three items and no match the result
            // is 3, so callers must test the index against Count.
            return this.Count;
        }

        /// <summary>
        /// Used for comparing process values to make sure they are the same type and have the 
        /// same value.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // Collections are equal when they have the same count and each item here has an equal
            // item in the other collection, in any order.
            if (obj is ProcessValueCollection)
            {
                ProcessValueCollection pvc = obj as ProcessValueCollection;

                if (pvc.Count != this.Count)
                {
                    return false;
                }

                // Loop over all items
                foreach (ProcessValue lhs_pv in this)
                {
                    // Find matching process value
                    bool bFoundMatch = false;
                    // Matching does not pair items off, so one item in pvc can match several items
                    // here. A, A, B and A, B, B therefore compare equal.
                    foreach (ProcessValue rhs_pv in pvc)
                    {
                        if (lhs_pv.Equals(rhs_pv))
                        {
                            bFoundMatch = true;
                            break;
                        }
                    }

                    // Did we get a match?
                    if (!bFoundMatch)
                    {
                        // Not a valid match, exit
                        return false;
                    }
                }
                // all items are equal
                return true;
            }
            // Anything that is not a ProcessValueCollection, including null, compares unequal.
            return false;
        }

        /// <summary>
        /// Overide to stop warning.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the base class alone, without the items.
            return base.GetHashCode();
        }
    }
}
