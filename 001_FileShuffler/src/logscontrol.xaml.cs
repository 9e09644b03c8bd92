/*
 * Switches the main window's log area between a barcode-entry layout and a search layout, and
 * fills a results list with log entries. Layout works by setting pixel or star heights on rows 0
 * to 6 of its own LogsGrid and on the main window's MasterGrid and LogGrid, so those row indices
 * must match the XAML and the main window. Three fields drive every layout choice: mode ("barcode"
 * or "search"), AdvSearch (extra row with dates and rule filter) and hasSearchResult (results rows
 * stretched to fill the window). SearchSpecial takes a ProcessResult and shows logs according to
 * the main window's display setting. The import handler unpacks an archive into a temporary
 * folder, copies new files into the Actions folder and then deletes the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FileShuffler
{
    /// <summary>
    /// Interaction logic for LogsControl.xaml
    /// </summary>
    public partial class LogsControl : UserControl
    {
        /// <summary>
        /// Holds "barcode" or "search"; SetDisplayForSearchResult and HideLogs compare against
        /// these exact strings.
        /// </summary>
        public string mode = "barcode";
        private MainWindow mainWin;
        /// <summary>
        /// Starts false and is changed only by Expand_Click; it decides whether row 3 is shown and
        /// which height formula is used.
        /// </summary>
        private bool AdvSearch;
        /// <summary>
        /// Set true by Search and by SearchSpecial for "all" and "result", and false for "none";
        /// when true the log area is sized from the window height, otherwise it collapses to a
        /// fixed bar.
        /// </summary>
        public bool hasSearchResult;

        /// <summary>
        /// Both labels are localized once when the control is built, and Expand_Click swaps the
        /// button content between them.
        /// </summary>
        private string txt_enableAdvSearch = Brarenix.Localize.LocalizationManager.Instance.LocalizeString("(*v*)Enable Advanced Search");
        private string txt_disableAdvSearch = Brarenix.Localize.LocalizationManager.Instance.LocalizeString("(*v*)Disable Advanced Search");

        /// <summary>
        /// Remembers the folder of the last imported file; an empty string, or a folder that no
        /// longer exists, means the default actions folder is used.
        /// </summary>
        private string last_load_action_path = "";

        /// <summary>
        /// InitializeComponent must run before any named element is touched; the date pickers then
        /// default to today and the control opens in barcode mode with logs hidden and the rule
        /// list filled.
        /// </summary>
        public LogsControl(MainWindow mainWin_in)
        {
            mainWin = mainWin_in;
            InitializeComponent();
            AdvSearchButton.Content = txt_enableAdvSearch;
            StartDate.SelectedDate = DateTime.Now.Date;
            EndDate.SelectedDate = DateTime.Now.Date;
            DisplayBarcodeScanner();
            UpdateRules();
        }

        /// <summary>
        /// Pixel heights of the collapsed bar; with a window height of 800 the normal formula gives
        /// 800 - 30 = 770 and the advanced one 800 - 54 + 24 = 770, so both fill the same space.
        /// </summary>
        private double height_normal = 30;
        private double height_advsearch = 54;

        /// <summary>
        /// Shows row 0 and hides rows 1 and 3, and if a non-blank barcode is given it also puts it
        /// in the box and processes it at once.
        /// </summary>
        public void DisplayBarcodeScanner(string barcode = null)
        {
            LogsGrid.RowDefinitions[0].Height = new GridLength(24);
            LogsGrid.RowDefinitions[1].Height = new GridLength(0);
            LogsGrid.RowDefinitions[2].Height = new GridLength(4);
            LogsGrid.RowDefinitions[3].Height = new GridLength(0);
            mode = "barcode";

            // A whitespace-only barcode counts as none and goes to the else branch.
            if (barcode != null && barcode.Trim() != "")
            {
                Scanner.Text = barcode.Trim();
                mainWin.ProcessBarcode(barcode, true);
                // Focus is deferred at Input priority so it is applied after the current layout
                // and input work, and it is set both logically and for the keyboard.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(delegate ()
                {
                    Scanner.Focus();
                    Keyboard.Focus(Scanner);
                }));
            }
            else
            {
                Scanner.Text = "";
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(delegate ()
                {
                    Scanner.Focus();
                    Keyboard.Focus(Scanner);
                }));
                // mode was set to "barcode" above, so HideLogs takes its barcode branch and
                // collapses the area to height_normal.
                HideLogs();
            }
        }

        /// <summary>
        /// Index 0 of the combo is always the "Any" entry, so the rule at position i of Rule.GetAll
        /// sits at combo index i + 1; Search depends on this offset and on GetAll returning the
        /// same order both times.
        /// </summary>
        public void UpdateRules()
        {
            List<string> combos = new List<string>();
            combos.Add(Brarenix.Localize.LocalizationManager.Instance.LocalizeString("(*v*)Any"));
            List<Rule> rules = Rule.GetAll();
            foreach (Rule r in rules)
            {
                combos.Add(r.Name);
            }
            RulesList.ItemsSource = combos;
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void Search()
        {
            // This runs before mode is changed, so it sees the previous mode; coming from barcode
            // mode, row 3 is hidden on this call even when AdvSearch is on.
            SetDisplayForSearchResult();
            mode = "search";
            int index = RulesList.SelectedIndex;
            List<Rule> rules = Rule.GetAll();
            // Counting starts at 1 to skip "Any": combo index 2 picks the second rule, while index
            // 0 ("Any") or -1 (nothing selected) matches no rule and leaves rule_ids empty.
            int count = 1;
            List<int> rule_ids = new List<int>();
            foreach (Rule r in rules)
            {
                if (count == index)
                {
                    rule_ids.Add(r.Id);
                    break;
                }
                count++;
            }
            List<Log> logs;
            if (AdvSearch == true)
            {
                string start = "";
                string end = "";
                // String.Format renders a null SelectedDate as an empty string, giving "000000"
                // alone; the end gets "235959" so the whole last day falls inside the range.
                try
                {
                    start = String.Format("{0:yyyyMMdd}", StartDate.SelectedDate) + "000000";
                    end = String.Format("{0:yyyyMMdd}", EndDate.SelectedDate) + "235959";
                }
                catch (Exception)
                {
                }
                logs = Log.Search(start, end, SearchTxt.Text.Trim(), rule_ids, new List<int>());
            }
            else
            {
                // Without advanced search the date pickers and the rule combo are ignored; only
                // the trimmed text is passed.
                logs = Log.Search("", "", SearchTxt.Text.Trim(), new List<int>(), new List<int>());
            }
            hasSearchResult = true;
            LogResults.ItemsSource = logs;
        }

        /// <summary>
        /// The mode stays "barcode" here; an unrecognised display setting falls through the switch
        /// and leaves layout and results unchanged.
        /// </summary>
        public void SearchSpecial(ProcessResult processResult)
        {
            string start = "";
            string end = "";
            mode = "barcode";
            List<Log> logs = new List<Log>();
            switch (mainWin.properties.Barcode_display_result_type)
            {
                case "all":
                    SetDisplayForSearchResult();
                    hasSearchResult = true;
                    logs = Log.Search(start, end, "", new List<int>(), new List<int>());
                    LogResults.ItemsSource = logs;
                    break;
                case "none":
                    hasSearchResult = false;
                    HideLogs();
                    break;
                case "result":
                    SetDisplayForSearchResult();
                    hasSearchResult = true;
                    // Narrows the results to the rule and transaction ids carried by the
                    // ProcessResult.
                    logs = Log.Search(start, end, "", processResult.Rule_Ids, processResult.Transaction_Ids);
                    LogResults.ItemsSource = logs;
                    break;
            }
        }

        /// <summary>
        /// Makes the log area fill the window: row 3 is shown only for an advanced search in search
        /// mode, row 5 takes the remaining space and row 6 gets 24 pixels.
        /// </summary>
        private void SetDisplayForSearchResult()
        {
            if (AdvSearch == true && mode == "search")
            {
                LogsGrid.RowDefinitions[3].Height = new GridLength(24);
                LogsGrid.RowDefinitions[4].Height = new GridLength(4);
            }
            else
            {
                LogsGrid.RowDefinitions[3].Height = new GridLength(0);
                LogsGrid.RowDefinitions[4].Height = new GridLength(4);
            }
            // The LogGrid height follows the current window height, so Resized must repeat this
            // when the window changes size.
            double length = mainWin.Height;
            if (AdvSearch == true)
            {
                mainWin.LogGrid.Height = length - height_advsearch + 24;
            }
            else
            {
                mainWin.LogGrid.Height = length - height_normal;
            }
            LogsGrid.RowDefinitions[5].Height = new GridLength(1, GridUnitType.Star);
            LogsGrid.RowDefinitions[6].Height = new GridLength(24);
            // Star on MasterGrid row 0 and zero on row 1 hand the whole window to the log area.
            mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(0);
        }

        /// <summary>
        /// Swaps row 0 for row 1 and shows row 3 only if advanced search is on; rows 4 to 6 and the
        /// main window grids are left as they are.
        /// </summary>
        public void DisplaySearch()
        {
            mode = "search";
            LogsGrid.RowDefinitions[0].Height = new GridLength(0);
            LogsGrid.RowDefinitions[1].Height = new GridLength(24);
            LogsGrid.RowDefinitions[2].Height = new GridLength(4);
            if (AdvSearch == true)
            {
                LogsGrid.RowDefinitions[3].Height = new GridLength(24);
            }
            else
            {
                LogsGrid.RowDefinitions[3].Height = new GridLength(0);
            }
            SearchTxt.Focus();
        }

        /// <summary>
        /// Toggles advanced search; the layout depends on whether results are showing, so expanding
        /// with no results grows only the bar, not the results list.
        /// </summary>
        private void Expand_Click(object sender, RoutedEventArgs e)
        {
            if (AdvSearch == false)
            {
                AdvSearch = true;
                AdvSearchButton.Content = txt_disableAdvSearch;
                LogsGrid.RowDefinitions[3].Height = new GridLength(24);
                LogsGrid.RowDefinitions[4].Height = new GridLength(4);

                // Tab stops follow visibility so keyboard navigation skips the date pickers while
                // their row is hidden.
                StartDate.IsTabStop = true;
                EndDate.IsTabStop = true;

                if (hasSearchResult == true)
                {
                    double length = mainWin.Height;
                    mainWin.LogGrid.Height = length - height_advsearch + 24;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(1, GridUnitType.Star);
                    LogsGrid.RowDefinitions[6].Height = new GridLength(24);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(0);
                }
                else
                {
                    // With no results the area collapses to a bar tall enough for the search row
                    // plus the advanced row.
                    mainWin.LogGrid.Height = height_advsearch;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(0);
                    LogsGrid.RowDefinitions[6].Height = new GridLength(0);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(height_advsearch);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                }
            }
            else
            {
                AdvSearch = false;
                AdvSearchButton.Content = txt_enableAdvSearch;
                LogsGrid.RowDefinitions[3].Height = new GridLength(0);
                LogsGrid.RowDefinitions[4].Height = new GridLength(0);

                StartDate.IsTabStop = false;
                EndDate.IsTabStop = false;

                if (hasSearchResult == true)
                {
                    double length = mainWin.Height;
                    mainWin.LogGrid.Height = length - height_normal;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(1, GridUnitType.Star);
                    LogsGrid.RowDefinitions[6].Height = new GridLength(24);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(0);
                }
                else
                {
                    // Collapsed height without advanced search is 30 + 24 = 54 pixels, though
                    // MasterGrid row 0 is set to 30.
                    mainWin.LogGrid.Height = height_normal + 24;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(0);
                    LogsGrid.RowDefinitions[6].Height = new GridLength(0);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(height_normal);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                }
            }
            SearchTxt.Focus();
        }

        /// <summary>
        /// Sets provisional heights, then clears the text and runs Search, which sets
        /// hasSearchResult and calls SetDisplayForSearchResult, so the final LogGrid and row
        /// heights come from that call.
        /// </summary>
        public void ShowLogs()
        {
            if (AdvSearch == false)
            {
                if (hasSearchResult == true)
                {
                    double length = mainWin.Height;
                    mainWin.LogGrid.Height = length - height_advsearch + 24;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(1, GridUnitType.Star);
                    LogsGrid.RowDefinitions[6].Height = new GridLength(24);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(0);
                }
                else
                {
                    mainWin.LogGrid.Height = height_advsearch + 24;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(0);
                    LogsGrid.RowDefinitions[6].Height = new GridLength(0);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(height_advsearch);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                }
            }
            else
            {
                if (hasSearchResult == true)
                {
                    double length = mainWin.Height;
                    mainWin.LogGrid.Height = length - height_normal + 24;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(1, GridUnitType.Star);
                    LogsGrid.RowDefinitions[6].Height = new GridLength(24);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(0);
                }
                else
                {
                    mainWin.LogGrid.Height = height_normal + 24;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(0);
                    LogsGrid.RowDefinitions[6].Height = new GridLength(0);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(height_normal);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                }
            }
            SearchTxt.Text = "";
            SearchTxt.Focus();
            Search();
        }

        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            HideLogs();
        }

        /// <summary>
        /// Only collapses MasterGrid row 0 to the bar height and resets rows 3 and 4;
        /// hasSearchResult and the results list are kept as they are.
        /// </summary>
        public void HideLogs()
        {
            if (mode == "barcode")
            {
                LogsGrid.RowDefinitions[3].Height = new GridLength(0);
                LogsGrid.RowDefinitions[4].Height = new GridLength(4);
                mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(height_normal);
                mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                if (AdvSearch == true)
                {
                    LogsGrid.RowDefinitions[3].Height = new GridLength(24);
                    LogsGrid.RowDefinitions[4].Height = new GridLength(4);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(height_advsearch);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    LogsGrid.RowDefinitions[3].Height = new GridLength(0);
                    LogsGrid.RowDefinitions[4].Height = new GridLength(4);
                    mainWin.MasterGrid.RowDefinitions[0].Height = new GridLength(height_normal);
                    mainWin.MasterGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                }
            }
        }

        private void ImportActions_Click(object sender, RoutedEventArgs e)
        {
            // Looks first for an actions folder beside the program folder's parent and falls back
            // to the program folder itself if it does not exist.
            string startup_path = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "..\\actions"));
            if (!Directory.Exists(startup_path))
            {
                startup_path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            }

            string load_path = startup_path;
            if (last_load_action_path != "" && Directory.Exists(last_load_action_path))
            {
                load_path = last_load_action_path;
            }

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".cadact";
            dlg.Filter = "Action Files (*.cadact)|*.cadact";
            dlg.InitialDirectory = load_path;
            Nullable<bool> result = dlg.ShowDialog();
            try
            {
                if (result == true)
                {
                    string fileName = dlg.FileName;
                    if (System.IO.File.Exists(fileName))
                    {
                        last_load_action_path = System.IO.Path.GetDirectoryName(fileName);
                        // A random 10-character suffix gives each import its own extraction folder
                        // under the main window's temp path.
                        string extract_path = mainWin.localPathTempPath + "ajsunzip-" + ProcessedFile.RandomString(10, true) + @"\";
                        if (!Directory.Exists(extract_path))
                        {
                            Directory.CreateDirectory(extract_path);
                        }
                        ZipFileHandler zip = new ZipFileHandler(fileName, extract_path);
                        // Copies go into an Actions folder directly under the program folder,
                        // which differs from the folder the dialog opens at.
                        StringBuilder actionFolder = new System.Text.StringBuilder(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
                        actionFolder.Append(@"\Actions\");

                        bool filesCopied = false;
                        foreach (string f in zip.files)
                        {
                            // Only files with the .jhdr extension, compared case-insensitively,
                            // are copied, and an existing file of the same name is never
                            // overwritten, so importing the same archive twice copies nothing.
                            if (Path.GetExtension(f).ToLower() == ".jhdr")
                            {
                                string actfile = actionFolder.ToString() + Path.GetFileName(f);
                                if (!File.Exists(actfile) && !File.Exists(actfile))
                                {
                                    File.Copy(f, actfile);
                                    filesCopied = true;
                                }
                            }
                        }

                        //CleanUpDirectory
                        if (Directory.Exists(extract_path))
                        {
                            // Files and subfolders are deleted before the folder itself, because
                            // DirectoryInfo.Delete without true fails on a folder that is not
                            // empty.
                            DirectoryInfo di = new System.IO.DirectoryInfo(extract_path);
                            foreach (FileInfo file in di.GetFiles())
                            {
                                file.Delete();
                            }

                            foreach (DirectoryInfo dir in di.GetDirectories())
                            {
                                dir.Delete(true);
                            }
                            di.Delete();
                        }

                        // Rules are reloaded only when at least one new file was copied; otherwise
                        // the user is told nothing was added.
                        if (filesCopied == true)
                        {
                            mainWin.ReloadRule();
                        }
                        else
                        {
                            MessageBox.Show(Brarenix.Localize.LocalizationManager.Instance.LocalizeString("(*v*)No new action files added"));
                        }
                    }
                    System.Console.WriteLine(fileName);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Brarenix.Localize.LocalizationManager.Instance.LocalizeString("(*v*)Failed to extract action files into actions folder"));
            }
        }

        private void DisplayProperties_Click(object sender, RoutedEventArgs e)
        {
            mainWin.OpenPropertiesWindow(null);
        }

        /// <summary>
        /// Recomputes the LogGrid height from the new window height when results are shown, and
        /// otherwise keeps the fixed collapsed height with the results row at zero.
        /// </summary>
        public void Resized()
        {
            if (AdvSearch == true)
            {
                if (hasSearchResult == true)
                {
                    double length = mainWin.Height;
                    mainWin.LogGrid.Height = length - height_advsearch + 24;
                }
                else
                {
                    mainWin.LogGrid.Height = height_advsearch + 24;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(0);
                }
            }
            else
            {
                if (hasSearchResult == true)
                {
                    double length = mainWin.Height;
                    mainWin.LogGrid.Height = length - height_normal;
                }
                else
                {
                    mainWin.LogGrid.Height = height_normal + 24;
                    LogsGrid.RowDefinitions[5].Height = new GridLength(0);
                }
            }
        }

        private static System.Threading.Mutex mutex_manualProcess = new System.Threading.Mutex();

        /// <summary>
        /// The button and the Return key in the scanner box both send the trimmed box text to the
        /// main window.
        /// </summary>
        private void ProcessButton_Click(object sender, RoutedEventArgs e)
        {
            string barcode = Scanner.Text.Trim();
            mainWin.ProcessBarcode(barcode, true);
        }

        private void Scanner_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return triggers processing; other keys just edit the box.
            if (e.Key == Key.Return)
            {
                string barcode = Scanner.Text.Trim();
                mainWin.ProcessBarcode(barcode, true);
            }
        }
    }
}
