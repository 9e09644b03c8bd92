/*
 * Shows one color-replacement dialog per job ticket handle, each on its own STA thread with its
 * own dispatcher, and tracks them in a static dictionary keyed by that handle. OpenWindow parses a
 * pipe-separated parameter string (parent handle, opacity, then plane names), builds the window,
 * loads stored replacements through the native QueryJobticket callback and runs the dispatcher
 * loop. ColorValueSelected and CloseWindow find the window through the dictionary and marshal onto
 * its dispatcher. CloseWindow writes the replacements back to the ticket before closing the window
 * and ending its dispatcher. Replacements travel as an XML fragment, both to the ticket and to
 * .jcr files on disk.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml;
using System.IO;
using System.Windows.Controls;
using EvdeVik.Utilities;
using EvdeVik.Properties;
using GenericHelpers;
using System.Windows.Threading;
using System.Windows.Input;

namespace EvdeVik
{

    public partial class JobColorReplacement : Window
    {
        //Tags
        private const string JOBCOLORREPLACEMENTS = "JobColorReplacements";
        /// <summary>
        /// Element names of the XML fragment: a JobColorReplacements root holding one Tolerance
        /// element and then one JobColorReplacement element per replacement, written by
        /// ReplacementsToString and read by ReplacementsFromString.
        /// </summary>
        private const string JOBCOLORREPLACEMENT = "JobColorReplacement";
        private const string TOLERANCE = "Tolerance";

        /// <summary>
        /// Open dialogs keyed by job ticket handle, shared by every dialog thread and the calling
        /// thread, hence concurrent; entries are added on the dialog's thread in OpenWindow and
        /// removed in CloseWindow.
        /// </summary>
        private readonly static Lazy<ConcurrentDictionary<IntPtr, JobColorReplacement>> lazyInstance = new Lazy<ConcurrentDictionary<IntPtr, JobColorReplacement>>(() => new ConcurrentDictionary<IntPtr, JobColorReplacement>());
        /// <summary>
        /// Plane names in the order received by OpenWindow; ValidateReplacements compares loaded
        /// files against this order.
        /// </summary>
        public List<string> Planes { get; set; } = new List<string>();
        /// <summary>
        /// One entry per plane, in the same order as Planes, holding the values currently picked;
        /// UpdateNewValues writes here and AddButton_Click snapshots it.
        /// </summary>
        public ObservableCollection<PlaneReplacement> Values { get; set; } = new ObservableCollection<PlaneReplacement>();
        /// <summary>
        /// The list shown in the grid; it is what gets saved to the ticket and to .jcr files.
        /// </summary>
        public ObservableCollection<ColorReplacement> Replacements { get; set; } = new ObservableCollection<ColorReplacement>();
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Native callback into the job ticket: query is a command name with any XML payload
        /// appended. RetrieveReplacementFromTicket passes a buffer and its capacity for the reply;
        /// SaveReplacementToTicket passes null and 0.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void JobticketDelegate([In] string query, [Out, Optional] StringBuilder result, int capcity, IntPtr nativeQueue);
        public JobticketDelegate QueryJobticket;
        public IntPtr Jobticket = IntPtr.Zero;
        /// <summary>
        /// Stays zero when no usable parent handle was passed; in that case CloseParent and
        /// OpacityNotify send nothing.
        /// </summary>
        public IntPtr ParentHandle { get; set; } = IntPtr.Zero;
        /// <summary>
        /// Example: data "1234|50|Cyan|Magenta" gives parent handle 1234, opacity 50 and the planes
        /// Cyan and Magenta. With fewer than two non-empty fields, or when the ticket already has
        /// an entry in the dictionary, the call does nothing. The whole window lifetime runs on the
        /// new thread, which blocks in Dispatcher.Run until CloseWindow shuts that dispatcher down.
        /// </summary>
        public static void OpenWindow(IntPtr jobTicket, string data, JobticketDelegate jtDelegate)
        {
            Queue<string> parameters = new Queue<string>(data.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            if (parameters.Count < 2) return;
            //check if window already exist
            if (!lazyInstance.Value.ContainsKey(jobTicket))
            {
                //create new thread
                Thread newWindow = new Thread(() =>
                {
                    // The window is created on the new thread because WPF objects belong to the
                    // thread that creates them, and the dispatcher started below serves only this
                    // thread.
                    JobColorReplacement colorReplacementdialog = new JobColorReplacement();
                    string parentHandleParam = parameters.Dequeue();
                    if (!String.IsNullOrEmpty(parentHandleParam))
                    {
                        System.Windows.Interop.WindowInteropHelper helper;

                        IntPtr parentHandle = IntPtr.Zero;
                        // The handle arrives as decimal text and is parsed at the process's
                        // pointer width. Non-numeric text throws FormatException, and a value too
                        // large for Int32 in a 32-bit process throws OverflowException.
                        if (Environment.Is64BitProcess)
                        {
                            parentHandle = new IntPtr(Convert.ToInt64(parentHandleParam));
                        }
                        else
                        {
                            parentHandle = new IntPtr(Convert.ToInt32(parentHandleParam));
                        }
                        if (parentHandle != IntPtr.Zero)
                        {
                            // WindowInteropHelper.Owner lets a WPF window be owned by a native
                            // window that has no WPF object.
                            helper = new System.Windows.Interop.WindowInteropHelper(colorReplacementdialog)
                            {
                                Owner = parentHandle
                            };
                            colorReplacementdialog.ParentHandle = parentHandle;
                        }
                    }
                    int opacity;
                    // A non-numeric second field leaves the slider at its XAML value.
                    if (Int32.TryParse(parameters.Dequeue(), out opacity))
                        colorReplacementdialog.OpacitySlider.Value = opacity;
                    // Every remaining field is a plane name; each gets a matching
                    // PlaneReplacement, which keeps Values aligned with Planes.
                    foreach (string plane in parameters)
                    {
                        colorReplacementdialog.Planes.Add(plane);
                        colorReplacementdialog.Values.Add(new PlaneReplacement { Plane = plane });
                    }

                    colorReplacementdialog.Jobticket = jobTicket;
                    colorReplacementdialog.QueryJobticket = jtDelegate;
                    // Runs only after Jobticket and QueryJobticket are set, because
                    // RetrieveReplacementFromTicket returns early when the delegate is null.
                    colorReplacementdialog.RetrieveReplacementFromTicket();
                    //add window to concurrent dictionary
                    lazyInstance.Value[jobTicket] = colorReplacementdialog;

                    // Dispatcher.Run below blocks this thread and pumps its messages until
                    // CloseWindow calls BeginInvokeShutdown.
                    colorReplacementdialog.Show();
                    //Start Dispatcher Thread
                    System.Windows.Threading.Dispatcher.Run();
                });
                // WPF windows require a single-threaded apartment thread.
                newWindow.SetApartmentState(ApartmentState.STA);
                newWindow.Start();
            }
        }

        /// <summary>
        /// Expects plane/value pairs with values as hex bytes rescaled to 0–100. For example,
        /// "Cyan|FF|Magenta|80" sets Cyan to 255 / 2.55 = 100 and Magenta to 128 / 2.55 ≈ 50.2. A
        /// list that is shorter than two or has an odd count is ignored completely.
        /// </summary>
        public void UpdateNewValues(List<string> originalValues)
        {
            if (originalValues.Count < 2 || (originalValues.Count % 2) != 0) return;
            // Invoke runs the update on the dialog's thread, which owns the bound Values, and
            // makes the caller wait until it finishes.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    for (int i = 0; i < originalValues.Count; i += 2)
                    {
                        // First throws InvalidOperationException for a name not in Values; the
                        // catch below then ends the loop, and pairs already applied stay applied.
                        var firstValue = Values.First(value => value.Plane == originalValues[i]);
                        firstValue.Value = (Convert.ToInt32(originalValues[i + 1], 16)) / 2.55;
                    }
                }
                catch (Exception e) when (e is ArgumentNullException || e is System.InvalidOperationException) { } //'this' is null, or expected first element is not found, async condition
            });
        }

        /// <summary>
        /// Hands the pipe-separated pairs to the dialog registered for jobTicket; data for a ticket
        /// with no entry in the dictionary is dropped.
        /// </summary>
        public static void ColorValueSelected(IntPtr jobTicket, string data)
        {
            //if window isnt opened because Illustrator is going to sent data without ColorPickerOpened event. 
            //This is for the situation when user left the Seperations dialog, JT will send the colors data
            if (!lazyInstance.Value.ContainsKey(jobTicket))
            {
                return;
            }
            var listContent = new List<string>(data.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            lazyInstance.Value[jobTicket].UpdateNewValues(listContent);
        }

        /// <summary>
        /// The entry is removed first, so a repeated call for the same ticket finds nothing and
        /// does nothing. On the dialog's thread, the replacements are saved to the ticket, then
        /// AllowClose is set so Window_Closing lets the close through. Invoke makes the caller wait
        /// until these steps are done.
        /// </summary>
        public static void CloseWindow(IntPtr jobTicket)
        {
            JobColorReplacement window;
            if (lazyInstance.Value.TryRemove(jobTicket, out window))
            {
                window.Dispatcher.Invoke(() =>
                {
                    window.SaveReplacementToTicket();
                    window.AllowClose = true;
                    window.Close();
                    // Ends Dispatcher.Run so the dialog's thread can finish.
                    window.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                });
            }
        }

        /// <summary>
        /// DataContext is the window itself, so XAML bindings reach Values, Replacements and Planes
        /// directly.
        /// </summary>
        public JobColorReplacement()
        {
            this.DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Writes an indented XML fragment with no declaration. The tolerance slider value is
        /// converted with Convert.ToInt32, which rounds to the nearest integer (a half goes to the
        /// even neighbour). Each item's content comes from ColorReplacement.SaveToXml. Reading
        /// ToleranceSlider ties this method to the dialog's thread.
        /// </summary>
        private string ReplacementsToString(Collection<ColorReplacement> replacments)
        {
            using (var stringWriter = new StringWriter())
            {
                var settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Encoding = Encoding.UTF8;
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.NewLineChars = "\n";

                using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
                {
                    xmlWriter.WriteStartElement(JOBCOLORREPLACEMENTS);

                    //Write Tolerance
                    xmlWriter.WriteElementString(TOLERANCE, Convert.ToInt32(ToleranceSlider.Value).ToString());

                    foreach (ColorReplacement colorReplacement in replacments)
                    {
                        xmlWriter.WriteStartElement(JOBCOLORREPLACEMENT);
                        colorReplacement.SaveToXml(xmlWriter);
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                }
                return stringWriter.ToString();
            }
        }
        /// <summary>
        /// The payload is appended directly after the command name with no separator, giving
        /// "UpdateColorReplacements&lt;JobColorReplacements&gt;…". No reply buffer is passed.
        /// </summary>
        public void SaveReplacementToTicket()
        {
            if (this.QueryJobticket == null) { return; }
            var queryString = "UpdateColorReplacements";
            queryString += ReplacementsToString(this.Replacements);
            this.QueryJobticket(queryString, null, 0, this.Jobticket);
        }

        /// <summary>
        /// Walks every element in the fragment. A Tolerance element sets the slider when its text
        /// is an integer. A JobColorReplacement element is handed to ColorReplacement.ReadFromXml,
        /// and the result is kept only if it has at least one plane. On malformed XML or an invalid
        /// read the result is emptied, but a tolerance that was already applied stays on the
        /// slider.
        /// </summary>
        private Collection<ColorReplacement> ReplacementsFromString(string data)
        {
            var replacements = new Collection<ColorReplacement>();
            try
            {
                using (StringReader stringReader = new StringReader(data))
                {
                    var settings = new XmlReaderSettings();
                    settings.ConformanceLevel = ConformanceLevel.Fragment;
                    using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
                    {
                        xmlReader.MoveToContent();
                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                if (xmlReader.Name == TOLERANCE)
                                {
                                    int tolerance = 0;
                                    if (Int32.TryParse(xmlReader.ReadInnerXml(), out tolerance))
                                    {
                                        ToleranceSlider.Value = tolerance;
                                    };
                                }
                                else if (xmlReader.Name == JOBCOLORREPLACEMENT)
                                {
                                    // Consuming the start tag first lets ReadFromXml begin at the
                                    // element's children.
                                    xmlReader.ReadStartElement(JOBCOLORREPLACEMENT);
                                    var replacement = new ColorReplacement();
                                    replacement.ReadFromXml(xmlReader);
                                    if (replacement.Planes.Any())
                                    {
                                        replacements.Add(replacement);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is InvalidOperationException || e is XmlException)
            {
                replacements.Clear();
            }
            return replacements;
        }
        /// <summary>
        /// Asks the ticket for its stored replacements using a reply buffer of 1,048,576
        /// characters. The grid list is then replaced with the parsed result, so an empty or
        /// unparsable reply leaves it empty.
        /// </summary>
        public void RetrieveReplacementFromTicket()
        {
            if (this.QueryJobticket == null) { return; }
            var queryString = "RetrieveColorReplacements";

            StringBuilder replacementBuilder = new StringBuilder();
            const int bufferSize = 1024 * 1024;
            replacementBuilder.Capacity = bufferSize;
            this.QueryJobticket(queryString, replacementBuilder, bufferSize, this.Jobticket);

            this.Replacements.Clear();
            var replacements = this.ReplacementsFromString(replacementBuilder.ToString());
            foreach (var replacement in replacements)
            {
                this.Replacements.Add(replacement);
            }
        }

        /// <summary>
        /// Copies each plane's current values into new PlaneReplacement objects, so later changes
        /// to Values don't alter the stored item. The item is added only when no existing entry has
        /// both NewItem and OriginalItem equal by == to the new one.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            var planeReplacementsList = new List<PlaneReplacement>();
            foreach (var replacement in this.Values)
            {
                planeReplacementsList.Add(new PlaneReplacement
                {
                    Plane = replacement.Plane,
                    NewValue = replacement.NewValue,
                    Value = replacement.Value
                });
            }

            var replacementItem = new ColorReplacement
            {
                Planes = planeReplacementsList
            };

            if (!Replacements.Where(x => (x.NewItem == replacementItem.NewItem) && (x.OriginalItem == replacementItem.OriginalItem)).Any())
                Replacements.Add(replacementItem);
        }

        /// <summary>
        /// Stays false until CloseWindow sets it. While it is false, every close attempt (the Apply
        /// button, Escape or the title bar) is cancelled and turned into a message to the parent
        /// window.
        /// </summary>
        public Boolean AllowClose { get; set; } = false;
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!AllowClose)
            {
                e.Cancel = true;
                CloseParent();
            }
        }

        /// <summary>
        /// Recreated on each slider change after the running one is stopped, so the parent is not
        /// notified until a full second passes without another change.
        /// </summary>
        public DispatcherTimer OpacityTimer { get; private set; }
        private void CloseParent()
        {
            //send close event
            if (ParentHandle != IntPtr.Zero)
            {
                //send message to close JobPreview for TopLayer; posted, not sent: the parent answers
                //with CloseWindow, which waits for this thread
                PostMessage(ParentHandle, 0x0010, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Loops over a copy because removing items from the collection being enumerated would
        /// throw. The selection is also copied, since each removal changes the grid's
        /// SelectedItems.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            var replacementList = new ObservableCollection<ColorReplacement>(this.Replacements);
            var selectedItems = new List<ColorReplacement>(ReplacementsGrid.SelectedItems.Cast<ColorReplacement>().ToList());
            foreach (var value in replacementList)
            {
                if (selectedItems.Contains(value))
                    Replacements.Remove(value);
            }
        }

        /// <summary>
        /// Accepts a set only when it is non-empty and its first replacement lists exactly this
        /// dialog's planes in the same order. For example, with Planes [Cyan, Magenta], a file
        /// whose first entry has [Magenta, Cyan] is rejected. Later replacements are not checked.
        /// </summary>
        private bool ValidateReplacements(Collection<ColorReplacement> replacements)
        {
            if (!replacements.Any()) { return false; };
            var replacement = replacements[0];
            if (replacement.Planes.Count != this.Planes.Count) { return false; }
            for (int i = 0; i < this.Planes.Count; i++)
            {
                if (!this.Planes[i].Equals(replacement.Planes[i].Plane)) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Reads UTF-16 text, matching what Save_Click writes. The list is cleared before
        /// validation, so a rejected file leaves it empty and shows the warning. The file's
        /// Tolerance value is applied to the slider even when the file is rejected.
        /// </summary>
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "(*.jcr)|*.jcr";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Stream fileStream;
                if ((fileStream = openFileDialog.OpenFile()) != null)
                {
                    fileStream.Position = 0;
                    using (StreamReader sr = new StreamReader(fileStream, new UnicodeEncoding()))
                    {
                        Replacements.Clear();

                        var tempReplacements = ReplacementsFromString(sr.ReadToEnd());
                        if (ValidateReplacements(tempReplacements))
                        {
                            foreach (var tempReplacement in tempReplacements)
                            {
                                Replacements.Add(tempReplacement);
                            }
                        }
                        else
                        {
                            MessageBox.Show(this, Translator.Translate(EvdeVik.Properties.Resources.plane_warning), this.Title);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the same fragment the ticket receives, encoded as UTF-16 to match Load_Click;
        /// disposing the writer also closes the file stream.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "(*.jcr)|*.jcr";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Stream fileStream;
                if ((fileStream = saveFileDialog.OpenFile()) != null)
                {
                    var XMLString = ReplacementsToString(Replacements);
                    using (var sw = new StreamWriter(fileStream, new UnicodeEncoding()))
                    {
                        sw.Write(XMLString);
                        sw.Flush();
                        fileStream.Seek(0, SeekOrigin.Begin);
                    }
                }
            }
        }

        /// <summary>
        /// Goes through Window_Closing, which cancels the close while AllowClose is false and
        /// messages the parent instead.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Close this window when Escape key is pressed (for convinience no need to dock window to close)
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Sends the slider value, truncated to an int, synchronously to the parent; the first
        /// message parameter is always 1.
        /// </summary>
        private void OpacityNotify(object sender, EventArgs e)
        {
            if (ParentHandle != IntPtr.Zero)
            {
                SendMessage(ParentHandle, 0x8069, new IntPtr(1), new IntPtr((int)OpacitySlider.Value));
            }
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //restart timer when notify
            if (OpacityTimer?.IsEnabled ?? false) OpacityTimer.Stop();

            // Create new timer
            OpacityTimer = new System.Windows.Threading.DispatcherTimer();
            OpacityTimer.Tick += OpacityNotify;
            OpacityTimer.Interval = new TimeSpan(0, 0, 1);
            //Start timer
            OpacityTimer.Start();
        }
    }

}
