/*
 * Settings dialog that edits the MainWindow's properties in place, copies several values into its
 * rule processor, and calls ApplicationProperties.AddUpdate after each accepted change. The
 * constructor centres the dialog over the main window and loads the stored values into the text
 * boxes, the check box and two combo boxes. Only after that does it enable or attach the change
 * handlers, so the initial load saves nothing. Numeric boxes are filtered as text is typed or
 * pasted, then parsed and range-checked in TextChanged, which puts rejected values back. Combo
 * selections map display names back to ids or values through the lists loaded from GetAll.
 */
using FileShuffler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace FileShuffler
{
    /// <summary>
    /// Interaction logic for PropertiesWindow.xaml
    /// </summary>
    public partial class PropertiesWindow : Window
    {
        /// <summary>
        /// The owning window; every handler updates its properties and ruleProcessor directly.
        /// </summary>
        private MainWindow mainWin;
        private List<BarcodeDisplayResultType> barcodeResultTypes = BarcodeDisplayResultType.GetAll();
        private List<FileCopyOrderType> fileCopyOrderTypes = FileCopyOrderType.GetAll();
        /// <summary>
        /// Stays false until the constructor has loaded the text boxes, and TextChanged ignores all
        /// calls while it is false.
        /// </summary>
        private bool flag = false;

        public PropertiesWindow(MainWindow mainWin_in)
        {
            InitializeComponent();
            this.mainWin = mainWin_in;
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            // Centres the dialog on the main window: for example, Left 100, Width 800 and a dialog
            // Width of 400 give 100 + 400 - 200 = 300.
            var left = mainWin.Left + (mainWin.Width / 2) - (this.Width / 2);
            var top = mainWin.Top + (mainWin.Height / 2) - (this.Height / 2);
            this.Left = left;
            this.Top = top;

            this.AutomatedIntervalSeconds.Text = mainWin.properties.Automated_interval_seconds.ToString();
            this.MonthsOld.Text = mainWin.properties.Months_old.ToString();
            this.FileCopyDelaySeconds.Text = mainWin.properties.File_copy_delay_seconds.ToString();
            this.BarcodeIgnoreStart.Text = mainWin.properties.BarcodeScannerIgnoreStart.ToString();
            this.BarcodeIgnoreEnd.Text = mainWin.properties.BarcodeScannerIgnoreEnd.ToString();


            flag = true;

            // j stays 0 when no id matches, so the first entry is shown; if the stored id belongs
            // to the third entry, j ends as 2.
            barcodeResultTypes = BarcodeDisplayResultType.GetAll();
            List<string> s = new List<string>();
            int i = 0;
            int j = 0;
            foreach (BarcodeDisplayResultType t in barcodeResultTypes)
            {
                s.Add(t.name);
                if (t.id == mainWin.properties.Barcode_display_result_type)
                {
                    j = i;
                }
                i++;
            }
            this.BarcodeResultType.ItemsSource = s;
            this.BarcodeResultType.SelectedIndex = j;
            // The handler is attached after SelectedIndex is set, so the initial selection does
            // not write back.
            this.BarcodeResultType.SelectionChanged += BarcodeResultType_SelectionChanged;

            CopyDuplicates.IsChecked = mainWin.properties.CopyDuplicates;
            // One handler serves both events and reads IsChecked itself.
            CopyDuplicates.Checked += CopyDuplicates_Checked;
            CopyDuplicates.Unchecked += CopyDuplicates_Checked;

            // Uses the same name list and index search as above, keyed on value instead of id.
            fileCopyOrderTypes = FileCopyOrderType.GetAll();
            s = new List<string>();
            i = 0;
            j = 0;
            foreach (FileCopyOrderType t in fileCopyOrderTypes)
            {
                s.Add(t.name);
                if (t.value == mainWin.properties.CopyOrder)
                {
                    j = i;
                }
                i++;
            }
            this.FileCopyOrder.ItemsSource = s;
            this.FileCopyOrder.SelectedIndex = j;
            this.FileCopyOrder.SelectionChanged += OrdertType_SelectionChanged;
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!flag) return;

            TextBox tb = (TextBox)sender;
            try
            {
                // Convert.ToInt32 throws on empty, non-numeric or out-of-range text, and the catch
                // below then drops the edit, leaving the stored value unchanged.
                int result = Convert.ToInt32(tb.Text.Trim());

                switch (tb.Name)
                {
                    case "AutomatedIntervalSeconds":
                        // Out-of-range input, such as 0 here, puts the stored value back into the
                        // box and returns before saving.
                        if (result < 1)
                        {
                            AutomatedIntervalSeconds.Text = mainWin.properties.Automated_interval_seconds.ToString();
                            return;
                        }
                        mainWin.properties.Automated_interval_seconds = result;
                        break;
                    case "MonthsOld":
                        if (result < 1)
                        {
                            MonthsOld.Text = mainWin.properties.Months_old.ToString();
                            return;
                        }
                        mainWin.properties.Months_old = result;
                        break;
                    case "FileCopyDelaySeconds":
                        if (result < 1)
                        {
                            FileCopyDelaySeconds.Text = mainWin.properties.File_copy_delay_seconds.ToString();
                            return;
                        }
                        mainWin.properties.File_copy_delay_seconds = result;
                        // The delay and both barcode ignore counts also go straight to the rule
                        // processor, while the interval and months old are only stored in
                        // properties.
                        mainWin.ruleProcessor.file_copy_delay_seconds = result;
                        break;
                    case "BarcodeIgnoreStart":
                        // Zero is allowed for the barcode ignore counts, unlike the three fields
                        // above.
                        if (result < 0)
                        {
                            BarcodeIgnoreStart.Text = mainWin.properties.BarcodeScannerIgnoreStart.ToString();
                            return;
                        }
                        mainWin.properties.BarcodeScannerIgnoreStart = result;
                        mainWin.ruleProcessor.barcodescannerIgnoreStart = result;
                        break;
                    case "BarcodeIgnoreEnd":
                        if (result < 0)
                        {
                            BarcodeIgnoreEnd.Text = mainWin.properties.BarcodeScannerIgnoreEnd.ToString();
                            return;
                        }
                        mainWin.properties.BarcodeScannerIgnoreEnd = result;
                        mainWin.ruleProcessor.barcodescannerIgnoreEnd = result;
                        break;
                    default:
                        break;
                }


                // Reached only after an accepted value, including for a box name that matches no
                // case.
                ApplicationProperties.AddUpdate(this.mainWin.properties);
            }
            catch (Exception)
            {

            }
        }

        private void CopyDuplicates_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as false.
            if (CopyDuplicates.IsChecked == true)
            {
                this.mainWin.properties.CopyDuplicates = true;
            }
            else
            {
                this.mainWin.properties.CopyDuplicates = false;
            }

            this.mainWin.ruleProcessor.CopyDuplicates = this.mainWin.properties.CopyDuplicates;

            ApplicationProperties.AddUpdate(this.mainWin.properties);
        }

        private void MaskNumericInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled blocks the typed text, so a minus sign or decimal point
            // never reaches the box.
            e.Handled = !TextIsNumeric(e.Text);
        }

        private void MaskNumericPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Pastes without string data are cancelled, as are strings containing any character
            // that is neither a digit nor a control character.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!TextIsNumeric(text)) e.CancelCommand();
            }
            else e.CancelCommand();
        }

        private bool TextIsNumeric(string input)
        {
            // An empty string passes, and Char.IsDigit also accepts non-ASCII digits, which
            // Convert.ToInt32 then rejects and TextChanged ignores.
            return input.All(c => Char.IsDigit(c) || Char.IsControl(c));
        }

        private void BarcodeResultType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cbo = (ComboBox)sender;

            // Matches the selected display name against the loaded list; with no break, the last
            // entry with that name wins, and AddUpdate still runs if none matches.
            foreach (BarcodeDisplayResultType t in barcodeResultTypes)
            {
                if ((string)cbo.SelectedValue == t.name)
                {
                    this.mainWin.ruleProcessor.barcode_result_display_type = t.id;
                    this.mainWin.properties.Barcode_display_result_type = t.id;
                }
            }

            ApplicationProperties.AddUpdate(this.mainWin.properties);
        }

        private void OrdertType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cbo = (ComboBox)sender;

            // Uses the same name lookup as the barcode handler and copies the order value to both
            // the rule processor and properties.
            foreach (FileCopyOrderType t in fileCopyOrderTypes)
            {
                if ((string)cbo.SelectedValue == t.name)
                {
                    this.mainWin.ruleProcessor.CopyOrder = t.value;
                    this.mainWin.properties.CopyOrder = t.value;
                }
            }

            ApplicationProperties.AddUpdate(this.mainWin.properties);
        }
    }
}
