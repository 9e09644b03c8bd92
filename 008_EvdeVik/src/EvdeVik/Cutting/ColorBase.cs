/*
 * Represents a colour either as a named colour with a list of tint values, or as four numeric
 * channels read as RGB or CMYK according to Type. In RGB mode, channels one to three hold
 * fractions from 0 to 1. In CMYK mode, the four channels hold percentages from 0 to 100. The R/G/B
 * and C/M/Y/K accessors convert on the fly when the requested model differs from Type, always with
 * K of 0 on the RGB-to-CMYK side. Display properties reduce the colour to a packed value with red
 * in the low byte and build a cached brush from it. Only the channel setters clear that brush.
 */
using EvdeVik.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using EvdeVik.Utilities.Serialization;
using System.ComponentModel;

namespace EvdeVik.Cutting
{
    public class ColorBase : INotifyPropertyChanged
    {
#region COLOR MEMBER DATA
        public enum ColorType { RGB = 0, CMYK = 1 }
        private ColorType _Type = ColorType.CMYK;
        private string _Name = "";
        /// <summary>
        /// Read and written only through indexes 0 to 3, so the collection must hold at least four
        /// slots.
        /// </summary>
        private XmlDoubleCollection _Channels = new XmlDoubleCollection(4);
        /// <summary>
        /// Each value is a tint level. The name constructor seeds 1.0, and Has can merge further
        /// values in.
        /// </summary>
        private List<double> _Tint = new List<double>();

        [SerializeMember(false)]
        private SolidColorBrush _colorbrush = null;

        public ColorBase.ColorType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public XmlDoubleCollection Channels
        {
            get { return _Channels; }
            set { _Channels = value; }
        }
        public List<double> Tint
        {
            get { return _Tint; }
            set { _Tint = value; }
        }

#endregion // END COLOR MEMBER DATA

#region COLOR CONSTRUCTORS
        public ColorBase()
        {
        }
        /// <summary>
        /// Copies the raw channel values whatever the Type. Tint is the source's own list, so tints
        /// added later through either object show up in both.
        /// </summary>
        public ColorBase(ColorBase from)
        {
            _Type = from.Type;
            _Name = from.Name;
            _Channels[0] = from.Channel1;
            _Channels[1] = from.Channel2;
            _Channels[2] = from.Channel3;
            _Channels[3] = from.Channel4;
            _Tint = from.Tint;
        }
        public ColorBase(Byte r, Byte g, Byte b)
        {
            // Type must be set before FromRGB. The default Type is CMYK, and with it the bytes
            // would be converted to percentages.
            Type = ColorType.RGB;
            FromRGB(r, g, b);
        }
        public ColorBase(double c, double m, double y, double k)
        {
            Type = ColorType.CMYK;
            FromCMYK(c, m, y, k);
        }
        /// <summary>
        /// Channels stay at their defaults. A non-empty name makes IsNamed true, and equality then
        /// looks only at the name.
        /// </summary>
        public ColorBase(string name)
        {
            Name = name;
            _Tint.Clear();
            _Tint.Add(1.0); // 100% is the default.
        }
        public ColorBase(uint color, ColorType type)
        {
            // Type is set first, so the packed value is stored as bytes in RGB mode or converted
            // to percentages in CMYK mode.
            Type = type;
            FromCOLORREF(color);
        }
#endregion /*COLOR CONSTRUCTORS*/

#region COLOR EQUALITY OPERATORS
        /// <summary>
        /// Named colours match on Name alone. Unnamed ones match on Type and on the four stored
        /// channels within ColorHelper's tolerance. Colours of different Type never match, since
        /// the raw numbers are compared without converting between RGB and CMYK.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this.GetType() != obj.GetType())
                return false;

