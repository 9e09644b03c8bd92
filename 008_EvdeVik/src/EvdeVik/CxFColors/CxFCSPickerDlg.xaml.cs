using System.Windows;
using EvdeVik.Utilities;

namespace EvdeVik.DlgWindows
{
    /// <summary>
    /// Asks which colour space of a CxF file to import: a message and one radio button per space;
    /// m_nCxFColorSpace holds the code of the checked one (0 Lab, 1 Fogra, 2 CMYK, 3 RGB).
    /// </summary>
    public partial class CxFCSPickerDlg : Window
    {
        public int m_nCxFColorSpace;

        public CxFCSPickerDlg(string szTitle)
        {
            InitializeComponent();

            Title = szTitle;
            OK_btn.Content = Translator.Translate(Properties.Resources._ok);
            Cancel_btn.Content = Translator.Translate(Properties.Resources._cancel);
        }

        private void ColorSpaces_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == LAB_rd) m_nCxFColorSpace = 0;
            else if (sender == LAB_FOGRA_rd) m_nCxFColorSpace = 1;
            else if (sender == CMYK_rd) m_nCxFColorSpace = 2;
            else if (sender == RGB_rd) m_nCxFColorSpace = 3;
        }

        private void on_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
