/*
 * Shows the bound element only when the bound value is null and otherwise hides it while keeping
 * its layout space; converting back always throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Brarenix.ClipArtViewer
{
    class InverseNullVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
