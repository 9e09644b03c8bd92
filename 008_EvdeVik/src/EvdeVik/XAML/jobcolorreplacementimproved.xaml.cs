/*
 * Hosts a WPF window for editing colour replacements and colour removals, one per job ticket
 * handle, each on its own STA thread running its own dispatcher, tracked in a shared static
 * registry. The native host drives it through three static entry points: OpenWindow builds and
 * shows the window, ColorValueSelected pushes picked plane values into it, and CloseWindow saves
 * its state to the ticket and ends its thread. All other exchange with the host goes through the
 * JobticketDelegate, as a command name with an XML fragment or plain text appended and, where a
 * reply is expected, a StringBuilder buffer filled by the host. Closing from inside the window is
 * cancelled and turned into a WM_CLOSE posted to the parent handle, so the window only really
 * closes through CloseWindow. Replacements and Removals are kept in step with the child controls
 * of the two output lists, and Planes fixes the plane order used for sorting, validation and
 * channel conversion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml.Serialization;
using EvdeVik.Properties;
using EvdeVik.Utilities;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using EvdeVik.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Threading;
using System.CodeDom;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Globalization;
using System.Windows.Media;

namespace EvdeVik.XAML
{
	/// <summary>
	/// Interaction logic for JobColorReplacementImproved.xaml
	/// </summary>
	public partial class JobColorReplacementImproved : Window , INotifyPropertyChanged
	{
		#region Window Query Implementation

		/// <summary>
		/// Registry of open windows keyed by job ticket; the concurrent dictionary is needed
		/// because the host thread and every dialog thread read or write it.
		/// </summary>
		private static readonly Lazy<ConcurrentDictionary<IntPtr, JobColorReplacementImproved>> lazyInstance = new Lazy<ConcurrentDictionary<IntPtr, JobColorReplacementImproved>>(() => new ConcurrentDictionary<IntPtr, JobColorReplacementImproved>());

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		public static void OpenWindow(IntPtr jobTicket, string data, JobticketDelegate jtDelegate)
		{
			// The data is pipe separated with empty fields dropped, for example
			// "1234|80|Cyan|Magenta" gives a queue of handle, opacity, then the plane names.
			Queue<string> dataList = new Queue<string>(data.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));

			// At least the handle and opacity fields are required; with fewer, the call returns
			// without opening anything.
			if (dataList.Count < 2)
			{
				return;
			}

			if (!lazyInstance.Value.ContainsKey(jobTicket))
			{
				// A separate thread per window is needed because Dispatcher.Run blocks until
				// shutdown; the lambda owns dataList from here on and dequeues from it.
				Thread newWindowThread = new Thread(new ThreadStart(() =>
				{
					JobColorReplacementImproved dlg = new JobColorReplacementImproved();

					// JobColorReplacements|HWND|100|...planes

					// setup HWND for Apply/Cancel
					string tmp = dataList.Dequeue();
					if (!string.IsNullOrEmpty(tmp))
					{
						IntPtr hWnd = IntPtr.Zero;

						// The handle arrives as decimal text and is parsed at the pointer width of
						// the process.
						if (Environment.Is64BitProcess)
						{
							hWnd = new IntPtr(Convert.ToInt64(tmp));
						}
						else
						{
							hWnd = new IntPtr(Convert.ToInt32(tmp));
						}

						if (hWnd != IntPtr.Zero)
						{
							// Setting Owner to the native window keeps this WPF window owned by
							// the host window.
							WindowInteropHelper dialog = new WindowInteropHelper(dlg);
							dialog.Owner = hWnd;

							// passes measure dialog back to parent
							dlg.ParentHandle = hWnd;

							// measureDlgParentHandle is static, so with several windows open it
							// holds the handle of the one set up last; EnsureHandle creates the
							// HWND before Show so Measure_Click can pass it on.
							if (dialog.Handle != IntPtr.Zero)
							{
								measureDlgParentHandle = dialog.Handle;
							}
							else
							{
								measureDlgParentHandle = dialog.EnsureHandle();
							}
						}
					}

					int nopacity;

					// A non-numeric opacity leaves the slider at its XAML value; a value that
					// changes the slider fires OpacitySlider_ValueChanged, which echoes it back to
					// the parent a second later.
					if (int.TryParse(dataList.Dequeue(), out nopacity))
					{
						dlg.OpacitySlider.Value = nopacity;
					}

					// get the planes separately first, as we need to retrieve the curve value
					// for each plane
					foreach (var plane in dataList)
					{
						// The remaining fields are the plane names; their order here becomes the
						// order of Planes and Values that loading, sorting, validation and
						// conversion depend on.
						dlg.Planes.Add(plane);
						dlg.Values.Add(new PlaneReplacement() { Plane = plane });
					}

					dlg.Jobticket = jobTicket;
					dlg.QueryJobticket = jtDelegate;
					// Planes must already be filled here, because ReplacementsFromString sorts
					// each loaded entry by Planes.IndexOf.
					dlg.RetrieveReplacementFromTicket();
					dlg.QueryUseTabControl();
					dlg.RetrieveRemovalFromTicket();

					// When the host does not use colour removal, the removal tab is hidden and the
					// replace tab header collapsed, leaving a single page with no tab frame.
					if (!dlg.UseItemColorRemoval)
					{
						dlg.tabColorRemove.Visibility = System.Windows.Visibility.Hidden;
						dlg.tabColorReplace.Height = 0.0;
						dlg.tabCtrl.BorderBrush = Brushes.Transparent;
						dlg.tabColorReplace.BorderBrush = Brushes.Transparent;
					}

					// With UseApply false, a close without Apply clears both lists in
					// Window_Closing, and SaveReplacementToTicket skips UpdateColorReplacements.
					dlg.UseApply = false;
					
					// The window is registered only after setup, so ColorValueSelected and
					// CloseWindow calls made before this point find no entry and do nothing.
					lazyInstance.Value[jobTicket] = dlg;
					
					dlg.Show();
					
					// Pumps this thread's messages until CloseWindow requests dispatcher shutdown,
					// after which the thread exits.
					System.Windows.Threading.Dispatcher.Run();
				}));

				// WPF windows need a single-threaded apartment thread.
				newWindowThread.SetApartmentState(ApartmentState.STA);
				newWindowThread.Start();
			}
		}

		public static void ColorValueSelected(IntPtr jobTicket, string data)
		{
			if (!lazyInstance.Value.ContainsKey(jobTicket))
			{
				// no such window
				return;
			}

			// Expects plane and hex value pairs, for example "Cyan|FF|Magenta|80"; UpdateNewValues
			// checks the count.
			List<string> dataList = new List<string>(data.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));

			lazyInstance.Value[jobTicket].UpdateNewValues(dataList);
		}

		public static void CloseWindow(IntPtr jobTicket)
		{
			// remove from list
			JobColorReplacementImproved dlg;
			// TryRemove comes first, so a repeated CloseWindow for the same ticket finds nothing;
			// Invoke blocks the host thread until the save and close have run on the dialog
			// thread.
			if (lazyInstance.Value.TryRemove(jobTicket, out dlg))
			{
				dlg.Dispatcher.Invoke(new Action(() =>
				{
					// Saving precedes Close, and AllowClose must be set before Close or
					// Window_Closing would cancel it again.
					dlg.SaveReplacementToTicket();
					dlg.AllowClose = true;
					dlg.Close();
					// Ends Dispatcher.Run so the dialog's thread can finish.
					dlg.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
				}));
			}
		}

		#endregion

		#region User Defined Elements

		/// <summary>
		/// Filled from the host by QueryUseTabControl; decides whether the removal tab is shown.
		/// </summary>
		public bool UseItemColorRemoval { set; get; }

		/// <summary>
		/// Set by Apply_Click; read both by Window_Closing, to keep or discard the lists, and by
		/// SaveReplacementToTicket, to send the replacement list.
		/// </summary>
		public bool UseApply { set; get; }

		private double _L;
		/// <summary>
		/// Lab lightness from the last measurement; L, A and B are written by LAB_FromString and
		/// read by Convert_Click, and each setter raises PropertyChanged so bound controls refresh.
		/// </summary>
		public double L
		{
			set
			{
				_L = value;
				OnPropertyChanged("L");
			}
			get
			{
				return _L;
			}
		}

		private double _A;
		public double A
		{
			set
			{
				_A = value;
				OnPropertyChanged("A");
			}
			get
			{
				return _A;
			}
		}

		private double _B;
		public double B
		{
			set
			{
				_B = value;
				OnPropertyChanged("B");
			}
			get
			{
				return _B;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region Graph

		/// <summary>
		/// Plane names in the host's order; the reference order for sorting and validating entries
		/// and the channel count in Convert_Click.
		/// </summary>
		public List<string> Planes { get; set; } = new List<string>();

		/// <summary>
		/// One entry per plane holding the currently picked original and new values; copied, not
		/// shared, whenever a replacement or removal is added.
		/// </summary>
		public ObservableCollection<PlaneReplacement> Values { set; get; } = new ObservableCollection<PlaneReplacement>();

		/// <summary>
		/// Mirrors the InOutColorDisplay children of ColorReplacementOutputList; every add and
		/// remove updates both.
		/// </summary>
		public ObservableCollection<ColorReplacement> Replacements { set; get; } = new ObservableCollection<ColorReplacement>();

		/// <summary>
		/// Mirrors the InColorDisplay children of ColorRemovalOutputList.
		/// </summary>
		public ObservableCollection<ColorReplacement> Removals { set; get; } = new ObservableCollection<ColorReplacement>();

		#endregion

		#region General

		/// <summary>
		/// The host callback: a query string, a result buffer with its capacity, and the job ticket
		/// as the last argument; calls that expect no reply pass null and 0.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public delegate void JobticketDelegate(string query, StringBuilder result, int capcity, IntPtr nativeQueue);

		public JobticketDelegate QueryJobticket;

		public IntPtr Jobticket = IntPtr.Zero;

		public IntPtr ParentHandle { get; set; } = IntPtr.Zero;

		public static IntPtr measureDlgParentHandle { get; set; } = IntPtr.Zero;

		private const string JOBCOLORREPLACEMENTS = "JobColorReplacements";
		private const string JOBCOLORREPLACEMENT = "JobColorReplacement";
		private const string SYSTEMWIDE = "systemWide";
		private const string USEFORREMOVAL = "usedForRemoval";
		private const string TOLERANCE = "Tolerance";
		private const string COLORLAB = "COLORLAB";
		private const string CONVERTLAB = "CONVERT_LAB";

		private const uint WM_CLOSE = 0x0010;
		/// <summary>
		/// A private message number in the WM_APP range, sent with the opacity as lParam.
		/// </summary>
		private const uint WM_OPACITY_CHANGE = 0x8069;

		#endregion

		public JobColorReplacementImproved()
		{
			// DataContext is set before InitializeComponent so the XAML bindings resolve against
			// this window from the start.
			DataContext = this;

			InitializeComponent();
		}

		public void UpdateNewValues(List<string> originalValues)
		{
			// Needs whole plane and value pairs; an odd count or fewer than two items is ignored
			// entirely.
			if (originalValues.Count < 2)
			{
				return;
			}

			if (originalValues.Count % 2 != 0)
			{
				return;
			}
			
			// Invoke marshals onto the dialog thread, because this is called from the host thread.
			this.Dispatcher.Invoke(new Action(() =>
			{
				try
				{
					for (int i = 0; i < originalValues.Count; i += 2)
					{
						// Hex 0 to 255 is scaled to a percentage: "FF" gives 255 / 2.55 = 100 and
						// "80" gives 128 / 2.55 ≈ 50.2; an unknown plane name makes First throw,
						// and earlier pairs stay applied.
						Values.First(value => value.Plane == originalValues[i]).Value = Convert.ToInt32(originalValues[i + 1], 16) / 2.55;
					}
				}
				catch (ArgumentNullException)
				{
				}
				catch (InvalidOperationException) 
				{
				}
			}));
		}

		/// <summary>
		/// Produces a fragment such as &lt;JobColorReplacements
		/// usedForRemoval="False"&gt;&lt;Tolerance&gt;5&lt;/Tolerance&gt;&lt;JobColorReplacement&gt;…&lt;/JobColorReplacement&gt;&lt;/JobColorReplacements&gt;,
		/// taking the tolerance from the removal or the replacement slider.
		/// </summary>
		private string ReplacementsToString(Collection<ColorReplacement> replacments, bool IsForRemoval)
		{
			using (StringWriter writer = new StringWriter())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				settings.Encoding = Encoding.UTF8;
				settings.ConformanceLevel = ConformanceLevel.Fragment;
				settings.Indent = true;
				settings.IndentChars = "\t";
				settings.NewLineChars = "\n";

				using (XmlWriter w = XmlWriter.Create(writer, settings))
				{
					w.WriteStartElement(JOBCOLORREPLACEMENTS);

					w.WriteAttributeString(USEFORREMOVAL, Convert.ToString(IsForRemoval));
					if (IsForRemoval)
					{
						w.WriteElementString(TOLERANCE, Convert.ToInt32(ColorRemovalToleranceSlider.Value).ToString());
					}
					else
					{
						w.WriteElementString(TOLERANCE, Convert.ToInt32(ToleranceSlider.Value).ToString());
					}

					foreach (var replacement in replacments)
					{
						w.WriteStartElement(JOBCOLORREPLACEMENT);
						replacement.SaveToXml(w);
						w.WriteEndElement();
					}

					w.WriteEndElement();
				}

				return writer.ToString();
			}
		}

		/// <summary>
		/// Sends up to three independent commands, in order: entries flagged SaveToQueue, marked
		/// system wide; all removals; and, only after Apply, all replacements. Each is the command
		/// name with the XML appended directly.
		/// </summary>
		public void SaveReplacementToTicket()
		{
			if (QueryJobticket == null)
			{
				return;
			}

			// queue use

			ObservableCollection<ColorReplacement> QueueReplacements = new ObservableCollection<ColorReplacement>();

			// Reads from the display list rather than Replacements, so only entries still shown
			// are considered for the queue.
			foreach (var olsit in ColorReplacementOutputList.Children)
			{
				ColorReplacement entry = (olsit as InOutColorDisplay).ReplacementColor;

				if (entry.SaveToQueue)
				{
					// save allow system wide
					entry.SystemWide = true;

					QueueReplacements.Add(entry);
				}
			}

			if (QueueReplacements.Count > 0)
			{
				// save to queue here
				StringBuilder query = new StringBuilder("QueueColorReplacements");

				query.Append(ReplacementsToString(QueueReplacements, false));

				QueryJobticket?.Invoke(query.ToString(), null, 0, Jobticket);
			}

			// execute removals here
			ObservableCollection<ColorReplacement> newRemovals = new ObservableCollection<ColorReplacement>();

			foreach (var olsit in ColorRemovalOutputList.Children)
			{
				ColorReplacement entry = (olsit as InColorDisplay).ReplacementColor;

				newRemovals.Add(entry);
			}

			// An empty removal list sends nothing, so removals cleared on screen are not reported
			// to the host.
			if (newRemovals.Count > 0)
			{
				StringBuilder query = new StringBuilder("UpdateColorRemoval");

				query.Append(ReplacementsToString(newRemovals, true));

				QueryJobticket?.Invoke(query.ToString(), null, 0, Jobticket);
			}

			// execute replacement here
			if (UseApply)
			{
				// Sends the Replacements collection itself, not the display list.
				StringBuilder query = new StringBuilder("UpdateColorReplacements");

				query.Append(ReplacementsToString(Replacements, false));

				QueryJobticket?.Invoke(query.ToString(), null, 0, Jobticket);
			}
		}

		/// <summary>
		/// Each JobColorReplacement is read with its systemWide attribute, and entries with no
		/// planes are dropped; a Tolerance element sets the matching slider as a side effect.
		/// Planes are then sorted by their position in Planes, where unknown names get -1 and sort
		/// first. An XML or reader error clears the result, but a slider already set stays changed.
		/// </summary>
		private Collection<ColorReplacement> ReplacementsFromString(string data, bool IsForRemoval)
		{
			Collection<ColorReplacement> temp = new Collection<ColorReplacement>();

			try
			{
				using (StringReader stream = new StringReader(data))
				{
					XmlReaderSettings settings = new XmlReaderSettings();
					settings.ConformanceLevel = ConformanceLevel.Fragment;

					using (XmlReader reader = XmlReader.Create(stream, settings))
					{
						// MoveToContent stops on the root element and Read then steps into it, so
						// the root is not itself matched against the names below.
						reader.MoveToContent();

						while (reader.Read())
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								if (reader.Name == TOLERANCE)
								{
									int tolerance = 0;

									if (int.TryParse(reader.ReadInnerXml(), out tolerance))
									{
										(IsForRemoval ? ColorRemovalToleranceSlider : ToleranceSlider).Value = tolerance;
									}
								}
								else if (reader.Name == JOBCOLORREPLACEMENT)
								{
									// The attribute must be read before ReadStartElement moves the
									// reader off the element; a missing attribute converts to
									// false.
									bool systemWide = Convert.ToBoolean(reader.GetAttribute(SYSTEMWIDE));

									reader.ReadStartElement(JOBCOLORREPLACEMENT);

									ColorReplacement curve = new ColorReplacement();

									curve.ReadFromXml(reader);
									curve.SystemWide = systemWide;

									if (curve.Planes.Any())
									{
										temp.Add(curve);
									}
								}
							}
						}

						// sort the planes in proper order
						foreach (var entry in temp)
						{
							// sort the planes to match the order from GCR first
							entry.Planes = entry.Planes
								.OrderBy(plane => Planes.IndexOf(plane.Plane))
								.ToList();
						}
					}
				}
			}
			catch (InvalidOperationException)
			{
				temp.Clear();
			}
			catch (XmlException)
			{
				temp.Clear();
			}

			return temp;
		}

		public void RetrieveReplacementFromTicket()
		{
			if (QueryJobticket == null)
			{
				return;
			}

			// retrieve color replacement from ticket
			StringBuilder query = new StringBuilder("RetrieveColorReplacements");
			// 1 MiB result buffer, with the same capacity passed to the host.
			StringBuilder data = new StringBuilder(1048576);

			QueryJobticket?.Invoke(query.ToString(), data, 1048576, Jobticket);

			Replacements.Clear();
			ColorReplacementOutputList.Children.Clear();

			foreach (ColorReplacement replacment in ReplacementsFromString(data.ToString(), false))
			{
				Replacements.Add(replacment);

				InOutColorDisplay replacementOutList = new InOutColorDisplay(replacment);
				replacementOutList.InOutColorRemove += new InOutColorRemoveEventHandler(InOutColorDisplay_InOutColorRemove);
				replacementOutList.MakeDeviceSpot += new MakeDeviceSpotEventHandler(InOutColorDisplay_MakeDeviceSpot);

				ColorReplacementOutputList.Children.Add(replacementOutList);
			}

			// Apply is enabled while either list has entries; at this point in OpenWindow the
			// removal list has not been loaded yet.
			Apply.IsEnabled = ColorReplacementOutputList.Children.Count > 0 || ColorRemovalOutputList.Children.Count > 0;
		}

		public void RetrieveRemovalFromTicket()
		{
			if (QueryJobticket == null)
			{
				return;
			}

			// retrieve color removal from ticket
			StringBuilder query = new StringBuilder("RetrieveColorRemovals");
			StringBuilder data = new StringBuilder(1048576);

			QueryJobticket?.Invoke(query.ToString(), data, 1048576, Jobticket);

			Removals.Clear();
			ColorRemovalOutputList.Children.Clear();

			foreach (ColorReplacement addRemoval in ReplacementsFromString(data.ToString(), true))
			{
				Removals.Add(addRemoval);

				InColorDisplay removalOutList = new InColorDisplay(addRemoval);
				removalOutList.InColorRemove += new InColorRemoveEventHandler(InColorDisplay_InColorRemove);

				ColorRemovalOutputList.Children.Add(removalOutList);
			}
		}

		public void QueryUseTabControl()
		{
			if (QueryJobticket == null)
			{
				return;
			}

			// The reply is expected to be boolean text such as "True" or "False".
			string query = "QueryUseTabControl";

			StringBuilder result = new StringBuilder(1024);

			QueryJobticket?.Invoke(query, result, 1024, Jobticket);

			UseItemColorRemoval = Convert.ToBoolean(result.ToString());
		}

		public bool AllowClose { get; set; }

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Without AllowClose the close is always cancelled. After Cancel or Escape, both lists
			// are cleared so the later save in CloseWindow sends nothing. After Apply they are
			// kept and sent.
			if (!AllowClose)
			{
				if (!UseApply)
				{
					Replacements.Clear();
					ColorReplacementOutputList.Children.Clear();

					Removals.Clear();
					ColorRemovalOutputList.Children.Clear();
				}

				// The window stays open until the host reacts to the posted WM_CLOSE by calling
				// CloseWindow.
				e.Cancel = true;

				//tell the parent dialog the user closed the color replacement dlg
				CloseParent();
			}
		}
		
		/// <summary>
		/// Replaced on every slider change to debounce the opacity message.
		/// </summary>
		public DispatcherTimer OpacityTimer { get; private set; }

		/// <summary>
		/// this will send message back to parent dialog to notify user closed the dialog
		/// </summary>
		private void CloseParent()
		{
			if (ParentHandle != IntPtr.Zero)
			{
				// Posted, not sent: the parent answers with CloseWindow, which waits for this thread.
				PostMessage(ParentHandle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
			}
		}

		private bool ValidateReplacements(ColorReplacement replacement)
		{
			// Example: with Planes [C, M, Y, K], an entry with [C, M, Y] fails here, and one with
			// [M, C, Y, K] fails the order check below.
			if (replacement.Planes.Count != Planes.Count)
			{
				return false;
			}

			return replacement.Planes.Select(p => p.Plane).SequenceEqual(Planes);
		}

		private void Load_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.OpenFileDialog fileDlg = new System.Windows.Forms.OpenFileDialog();
			fileDlg.Filter = "(*.jcr)|*.jcr";

			if (fileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// The file is read as UTF-16, matching Save_Click, and the StreamReader disposes
				// the stream.
				Stream stream = fileDlg.OpenFile();

				if (stream != null)
				{
					stream.Position = 0;

					using (StreamReader reader = new StreamReader(stream, new UnicodeEncoding()))
					{
						// Loading replaces the current replacement list; the tolerance slider may
						// also change if the file holds a Tolerance element.
						Replacements.Clear();
						ColorReplacementOutputList.Children.Clear();

						// read list from file
						Collection<ColorReplacement> newList = ReplacementsFromString(reader.ReadToEnd(), false);

						foreach (ColorReplacement replacement in newList)
						{
							// found matching replacemnt list to current replacement
							if (ValidateReplacements(replacement))
							{
								// only allow inserting if the replacement does not currently exist
								if (Replacements.FirstOrDefault(x => x.OriginalItem == replacement.OriginalItem) == null)
								{
									// Only entries whose planes match Planes exactly and whose
									// OriginalItem is not already present get here.
									Replacements.Add(replacement);

									InOutColorDisplay replacementOutList = new InOutColorDisplay(replacement);
									replacementOutList.InOutColorRemove += new InOutColorRemoveEventHandler(InOutColorDisplay_InOutColorRemove);
									replacementOutList.MakeDeviceSpot += new MakeDeviceSpotEventHandler(InOutColorDisplay_MakeDeviceSpot);

									ColorReplacementOutputList.Children.Add(replacementOutList);
								}
							}
						}

						// Warns both for an empty or unreadable file and when every entry was
						// rejected.
						if (!newList.Any() || ColorReplacementOutputList.Children.Count == 0)
						{
							MessageBox.Show(this, Translator.Translate(EvdeVik.Properties.Resources.plane_warning), Title);
						}

						Apply.IsEnabled = ColorReplacementOutputList.Children.Count > 0 || ColorRemovalOutputList.Children.Count > 0;
					}
				}
			}
		}

		private void Save_Click(object sender, RoutedEventArgs e)
		{
			if (Replacements.Count > 0)
			{
				System.Windows.Forms.SaveFileDialog fileDlg = new System.Windows.Forms.SaveFileDialog();
				fileDlg.Filter = "(*.jcr)|*.jcr";

				if (fileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					Stream stream = fileDlg.OpenFile();

					if (stream != null)
					{
						// writes to file                    
						string xmlString = ReplacementsToString(Replacements, false);

						// Written in UTF-16 so Load_Click can read it back.
						using (StreamWriter outputFile = new StreamWriter(stream, new UnicodeEncoding()))
						{
							outputFile.Write(xmlString);
							outputFile.Flush();

							stream.Seek(0, SeekOrigin.Begin);
						}
					}
				}
			}
		}

		private void Apply_Click(object sender, RoutedEventArgs e)
		{
			// Close is cancelled by Window_Closing, but the lists are kept for CloseWindow to
			// send.
			UseApply = true;
			Close();
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				Close();
			}
		}
		
		/// <summary>
		/// Stops its own timer so each slider change sends at most one message; SendMessage waits
		/// for the parent, and lParam carries the opacity truncated to an integer.
		/// </summary>
		private void OpacityNotify(Object sender, EventArgs e)
		{
			(sender as DispatcherTimer)?.Stop();

			if (ParentHandle != IntPtr.Zero)
			{
				SendMessage(ParentHandle, WM_OPACITY_CHANGE,
					new IntPtr(1), new IntPtr((int)OpacitySlider.Value));
			}
		}

		private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Each change restarts a fresh one-second timer, so the parent is told once, a second
			// after the slider stops moving.
			if (OpacityTimer?.IsEnabled == true)
			{
				OpacityTimer.Stop();
			}

			OpacityTimer = new DispatcherTimer();
			OpacityTimer.Tick += new EventHandler(OpacityNotify);
			OpacityTimer.Interval = new TimeSpan(0, 0, 1);

			OpacityTimer.Start();
		}
		
		protected void InOutColor_InOutColorAdd(object sender, EventArgs e)
		{
			// The planes are copied so later edits to Values do not alter the stored entry.
			List<PlaneReplacement> planes = new List<PlaneReplacement>();

			foreach (PlaneReplacement curveInfo in Values)
			{
				planes.Add(new PlaneReplacement()
				{
					Plane = curveInfo.Plane,
					NewValue = curveInfo.NewValue,
					Value = curveInfo.Value
				});
			}

			ColorReplacement replacement = new ColorReplacement() { Planes = planes };

			// verify item does not already exist
			var replacementFound = Replacements.FirstOrDefault(x => x.OriginalItem == replacement.OriginalItem);
			if (replacementFound != null)
			{
				// ask to replace
				var found = MessageBox.Show(this, Translator.Translate(EvdeVik.Properties.Resources.exist_input_warning),
					Title, MessageBoxButton.YesNo);

				if (found == MessageBoxResult.Yes)
				{
					// Built from the existing entry only so its Color values can be compared with
					// each shown display, to find the one to remove.
					InOutColorDisplay currentReplacement = new InOutColorDisplay(replacementFound);

					// internal replacement
					foreach (var item in ColorReplacementOutputList.Children
						.OfType<InOutColorDisplay>().ToList())
					{
						if (item.Color.Select(plane => plane.Value).SequenceEqual(currentReplacement.Color.Select(plane => plane.Value)))
						{
							ColorReplacementOutputList.Children.Remove(item);
							break;
						}
					}

					Replacements.Remove(replacementFound);
					// A confirmed replacement is appended at the end rather than put back in the
					// old position.
					AddReplacementAndDisplay(replacement);
				}
			}
			else
			{
				AddReplacementAndDisplay(replacement);
			}

			Apply.IsEnabled = ColorReplacementOutputList.Children.Count > 0 || ColorRemovalOutputList.Children.Count > 0;
		}

		private void AddReplacementAndDisplay(ColorReplacement replacement)
		{
			Replacements.Add(replacement);

			InOutColorDisplay replacementInOutDisplay = new InOutColorDisplay(replacement);
			replacementInOutDisplay.InOutColorRemove += new InOutColorRemoveEventHandler(InOutColorDisplay_InOutColorRemove);
			replacementInOutDisplay.MakeDeviceSpot += new MakeDeviceSpotEventHandler(InOutColorDisplay_MakeDeviceSpot);

			ColorReplacementOutputList.Children.Add(replacementInOutDisplay);
		}

		protected void InOutColorDisplay_InOutColorRemove(object sender, InOutColorRemoveEventArgs e)
		{
			ColorReplacement replacement = new ColorReplacement();

			foreach (PlaneReplacement curve in e.ColorDisplay.Color)
			{
				replacement.Planes.Add(curve);
			}

			// The lookup entry is built from the display's planes; Contains uses
			// ColorReplacementEq, while the loop below uses ColorReplacement.Equals.
			if (Replacements.Contains(replacement, new ColorReplacementEq()))
			{
				// find the curve and remove
				foreach (ColorReplacement curve in Replacements)
				{
					if (curve.Equals(replacement))
					{
						Replacements.Remove(curve);
						break;
					}
				}
			}

			// The display is removed even when no matching entry was found in Replacements.
			ColorReplacementOutputList.Children.Remove(e.ColorDisplay);

			Apply.IsEnabled = ColorReplacementOutputList.Children.Count > 0 || ColorRemovalOutputList.Children.Count > 0;
		}

		protected void InOutColorDisplay_MakeDeviceSpot(object sender, MakeDeviceSpotEventArgs e)
		{
			if (QueryJobticket == null)
			{
				return;
			}

			// Sends one spot entry in the same envelope as ReplacementsToString but without
			// usedForRemoval or a Tolerance element; no reply is read.
			StringBuilder query = new StringBuilder("MakeDeviceSpot");
			StringBuilder data = new StringBuilder(1048576);

			using (StringWriter writer = new StringWriter())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				settings.Encoding = Encoding.UTF8;
				settings.ConformanceLevel = ConformanceLevel.Fragment;
				settings.Indent = true;
				settings.IndentChars = "\t";
				settings.NewLineChars = "\n";

				using (XmlWriter w = XmlWriter.Create(writer, settings))
				{
					w.WriteStartElement(JOBCOLORREPLACEMENTS);

					w.WriteStartElement(JOBCOLORREPLACEMENT);
					e.Spot.SaveToXml(w);
					w.WriteEndElement();

					w.WriteEndElement();
				}

				query.Append(writer.ToString());
			}

			QueryJobticket?.Invoke(query.ToString(), null, 0, Jobticket);
		}

		protected void InColor_InColorAdd(object sender, EventArgs e)
		{
			List<PlaneReplacement> planes = new List<PlaneReplacement>();

			foreach (PlaneReplacement curveInfo in Values)
			{
				// Removal entries keep the picked original values and set every new value to 0.
				planes.Add(new PlaneReplacement()
				{
					Plane = curveInfo.Plane,
					NewValue = 0,
					Value = curveInfo.Value
				});
			}

			ColorReplacement removals = new ColorReplacement() { Planes = planes };

			// only allow items to be inserted, no multiple
			if (!Removals.Where(x => x.NewItem == removals.NewItem && x.OriginalItem == removals.OriginalItem).Any())
			{
				// Only one removal is kept: a different entry replaces the existing one, and an
				// identical one changes nothing.
				Removals.Clear();
				ColorRemovalOutputList.Children.Clear();

				Removals.Add(removals);

				InColorDisplay removalInDisplay = new InColorDisplay(removals);
				removalInDisplay.InColorRemove += new InColorRemoveEventHandler(InColorDisplay_InColorRemove);

				ColorRemovalOutputList.Children.Add(removalInDisplay);
			}

			Apply.IsEnabled = ColorReplacementOutputList.Children.Count > 0 || ColorRemovalOutputList.Children.Count > 0;
		}

		protected void InColorDisplay_InColorRemove(object sender, InColorRemoveEventArgs e)
		{
			ColorReplacement replacement = new ColorReplacement();

			foreach (PlaneReplacement curve in e.ColorDisplay.Color)
			{
				replacement.Planes.Add(curve);
			}

			// Same lookup as InOutColorDisplay_InOutColorRemove, applied to Removals and the
			// removal display list.
			if (Removals.Contains(replacement, new ColorReplacementEq()))
			{
				// find the curve and remove
				foreach (ColorReplacement curve in Removals)
				{
					if (curve.Equals(replacement))
					{
						Removals.Remove(curve);
						break;
					}
				}
			}

			ColorRemovalOutputList.Children.Remove(e.ColorDisplay);

			Apply.IsEnabled = ColorReplacementOutputList.Children.Count > 0 || ColorRemovalOutputList.Children.Count > 0;
		}

		private void LAB_FromString(string data)
		{
			// Fixing the decimal separator to "." makes parsing independent of the thread culture,
			// so "52.3" is read as 52.3 everywhere.
			NumberFormatInfo en = new NumberFormatInfo();
			en.NumberDecimalSeparator = ".";

			try
			{
				using (StringReader stream = new StringReader(data))
				{
					XmlReaderSettings settings = new XmlReaderSettings();
					settings.ConformanceLevel = ConformanceLevel.Fragment;
					using (XmlReader reader = XmlReader.Create(stream, settings))
					{
						reader.MoveToContent();

						if (reader.NodeType == XmlNodeType.Element)
						{
							// Only a root COLORLAB element is read; a missing attribute converts
							// to 0, and any other root leaves L, A and B unchanged.
							if (reader.Name == COLORLAB)
							{
								L = Convert.ToDouble(reader.GetAttribute("L"), en);
								A = Convert.ToDouble(reader.GetAttribute("A"), en);
								B = Convert.ToDouble(reader.GetAttribute("B"), en);
							}
						}
					}
				}
			}
			catch (InvalidOperationException)
			{
			}
			catch (XmlException)
			{
			}
		}

		/// <summary>
		/// request to measure a color for replacement
		/// </summary>
		private void Measure_Click(object sender, RoutedEventArgs e)
		{
			if (QueryJobticket == null)
			{
				return;
			}

			string query = "MeasureSingleColor";
			// The handle is appended as decimal digits with no separator, for example
			// "MeasureSingleColor1234", or "0" when no handle was set up.
			query += measureDlgParentHandle == IntPtr.Zero ? "0" : measureDlgParentHandle.ToString();

			StringBuilder data = new StringBuilder(1048576);

			QueryJobticket?.Invoke(query.ToString(), data, 1048576, Jobticket);

			// An empty reply leaves the previous Lab values in place.
			if (data.Length > 0)
			{
				LAB_FromString(data.ToString());
			}
		}

		private void Convert_Click(object sender, RoutedEventArgs e)
		{
			NumberFormatInfo en = new NumberFormatInfo();
			en.NumberDecimalSeparator = ".";

			// The channel count sent to the host is also the number of reply values read back
			// below.
			int iChannels = Planes.Count();

			StringBuilder query = new StringBuilder("ConvertLABtoPrinterColorSpace");
			StringBuilder data = new StringBuilder(1048576);

			using (StringWriter writer = new StringWriter())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				settings.Encoding = Encoding.UTF8;
				settings.ConformanceLevel = ConformanceLevel.Fragment;
				settings.Indent = true;
				settings.IndentChars = "\t";
				settings.NewLineChars = "\n";

				using (XmlWriter w = XmlWriter.Create(writer, settings))
				{
					w.WriteStartElement(CONVERTLAB);

					// Lab values are rounded to integers with banker's rounding, for example 52.5
					// becomes 52 and 53.5 becomes 54.
					w.WriteElementString("L", Convert.ToInt32(L).ToString());
					w.WriteElementString("A", Convert.ToInt32(A).ToString());
					w.WriteElementString("B", Convert.ToInt32(B).ToString());
					w.WriteElementString("OutChannels", iChannels.ToString());

					w.WriteEndElement();
				}

				query.Append(writer.ToString());
			}

			QueryJobticket?.Invoke(query.ToString(), data, 1048576, Jobticket);

			if (data.Length > 0)
			{
				// The reply is comma separated, one value per plane in Planes order; for four
				// planes, "12.5,0,80,3" sets the NewValue of Values[0] to Values[3] to 12.5, 0, 80
				// and 3.
				string[] channels = data.ToString().Split(new char[] { ',' });

				for (int i = 0; i < iChannels; i++)
				{
					Values[i].NewValue = Convert.ToDouble(channels[i], en);
				}
			}
		}
	}
}
