using System.Windows;
using System.Windows.Controls;
using EvdeVik.Utilities;

namespace EvdeVik.DlgWindows
{
    /// <summary>
    /// Asks which colour space of a CxF file to import: a message and one radio button per space;
    /// m_nCxFColorSpace holds the code of the checked one (0 Lab, 1 Fogra, 2 CMYK, 3 RGB).
    /// </summary>
    public class CxFCSPickerDlg : Window
    {
        public TextBlock text_message = new TextBlock { Margin = new Thickness(0, 0, 0, 10), TextWrapping = TextWrapping.Wrap, MaxWidth = 400 };
        public RadioButton LAB_rd = new RadioButton { Content = "Lab" };
        public RadioButton LAB_FOGRA_rd = new RadioButton { Content = "Lab (Fogra)" };
        public RadioButton CMYK_rd = new RadioButton { Content = "CMYK" };
        public RadioButton RGB_rd = new RadioButton { Content = "RGB" };
        public StackPanel ColorSpacesGrp = new StackPanel { Margin = new Thickness(0, 0, 0, 10) };
        public int m_nCxFColorSpace;

        public CxFCSPickerDlg(string szTitle)
        {
            Title = szTitle;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            RadioButton[] radios = { LAB_rd, LAB_FOGRA_rd, CMYK_rd, RGB_rd };
            for (int i = 0; i < radios.Length; i++)
            {
                int code = i;
                radios[i].Checked += (s, e) => m_nCxFColorSpace = code;
                ColorSpacesGrp.Children.Add(radios[i]);
            }

            var ok = new Button { Content = Translator.Translate(EvdeVik.Properties.Resources._ok), MinWidth = 75, Margin = new Thickness(0, 0, 10, 0), IsDefault = true };
            ok.Click += (s, e) => DialogResult = true;
            var cancel = new Button { Content = Translator.Translate(EvdeVik.Properties.Resources._cancel), MinWidth = 75, IsCancel = true };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            var root = new StackPanel { Margin = new Thickness(10) };
            root.Children.Add(text_message);
            root.Children.Add(ColorSpacesGrp);
            root.Children.Add(buttons);
            Content = root;
        }
    }
}
