/*
 * Converts lengths between metres, centimetres, millimetres, inches, feet and points, using 2.54
 * cm per inch and 72 points per inch. Compound conversions are chained through the simpler ones.
 * It also formats byte counts and snaps values to a grid interval.
 */
using System;

namespace EvdeVik.Utilities
{
    class Conversion
    {
        public static double in2cm(double val) { return val * 2.54; }
        public static double mm2cm(double val) { return val / 10.00; }
        public static double m2cm(double val) { return val * 100.00; }

        public static double cm2in(double val) { return val / 2.54; }
        public static double cm2mm(double val) { return val * 10.00; }
        public static double cm2m(double val) { return val / 100.00; }

        /// <summary>
        /// Chained through centimetres: mm2in(25.4) gives 2.54 cm, then 1 inch.
        /// </summary>
        public static double mm2in(double val) { return cm2in(mm2cm(val)); }
        public static double in2mm(double val) { return cm2mm(in2cm(val)); }

        public static double m2in(double val) { return cm2in(m2cm(val)); }
        public static double in2m(double val) { return cm2m(in2cm(val)); }

        public static double m2mm(double val) { return cm2mm(m2cm(val)); }
        public static double mm2m(double val) { return cm2m(mm2cm(val)); }


        // non metric conversions
        public static double in2pt(double val) { return val * 72.00; }
        public static double pt2in(double val) { return val / 72.00; }

        public static double cm2pt(double val) { return in2pt(cm2in(val)); }
        public static double pt2cm(double val) { return in2cm(pt2in(val)); }

        public static double mm2pt(double val) { return in2pt(mm2in(val)); }
        public static double pt2mm(double val) { return in2mm(pt2in(val)); }

        /// <summary>
        /// Feet go through inches: ft2pt(1) is 12 inches, or 864 points.
        /// </summary>
        public static double ft2pt(double val) { return in2pt(val * 12); }
        public static double pt2m(double val) { return pt2cm(val) / 100.00; }
        public static double pt2ft(double val) { return pt2in(val) / 12.00; }

        public static string FormatSize(UInt64 size) { return FormatSize((Int64)size); }
        /// <summary>
        /// The unit is picked by size: 1536 bytes gives "1.50 KB". Between 1000 and 1024 MB, gb is
        /// still below 1 and the MB test fails, so the value falls to KB. Negative sizes also show
        /// as KB.
        /// </summary>
        public static string FormatSize(Int64 size)
        {
            double kb = size / 1024.0;
            double mb = kb / 1024;
            double gb = mb / 1024;

            if (gb >= 1)
                return string.Format("{0:F2} GB", gb);
            else if (mb >= 1 && mb < 1000)
                return string.Format("{0:F2} MB", mb);
            else
                return string.Format("{0:F2} KB", kb);

        }
        public static string CreateFileProgressMessage(UInt64 transfered, UInt64 total)
        {
            return "Copied " + FormatSize(transfered) + " of " + FormatSize(total);
        }


        /// <summary>
        /// The int cast truncates toward zero: (7.3, 2) gives 6, but (-7.3, 2) gives -6.
        /// </summary>
        static double FloorToInterval(double value, double ginterval)
        { return (int)(value / ginterval) * ginterval; }
        /// <summary>
        /// Adding a whole interval means an exact multiple moves up: (6, 2) gives 8, and (6.5, 2)
        /// also gives 8.
        /// </summary>
        static double CeilToInterval(double value, double ginterval)
        { value += ginterval; return FloorToInterval(value, ginterval); }
        /// <summary>
        /// Half an interval is added before flooring: (6.9, 2) gives 6 and (7, 2) gives 8.
        /// </summary>
        static double RoundToInterval(double value, double ginterval)
        { value += ginterval / 2.00; return FloorToInterval(value, ginterval); }

    }

}
