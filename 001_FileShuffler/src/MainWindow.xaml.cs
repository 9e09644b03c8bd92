using Brarenix.Localize;
using FileShuffler.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media;
using NotifyIcon = System.Windows.Forms.NotifyIcon;

namespace FileShuffler {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private static Mutex mutex_manualProcess = new Mutex(false);

        private static Mutex mutex_automaticProcess = new Mutex(false);

        private static Mutex mutex_KeyBarcode = new System.Threading.Mutex(false);

        private BackgroundWorker worker;

        public List<Rule> rules = new List<Rule>();

        public RuleProcessor ruleProcessor;

        public Rule selectedRule = new Rule();

        private string m_sAltCodeBuildup = "";

        public ApplicationProperties properties = new ApplicationProperties();

        public string ownPDFLocation = "";

        public LogsControl logsControl;

        public static MainWindow AppWindow { get; set; } = null;

        public bool ignoreRuleChange = false;

        public string active_icon = @"Images\active.ico";
        public string blank_icon = @"Images\blank.png";

        private NotifyIcon ni;

        private bool m_bAltKeyDown;

        private bool m_bAltHexMode;

        private bool shutdownFlag = false;

        private bool processRunning = false;

        public bool manualProcessRunning = false;

        public bool allowPDFSplitting = false;

        public string localPathTempPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\tmp\\";

        private DateTime _lastKeystroke = new DateTime(0);

        private StringBuilder _barcode = new StringBuilder();

