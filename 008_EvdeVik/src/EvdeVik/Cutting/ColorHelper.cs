using System;

namespace EvdeVik.Cutting
{
    public static class ColorHelper
    {
        /// <summary>
        /// Colour channels and cut amounts count as equal within 0.0001, well under their smallest
        /// step (0.1 % for CMYK, 1/255 for RGB fractions, 0.001 for smoothing).
        /// </summary>
        public static bool AreDoublesEqual(double d1, double d2)
        {
            return Math.Abs(d1 - d2) < 0.0001;
        }
    }
}
