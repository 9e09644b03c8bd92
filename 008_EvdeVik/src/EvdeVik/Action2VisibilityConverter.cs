/*
 * Turns an action type into a Visibility for bindings, picking the test from a string converter
 * parameter; the conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EvdeVik.Cutting;

namespace EvdeVik
{
    /// <summary>
    /// Displays different visibility for different action 
    /// 
    /// </summary>
    class Action2VisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String param = (String)parameter;

            // Unboxing requires an ActionEnum.Types value; a null value throws here, before any
            // parameter is checked.
            ActionEnum.Types  type = (ActionEnum.Types)value;
            switch (param)
            {
                case "action_path":
                    return (type == ActionEnum.Types.CUT_PATH) ? Visibility.Visible : Visibility.Collapsed;

                case "action_color":
                    return (type == ActionEnum.Types.FOIL_COLOR) ? Visibility.Visible : Visibility.Collapsed;

                case "action_unspecified":
                    return (type == ActionEnum.Types.UNSPECIFIED) ? Visibility.Visible : Visibility.Collapsed;
                // Inverse of the key above: visible for every type except UNSPECIFIED.
                case "action_unspecified_inverted":
                    return (type == ActionEnum.Types.UNSPECIFIED) ? Visibility.Collapsed : Visibility.Visible;

                default:
                    break;
            }



            // A null or unrecognised parameter lands here, so the element stays collapsed.
            return Visibility.Collapsed;

        }

        /// <summary>
        /// Binding back is not supported, so only one-way or one-time bindings can use this
        /// converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