        public MainWindow()
        {
            DbManager.Initialize();
            DbManager.CheckForUpdates();

            // Initialize the Localization Manager
            var languageCode = (System.Windows.Application.Current as App)?.LanguageCode ?? "";
            // A 4-character language code keeps its first two characters and gets "X" added, so
            // "enUS" becomes "enX".
            if (languageCode.Length == 4) { languageCode = languageCode.Substring(0, languageCode.Length-2) + "X"; }

            Brarenix.Localize.LocalizationManager.Instance.Initialize(languageCode, "FileShuffler", FileShuffler.Properties.Resources.ResourceManager);

            properties = ApplicationProperties.GetApplicationProperties();

            // Clear the temporary files
            try
            {
                // The tmp folder beside the executable is emptied on every start. Failures are
                // swallowed so a locked file never stops startup.
                if (Directory.Exists(localPathTempPath))
                {
                    DirectoryInfo directory = new DirectoryInfo(localPathTempPath);
                    foreach (FileInfo file in directory.GetFiles()) file.Delete();
                    foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
                }
            }
            catch (Exception ex)
            { }

            #region Extra Setup

            // InitializeComponent must run before OpenLogsWindow and ReloadRules, because they
            // fill LogControls, Rules and DynamicControls, which the XAML creates.
            InitializeComponent();

            var dir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // Prepare the path to the action programs
            ownPDFLocation = Directory.GetParent(dir).ToString() + "\\OwnPDF.exe";

            // Check if PDF can be split
            if (File.Exists(ownPDFLocation))
            {
                allowPDFSplitting = true;
            }

            // Prepare the base folder to retrieve actions
            var newPath = new StringBuilder(dir);
            newPath.Append("\\Actions");
            if (!Directory.Exists(newPath.ToString()))
            {
                Directory.CreateDirectory(newPath.ToString());
            }
            // Create processor
            ruleProcessor = new RuleProcessor(this, properties.File_copy_delay_seconds, properties.Barcode_display_result_type, allowPDFSplitting, ownPDFLocation, properties.CopyOrder, properties.BarcodeScannerIgnoreStart, properties.BarcodeScannerIgnoreEnd);
            ruleProcessor.CopyDuplicates = properties.CopyDuplicates;

            // Cleanup logs
            RuleProcessor.Cleanup(properties.Months_old);

            // logsControl must exist before ReloadRules. UpdateRulesList opens a rule, and opening
            // a rule calls logsControl.
            OpenLogsWindow();

            // Load all rules
            ReloadRules();
            Rules.MouseLeftButtonUp += (Rules_MouseLeftButtonUp);

            // System Tray
            ni = new System.Windows.Forms.NotifyIcon();
            ni.Icon = new System.Drawing.Icon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images/ajs.ico"));
            ni.Text = LocalizationManager.Localize("(*v*)Automatic Job Sorter");
            ni.Visible = true;
            ni.Click += delegate (object sender, EventArgs args) {
                this.ShowWindow();
            };
            ni.DoubleClick += delegate (object sender, EventArgs args) {
                this.ShowWindow();
            };
            var menuScanBarcode = new System.Windows.Forms.MenuItem();
            menuScanBarcode.Index = 0;
            menuScanBarcode.Text = LocalizationManager.Localize("(*v*)Scan Barcode");
            menuScanBarcode.Click += new EventHandler(this.menuItem_OpenScanner);
            var menuExit = new System.Windows.Forms.MenuItem();
            menuExit.Index = 0;
            menuExit.Text = LocalizationManager.Localize("(*v*)E&xit");
            menuExit.Click += new EventHandler(this.menuItem_Close);
            ni.ContextMenu = new System.Windows.Forms.ContextMenu(new System.Windows.Forms.MenuItem[] { menuScanBarcode, menuExit });

            // Set window position
            try
            {
                string windowPosition = DbManager.GetWindowPositoin();
                // The stored position is "Left Top Width Height" separated by spaces, as written
                // by OnStateChanged and OnClosed. Anything that does not parse falls back to
                // centring in the catch block.
                if (windowPosition == "")
                {
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                else
                {
                    var splitData = windowPosition.Split(' ');
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                    Left = Convert.ToDouble(splitData[0]);
                    Top = Convert.ToDouble(splitData[1]);
                    this.Width = Convert.ToDouble(splitData[2]);
                    this.Height = Convert.ToDouble(splitData[3]);
                }
                // A window less than 20% visible on the current screens, for example after a
                // monitor is removed, is centred instead.
                if (!this.isOnScreen((int)Left, (int)Top, (int)this.Width, (int)this.Height))
                {
                    this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            catch (Exception exeption)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // The automated loop starts last, after properties, the processor and the logs control
            // are ready.
            RestartProcessor();

            AppWindow = this;
            #endregion
        }

        /// <summary>
        /// Use when the application should close
        /// </summary>
        public void CloseApplication()
        {
            this.Dispatcher?.BeginInvoke((Action)(() => { shutdownFlag = true; this.Close(); }));
        }

        /// <summary>
        /// Call to reset the rules array and re-display the rules
        /// of the rules database
        /// </summary>
        /// <param name="Id"></param>
        public void ReloadRuleRequest(int Id)
        {
            ReloadRules();
        }

        /// <summary>
        /// Loads all Rules from the database into the rules array and refreshes the displayed list
        /// </summary>
        public void ReloadRules()
        {
            rules = Rule.GetAll();
            UpdateRulesList(0);
        }

        /// <summary>
        /// When the window gets updated already in memory
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
                source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == NativeMethods.WM_SHOWME) ShowWindow();

            return IntPtr.Zero;
        }

        /// <summary>
        /// Starts the automated processor or restarts it if it is already running
        /// </summary>
        private void RestartProcessor()
        {
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler((object o, DoWorkEventArgs e) =>
            {
                // The real loop runs on a separate thread, so the BackgroundWorker's DoWork
                // returns at once and IsBusy drops right away. CancellationPending set on this
                // worker still reaches the loop through the worker field.
                Thread t1 = new Thread(() => RunProcess(e));
                t1.Start();
            });
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((object o, RunWorkerCompletedEventArgs e) =>
            {
                if (e != null)
                {
                    var x = e.Cancelled;
                }
            });
            //if worker is already busy (just in case)
            if (worker.IsBusy)
            {
                worker.CancelAsync();//cancel the previous task
                while (worker.IsBusy)//wait till it will be cancelled
                    Thread.Sleep(100);
            }
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Automated file sorting backround task
        /// </summary>
        /// <param name="e">BackgroundWorker to allow auto-killing of the task on restart</param>
        private void RunProcess(DoWorkEventArgs e)
        {
            try
            {
                // Only one automatic loop may hold this mutex. A second start waits 1 ms, then
                // logs "Locked" and stops.
                if (mutex_automaticProcess.WaitOne(1, false))
                {
                    while (true)
                    {
                        // Check if app has shut down
                        if (this.shutdownFlag) { break; }

                        // The interval is read from properties on each pass, so saved changes
                        // apply from the next cycle.
                        Thread.Sleep(properties.Automated_interval_seconds * 1000);

                        // Check if app has shut down after sleep
                        if (this.shutdownFlag) { break; }

                        processRunning = true;
                        ruleProcessor.ProcessAutomatedTasks();
                        processRunning = false;

                        // Check all flags one more time before sleeping
                        if (!shutdownFlag)
                        {
                            // Cancelling stops the loop only after a full processing pass. The
                            // mutex is released on the same thread that acquired it.
                            if (worker.CancellationPending)
                            {
                                processRunning = false;
                                e.Cancel = true;
                                mutex_automaticProcess.ReleaseMutex();
                                return;
                            }
                            else
                                continue;
                        }
                        else
                            break;
                    }

                    // Should only reach this point when the app has closed
                    mutex_automaticProcess.ReleaseMutex();
                }
                else
                {
                    Log log = new Log(-2);
                    log.Note = "RunProcess is Locked";
                    Log.Add(log);
                    processRunning = false;
                    e.Cancel = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.Add(new Log(-2) { Note = "ERROR RunProcess: " + ex.Message });
                processRunning = false;
                mutex_automaticProcess.ReleaseMutex();
                e.Cancel = true;
                return;
            }
            System.Console.WriteLine("OVER AND OUT......................");
        }

        /// <summary>
        /// Runs the manual scanning process
        /// </summary>
        /// <param name="barcode"></param>
        public void ProcessBarcode(string barcode, bool displayResult)
        {
            // An empty barcode only shows a prompt. Nothing is processed.
            if (barcode != "")
            {
                var oldcursor = this.Cursor;
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    ProcessResult process_result = RunManualRule(barcode);

                    // Display log window if at least one rule executed successfully
                    if (process_result.Rule_Ids.Count > 0 && displayResult)
                    {
                        logsControl.SearchSpecial(process_result);
                        Mouse.OverrideCursor = oldcursor;
                    }
                }
                catch (Exception ex)
                {
                    Log.Add(new Log() { From = "", Note = "(1)Error Scanning: "+barcode+" "+ex.Message });
                }
                Mouse.OverrideCursor = oldcursor;
            }
            else
            {
                MessageBox.Show(LocalizationManager.Localize("(*v*)Please scan a barcode."));
            }

        }

        public ProcessResult RunManualRule(string barcode)
        {
            ProcessResult result = new ProcessResult();
            while (manualProcessRunning) ;

            mutex_manualProcess.WaitOne();
            manualProcessRunning = true;
            try
            {
                // The barcode is trimmed so spaces or line ends from the scanner do not affect
                // rule matching.
                result = ruleProcessor.RunManual(barcode.Trim());

                logsControl.Scanner.Text = "";
            }
            catch (Exception ex)
            {
                Log.Add(new Log() { From = "", Note = "(2)Error Scanning: " + barcode + " " + ex.Message });
            }
            manualProcessRunning = false;
            mutex_manualProcess.ReleaseMutex();

            return result;
        }
        /// <summary>
        /// Runs the cleanup of old logs when window is opened
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStateChanged(EventArgs e)
        {
            RuleProcessor.Cleanup(properties.Months_old);

            // Update window position when minimized
            if (WindowState == WindowState.Minimized)
            {
                StringBuilder windowPosition = new StringBuilder();
                windowPosition.Append(Left);
                windowPosition.Append(" ");
                windowPosition.Append(Top);
                windowPosition.Append(" ");
                windowPosition.Append(ActualWidth);
                windowPosition.Append(" ");
                windowPosition.Append(ActualHeight);
                DbManager.UpdateWindowPosition(windowPosition.ToString());
            }
            base.OnStateChanged(e);
        }

        private void ShowWindow()
        {
            // Bring window to the front
            this.Show();
            this.WindowState = WindowState.Normal;
            this.Activate();
            // Setting Topmost on and then off raises the window above others without keeping it
            // pinned on top.
            this.Topmost = true;
            this.Topmost = false;

            this.Focus();
        }

        private void menuItem_OpenScanner(object Sender, EventArgs e)
        {
            ShowWindow();
            OpenScanBarcodeWindow();
        }

        /// <summary>
        /// Runs when the context menu item is selected from the notify icon
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="e"></param>
        private void menuItem_Close(object Sender, EventArgs e)
        {
            shutdownFlag = true;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // If more than 300 ms have passed since last key input, assume we are not reading a barcode
            if ((DateTime.Now - _lastKeystroke).TotalMilliseconds > 300)
                _barcode.Clear();

            // The preview handlers refresh this timestamp during Alt codes too, so a barcode made
            // of Alt-code characters is not cleared between characters.
            _lastKeystroke = DateTime.Now;

            // Ignore modifier keys
            if (e.Key == Key.LeftShift ||
                e.Key == Key.RightShift ||
                e.Key == Key.LeftAlt ||
                e.Key == Key.RightAlt ||
                e.Key == Key.LeftCtrl ||
                e.Key == Key.RightCtrl ||
                e.Key == Key.Capital ||
                e.Key == Key.Capital ||
                e.Key == Key.System
                )
            { 
                return;
            }

            // Return or Tab only ends a barcode once more than 3 characters have been collected. A
            // shorter run leaves the key to fall through and be appended like any other.
            if (_barcode.Length > 3)
            {
                if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Return)
                {
                    // The barcode is read under mutex_KeyBarcode and passed on below.
                    mutex_KeyBarcode.WaitOne();
                    var barcode = _barcode.ToString();
                    mutex_KeyBarcode.ReleaseMutex();
                    // Wait till curent process is done
                    while (processRunning);
                    OpenScanBarcodeWindow(barcode.Normalize());
                    _barcode.Clear();
                    return;
                }
            }

            // Digit keys are added as their characters
            if (e.Key >= Key.D0 && e.Key <= Key.D9)
                _barcode.Append(((char)KeyInterop.VirtualKeyFromKey(e.Key)).ToString());
            else
                _barcode.Append(e.Key.ToString());
        }

        /// <summary>
        /// 
        /// Alt codes (while pressing alt)
        /// 
        /// Bit    Decimal        Hex      Binary
        /// 0      74  0x4A       1001010   0
        /// 1      75  0x4B       1001011   1
        /// 2      76  0x4C       1001100   2
        /// 3      77  0x4D       1001101   3
        /// 4      78  0x4E       1001110   4
        /// 5      79  0x4F       1001111   5
        /// 6      80  0x50       1010000   6
        /// 7      81  0x51       1010001   7
        /// 8      82  0x52       1010010   8
        /// 9      83  0x53       1010011   9
        /// 
        /// 
        /// 
        /// </summary>
        /// 
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System)
            {
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    m_bAltKeyDown = true;
                    e.Handled = true;
                    _lastKeystroke = DateTime.Now;
                }
                // Alt followed by numpad plus switches to hex mode, so later digits and letters
                // A-Z are read as base 16. Alt, +, 4, 1 builds "41", which also becomes 'A'.
                if (m_bAltKeyDown && e.SystemKey == Key.Add)
                {
                    m_bAltHexMode = true;
                    e.Handled = true;
                    _lastKeystroke = DateTime.Now;
                }
                // Only allow numbers as part of the alt code accumulation
                if (m_bAltKeyDown && e.SystemKey >= Key.NumPad0 && e.SystemKey <= Key.NumPad9)
                {
                    // Adds the numeric value of the key, not its character: NumPad7 minus NumPad0
                    // is 7, so the string grows as "7". Holding Alt and typing 6, 5 on the numpad
                    // builds "65", which the key-up handler turns into 'A'.
                    m_sAltCodeBuildup += (e.SystemKey - Key.NumPad0);
                    e.Handled = true;
                    _lastKeystroke = DateTime.Now;
                }
                // Letters are only collected in hex mode. In decimal mode they are ignored, so the
                // buildup holds digits only and the base-10 conversion accepts it.
                if (m_bAltHexMode && m_bAltKeyDown && e.SystemKey >= Key.A && e.SystemKey <= Key.Z)
                {
                    m_sAltCodeBuildup += e.SystemKey.ToString();
                    e.Handled = true;
                    _lastKeystroke = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Add alt codes as part of barcode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // By C# precedence this is (m_bAltKeyDown && LeftAlt) || RightAlt. A RightAlt release
            // therefore enters this block even when no Alt press was recorded.
            if (m_bAltKeyDown && (e.Key == Key.LeftAlt) || (e.SystemKey == Key.RightAlt))
            {
                // A bare Alt press and release with no digits appends nothing. The state below is
                // reset either way, so the next Alt sequence starts empty.
                if (m_sAltCodeBuildup.Length > 0)
                {
                    int _iAltCode;
                    if (!m_bAltHexMode)
                    {
                        _iAltCode = Convert.ToInt32(m_sAltCodeBuildup, 10);
                    }
                    else
                    {
                        // A hex buildup made only of '+' and no digits never gets here, because
                        // the length check above needs at least one character.
                        _iAltCode = Convert.ToInt32(m_sAltCodeBuildup, 16);
                    }
                    // The decoded character joins the keystroke barcode buffer, so scanners that
                    // send characters as Alt codes add to the same barcode as plain keys.
                    _barcode.Append((char)_iAltCode);
                    // Text typed into the scanner box gets its Alt-code character here as well,
                    // because e.Handled in the preview handler stops normal text input for these
                    // keys.
                    if (e.OriginalSource == logsControl.Scanner)
                    {
                        logsControl.Scanner.Text += ((char)_iAltCode).ToString();
                    }
                }
                // Resetting all three fields keeps a later Alt sequence from inheriting hex mode
                // or left-over digits.
                e.Handled = true;
                m_bAltKeyDown = false;
                m_sAltCodeBuildup = "";
                m_bAltHexMode = false;
            }
        }

