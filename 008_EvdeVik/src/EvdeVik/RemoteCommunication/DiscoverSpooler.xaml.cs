/*
 * Lets the user pick a remote print queue to connect to, and returns its address, name and display
 * name to the caller. DisplayWindow sets the spooler and queue limits and an optional owner
 * window, then shows the dialog modally. Window_Loaded takes one of two paths: if no more spoolers
 * may be added, it lists the spoolers already connected; otherwise it starts a UDP discovery
 * search. Each endpoint found is resolved through metadata exchange and asked for GetVPMInfo, and
 * its queues are added to DiscoveredItems. findCount tracks outstanding discovery work so the UI
 * can switch between the searching indicator and the Retry and Browse buttons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using WinForms = System.Windows.Forms;
using EvdeVik.Utilities;
using Translator = EvdeVik.Utilities.Translator;
using System.Windows.Navigation;
using System.Diagnostics;

namespace EvdeVik.RemoteCommunication
{
	/// <summary>
	/// Discover Remote Spooler Interaction Logic
	/// </summary>
	public partial class DiscoverSpooler : Window
	{
		/// <summary>
		/// The active discovery client; each new search replaces it, and it is set to null when its
		/// search completes.
		/// </summary>
		DiscoveryClient discoveryClient;
		/// <summary>
		/// Counts outstanding discovery work: one for a running search plus one for each endpoint
		/// being resolved. Changed with Interlocked from several threads.
		/// </summary>
		volatile int findCount;

		/// <summary>
		/// Bound list of every item shown: selectable queues, UnavailableQueue wrappers for queues
		/// over the per-spooler limit, display-name strings for incompatible queues, and URIs of
		/// endpoints that failed security negotiation.
		/// </summary>
		public ObservableCollection<Object> DiscoveredItems { get; set; } = new ObservableCollection<Object>();

		private int MaxSpoolersAllowed { get; set; } = 1;
		private int MaxQueuesPerSpooler { get; set; } = 1;

		public RemoteQueue SelectedQueue { get; set; }
		public string PrinterToMatch { get; set; }
		public string CutterToMatch { get; set; }
		List<string> ConnectedSpoolers { get; set; }

		public DiscoverSpooler()
		{
			// Set before InitializeComponent so the XAML bindings resolve against this window's
			// own properties.
			DataContext = this;
			InitializeComponent();
		}

		/// <summary>
		/// Returns false and leaves the ref parameters unchanged when the dialog is cancelled or
		/// the selected item is not a RemoteQueue.
		/// </summary>
		public static bool DisplayWindow(string currentPrinter, string currentCutter, string parentWnd, ref string address, ref string name, ref string displayName, List<string> connectedSpoolers, int maxSpoolers, int maxQueuesPerSpooler)
		{
			var w = new DiscoverSpooler();
			w.ConnectedSpoolers = connectedSpoolers;
			w.MaxQueuesPerSpooler = maxQueuesPerSpooler;
			w.MaxSpoolersAllowed = maxSpoolers;
			if (!String.IsNullOrEmpty(parentWnd))
			{
				// parentWnd is a window handle written as a decimal number. It is parsed at the
				// process's pointer width and, when nonzero, set as the dialog's owner.
				IntPtr wndPtr = IntPtr.Zero;
				if (Environment.Is64BitProcess)
				{
					wndPtr = (IntPtr)Convert.ToInt64(parentWnd);
				}
				else
				{
					wndPtr = (IntPtr)Convert.ToInt32(parentWnd);
				}
				if (wndPtr != IntPtr.Zero)
				{
					WindowInteropHelper windowHelper = new WindowInteropHelper(w);
					windowHelper.Owner = wndPtr;
				}
			}
			w.PrinterToMatch = currentPrinter;
			w.CutterToMatch = currentCutter;
			bool? result = w.ShowDialog();

			if (result == true && w.SelectedQueue != null)
			{
				address = w.SelectedQueue.Address;
				name = w.SelectedQueue.Name;
				displayName = w.SelectedQueue.DisplayName;
				return true;
			}
			return false;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// At or above the spooler limit, no discovery runs. The limit message is shown and the
			// spoolers already connected are listed instead.
			if (ConnectedSpoolers.Count >= MaxSpoolersAllowed)
			{

				LimitMessage.Visibility = Visibility.Visible;
				
				foreach(var spoolerAddress in ConnectedSpoolers)
				{
					if (spoolerAddress.StartsWith("hotfolder://"))
					{
						try
						{
							var i = spoolerAddress.IndexOf("localroot://");
							if (i != -1)
							{
								i += 12;
								string hotfolderPath = spoolerAddress.Substring(i, spoolerAddress.Length - i);
								UpdateHotFolderInformation(hotfolderPath);
							}
						}
						catch (ArgumentOutOfRangeException)
						{
						}

						continue;
					}

					// Each network spooler is resolved on a thread-pool task so slow hosts do not
					// block the window. These tasks leave findCount alone, so no searching
					// indicator appears for them.
					Task.Run(() =>
					{
						try
						{
							EndpointAddress spoolerAddressEPA = new EndpointAddress(spoolerAddress);
							UpdateConnectionInfomation(spoolerAddressEPA);
						}
						catch (InvalidOperationException)
						{

						} catch (EndpointNotFoundException)
						{

						} catch (Exception ex)
                        {
							Debugger.Log(1, "General Exception ", ex.Message);
						}
					});
				}
			}
			else
			{
				Task.Run(() => SearchFromRemoteVPMs());
			}
			
		}
		private void RetryButton_Click(object sender, RoutedEventArgs e)
		{
			// Clears the old results and disables OK before starting a new search.
			RetryButton.Dispatcher.Invoke(() => DiscoveredItems.Clear());
			OKButton.Dispatcher.Invoke(() => OKButton.IsEnabled = false);
			Task.Run(() => SearchFromRemoteVPMs());
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		private void IncrementFindCounter()
		{
			// Shows the searching indicator when work starts from an idle count of zero.
			if (findCount == 0)
			{
				RetryButton.Dispatcher.BeginInvoke(new Action(() => {
					RetryButton.Visibility = Visibility.Collapsed;
					SearchingControl.Visibility = Visibility.Visible;
					BrowseButton.Visibility = Visibility.Collapsed;
				}));
			}

			Interlocked.Increment(ref findCount);
		}

		private void DecrementFindCounter()
		{
			Interlocked.Decrement(ref findCount);
			// When the last outstanding piece of work ends, Retry comes back, and Browse is shown
			// only if another spooler may still be added.
			if (findCount == 0)
			{
				RetryButton.Dispatcher.BeginInvoke(new Action(() => {
					RetryButton.Visibility = Visibility.Visible;
					SearchingControl.Visibility = Visibility.Collapsed;
					if (ConnectedSpoolers.Count < MaxSpoolersAllowed)
					{
						BrowseButton.Visibility = Visibility.Visible;
					}
				}));
			}
		}

		/// <summary>
		/// Starts a UDP discovery search for metadata-exchange endpoints of IRemoteConnection, with
		/// an exact scope match and a 10-second duration. The search counts as one unit of work
		/// until DiscoveryClient_FindCompleted decrements it; if an exception occurs before
		/// IncrementFindCounter, the counter is left unchanged.
		/// </summary>
		private void SearchFromRemoteVPMs()
		{
			try
			{
				this.ErrorMessage.Dispatcher.BeginInvoke(new Action(() => this.ErrorMessage.Visibility = Visibility.Collapsed));
				UdpDiscoveryEndpoint discoveryEndpoint = new UdpDiscoveryEndpoint();

				// A client still searching from an earlier run is cancelled and closed before it
				// is replaced.
				if (discoveryClient != null)
				{
					// Cancel the old one
					discoveryClient.CancelAsync(discoveryClient);
					discoveryClient.Close();
				}

				// Create a new client
				discoveryClient = new DiscoveryClient(discoveryEndpoint);

				discoveryClient.FindCompleted += DiscoveryClient_FindCompleted;
				discoveryClient.FindProgressChanged += DiscoveryClient_FindProgressChanged;

				FindCriteria criteria = FindCriteria.CreateMetadataExchangeEndpointCriteria(typeof(IRemoteConnection));
				criteria.Scopes.Add(new Uri("net.tcp://www.spooler.example/printspooler"));
				criteria.Duration = TimeSpan.FromSeconds(10);
				criteria.ScopeMatchBy = FindCriteria.ScopeMatchByExact;
				
				discoveryClient.FindAsync(criteria);
				IncrementFindCounter();
			}
			catch (InvalidOperationException)
			{
				
			}
			catch (EndpointNotFoundException) //couldn't connect
			{
				
			}
		}

		private void DiscoveryClient_FindProgressChanged(object sender, FindProgressChangedEventArgs eventArgs)
		{
			try
			{
				// The extra increment keeps the searching indicator up while this endpoint's
				// metadata and info calls run. The finally block balances it whatever the outcome.
				IncrementFindCounter();
				UpdateConnectionInfomation(eventArgs.EndpointDiscoveryMetadata.Address);
			}
			catch (InvalidOperationException) //couldn't connect
			{
			}
			catch (EndpointNotFoundException) //couldn't connect
			{

			}
			catch (Exception ex)
			{
				Debugger.Log(1, "General Exception ", ex.Message + " at address " + eventArgs.EndpointDiscoveryMetadata.Address.ToString());
			}
			finally
			{
				DecrementFindCounter();
			}
		}

		/// <summary>
		/// Resolves the metadata address into IRemoteConnection endpoints, calls GetVPMInfo on each
		/// and lists its queues. List changes go through the dispatcher because this runs on
		/// background threads.
		/// </summary>
		private void UpdateConnectionInfomation(EndpointAddress address)
		{
			foreach (var connectionEndpoint in MetadataResolver.Resolve(typeof(IRemoteConnection), address))
			{
				var channelFactory = new ChannelFactory<IRemoteConnection>(connectionEndpoint.Binding, connectionEndpoint.Address);
				var channel = channelFactory.CreateChannel();

				try
				{
					var info = channel.GetVPMInfo();

					// Skips this machine's own spooler and any spooler that does not report itself
					// as a production spooler.
					if (info.MachineID != CommunicationManager.Instance.MachineID && info.IsProductionSpooler)
					{
						this.Dispatcher.Invoke(() => {


							for (int i = 0; i < info.QueueList.Count; i++)
							{
								var rqi = info.QueueList.ElementAt(i);
								DiscoveredRemoteQueue q = new DiscoveredRemoteQueue(info);
								q.MexAddress = address.Uri;
								q.QueueInfo = rqi;

								// for device incompatible queue, show only the device name, which disables the listitem
								if (rqi.CanSpool && SpoolerManager.AreDevicesCompatible(rqi.PrinterLongName, this.PrinterToMatch, rqi.CutterName, this.CutterToMatch))
								{
									// The limit counts positions in the whole queue list,
									// incompatible queues included. With MaxQueuesPerSpooler set
									// to 1, the queue at index 0 is selectable, and a compatible
									// queue at index 1 is wrapped in UnavailableQueue.
									if (i >= MaxQueuesPerSpooler)
									{
										UnavailableQueue uq = new UnavailableQueue();
										uq.Queue = q;
										DiscoveredItems.Add(uq);
									}
									else
                                    {
										DiscoveredItems.Add(q);
									}
								}
								else
								{
									DiscoveredItems.Add(q.DisplayName);
								}
							}
						});
					}
				} catch (System.ServiceModel.Security.SecurityNegotiationException e)
                {
					// The endpoint answered but security negotiation failed. Its URI is still
					// listed and the error message is shown.
					Debugger.Log(1, "SecurityNegotiationException", e.Message + " at address " + connectionEndpoint.Address.ToString());
					this.Dispatcher.Invoke(() => {
						DiscoveredItems.Add(connectionEndpoint.Address.Uri);
					});
					this.ErrorMessage.Dispatcher.BeginInvoke(new Action(() => this.ErrorMessage.Visibility = Visibility.Visible));
				}
				catch (System.ServiceModel.CommunicationException e)
				{
					Debugger.Log(1, "CommunicationException", e.Message + " at address " + connectionEndpoint.Address.ToString());
					this.ErrorMessage.Dispatcher.BeginInvoke(new Action(() => this.ErrorMessage.Visibility = Visibility.Visible));
				}
				finally
				{ 
					// Closes this endpoint's factory whether its call succeeded or failed.
					channelFactory.Close();
				}
			}
		}

		private void DiscoveryClient_FindCompleted(object sender, FindCompletedEventArgs e)
		{
			// Clearing the field stops the next search from cancelling and closing a client that
			// has already finished.
			discoveryClient = null;
			DecrementFindCounter();
		}

		private void RemoteList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			OKButton.Dispatcher.Invoke(() => { 
				this.OKButton.IsEnabled = true;
				// Items that are not a RemoteQueue, such as strings or URIs, set SelectedQueue to
				// null. DisplayWindow then returns false even though OK was enabled.
				this.SelectedQueue = (sender as ListBox)?.SelectedItem as RemoteQueue;
			});
		}
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(e.Uri.ToString());
		}

		private void Browse_Click(object sender, RoutedEventArgs e)
		{
			//Open Folder dialog to allow user to select a hot folder
			WinForms.FolderBrowserDialog dlg = new WinForms.FolderBrowserDialog();
			dlg.ShowNewFolderButton = false;
			WinForms.DialogResult result = dlg.ShowDialog();
			if (result == WinForms.DialogResult.OK)
			{
				// Choosing a folder replaces the discovered list with that folder's queues.
				DiscoveredItems.Clear();

				//Retrieve anything inside
				if (!UpdateHotFolderInformation(dlg.SelectedPath))
				{
					MessageBox.Show(Translator.Translate(EvdeVik.Properties.Resources.select_remote_product_folder));
					return;
				}
			}
		}
		/// <summary>
		/// Loads a hot folder's queue list from disk and adds it using the same compatibility and
		/// per-spooler limit rules as network queues, without the CanSpool check. Returns false,
		/// adding nothing, when the list cannot be loaded.
		/// </summary>
		private bool UpdateHotFolderInformation(string hotfolder)
		{
			List<HotFolderQueue> queueList = new List<HotFolderQueue>();
			if (!HotFolderQueue.LoadListFromFile(hotfolder, ref queueList))
			{
				return false;
			}

			for (int i = 0; i < queueList.Count; i++)
			{
				var rqi = queueList.ElementAt(i);

				// for device incompatible queue, show only the device name, which disables the listitem
				if (SpoolerManager.AreDevicesCompatible(rqi.PrinterLongName, this.PrinterToMatch, rqi.CutterName, this.CutterToMatch))
				{
					if (i >= MaxQueuesPerSpooler)
					{
						UnavailableQueue uq = new UnavailableQueue();
						uq.Queue = rqi;
						DiscoveredItems.Add(uq);
					}
					else {
						DiscoveredItems.Add(rqi);
					}
				}
				else
				{
					DiscoveredItems.Add(rqi.DisplayName);
				}
			}
			return true;
		}
	}
}
