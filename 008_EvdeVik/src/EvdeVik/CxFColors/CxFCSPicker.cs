using EvdeVik.Data;
using EvdeVik.DlgWindows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace EvdeVik.CxFColors
{
    /// <summary>
    /// Shows the colour space dialog from the constructor and keeps the choice in m_nCxF_CS.
    /// </summary>
    public class CxFCSPicker
    {
        //the return value is here, public for retrieval:
        public int m_nCxF_CS { get; private set; } = -1;  // negative value means they cancelled

        /// <summary>
        /// Since CxF Colors are the prevailing type in Vector stuff, if they exist, we use them, if 
        /// not, it could be default lab values, or rgb values depending on the source.  
        /// </summary>
        public CxFCSPicker(CxFFile cxf_File, ref List<string> args)
        {
            // Missing args fall back to empty strings: the Lab profile name, then the message for
            // files with colours, then the message for files without.
            string correctedLabProfileName = args.Count() > 0 ? args[0] : "";
            string messageIfColors = args.Count() > 1 ? args[1] : "";
            string messageIfDefaultLab = args.Count() > 2 ? args[2] : "";

            CxFCSPickerDlg dlg = new CxFCSPickerDlg(correctedLabProfileName);
            if (cxf_File.m_CxFColors.Count() > 0)
            {
                // Only the first colour is checked. The code assumes every colour in the file
                // carries the same set of colour spaces.
                var colorObj = cxf_File.m_CxFColors.First<CxFColorObject>();
                dlg.text_message.Text = messageIfColors;
                // A space is offered only when its values are complete: three for Lab, Fogra and
                // RGB, four for CMYK.
                dlg.LAB_rd.IsEnabled = colorObj.ColorValuesLAB.Count() == 3;
                dlg.LAB_FOGRA_rd.IsEnabled = colorObj.ColorValuesFogra.Count() == 3;
                dlg.CMYK_rd.IsEnabled = colorObj.ColorValuesCMYK.Count() == 4;
                dlg.RGB_rd.IsEnabled = colorObj.ColorValuesRGB.Count() == 3;
            }
            else  //alt case for if there are no CxF Colors - this is the default case, though...
            {
                dlg.text_message.Text = messageIfDefaultLab;
                dlg.LAB_rd.IsChecked = false;
                foreach(object child in dlg.ColorSpacesGrp.Children)  //iterate all radios
                {  //and if there are no colors, just default to Lab
                    // This cast assumes every child of ColorSpacesGrp is a RadioButton; any other
                    // child gives null, and the next line throws.
                    RadioButton rd = child as RadioButton;
                    rd.IsEnabled = false;  // disable all
                    rd.Visibility = System.Windows.Visibility.Hidden;
                }
            }

            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, so a false or null result both leave the value
            // at -1, meaning cancelled.
            if (result == true)  //don't know why I do this, but dialogs are funny with results sometimes...
            {
                m_nCxF_CS = dlg.m_nCxFColorSpace;
            }

            }  //picks from available colors to display in our dialog
    }
}
