/*
 * Modal dialog that lets the user pick a colour space and whether to export only selected rows or
 * all rows, given per-space counts of all and selected rows. The constructor leaves CMYK and RGB
 * disabled and enables LAB only when it has rows. Checking a colour space resets the row choices
 * from that space's counts, then OK is enabled when either row choice is available. After
 * DialogResult is true, callers read m_nColorSpace and m_nRowsSelection.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using EvdeVik.Utilities;
using EvdeVik.Properties;

namespace EvdeVik.Forms
{
    public partial class ExportCxFColorsDialog : Window
    {
        /// <summary>
        /// Default results, kept until a colour space or row choice is checked.
        /// </summary>
        public int m_nColorSpace { get; private set; } = (int)CxFColors.CxFColorObject.ColorSpace.LAB;
        public int m_nRowsSelection { get; private set; } = (int)Export_Selection_Type.Export_All;
        private int m_nCMYK_all, m_nCMYK_sel;
        private int m_nRGB_all, m_nRGB_sel;
        private int m_nLAB_all, m_nLAB_sel;
        
        public ExportCxFColorsDialog(int nCMYK_all, int nCMYK_sel, int nRGB_all, int nRGB_sel, int nLAB_all, int nLAB_sel)
        {
            InitializeComponent();

            Title = Translator.Translate(Properties.Resources.export_CXF_colors);
            ExportSelected_rd.Content = Translator.Translate(Properties.Resources.export_Selected);
            ExportAll_rd.Content      = Translator.Translate(Properties.Resources.export_All);
            OK_btn.Content            = Translator.Translate(Properties.Resources._ok);
            Cancel_btn.Content        = Translator.Translate(Properties.Resources._cancel);

            this.m_nCMYK_all = nCMYK_all;
            this.m_nCMYK_sel = nCMYK_sel;
            this.m_nRGB_all = nRGB_all;
            this.m_nRGB_sel = nRGB_sel;
            this.m_nLAB_all = nLAB_all;
            this.m_nLAB_sel = nLAB_sel;

            // Row choices and OK stay off until a colour space is checked, so OK cannot be pressed
            // before a space's counts are applied.
            ExportSelected_rd.IsEnabled = false;
            ExportAll_rd.IsEnabled = false;
            OK_btn.IsEnabled = false;

            CMYK_rd.IsEnabled = false;
            RGB_rd.IsEnabled = false;
            LAB_rd.IsEnabled = (m_nLAB_all > 0);
        }

        /// <summary>
        /// Prefers "selected" when the space has selected rows, else "all" when it has any rows;
        /// e.g. sel 0, all 5 checks and enables only "all"; sel 0, all 0 leaves both unchecked and
        /// disabled, and m_nRowsSelection falls back to Export_All.
        /// </summary>
        private void EnableRowSeletor(int nSel, int nAll)
        {
            ExportSelected_rd.IsChecked = (nSel > 0);
            ExportAll_rd.IsChecked = !ExportSelected_rd.IsChecked.Value && (nAll > 0);
            ExportSelected_rd.IsEnabled = (nSel > 0);
            ExportAll_rd.IsEnabled = (nAll > 0);
            m_nRowsSelection = ExportSelected_rd.IsChecked.Value ? (int)Export_Selection_Type.Export_Selection : (int)Export_Selection_Type.Export_All;
        }

        private void ColorSpaces_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            RadioButton rb = sender as RadioButton;

            if (rb == CMYK_rd) { m_nColorSpace = (int)CxFColors.CxFColorObject.ColorSpace.CMYK; EnableRowSeletor(m_nCMYK_sel, m_nCMYK_all); }
            else if (rb == RGB_rd) { m_nColorSpace = (int)CxFColors.CxFColorObject.ColorSpace.RGB; EnableRowSeletor(m_nRGB_sel, m_nRGB_all); }
            else if (rb == LAB_rd) { m_nColorSpace = (int)CxFColors.CxFColorObject.ColorSpace.LAB; EnableRowSeletor(m_nLAB_sel, m_nLAB_all); }

            // Runs after EnableRowSeletor so OK reflects the newly chosen space's counts.
            CheckSelection();
        }

        private void RowsSelection_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            RadioButton rb = sender as RadioButton;

            // Records a manual switch between selected and all rows for the current space.
            if (rb == ExportSelected_rd) { m_nRowsSelection = (int)Export_Selection_Type.Export_Selection; return; }
            if (rb == ExportAll_rd) { m_nRowsSelection = (int)Export_Selection_Type.Export_All; return; }
        }

        private void CheckSelection()
        {
            OK_btn.IsEnabled = ExportSelected_rd.IsEnabled || ExportAll_rd.IsEnabled;
        }

        private void on_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void on_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }

    /// <summary>
    /// Stored as an int in m_nRowsSelection; Export_All is 0.
    /// </summary>
    public enum Export_Selection_Type { Export_All, Export_Selection }
}
