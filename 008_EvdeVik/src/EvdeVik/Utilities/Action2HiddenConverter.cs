/*
 * Maps an action type to a WPF Visibility, with the converter parameter choosing which action a
 * bound element stands for.
 */
using EvdeVik.Cutting;
using System;
using System.Windows;
using System.Windows.Data;

namespace EvdeVik.Utilities {
    class Action2HiddenConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The parameter must be a string and the value an ActionEnum.Types, or these casts
            // throw.
            string param  = (string)parameter;
            ActionEnum.Types actionType = (ActionEnum.Types)value;

            switch (param) {
                // Example: with "action_path" and CUT_PATH the result is Visible; any other type
                // gives Hidden, which keeps the element's layout space.
                case "action_path":
                    return actionType == ActionEnum.Types.CUT_PATH ? Visibility.Visible : Visibility.Hidden;
                case "action_color":
                    return actionType == ActionEnum.Types.FOIL_COLOR ?
                        Visibility.Visible : Visibility.Hidden;
                case "action_unspecified":
                    return actionType == ActionEnum.Types.UNSPECIFIED ?
                        Visibility.Visible : Visibility.Hidden;
                case "action_unspecified_inverted":
                    return actionType == ActionEnum.Types.UNSPECIFIED ?
                        Visibility.Hidden : Visibility.Visible;
                // An unrecognised parameter collapses the element whatever the action type is.
                default:
                    break;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// One-way only: binding back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }

    }
}
