/*
 * Turns a selection flag into a foreground brush for data binding: it picks black or white to
 * contrast with the background color of each state (light blue when selected, white otherwise).
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace EvdeVik
{
    internal class Selected2Foreground : IValueConverter   //just to host this converter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Nullable<bool> is_Selected = value as Nullable<bool>;
            if (is_Selected.Value)
            {
                // Selected case: brightness of (193,210,238) is 208.109, nearer 255 than 0, so
                // black.
                return new SolidColorBrush(GetContrastColorBW(Color.FromArgb(255, 193, 210, 238)));

            }
            else
            {
                return new SolidColorBrush(GetContrastColorBW(Colors.White));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; converting a brush back to a flag is not supported.
            throw new NotSupportedException();
        }


        /// <summary>
        /// High contrast returner
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private Color GetContrastColorBW(Color color)
        {
            // Weighted luminance in thousandths (0.299, 0.587, 0.114), giving 0 to 255.
            double brightness = ((double)color.R * 299 + (double)color.G * 587 + (double)color.B * 114) / 1000;
            // Black when brightness exceeds 127.5; exactly 127.5 gives white.
            return Math.Abs(brightness) > Math.Abs(brightness - 255) ? Colors.Black : Colors.White;
        }
    }

}
