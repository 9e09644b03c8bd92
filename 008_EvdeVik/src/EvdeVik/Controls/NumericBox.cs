using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace EvdeVik.Controls
{
    /// <summary>
    /// A text box for one number: Value and the text follow each other; text that is no number
    /// leaves Value as it was.
    /// </summary>
    public class NumericBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericBox),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((NumericBox)d).Text = ((double)e.NewValue).ToString(CultureInfo.CurrentCulture)));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public NumericBox()
        {
            Text = "0";
            TextChanged += (s, e) =>
            {
                double d;
                if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out d) && d != Value)
                    Value = d;
            };
        }
    }
}
