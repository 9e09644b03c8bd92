using System;
using System.Globalization;
using System.Windows.Data;

namespace EvdeVik.RemoteCommunication
{
    /// <summary>
    /// Converter for styling purposes to allow the UI to check to see if the queue is unavailable.
    /// </summary>
    public class TypeMatchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is true only for strict subclasses of the Type passed as parameter. The exact
            // type itself gives false.
            return value.GetType().IsSubclassOf((Type)parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