        /// <summary>
        /// Reopens the currently active rule (used to clear the barcode scanned)
        /// </summary>
        public void ReloadRule()
        {
            OpenRulesWindow(selectedRule);
        }

        /// <summary>
        /// Brings up the rule configuration window
        /// </summary>
        /// <param name="rule"></param>
        private void OpenRulesWindow(Rule rule)
        {
            if (rule == null)
                return;

            selectedRule = rule;
            // The panel is cleared and the scanner shown before the rule control is built, so the
            // rule view always replaces whatever was displayed.
            DynamicControls.Children.Clear();
            OpenScanBarcodeWindow();
            RulesWindowControl rulesWindow = new RulesWindowControl(this, rule, allowPDFSplitting);
            DynamicControls.Children.Clear();
            DynamicControls.Children.Add(rulesWindow);
            logsControl.HideLogs();
        }

        /// <summary>
        /// Loads the logs controls
        /// </summary>
        private void OpenLogsWindow()
        {
            LogControls.Children.Clear();
            logsControl = new LogsControl(this);
            LogControls.Children.Clear();
            LogControls.Children.Add(logsControl);
        }

        /// <summary>
        /// Refreshes the left column of rules
        /// </summary>
        /// <param name="selectedIndex"></param>
        public void UpdateRulesList(int selectedIndex)
        {
            // Prepare dummy vuriable
            Rule rule = new Rule();

            // If no rules exist, create a new empty one and give it an ID
            if (rules.Count == 0)
            {
                rule = Rule.AddUpdate(rule);
                rules = Rule.GetAll();
            }
            else
            {
                rule = rules[selectedIndex];
            }

            Rules.Items.Clear();
            foreach (Rule r in rules)
            {
                string icon = blank_icon;
                if (r.IsActive)
                {
                    icon = active_icon;
                }
                Rules.Items.Add(new DirectoryListing(r.Name, icon));
            }
            Rules.SelectedIndex = selectedIndex;
            OpenRulesWindow(rule);
        }

