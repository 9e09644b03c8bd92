/*
 * Yields a bool for a bound ColorAction, true only when the assignment is Enabled and the flag
 * named by the parameter is set on its Action.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using EvdeVik.Cutting;

namespace EvdeVik
{
    class TwoConditionEnable : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var assign = value as ColorAction;

            if (assign == null) return false;
            if (assign.Action == null) return false;

            var enabled = assign.Enabled;
            // Parameters other than "startpoint" and "transformoutline", including null, give
            // false, as do a non-ColorAction value and a missing Action.
            switch ((parameter as string))
            {
                case "startpoint": return enabled ? assign.Action.AdjustStartPoint : false;
                case "transformoutline": return enabled ? assign.Action.Outline : false;

                default: return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
