/*
 * Runs a WPF window for editing color replacements, with one window for each native queue pointer.
 * Each window runs on its own STA thread and is listed in a static map so the native side can
 * later close it. OpenWindow splits a pipe-separated string into an owner window handle and a list
 * of plane names, builds the per-tab value lists from those names, and loads the stored
 * replacements through the QueryQueue callback. Replacements travel as XML fragments in both
 * directions, to the callback and to .jcr, .rgbjcr and .cmykjcr files. The three tab lists
 * (device, RGB input, CMYK input) are merged again on OK. Measure and Convert fill L, A and B from
 * a measurement and turn them into plane values for the device tab.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml;


using Windows = System.Windows.Forms;
using EvdeVik.Utilities;
using EvdeVik.Controls;
using EvdeVik.XMLContent;

namespace EvdeVik.XAML
{
    /// <summary>
    /// Interaction logic for ManageColorReplacement.xaml
    /// </summary>
    public partial class ManageColorReplacement : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Element and attribute names shared by the XML reader and writers below, so that files
        /// and callback payloads use the same tags.
        /// </summary>
        private const string JOBCOLORREPLACEMENTS = "JobColorReplacements";
        private const string JOBCOLORREPLACEMENT = "JobColorReplacement";
        private const string COLORLAB = "COLORLAB";
        private const string CONVERTLAB = "CONVERT_LAB";
        private const string TOLERANCE = "Tolerance";
        private const string INPUTTYPE = "inputtype";

        /// <summary>
        /// Maps each native queue pointer to its open window. It is concurrent because OpenWindow
        /// and CloseWindow run on the caller's thread while each window runs on its own thread. The
        /// Lazy creates the map on first use.
        /// </summary>
        private static readonly Lazy<ConcurrentDictionary<IntPtr, ManageColorReplacement>> lazyInstance = new Lazy<ConcurrentDictionary<IntPtr, ManageColorReplacement>>(() =>
        {
            return new ConcurrentDictionary<IntPtr, ManageColorReplacement>();
        });
        /// <summary>
        /// Native pointer passed back unchanged on every QueryQueue call; it is also this window's
        /// key in the static map.
        /// </summary>
        public IntPtr theQueue = IntPtr.Zero;
        /// <summary>
        /// Native handle of the most recently opened window that got an owner. It is static, so all
        /// open windows share it, and Measure_Click sends it so the native side can parent its
        /// measuring dialog.
        /// </summary>
        public static IntPtr measureDlgParentHandle { get; set; } = IntPtr.Zero;
        /// <summary>
        /// Owner handle parsed in OpenWindow. It is static and shared, and OnClosing brings it back
        /// to the foreground.
        /// </summary>
        public static IntPtr parentHandle { get; set; } = IntPtr.Zero;

        /// <summary>
        /// Win32 call used by OnClosing to give focus back to the owner window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Native callback that every exchange goes through. The query holds an operation name
        /// followed directly by its payload; calls that expect no reply pass a null buffer and a
        /// capacity of 0.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void QueueDelegate(string query, StringBuilder result, int capacity, IntPtr nativeQueue);
        /// <summary>
        /// Stays null until OpenWindow sets it; the query methods below return early while it is
        /// null, except Convert_Click.
        /// </summary>
        public QueueDelegate QueryQueue;
        /// <summary>
        /// Plane names in the order OpenWindow received them. This order sorts loaded replacements
        /// and is the exact sequence ValidateReplacements requires.
        /// </summary>
        public List<string> Planes { get; set; } = new List<string>();
        /// <summary>
        /// Device-tab input row, with one entry per plane; InOutColor_InOutColorAdd copies it and
        /// Convert_Click writes its NewValue fields.
        /// </summary>
        public ObservableCollection<PlaneReplacement> Values { get; set; } = new ObservableCollection<PlaneReplacement>();
        /// <summary>
        /// Target-value rows for the RGB and CMYK tabs, with one entry per plane, the same as
        /// Values.
        /// </summary>
        public ObservableCollection<PlaneReplacement> ValuesForTabRGB { get; set; } = new ObservableCollection<PlaneReplacement>();
        public ObservableCollection<PlaneReplacement> ValuesForTabCMYK { get; set; } = new ObservableCollection<PlaneReplacement>();
        /// <summary>
        /// Input channels for the RGB tab: Red, Green and Blue are added only when Cyan, Magenta
        /// and Yellow are planes.
        /// </summary>
        public ObservableCollection<PlaneReplacement> RGBValues { get; set; } = new ObservableCollection<PlaneReplacement>();
        /// <summary>
        /// Input channels for the CMYK tab: only the process planes that are present, under their
        /// own names.
        /// </summary>
        public ObservableCollection<PlaneReplacement> CMYKValues { get; set; } = new ObservableCollection<PlaneReplacement>();
        /// <summary>
        /// Stored replacements for each tab. Each list is kept in step with the matching output
        /// panel, so every entry has one display control.
        /// </summary>
        public ObservableCollection<ColorReplacement> Replacements { get; set; } = new ObservableCollection<ColorReplacement>();
        public ObservableCollection<ColorReplacement> RGBReplacements { get; set; } = new ObservableCollection<ColorReplacement>();
        public ObservableCollection<ColorReplacement> CMYKReplacements { get; set; } = new ObservableCollection<ColorReplacement>();

        /// <summary>
        /// Expects data shaped like "handle|plane|plane", for example
        /// "1234|Cyan|Magenta|Yellow|Black|Orange". Empty tokens are dropped, and if no token is
        /// left no window is made. If a window for pQueue is already listed, the call does nothing.
        /// </summary>
        public static void OpenWindow(IntPtr pQueue, string data, QueueDelegate queueDelegate)
        {
            Queue<string> list = new Queue<string>(data.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
            if (list.Count < 1)
            {
                return;
            }
            if (!lazyInstance.Value.ContainsKey(pQueue))
            {
                // Each window gets a dedicated thread with its own dispatcher, so it runs apart
                // from the native caller's thread.
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    var window = new ManageColorReplacement();

                    // The first token is always taken as the owner handle; the tokens left in the
                    // queue are the plane names.
                    var handle = list.Dequeue();

                    if (!String.IsNullOrEmpty(handle))
                    {
                        // The handle text is parsed to the process's pointer width. On a 32-bit
                        // process, a value outside the Int32 range throws OverflowException.
                        if (Environment.Is64BitProcess)
                        {
                            parentHandle = (IntPtr)Convert.ToInt64(handle);
                        }
                        else
                        {
                            parentHandle = (IntPtr)Convert.ToInt32(handle);
                        }
                        if (parentHandle != IntPtr.Zero)
                        {
                            // Setting Owner keeps this window above the native parent.
                            // EnsureHandle creates the native window before Show, so its handle
                            // can be handed to the measuring dialog.
                            WindowInteropHelper wnd = new WindowInteropHelper(window);
                            wnd.Owner = parentHandle;

                            if (wnd.Handle != IntPtr.Zero)
                            {
                                measureDlgParentHandle = wnd.Handle;
                            }
                            else
                            {
                                measureDlgParentHandle = wnd.EnsureHandle();
                            }
                        }
                    }
                    // Every plane gets one entry in each of the three tab lists. Cyan, Magenta and
                    // Yellow are also mapped to Red, Green and Blue input channels, and Black
                    // appears only in CMYK. For example, the planes Cyan, Magenta, Yellow, Black
                    // and Orange give 5 entries per tab list, 3 RGBValues and 4 CMYKValues.
                    foreach (string plane in list)
                    {
                        window.Planes.Add(plane);
                        window.Values.Add(new PlaneReplacement() { Plane = plane });
                        window.ValuesForTabRGB.Add(new PlaneReplacement() { Plane = plane });
                        window.ValuesForTabCMYK.Add(new PlaneReplacement() { Plane = plane });
                        if (plane == "Cyan")
                        {
                            window.RGBValues.Add(new PlaneReplacement() { Plane = "Red" });
                            window.CMYKValues.Add(new PlaneReplacement() { Plane = plane});
                        }
                        if (plane == "Magenta")
                        {
                            window.RGBValues.Add(new PlaneReplacement() { Plane = "Green" });
                            window.CMYKValues.Add(new PlaneReplacement() { Plane = plane});
                        }
                        if (plane == "Yellow")
                        {
                            window.RGBValues.Add(new PlaneReplacement() { Plane = "Blue" });
                            window.CMYKValues.Add(new PlaneReplacement() { Plane = plane});
                        }
                        if (plane == "Black")
                        {
                            window.CMYKValues.Add(new PlaneReplacement() { Plane = plane});
                        }
                    }

                    // The pointer and callback must be set before RetrieveReplacementFromQueue,
                    // which returns without doing anything while QueryQueue is null.
                    window.theQueue = pQueue;
                    window.QueryQueue = queueDelegate;
                    window.RetrieveReplacementFromQueue();

                    // The window is registered before Show, so CloseWindow can find it as soon as
                    // it is on screen.
                    lazyInstance.Value[pQueue] = window;
                    window.Show();

                    // Runs this thread's message loop; the call blocks and keeps the window
                    // responsive until the dispatcher is shut down.
                    System.Windows.Threading.Dispatcher.Run();
                }));
                // WPF windows require a single-threaded apartment, and it must be set before
                // Start.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        /// <summary>
        /// Removes the window from the map and marshals AllowClose = true onto the window's own
        /// thread. Invoke blocks until the flag is set. The window is not closed here, and an
        /// unknown pointer is ignored.
        /// </summary>
        public static void CloseWindow(IntPtr theQueue)
        {
            ManageColorReplacement window;
            if (lazyInstance.Value.TryRemove(theQueue, out window))
            {
                window.Dispatcher.Invoke(() =>
                {
                    window.AllowClose = true;
                });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name; the L, A and B setters pass their names
        /// explicitly.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region L*a*b Values

        /// <summary>
        /// L*a*b* values that the window's bindings read through DataContext. LAB_FromString fills
        /// them, and Convert_Click rounds and sends them. The setters raise PropertyChanged even
        /// when the value does not change.
        /// </summary>
        private double _L;
        private double _A;
        private double _B;

        public double L
        {
            get { return _L; }
            set
            {
                _L = value;
                OnPropertyChanged("L");
            }
        }

        public double A
        {
            get { return _A; }
            set
            {
                _A = value;
                OnPropertyChanged("A");
            }
        }

        public double B
        {
            get { return _B; }
            set
            {
                _B = value;
                OnPropertyChanged("B");
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageColorReplacement"/> class.
        /// </summary>
        public ManageColorReplacement()
        {
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads resolve against this window.
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Asks the native side for its stored replacements in a buffer of 0x100000 (1,048,576)
        /// characters, then rebuilds all three tabs from the reply. Each entry is routed by
        /// InputType, and any value other than RGB or CMYK, including 0 for a missing attribute,
        /// lands in the device tab.
        /// </summary>
        public void RetrieveReplacementFromQueue()
        {
            if (this.QueryQueue == null)
            {
                return;
            }

            string pszQuery = "RetrieveColorReplacements";

            StringBuilder pszResult = new StringBuilder(0x100000);

            QueryQueue(pszQuery, pszResult, 0x100000, theQueue);

            // All three lists and panels are cleared even when the reply is empty or cannot be
            // parsed, so the tabs then show nothing.
            this.Replacements.Clear();
            this.OutputList.Children.Clear();

            this.RGBReplacements.Clear();
            this.RGBOutputList.Children.Clear();

            this.CMYKReplacements.Clear();
            this.CMYKOutputList.Children.Clear();

            foreach (ColorReplacement replacements in this.ReplacementsFromString(pszResult.ToString()))
            {
                switch(replacements.InputType)
                {
                    case (int)ColorSpaceType.RGB:
                        {
                            RGBReplacements.Add(replacements);
                            RGBInOutColorDisplay newDisplay = new RGBInOutColorDisplay(replacements);
                            newDisplay.InOutColorRemove += new RGBInOutColorRemoveEventHandler(this.RGBInOutColorDisplay_InOutColorRemove);
                            this.RGBOutputList.Children.Add(newDisplay);
                        }
                        break;
                    case (int)ColorSpaceType.CMYK:
                        {
                            CMYKReplacements.Add(replacements);
                            CMYKInOutColorDisplay newDisplay = new CMYKInOutColorDisplay(replacements);
                            newDisplay.InOutColorRemove += new CMYKInOutColorRemoveEventHandler(this.CMYKInOutColorDisplay_InOutColorRemove);
                            this.CMYKOutputList.Children.Add(newDisplay);
                        }
                        break;
                    // Only device-tab displays get the MakeDeviceSpot handler and a visible apply
                    // checkbox; RGB and CMYK displays support only removal.
                    default:
                        {
                            Replacements.Add(replacements);
                            InOutColorDisplay newDisplay = new InOutColorDisplay(replacements);
                            newDisplay.InOutColorRemove += new InOutColorRemoveEventHandler(this.InOutColorDisplay_InOutColorRemove);
                            newDisplay.MakeDeviceSpot += new MakeDeviceSpotEventHandler(this.InOutColorDisplay_MakeDeviceSpot);
                            newDisplay.checkApply.Visibility = Visibility.Visible;
                            this.OutputList.Children.Add(newDisplay);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Parses a replacement fragment into a list. Tolerance updates the slider straight away.
        /// Each JobColorReplacement is read with its inputtype attribute, and entries with no
        /// planes are dropped. Any parse or format error empties the whole result, so callers get
        /// either every entry or none.
        /// </summary>
        private Collection<ColorReplacement> ReplacementsFromString(string data)
        {
            Collection<ColorReplacement> replacements = new Collection<ColorReplacement>();

            try
            {
                using (StringReader reader = new StringReader(data))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Fragment conformance accepts input with no XML declaration, which is how
                    // ReplacementsToString writes it.
                    settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                    using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                    {
                        // Positions on the first element; the loop's first Read moves past it, so
                        // a wrapping JobColorReplacements element is not handled itself.
                        xmlReader.MoveToContent();
                        while (xmlReader.Read())
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                if (xmlReader.Name == TOLERANCE)
                                {
                                    int iTol = 0;
                                    // Tolerance text that is not an integer is ignored and leaves
                                    // the slider as it was. The slider is set during parsing, so a
                                    // later error that clears the list does not undo it.
                                    if (Int32.TryParse(xmlReader.ReadInnerXml(), out iTol))
                                    {
                                        ToleranceSlider.Value = Convert.ToDouble(iTol);
                                    }
                                }
                                else if (xmlReader.Name == JOBCOLORREPLACEMENT)
                                {
                                    int iInputType = 0;
                                    // A new NumberFormatInfo is culture-independent, so the
                                    // attribute parses the same in every locale.
                                    NumberFormatInfo provider = new NumberFormatInfo();
                                    
                                    var attr = xmlReader.GetAttribute(INPUTTYPE);
                                    // Without the attribute the input type stays 0. A non-numeric
                                    // value throws FormatException, which the filter below
                                    // catches.
                                    if (attr != null)
                                        iInputType = Convert.ToInt32(attr, provider);

                                    // Moves past the start tag so that
                                    // ColorReplacement.ReadFromXml begins at the element's
                                    // children.
                                    xmlReader.ReadStartElement(JOBCOLORREPLACEMENT);
                                    ColorReplacement replacement = new ColorReplacement();
                                    replacement.ReadFromXml(xmlReader);
                                    if (replacement.Planes.Any())
                                    {
                                        replacement.InputType = iInputType;
                                        replacements.Add(replacement);
                                    }
                                }
                            }
                        }
                        // Sorts each entry's planes by their index in Planes. A name not in Planes
                        // gets index -1 and sorts first. OrderBy is stable, so ties keep their
                        // file order; for example, Magenta, Cyan becomes Cyan, Magenta when Planes
                        // starts with Cyan.
                        foreach (ColorReplacement replacement in replacements)
                        {
                            replacement.Planes = replacement.Planes.OrderBy(plane => Planes.IndexOf(plane.Plane)).ToList();
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is XmlException || ex is FormatException)
            {
                replacements.Clear();
            }

            return replacements;
        }

        /// <summary>
        /// Merges the three tabs into one list and sends it with "UpdateColorReplacements" directly
        /// followed by the XML. No reply buffer is passed. RGB and CMYK entries have their
        /// InputType overwritten in place so the native side can route them; device entries keep
        /// the InputType they already hold.
        /// </summary>
        public void SaveReplacementToQueue()
        {
            if (this.QueryQueue == null)
            {
                return;
            }

            string pszQuery = "UpdateColorReplacements";

            ObservableCollection<ColorReplacement> replacements = new ObservableCollection<ColorReplacement>();

            foreach (ColorReplacement replacement in Replacements)
            {
                replacements.Add(replacement);
            }

            foreach (ColorReplacement replacement in RGBReplacements)
            {
                replacement.InputType = (int)ColorSpaceType.RGB;
                replacements.Add(replacement);
            }

            foreach (ColorReplacement replacement in CMYKReplacements)
            {
                replacement.InputType = (int)ColorSpaceType.CMYK;
                replacements.Add(replacement);
            }

            pszQuery += ReplacementsToString(replacements);

            QueryQueue(pszQuery, null, 0, theQueue);
        }

        /// <summary>
        /// Writes the whole list as one JobColorReplacements element with a Tolerance child, then
        /// one JobColorReplacement child per entry carrying its inputtype attribute. The
        /// indentation uses tabs and "\n".
        /// </summary>
        private string ReplacementsToString(Collection<ColorReplacement> replacments)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Encoding = Encoding.UTF8;
                settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.NewLineChars = "\n";
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings))
                {
                    writer.WriteStartElement(JOBCOLORREPLACEMENTS);
                    // Convert.ToInt32 rounds the slider value to the nearest integer, with ties
                    // going to the even value: 2.5 is written as 2 and 3.5 as 4.
                    writer.WriteElementString(TOLERANCE, Convert.ToInt32(ToleranceSlider.Value).ToString());
                    foreach (ColorReplacement replacment in replacments)
                    {
                        writer.WriteStartElement(JOBCOLORREPLACEMENT);
                        writer.WriteAttributeString(INPUTTYPE, Convert.ToString(replacment.InputType));
                        replacment.SaveToXml(writer);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Gate that Window_Closing checks: while it is false, the close is cancelled. CloseWindow
        /// sets it to true.
        /// </summary>
        public bool AllowClose { get; set; }

        /// <summary>
        /// Calls CloseWindow first, which on the window's own thread sets AllowClose at once when
        /// the pointer is still listed, so the close then goes through. When the pointer is already
        /// gone, the close goes through only if AllowClose was set earlier.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            CloseWindow(theQueue);

            if (!this.AllowClose)
                e.Cancel = true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        /// <summary>
        /// Copies the device input row into new PlaneReplacement objects, so later edits to the row
        /// do not change the stored entry. It then adds the copy, or asks before replacing an entry
        /// with the same OriginalItem; if the user answers No, nothing changes.
        /// </summary>
        protected void InOutColor_InOutColorAdd(object sender, EventArgs e)
        {
            List<PlaneReplacement> replacementPlanes = new List<PlaneReplacement>();

            foreach (PlaneReplacement plane in Values)
                    replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = plane.Value });

            ColorReplacement replacement = new ColorReplacement { Planes = replacementPlanes };

            ColorReplacement duplicate = Replacements.FirstOrDefault(x => x.OriginalItem == replacement.OriginalItem);
            if (duplicate != null)
            {
                if (MessageBox.Show(this, Translator.Translate(Properties.Resources.exist_input_warning), Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // A temporary display is built for the old entry only to get its plane values
                    // in display form. The first panel control whose values match in order is
                    // removed, so the list and panel stay in step.
                    InOutColorDisplay duplicteDisplay = new InOutColorDisplay(duplicate);
                    foreach (InOutColorDisplay display in OutputList.Children.OfType<InOutColorDisplay>().ToList())
                    {
                        if (display.Color.Select(plane => plane.Value).SequenceEqual(duplicteDisplay.Color.Select(plane => plane.Value)))
                        {
                            OutputList.Children.Remove(display);
                            break;
                        }
                    }
                    Replacements.Remove(duplicate);
                    AddReplacementAndDisplay(replacement);
                }
            }
            else
            {
                AddReplacementAndDisplay(replacement);
            }
        }

        /// <summary>
        /// Builds an RGB-tab replacement in plane order. The target NewValue always comes from
        /// ValuesForTabRGB, but the input Value for Cyan, Magenta and Yellow comes from the Red,
        /// Green and Blue channels. For example, Cyan with NewValue 40 and Red with Value 200 gives
        /// Plane Cyan, NewValue 40, Value 200. Other planes keep their own Value.
        /// </summary>
        protected void RGBInOutColor_InOutColorAdd(object sender, EventArgs e)
        {
            List<PlaneReplacement> replacementPlanes = new List<PlaneReplacement>();

            foreach (PlaneReplacement plane in ValuesForTabRGB)
            {
                if (plane.Plane == "Cyan")
                {
                    // If no Red entry is found, the inner loop ends without a match and Cyan is
                    // left out of the new replacement.
                    foreach (PlaneReplacement p in RGBValues)
                    {
                        if (p.Plane == "Red")
                        {
                            replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = p.Value });
                            break;
                        }
                    }
                }
                else if (plane.Plane == "Magenta")
                {
                    foreach (PlaneReplacement p in RGBValues)
                    {
                        if (p.Plane == "Green")
                        {
                            replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = p.Value});
                            break;
                        }
                    }
                }
                else if (plane.Plane == "Yellow")
                {
                    foreach (PlaneReplacement p in RGBValues)
                    {
                        if (p.Plane == "Blue")
                        {
                            replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = p.Value});
                            break;
                        }
                    }
                }
                else
                {
                    replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = plane.Value});
                }
            }

            ColorReplacement replacement = new ColorReplacement { Planes = replacementPlanes };

            ColorReplacement duplicate = RGBReplacements.FirstOrDefault(x => x.OriginalItem == replacement.OriginalItem);
            if (duplicate != null)
            {
                if (MessageBox.Show(this, Translator.Translate(Properties.Resources.exist_input_warning), Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    RGBInOutColorDisplay duplicateDisplay = new RGBInOutColorDisplay(duplicate);
                    foreach (RGBInOutColorDisplay display in RGBOutputList.Children.OfType<RGBInOutColorDisplay>().ToList())
                    {
                        if (display.Color.Select(plane => plane.Value).SequenceEqual(duplicateDisplay.Color.Select(plane => plane.Value)))
                        {
                            RGBOutputList.Children.Remove(display);
                            break;
                        }
                    }
                    RGBReplacements.Remove(duplicate);
                    AddRGBReplacementAndDisplay(replacement);
                }
            }
            else
            {
                AddRGBReplacementAndDisplay(replacement);
            }
        }

        /// <summary>
        /// Same as the RGB handler, except that each process plane takes its input Value from the
        /// CMYKValues entry with the same name; planes outside C, M, Y and K keep their own Value.
        /// </summary>
        protected void CMYKInOutColor_InOutColorAdd(object sender, EventArgs e)
        {
            List<PlaneReplacement> replacementPlanes = new List<PlaneReplacement>();

            foreach (PlaneReplacement plane in ValuesForTabCMYK)
            {
                if (plane.Plane == "Cyan")
                {
                    foreach (PlaneReplacement p in CMYKValues)
                    {
                        if (p.Plane == "Cyan")
                        {
                            replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = p.Value});
                            break;
                        }
                    }
                }
                else if (plane.Plane == "Magenta")
                {
                    foreach (PlaneReplacement p in CMYKValues)
                    {
                        if (p.Plane == "Magenta")
                        {
                            replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = p.Value});
                            break;
                        }
                    }
                }
                else if (plane.Plane == "Yellow")
                {
                    foreach (PlaneReplacement p in CMYKValues)
                    {
                        if (p.Plane == "Yellow")
                        {
                            replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = p.Value});
                            break;
                        }
                    }
                }
                else if (plane.Plane == "Black")
                {
                    foreach (PlaneReplacement p in CMYKValues)
                    {
                        if (p.Plane == "Black")
                        {
                            replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = p.Value});
                            break;
                        }
                    }
                }
                else
                {
                    replacementPlanes.Add(new PlaneReplacement { Plane = plane.Plane, NewValue = plane.NewValue, Value = plane.Value});
                }
            }

            ColorReplacement replacement = new ColorReplacement { Planes = replacementPlanes };

            ColorReplacement duplicate = CMYKReplacements.FirstOrDefault(x => x.OriginalItem == replacement.OriginalItem);
            if (duplicate != null)
            {
                if (MessageBox.Show(this, Translator.Translate(Properties.Resources.exist_input_warning), Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    CMYKInOutColorDisplay duplicateDisplay = new CMYKInOutColorDisplay(duplicate);
                    foreach (CMYKInOutColorDisplay display in CMYKOutputList.Children.OfType<CMYKInOutColorDisplay>().ToList())
                    {
                        if (display.Color.Select(plane => plane.Value).SequenceEqual(duplicateDisplay.Color.Select(plane => plane.Value)))
                        {
                            CMYKOutputList.Children.Remove(display);
                            break;
                        }
                    }
                    CMYKReplacements.Remove(duplicate);
                    AddCMYKReplacementAndDisplay(replacement);
                }
            }
            else
            {
                AddCMYKReplacementAndDisplay(replacement);
            }
        }

        /// <summary>
        /// Adds the entry and its display together, so Replacements and OutputList stay in step. It
        /// wires the same handlers as RetrieveReplacementFromQueue and Load_Click.
        /// </summary>
        private void AddReplacementAndDisplay(ColorReplacement replacement)
        {
            Replacements.Add(replacement);
            InOutColorDisplay newDisplay = new InOutColorDisplay(replacement);
            newDisplay.InOutColorRemove += new InOutColorRemoveEventHandler(this.InOutColorDisplay_InOutColorRemove);
            newDisplay.MakeDeviceSpot += new MakeDeviceSpotEventHandler(this.InOutColorDisplay_MakeDeviceSpot);
            newDisplay.checkApply.Visibility = Visibility.Visible;
            OutputList.Children.Add(newDisplay);
        }

        /// <summary>
        /// RGB counterpart of AddReplacementAndDisplay; the display only has a remove event.
        /// </summary>
        private void AddRGBReplacementAndDisplay(ColorReplacement replacement)
        {
            RGBReplacements.Add(replacement);
            RGBInOutColorDisplay newDisplay = new RGBInOutColorDisplay(replacement);
            newDisplay.InOutColorRemove += new RGBInOutColorRemoveEventHandler(this.RGBInOutColorDisplay_InOutColorRemove);
            this.RGBOutputList.Children.Add(newDisplay);
        }

        /// <summary>
        /// CMYK counterpart of AddReplacementAndDisplay; the display only has a remove event.
        /// </summary>
        private void AddCMYKReplacementAndDisplay(ColorReplacement replacement)
        {
            CMYKReplacements.Add(replacement);
            CMYKInOutColorDisplay newDisplay = new CMYKInOutColorDisplay(replacement);
            newDisplay.InOutColorRemove += new CMYKInOutColorRemoveEventHandler(this.CMYKInOutColorDisplay_InOutColorRemove);
            this.CMYKOutputList.Children.Add(newDisplay);
        }

        /// <summary>
        /// Rebuilds a comparison entry from the display's planes. It checks for a match with
        /// ColorReplacementEq, then removes the first stored entry that ColorReplacement.Equals
        /// matches. The display leaves the panel even when no stored entry matched.
        /// </summary>
        protected void InOutColorDisplay_InOutColorRemove(object sender, InOutColorRemoveEventArgs e)
        {
            ColorReplacement remove = new ColorReplacement();

            foreach (PlaneReplacement plane in e.ColorDisplay.Color)
            {
                remove.Planes.Add(plane);
            }

            if (Replacements.Contains(remove, new ColorReplacementEq()))
            {
                foreach (ColorReplacement replacement in Replacements)
                {
                    if (replacement.Equals(remove))
                    {
                        Replacements.Remove(replacement);
                        break;
                    }
                }
            }

            OutputList.Children.Remove(e.ColorDisplay);
        }

        /// <summary>
        /// RGB counterpart of the device-tab remove handler, with the same two equality checks and
        /// an unconditional removal from the panel.
        /// </summary>
        protected void RGBInOutColorDisplay_InOutColorRemove(object sender, RGBInOutColorRemoveEventArgs e)
        {
            ColorReplacement remove = new ColorReplacement();

            foreach (PlaneReplacement plane in e.ColorDisplay.Color)
            {
                remove.Planes.Add(plane);
            }

            if (RGBReplacements.Contains(remove, new ColorReplacementEq()))
            {
                foreach (ColorReplacement replacement in RGBReplacements)
                {
                    if (replacement.Equals(remove))
                    {
                        RGBReplacements.Remove(replacement);
                        break;
                    }
                }
            }

            RGBOutputList.Children.Remove(e.ColorDisplay);
        }

        /// <summary>
        /// CMYK counterpart of the device-tab remove handler, with the same two equality checks and
        /// an unconditional removal from the panel.
        /// </summary>
        protected void CMYKInOutColorDisplay_InOutColorRemove(object sender, CMYKInOutColorRemoveEventArgs e)
        {
            ColorReplacement remove = new ColorReplacement();

            foreach (PlaneReplacement plane in e.ColorDisplay.Color)
            {
                remove.Planes.Add(plane);
            }

            if (CMYKReplacements.Contains(remove, new ColorReplacementEq()))
            {
                foreach (ColorReplacement replacement in CMYKReplacements)
                {
                    if (replacement.Equals(remove))
                    {
                        CMYKReplacements.Remove(replacement);
                        break;
                    }
                }
            }

            CMYKOutputList.Children.Remove(e.ColorDisplay);
        }

        /// <summary>
        /// Sends one replacement to the native side with "MakeDeviceSpot" followed by the XML. The
        /// wrapper has no Tolerance element and no inputtype attribute. The callback gets a null
        /// buffer and a capacity of 0, so no reply is read.
        /// </summary>
        protected void InOutColorDisplay_MakeDeviceSpot(object sender, MakeDeviceSpotEventArgs e)
        {
            if (this.QueryQueue == null)
            {
                return;
            }

            string pszQuery = "MakeDeviceSpot";

            StringBuilder pszResult = new StringBuilder(0x100000);

            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Encoding = Encoding.UTF8;
                settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.NewLineChars = "\n";
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings))
                {
                    writer.WriteStartElement(JOBCOLORREPLACEMENTS);
                    writer.WriteStartElement(JOBCOLORREPLACEMENT);
                    e.Spot.SaveToXml(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                pszQuery += stringWriter.ToString();
            }

            QueryQueue(pszQuery, null, 0, theQueue);
        }

        /// <summary>
        /// Reads a reply shaped like &lt;COLORLAB L="52.3" A="-4.1" B="10"/&gt; into L, A and B,
        /// using "." as the decimal separator. A missing attribute converts to 0. A reply with
        /// another root element changes nothing, and malformed XML is ignored.
        /// </summary>
        private void LAB_FromString(string data)
        {
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            try
            {
                using (StringReader reader = new StringReader(data))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                    using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                    {
                        xmlReader.MoveToContent();

                        if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == COLORLAB)
                        {
                            L = Convert.ToDouble(xmlReader.GetAttribute("L"), provider);
                            A = Convert.ToDouble(xmlReader.GetAttribute("A"), provider);
                            B = Convert.ToDouble(xmlReader.GetAttribute("B"), provider);
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is XmlException)
            {
            }
        }

        /// <summary>
        /// Sends "MeasureSingleColor" followed by this window's handle in decimal, for example
        /// "MeasureSingleColor656122", or "0" when no owner handle was set. An empty reply leaves
        /// L, A and B unchanged.
        /// </summary>
        private void Measure_Click(object sender, RoutedEventArgs e)
        {
            if (this.QueryQueue == null)
            {
                return;
            }

            string pszQuery = "MeasureSingleColor";
            pszQuery += (measureDlgParentHandle == IntPtr.Zero) ? "0" : measureDlgParentHandle.ToString();

            StringBuilder pszResult = new StringBuilder(0x100000);

            QueryQueue(pszQuery, pszResult, 0x100000, theQueue);
            if (pszResult.Length > 0)
                this.LAB_FromString(pszResult.ToString());
        }

        /// <summary>
        /// Sends the rounded L, A and B values and the plane count to the native side, then reads
        /// the reply as comma-separated numbers with "." as the decimal separator. Only the device
        /// tab's Values get the new targets.
        /// </summary>
        private void Convert_Click(object sender, RoutedEventArgs e)
        {
            int iOutput = Planes.Count();
            string pszQuery = "ConvertLABtoPrinterColorSpace";
            StringBuilder pszResult = new StringBuilder(0x100000);

            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Encoding = Encoding.UTF8;
                settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.NewLineChars = "\n";
                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings))
                {
                    writer.WriteStartElement(CONVERTLAB);
                    // Convert.ToInt32 rounds with ties going to the even value, so L = 52.5 is
                    // sent as 52, 53.5 as 54 and A = -4.5 as -4.
                    writer.WriteElementString("L", Convert.ToInt32(L).ToString());
                    writer.WriteElementString("A", Convert.ToInt32(A).ToString());
                    writer.WriteElementString("B", Convert.ToInt32(B).ToString());
                    writer.WriteElementString("OutChannels", iOutput.ToString());
                    writer.WriteEndElement();
                }
                pszQuery += stringWriter.ToString();
            }

            this.QueryQueue(pszQuery, pszResult, 0x100000, theQueue);

            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";

            var data = pszResult.ToString();
            if (data.Length > 0)
            {
                string[] arr = data.Split(',');
                // Fills the first plane-count entries in plane order. For example, the reply
                // "10.5,0,80,2" with four planes sets Cyan's NewValue to 10.5 and Black's to 2.
                for (int i = 0; i < iOutput; i++)
                {
                    Values[i].NewValue = Convert.ToDouble(arr[i], provider);
                }
            }
        }

        /// <summary>
        /// Loads a .jcr file as UTF-16 text into the device tab. The tab is cleared before parsing,
        /// and the file's Tolerance also updates the slider. An entry is kept only if its planes
        /// match Planes exactly and no earlier entry has the same OriginalItem, so the first such
        /// entry wins.
        /// </summary>
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            Windows.OpenFileDialog dialog = new Windows.OpenFileDialog();
            dialog.Filter = "(*.jcr)|*.jcr";

            if (dialog.ShowDialog() == Windows.DialogResult.OK)
            {
                using (Stream stream = dialog.OpenFile())
                {
                    if (stream != null)
                    {
                        stream.Position = 0;
                        using (StreamReader reader = new StreamReader(stream, new UnicodeEncoding()))
                        {
                            this.Replacements.Clear();
                            this.OutputList.Children.Clear();

                            Collection<ColorReplacement> replacements = this.ReplacementsFromString(reader.ReadToEnd());

                            foreach (ColorReplacement replacement in replacements)
                            {
                                if (this.ValidateReplacements(replacement) && Replacements.FirstOrDefault(x => x.OriginalItem == replacement.OriginalItem) == null)
                                {
                                    Replacements.Add(replacement);
                                    InOutColorDisplay newDisplay = new InOutColorDisplay(replacement);
                                    newDisplay.InOutColorRemove += new InOutColorRemoveEventHandler(this.InOutColorDisplay_InOutColorRemove);
                                    newDisplay.MakeDeviceSpot += new MakeDeviceSpotEventHandler(this.InOutColorDisplay_MakeDeviceSpot);
                                    newDisplay.checkApply.Visibility = Visibility.Visible;
                                    this.OutputList.Children.Add(newDisplay);
                                }
                            }

                            // Warns when the file held no entries or none of them passed
                            // validation, which leaves the tab empty.
                            if (!replacements.Any() || OutputList.Children.Count == 0)
                                MessageBox.Show(this, Translator.Translate(EvdeVik.Properties.Resources.plane_warning), Title);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the device tab as UTF-16 to a .jcr file. With an empty list, no dialog is shown.
        /// The file uses the same fragment format as the callback payload, including the current
        /// Tolerance.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (this.Replacements.Count > 0)
            {
                Windows.SaveFileDialog saveFileDialog = new Windows.SaveFileDialog();
                saveFileDialog.Filter = "(*.jcr)|*.jcr";

                if (saveFileDialog.ShowDialog() == Windows.DialogResult.OK)
                {
                    using (Stream stream = saveFileDialog.OpenFile())
                    {
                        if (stream != null)
                        {
                            string contents = this.ReplacementsToString(this.Replacements);

                            using (StreamWriter writer = new StreamWriter(stream, new UnicodeEncoding()))
                            {
                                writer.Write(contents);
                                writer.Flush();
                                stream.Seek(0, SeekOrigin.Begin);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RGB-tab counterpart of Load_Click for .rgbjcr files, with the same clearing, validation
        /// against Planes, duplicate check and warning.
        /// </summary>
        private void RGBLoad_Click(object sender, RoutedEventArgs e)
        {
            Windows.OpenFileDialog dialog = new Windows.OpenFileDialog();
            dialog.Filter = "(*.rgbjcr)|*.rgbjcr";

            if (dialog.ShowDialog() == Windows.DialogResult.OK)
            {
                using (Stream stream = dialog.OpenFile())
                {
                    if (stream != null)
                    {
                        stream.Position = 0;
                        using (StreamReader reader = new StreamReader(stream, new UnicodeEncoding()))
                        {
                            this.RGBReplacements.Clear();
                            this.RGBOutputList.Children.Clear();

                            Collection<ColorReplacement> replacements = this.ReplacementsFromString(reader.ReadToEnd());

                            foreach (ColorReplacement replacement in replacements)
                            {
                                if (this.ValidateReplacements(replacement) && RGBReplacements.FirstOrDefault(x => x.OriginalItem == replacement.OriginalItem) == null)
                                {
                                    RGBReplacements.Add(replacement);
                                    RGBInOutColorDisplay newDisplay = new RGBInOutColorDisplay(replacement);
                                    newDisplay.InOutColorRemove += new RGBInOutColorRemoveEventHandler(this.RGBInOutColorDisplay_InOutColorRemove);
                                    this.RGBOutputList.Children.Add(newDisplay);
                                }
                            }

                            if (!replacements.Any() || RGBOutputList.Children.Count == 0)
                                MessageBox.Show(this, Translator.Translate(EvdeVik.Properties.Resources.plane_warning), Title);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RGB-tab counterpart of Save_Click for .rgbjcr files. Entries keep the InputType they
        /// hold, since only SaveReplacementToQueue overwrites it.
        /// </summary>
        private void RGBSave_Click(object sender, RoutedEventArgs e)
        {
            if (this.RGBReplacements.Count > 0)
            {
                Windows.SaveFileDialog saveFileDialog = new Windows.SaveFileDialog();
                saveFileDialog.Filter = "(*.rgbjcr)|*.rgbjcr";

                if (saveFileDialog.ShowDialog() == Windows.DialogResult.OK)
                {
                    using (Stream stream = saveFileDialog.OpenFile())
                    {
                        if (stream != null)
                        {
                            string contents = this.ReplacementsToString(this.RGBReplacements);

                            using (StreamWriter writer = new StreamWriter(stream, new UnicodeEncoding()))
                            {
                                writer.Write(contents);
                                writer.Flush();
                                stream.Seek(0, SeekOrigin.Begin);
                            }
                        }
                    }
                }
            }
        }

         /// <summary>
         /// CMYK-tab counterpart of Load_Click for .cmykjcr files, with the same clearing,
         /// validation, duplicate check and warning.
         /// </summary>
         private void CMYKLoad_Click(object sender, RoutedEventArgs e)
        {
            Windows.OpenFileDialog dialog = new Windows.OpenFileDialog();
            dialog.Filter = "(*.cmykjcr)|*.cmykjcr";

            if (dialog.ShowDialog() == Windows.DialogResult.OK)
            {
                using (Stream stream = dialog.OpenFile())
                {
                    if (stream != null)
                    {
                        stream.Position = 0;
                        using (StreamReader reader = new StreamReader(stream, new UnicodeEncoding()))
                        {
                            this.CMYKReplacements.Clear();
                            this.CMYKOutputList.Children.Clear();

                            Collection<ColorReplacement> replacements = this.ReplacementsFromString(reader.ReadToEnd());

                            foreach (ColorReplacement replacement in replacements)
                            {
                                if (this.ValidateReplacements(replacement) && CMYKReplacements.FirstOrDefault(x => x.OriginalItem == replacement.OriginalItem) == null)
                                {
                                    CMYKReplacements.Add(replacement);
                                    CMYKInOutColorDisplay newDisplay = new CMYKInOutColorDisplay(replacement);
                                    newDisplay.InOutColorRemove += new CMYKInOutColorRemoveEventHandler(this.CMYKInOutColorDisplay_InOutColorRemove);
                                    this.CMYKOutputList.Children.Add(newDisplay);
                                }
                            }

                            if (!replacements.Any() || CMYKOutputList.Children.Count == 0)
                                MessageBox.Show(this, Translator.Translate(EvdeVik.Properties.Resources.plane_warning), Title);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CMYK-tab counterpart of Save_Click for .cmykjcr files; nothing is written when the tab
        /// is empty.
        /// </summary>
        private void CMYKSave_Click(object sender, RoutedEventArgs e)
        {
            if (this.CMYKReplacements.Count > 0)
            {
                Windows.SaveFileDialog saveFileDialog = new Windows.SaveFileDialog();
                saveFileDialog.Filter = "(*.cmykjcr)|*.cmykjcr";

                if (saveFileDialog.ShowDialog() == Windows.DialogResult.OK)
                {
                    using (Stream stream = saveFileDialog.OpenFile())
                    {
                        if (stream != null)
                        {
                            string contents = this.ReplacementsToString(this.CMYKReplacements);

                            using (StreamWriter writer = new StreamWriter(stream, new UnicodeEncoding()))
                            {
                                writer.Write(contents);
                                writer.Flush();
                                stream.Seek(0, SeekOrigin.Begin);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires the same plane names in the same order as Planes. ReplacementsFromString has
        /// already sorted known names, so a mismatch comes from a missing, extra, repeated or
        /// unknown plane. For example, Orange, Cyan, Magenta, Yellow fails against Cyan, Magenta,
        /// Yellow, Black.
        /// </summary>
        private bool ValidateReplacements(ColorReplacement replacement)
        {
            if (replacement.Planes.Count != this.Planes.Count)
            {
                return false;
            }

            return replacement.Planes.Select(p => p.Plane).SequenceEqual(this.Planes);
        }

        /// <summary>
        /// Closes without sending anything, so unsaved changes in all three tabs are dropped.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Sends all three tabs to the native side before closing; it is the only path here that
        /// calls SaveReplacementToQueue.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            SaveReplacementToQueue();

            Close();
        }

        /// <summary>
        /// base.OnClosing raises the Closing event. SetForegroundWindow then runs even when that
        /// event cancelled the close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            SetForegroundWindow(parentHandle);
        }
    }
}
