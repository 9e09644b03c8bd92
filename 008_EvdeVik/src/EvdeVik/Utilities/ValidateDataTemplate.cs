/*
 * Shows a target when the bound value is non-null and hides it otherwise; Hidden keeps the
 * target's layout space.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace EvdeVik.Utilities {
    class ValidateDataTemplate : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if(value == null )
                return Visibility.Hidden;
            
            return Visibility.Visible;
        }

        /// <summary>
        /// One-way only: binding back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