        /// <summary>
        /// Loads the right hand side with the appropriate rule
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rules_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ignore events sent while status/name of the rule is being changed
            // for reloading of rule
            if (ignoreRuleChange)
                return;

            var listing = (DirectoryListing)((ListBox)sender).SelectedValue;
            var place = listing.Name;
            // The rule is found by name, so when two rules share a name the click always opens the
            // first one.
            Rule rule = rules.Where(item => item.Name == place).FirstOrDefault();
            OpenRulesWindow(rule);
        }

        /// <summary>
        /// Create a new rule and refresh the left hand side
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddRule_Click(object sender, RoutedEventArgs e)
        {
            Rule rule = new Rule();
            rule = Rule.AddUpdate(rule);
            rules.Add(rule);
            string icon = blank_icon;
            if (rule.IsActive)
            {
                icon = active_icon;
            }
            Rules.Items.Add(new DirectoryListing(rule.Name, icon));
            // The new rule is shown last in both lists, which keeps list positions equal to
            // indexes in rules.
            Rules.SelectedIndex = rules.Count - 1;
            OpenRulesWindow(rules[rules.Count - 1]);
        }

        private void CopyRule_Click(object sender, RoutedEventArgs e)
        {
            CopyRule();
        }

        private void CopyRule()
        {
            int index = Rules.SelectedIndex;
            Rule newRule = Rule.Copy(rules[index].Id);
            rules.Add(newRule);
            string icon = blank_icon;
            if (newRule.IsActive)
            {
                icon = active_icon;
            }
            Rules.Items.Add(new DirectoryListing(newRule.Name, icon));
            Rules.SelectedIndex = rules.Count - 1;
            OpenRulesWindow(rules[rules.Count - 1]);
        }

        /// <summary>
        /// Removes the rule currently highlighted on the
        /// left hand side and refreshes the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveRule_Click(object sender, RoutedEventArgs e)
        {
            int index = Rules.SelectedIndex;
            if (Rule.Delete(rules[index].Id))
            {
                rules.RemoveAt(index);
                // If all rules removed, add a new empty one
                if (rules.Count == 0)
                {
                    Rule rule = new Rule();
                    rule = Rule.AddUpdate(rule);
                    rules.Add(rule);
                    string icon = blank_icon;
                    if (rule.IsActive)
                    {
                        icon = active_icon;
                    }
                    Rules.Items.Add(new DirectoryListing(rule.Name, icon));
                }
                // When the last rule was deleted, a replacement is added first and the stale entry
                // is then removed by index. With index 0 and one item, the replacement ends up
                // alone in the list.
                Rules.Items.RemoveAt(index);
                // If the last or only rule to be deleted, reselect first on the list
                if (rules.Count == 1 || index == 0)
                {
                    Rules.SelectedIndex = 0;
                    OpenRulesWindow(rules[0]);
                }
                else
                {
                    Rules.SelectedIndex = index - 1;
                    OpenRulesWindow(rules[index - 1]);
                }
            }
        }

        /// <summary>
        /// UI button for scanning barcode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Scan_Click(object sender, RoutedEventArgs e)
        {
            OpenScanBarcodeWindow();
        }

        /// <summary>
        /// Displays the barcode scanning window
        /// </summary>
        /// <param name="barcode"></param>
        public void OpenScanBarcodeWindow(string barcode = null)
        {
            logsControl.DisplayBarcodeScanner(barcode);
        }

        /// <summary>
        /// Displays the properties window (min timout to auto process, logs months old etc)
        /// </summary>
        /// <param name="barcode"></param>
        public void OpenPropertiesWindow(string barcode = null)
        {
            PropertiesWindow prop = new PropertiesWindow(this);
            prop.ShowDialog();
        }

        /// <summary>
        /// Refreshes the left column list with any new name change to selected rule on the right
        /// </summary>
        /// <param name="value"></param>
        public void UpdateSelectedRuleName(string value)
        {
            int index = Rules.SelectedIndex;
            // While the list is rebuilt, the selection changes; ignoreRuleChange stops the click
            // handler from reopening a rule during that.
            ignoreRuleChange = true;
            Rules.Items.Clear();
            int i = 0;
            foreach (Rule r in rules)
            {
                if (i == index)
                {
                    r.Name = value;
                }
                string icon = blank_icon;
                if (r.IsActive)
                {
                    icon = active_icon;
                }
                Rules.Items.Add(new DirectoryListing(r.Name, icon));
                i++;
            }
            Rules.SelectedIndex = index;
            ignoreRuleChange = false;
            logsControl.UpdateRules();
        }

        /// <summary>
        /// Refreshes the left column list with any is active change to selected rule on the right
        /// 
        /// tick box was changed on the right hand side
        /// </summary>
        /// <param name="isActive"></param>
        public void UpdateSelectedRuleIsActive(bool isActive)
        {
            int index = Rules.SelectedIndex;
            ignoreRuleChange = true;
            Rules.Items.Clear();
            int i = 0;
            foreach (Rule r in rules)
            {
                if (i == index)
                {
                    r.IsActive = isActive;
                }
                string icon = blank_icon;
                if (r.IsActive)
                {
                    icon = active_icon;
                }
                Rules.Items.Add(new DirectoryListing(r.Name, icon));
                i++;
            }
            Rules.SelectedIndex = index;
            ignoreRuleChange = false;
            logsControl.UpdateRules();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            logsControl.Resized();
        }

        /// <summary>
        /// Checks if the window does not get dragged off the screen
        /// </summary>
        /// <param name="Left"></param>
        /// <param name="Top"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="MinPercentOnScreen"></param>
        /// <returns></returns>
        public bool isOnScreen(int Left, int Top, int Width, int Height, double MinPercentOnScreen = 0.2)
        {
            System.Drawing.Rectangle formRectangle = new System.Drawing.Rectangle(Left, Top, Width, Height);

            double totalPixels = 0;
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                System.Drawing.Rectangle r = System.Drawing.Rectangle.Intersect(formRectangle, screen.WorkingArea);
                if (r.Width != 0 & r.Height != 0)
                {
                    totalPixels = totalPixels + r.Width * r.Height;
                }
            }

            // The area used is the sum of the overlaps with each screen's working area, compared
            // with MinPercentOnScreen of the window area. A 1000x600 window needs 120000 visible
            // pixels at the default 0.2.
            return totalPixels >= formRectangle.Width * formRectangle.Height * MinPercentOnScreen;
        }

        protected override void OnClosed(EventArgs e)
        {
            StringBuilder windowPosition = new StringBuilder();
            windowPosition.Append(Left);
            windowPosition.Append(" ");
            windowPosition.Append(Top);
            windowPosition.Append(" ");
            windowPosition.Append(ActualWidth);
            windowPosition.Append(" ");
            windowPosition.Append(ActualHeight);
            DbManager.UpdateWindowPosition(windowPosition.ToString());
            ni.Visible = false;
            Brarenix.Localize.LocalizationManager.Instance.Dispose();
            // Closing the window shuts the whole application down, which also ends the automated
            // loop through shutdownFlag.
            System.Windows.Application.Current.Shutdown();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing without shutdownFlag only hides the window to the tray. Exit from the tray
            // menu or CloseApplication sets the flag, so the window really closes.
            if (!shutdownFlag)
            {
                this.Hide();
                base.OnClosing(e);
                e.Cancel = true;
            }
        }

        private void ToggleLogs_Click(object sender, RoutedEventArgs e)
        {
            logsControl.DisplaySearch();
            logsControl.ShowLogs();
        }
    }

    /// <summary>
    /// Left side column directoy listings to navigate to
    /// </summary>
    public class DirectoryListing
    {
        public DirectoryListing(String name_, String path_)
        {
            Name = name_;
            Path = path_;
        }

        public string Name { get; set; }
        public string PlaceHolder { get; set; }
        public string Path { get; set; }
    }
}