            ColorBase cath = (obj as ColorBase);
            if (cath != null)
            {
                if (IsNamed)
                {
                    if (!cath.IsNamed)
                        return false;
                    if (this.Name != cath.Name)
                        return false;
                }
                else
                {
                    if (cath.IsNamed)
                        return false;
                    if (Type != cath.Type)
                        return false;
                    if (!AreChannelsEqual(Channel1, cath.Channel1))
                        return false;
                    if (!AreChannelsEqual(Channel2, cath.Channel2))
                        return false;
                    if (!AreChannelsEqual(Channel3, cath.Channel3))
                        return false;
                    if (!AreChannelsEqual(Channel4, cath.Channel4))
                        return false;
                    // We currently don't compare Tints.
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// When the colours are equal and bUpdate is set, the other colour's tint values not yet
        /// present are appended. Example: {1.0} merged with {1.0, 0.5} gives {1.0, 0.5}. Contains
        /// matches doubles exactly.
        /// </summary>
        public bool Has(object obj, bool bUpdate)
        {
            bool bRetVal = Equals(obj);
            if (bUpdate && bRetVal)
            {
                if (this.GetType() != obj.GetType())
                    return false;

                ColorBase col = (obj as ColorBase);
                if (col != null)
                {
                    foreach (double value in col.Tint)
                    {
                        if (!Tint.Contains(value))
                            Tint.Add(value);
                    }
                }
            }
            return bRetVal;
        }
        public bool AreChannelsEqual(double d1, double d2)
        {
            return ColorHelper.AreDoublesEqual(d1, d2);
        }
        /// <summary>
        /// Formats the value rounded to one decimal with "000" appended, and compares that with the
        /// value rounded to four decimals. Example: 12.3 gives "12.3000" both ways and passes;
        /// 12.34 gives "12.3000" against "12.3400" and fails.
        /// </summary>
        public bool CheckPrecision(double dValue)
        {
            string strValue    = String.Format("{0:0.0}000", dValue);
            string strActual   = String.Format("{0:0.0000}", dValue);
            if (strValue != strActual)
                return false;
            return true;
        }
        /// <summary>
        /// Named colours pass without a check. In RGB mode the channels are fractions, so 128/255
        /// (0.50196) already fails.
        /// </summary>
        public bool CheckPrecision()
        {
            if (IsNamed)
                return true;
            if (!CheckPrecision(Channel1)) return false;
            if (!CheckPrecision(Channel2)) return false;
            if (!CheckPrecision(Channel3)) return false;
            if (!CheckPrecision(Channel4)) return false;
            return true;
        }
#endregion /*COLOR EQUALITY OPERATORS*/

#region COLOR ACCESSORS

        public bool IsNamed
        {
            get { return Name.Length != 0; }
        }
        public bool IsRGB
        {
            get { return Type == ColorType.RGB; }
        }
        public bool IsCMYK
        {
            get { return Type == ColorType.CMYK; }
        }
        public String DisplayText
        {
            get { return ToString(); }
        }
        public String DisplayCText
        {
            // Named colours show the name here. Otherwise C is shown, which in RGB mode is
            // converted from the bytes.
            get { return IsNamed ? Name : String.Format("C: {0,5:0.0}", C); }
        }
        public String DisplayMText
        {
            get { return IsCMYK ? String.Format ("M: {0,5:0.0}", M) : "";  }
        }
        public String DisplayYText
        {
            get { return IsCMYK ? String.Format("Y: {0,5:0.0}", Y) : "";  }
        }
        public String DisplayKText
        {
            get { return IsCMYK ? String.Format("K: {0,5:0.0}", K) : "";  }
        }
        public UInt32 DisplayColor
        {
            get { return CalcDisplayColor(); }
        }
        public String DisplayColorText
        {
            // Splits the packed display value back into red, green and blue bytes, shown as
            // "r,g,b".
            get { var c = DisplayColor; var r = LOBYTE(c); var g = LOBYTE((UInt16)(c >> 8)); var b = LOBYTE(c >> 16); return String.Format("{0,0},{1,0},{2,0}", r, g, b); }
        }
        /// <summary>
        /// Built once from DisplayColor and then reused until a channel setter clears it.
        /// </summary>
        public System.Windows.Media.Brush DisplayColorBrush
        {
            get 
            {
                if (this._colorbrush == null)
                {
                    byte r, g, b;
                    ToRGB(DisplayColor, out r, out g, out b);
                    System.Windows.Media.Color clr = System.Windows.Media.Color.FromRgb(r, g, b);
                    this._colorbrush = new SolidColorBrush(clr);
                }
                return this._colorbrush;
            }
        }

        /// <summary>
        /// Each channel setter drops the cached brush and announces DisplayColorBrush, so bound
        /// swatches rebuild from the new value.
        /// </summary>
        public double Channel1
        {
            get { return _Channels[0];  }
            set 
            {
                _Channels[0] = value; 
                _colorbrush = null;
                OnPropertyChanged("DisplayColorBrush");
            }
        }
        public double Channel2
        {
            get { return _Channels[1];  }
            set 
            {
                _Channels[1] = value; 
                _colorbrush = null;
                OnPropertyChanged("DisplayColorBrush");
            }      
        }
        public double Channel3
        {
            get { return _Channels[2]; }
            set 
            {
                _Channels[2] = value; 
                _colorbrush = null;
                OnPropertyChanged("DisplayColorBrush");
            }
            }
        public double Channel4
        {
            get { return _Channels[3];  }
            set
            {
                _Channels[3] = value;
                _colorbrush = null;
                OnPropertyChanged("DisplayColorBrush");
            }
            }

        // Returns the r channel in RGB mode.  In CMYK mode, returns the red value converted from the CMYK channels.
        public Byte R
        {
            get  { 
                if (IsCMYK) {
                   Byte r, g, b;
                   ToRGB(C, M, Y, K, out r, out g, out b);
                   return r;
                }
                // Truncates rather than rounds. Example: 0.5 × 255 gives 127.
                return (Byte)(Channel1 * 255);
            }
            // In CMYK mode, all four percentages are rebuilt from the new red and the current
            // green and blue, which sets K to 0. In RGB mode the byte is stored as a fraction, for
            // example 200 becomes 200/255 ≈ 0.784.
            set {
                if (IsCMYK)
                {
                    double c, m, y, k;
                    ToCMYK(value, G, B, out c, out m, out y, out k);
                    C = c;  M = m;  Y = y;  K = k;
                }
                else {
                  Channel1 = (Math.Max((byte)0, Math.Min(((Byte)255), value))) / 255.0;
                }
            }  
        }
        public Byte G
        {
            get
            {
                if (IsCMYK)
                {
                    Byte r, g, b;
                    ToRGB(C, M, Y, K, out r, out g, out b);
                    return g;
                }
                return (Byte)(Channel2 * 255);
            }
            set
            {
                if (IsCMYK)
                {
                    double c, m, y, k;
                    ToCMYK(R, value, B, out c, out m, out y, out k);
                    C = c;  M = m;  Y = y;  K = k;
                }
                else
                    Channel2 = (Math.Max((byte)0, Math.Min(((Byte)255), value))) / 255.0;
            }
        }
        public Byte B
        {
            get
            {
                if (IsCMYK)
                {
                    Byte r, g, b;
                    ToRGB(C, M, Y, K, out r, out g, out b);
                    return b;
                }
                return (Byte)(Channel3 * 255);
            }
            set
            {
                if (IsCMYK)
                {
                    double c, m, y, k;
                    ToCMYK(R, G,  value, out c, out m, out y, out k);
                    C = c;  M = m;  Y = y;  K = k;
                }
                else
                    Channel3 = (Math.Max((byte)0, Math.Min(((Byte)255), value)))  / 255.0;
            }
        }
        public double C
        {
            get { 
                if (IsRGB) {
                   double c, m, y, k;
                   ToCMYK(R, G, B, out c, out m, out y, out k);
                   return c;
                }
                return Channel1; 
            }
            // In RGB mode, M, Y and K are themselves derived from the bytes, with K of 0, and the
            // result is written back through R, G and B. In CMYK mode the value is clamped to 0 to
            // 100.
            set { 
                if (IsRGB) {
                    Byte r, g, b;
                    ToRGB(value, M, Y, K, out r, out g, out b);
                    R = r;  G = g;  B = b;
                }
                else
                    Channel1 = Math.Max(0, Math.Min(value, 100));
            }      
        }
        public double M
        {
            get {
                if (IsRGB)
                {
                    double c, m, y, k;
                    ToCMYK(R, G, B, out c, out m, out y, out k);
                    return m;
                }
                return Channel2;
            }
            set {
                if (IsRGB)
                {
                    Byte r, g, b;
                    ToRGB(C, value, Y, K, out r, out g, out b);
                    R = r; G = g; B = b;
                }
                else
                    Channel2 = Math.Max(0, Math.Min(value, 100));
            }      
        }
        public double Y
        {
            get { 
                if (IsRGB)
                {
                    double c, m, y, k;
                    ToCMYK(R, G, B, out c, out m, out y, out k);
                    return y;
                }
                return Channel3;
            }
            set {
                if (IsRGB)
                {
                    Byte r, g, b;
                    ToRGB(C , M, value, K, out r, out g, out b);
                    R = r; G = g; B = b;
                }
                else
                    Channel3 = Math.Max(0, Math.Min(value, 100));
            }      
        }
        public double K
        {
            get { 
                if (IsRGB) {
                    double c, m, y, k;
                    ToCMYK(R, G, B, out c, out m, out y, out k);
                    return k;
                }
                return Channel4;
            }
            set {
                if (IsRGB) {
                    Byte r, g, b;
                    ToRGB(C , M, Y, value, out r, out g, out b);
                    R = r;  G = g;  B = b;
                }
                else
                    Channel4 = Math.Max(0, Math.Min(value, 100));
             }
        }

        public ColorBase Clone
        {
            // The index initializer writes into the new object's own channel slots. Tint is
            // assigned the same list instance as this one.
            get { return new ColorBase() 
            { Type = this.Type, 
              Name = this.Name, 
              Channels = { [0] = Channel1, [1] = Channel2, [2] = Channel3, [3] = Channel4 }, 
              Tint = Tint };
            }
        }
        /// <summary>
        /// CalcDisplayColor will convert the RGB or CMYK color to a COLORREF version of the same value
        /// and return it to the caller.  CMYK colors are converted with a simple device-independent formula.
        /// </summary>
        /// <returns>A COLORREF value that best displays the internal color value.  Use ToRGB(COLORREF, byte*, byte*, byte*) to actually extract the RGB values.</returns>
        public uint CalcDisplayColor()
        {
            if (this.IsRGB)
                return ToCOLORREF(R, G, B);
            else
                return ToCOLORREF(C, M, Y, K);
        }


        /// <summary>
        /// Named colours print the name. CMYK prints one-decimal percentages, and RGB prints the
        /// bytes with an [RGB] suffix.
        /// </summary>
        public override String ToString()
        {
            if (IsNamed)
                return String.Format("{0}", Name);
            if (IsCMYK)
                return String.Format("( C: {0:0.0}, M: {1:0.0}, Y: {2:0.0}, K: {3:0.0} )", C, M, Y, K);
            else
                return String.Format("({0:0} , {1:0} , {2:0}) [RGB]", R, G, B);
        }
#endregion /*COLOR ACCESSORS*/

#region CONVERSION FUNCTIONS
        public byte LOBYTE(uint value)
        {
            return (byte)(value & 0xFF);
        }
        /// <summary>
        /// Scales the percentages to 0 to 255 and subtracts both the channel and black from 255,
        /// flooring at 0 before truncating. Example: C=100, M=0, Y=0, K=20 gives r = max(0, 0 − 51)
        /// = 0 and g = b = 255 − 51 = 204.
        /// </summary>
        public void ToRGB(double c, double m, double y, double k, out byte r, out byte g, out byte b)
        {
            c *= 2.55;
            m *= 2.55;
            y *= 2.55;
            k *= 2.55;

            double ninetyfive = (255.0 - c);
            double fifty      = (255.0 - m);
            double thirtyfive = (255.0 - y);

            r = (Byte)Math.Max(0.0, (ninetyfive - k));
            g = (Byte)Math.Max(0.0, (fifty - k));
            b = (Byte)Math.Max(0.0, (thirtyfive - k));
        }
        /// <summary>
        /// Takes red from bits 0 to 7, green from bits 8 to 15 and blue from bits 16 to 23.
        /// Example: 0x00336699 yields r=0x99, g=0x66, b=0x33.
        /// </summary>
        public void ToRGB (uint colorref, out byte r, out byte g, out byte b)
        {
            r = LOBYTE(colorref);
            g = LOBYTE((UInt16)(colorref >> 8));
            b = LOBYTE(colorref >> 16);
        }
        /// <summary>
        /// Each percentage is the byte's distance from 255, and black is always 0. Example: (255,
        /// 0, 128) gives C=0, M=100, Y≈49.8.
        /// </summary>
        public void ToCMYK(Byte r, Byte g, Byte b, out double c, out double m, out double y, out double k)
        {
            c = ((255.0 - r) /  255.0) * 100.0;
            m = ((255.0 - g) /  255.0) * 100.0;
            y = ((255.0 - b) /  255.0) * 100.0;
            k = 0.0;
        }
        public void ToCMYK(uint colorref, out double c, out double m, out double y, out double k)
        {
            var r = LOBYTE(colorref);
            var g = LOBYTE((UInt16)(colorref >> 8));
            var b = LOBYTE(colorref >> 16);
            ToCMYK(r, g, b, out c, out m, out y, out k);
        }
        /// <summary>
        /// The inverse of the unpacking above, with the top byte left at zero.
        /// </summary>
        public uint ToCOLORREF(Byte r, Byte g, Byte b)
        {
            return r + (((uint)(g)) << 8) + (((uint)(b)) << 16);
        }
        public uint ToCOLORREF(double c, double m, double y, double k)
        {
            Byte r, g, b;
            ToRGB(c, m, y, k, out r, out g, out b);
            return ToCOLORREF(r, g, b);
        }
        /// <summary>
        /// Keeps the current Type. In CMYK mode the bytes become percentages with K of 0.
        /// </summary>
        public void FromRGB(Byte r, Byte g, Byte b)
        {
            if (IsRGB) {
                R = r; G = g; B = b;
                return;
            }
            double c, m, y, k;
            ToCMYK(r, g, b, out c, out m, out y, out k);
            C = c;  M = m;  Y = y;  K = k;
        }
        public void FromCOLORREF(uint colorref)
        {
            var r = LOBYTE(colorref);
            var g = LOBYTE((UInt16)(colorref >> 8));
            var b = LOBYTE(colorref >> 16);
            FromRGB(r, g, b);
        }
        /// <summary>
        /// Keeps the current Type. In RGB mode the percentages are turned into bytes with the
        /// subtractive formula above.
        /// </summary>
        public void FromCMYK(double c, double m, double y, double k)
        {
            if (IsCMYK) {
               C = c;  M = m;  Y = y;  K = k;
               return;
            }
            Byte r, g, b;
            ToRGB(c, m, y, k, out r, out g, out b);
            R = r; G = g; B = b;
        }
        /// <summary>
        /// C, M, Y and K must be read before Type changes, because afterwards they would be
        /// computed from the RGB channels. Channel4 is zeroed since RGB mode uses only three
        /// channels.
        /// </summary>
        public void ConvertToRGB()
        {
            if (IsRGB)
                return;
            byte r, g, b;
            ToRGB(C, M, Y, K, out r, out g, out b);
            Type = ColorType.RGB;
            Channel4 = 0;
            R = r;
            G = g;
            B = b;
        }
        /// <summary>
        /// The bytes are read while still in RGB mode, then Type switches and the percentages are
        /// stored through the clamping setters, with K written as 0.
        /// </summary>
        public void ConvertToCMYK()
        {
             if (IsCMYK)
                 return;
            double c, m, y, k;
            ToCMYK(R, G, B, out c, out m, out y, out k);
            Type = ColorType.CMYK;
            C = c;
            M = m;
            Y = y;
            K = k;
        }
#endregion /*COLOR CONVERSION FUNCTIONS*/


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(String propName)
        {

            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion 
    }
}
