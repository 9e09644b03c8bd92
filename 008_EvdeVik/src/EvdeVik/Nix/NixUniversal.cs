/*
 * Drives a device through NixUniversalSDK behind static, blocking entry points. USBDeviceDiscovery
 * is the only place that creates the shared instance un; its constructor replaces the static
 * Scanner and starts its initialization. Discovery fills Devices from a USB listing or from
 * Bluetooth scan events. FindDevice then picks the strongest-signal name match and assigns Device,
 * whose setter moves the event handlers. The remaining calls act on Device and block on their
 * async counterparts through Result. Measurement results in measurementData are read by the
 * getters, and failure text gathers in nixErrMsg.
 */
using NixUniversalSDK;
using EvdeVik.Nix;
using EvdeVik.RemoteCommunication;
using EvdeVik.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static EvdeVik.Nix.NixSpectro;

namespace EvdeVik.Nix
{
    public partial class NixUniversal
    {
        /// <summary>
        /// Must be set by USBDeviceDiscovery before BluetoothDeviceDiscovery, Connect, Calibrate or
        /// MeasureColor is called; NixFindDevice alone returns false when it is null.
        /// </summary>
        static volatile NixUniversal un;

        public static IMeasurementData measurementData;

        public static string nixErrMsg;

        /// <summary>
        /// Keyed by device Id, so a device reported again replaces its earlier entry; written both
        /// by the discovery methods and by the scan result handler.
        /// </summary>
        public readonly ConcurrentDictionary<string, IDeviceCompat> Devices = new ConcurrentDictionary<string, IDeviceCompat>();
        /// <summary>
        /// Strongest signal first: ordering by Rssi ascending and then reversing turns -40, -70 and
        /// -55 into -40, -55, -70. Each read builds a new list.
        /// </summary>
        public List<IDeviceCompat> SortedDevices => Devices.Values.Where(x => x != null).OrderBy(x => x.Rssi).Reverse().ToList();

        public static IDeviceCompat _Device;
        public static IDeviceCompat Device
        {
            get => _Device;
            // Handlers are detached from the old device before the swap and attached to the new
            // one, so only the current device feeds them; assigning null only detaches.
            set { RemoveDeviceEvents(); _Device = value; AddDeviceEvents(); }
        }

        public static IDeviceScanner Scanner;
        public static Task<DeviceScannerState> ScannerInitTask;

        public NixUniversal()
        {
            Scanner = new DeviceScanner();
            (Scanner as IDeviceScannerEvents).ScannerCreated += OnScannerCreated;
            (Scanner as IDeviceScannerEvents).ScannerStarted += OnScannerStarted;
            (Scanner as IDeviceScannerEvents).ScannerStopped += OnScannerStopped;
            (Scanner as IDeviceScannerEvents).ScanResult += OnScanResult;

            // Each construction replaces the static Scanner and ScannerInitTask; only the
            // Bluetooth search awaits this task, the USB listing does not.
            ScannerInitTask = Scanner.InitializeAsync();            
        }

        public static bool BluetoothDeviceDiscovery()
        {
            // Blocks the caller until the whole Bluetooth search, up to its 20 s timeout, has
            // finished.
            return un.StartSearchingBluetoothDevice().Result;
        }

        public static bool USBDeviceDiscovery()
        {
            un = new NixUniversal();
            return un.StartSearchingUSBDevice().Result;
        }

        public static bool NixFindDevice(string spectroType)
        {
            return un == null ? false : un.FindDevice(spectroType).Result;
        }

        public static bool Connect()
        {
            try
            {
                // Any exception, including the AggregateException that Result throws when the
                // connect task fails, becomes false.
                return un.Connect(Device).Result;
            }
#pragma warning disable CS0168 // Variable is declared but never used
            catch (Exception ex)
#pragma warning restore CS0168 // Variable is declared but never used
            {
                return false;
            }
        }

        public static bool Calibrate(IntPtr parent, string tileString)
        {
            return un.RunFieldCalibrationAsync(parent, tileString).Result;
        }

        public static bool MeasureColor()
        {
            return un.MeasureAsync().Result;
        }

        public static void GetColorResult(ref double[] lab, int labSize)
        {
            IColorData color;
            try
            {
                // Requests XYZ relative to D50; the values are read after ConvertTo Lab when the
                // type differs. lab must hold three elements. Cancellation records a message and
                // leaves lab unchanged; a null color leaves it unchanged with no message.
                color = measurementData.ToColorData(ReferenceWhite.D50, ColorType.Xyz);
            }
            catch (OperationCanceledException e)
            {
                nixErrMsg = "Fail to get color result";
                return;
            }
            if (color == null) return;
            if (color.Type is not ColorType.Lab) color.ConvertTo(ColorType.Lab);
            lab[0] = color.Value[0];
            lab[1] = color.Value[1];
            lab[2] = color.Value[2];            
        }

        public static void GetSpectrumResult(ref float[] spectrum, int spectrumSize)
        {
            // Nothing is copied when the measurement has no spectral data; otherwise
            // min(Lambda.Length, spectrumSize) values are copied, each narrowed from double to
            // float.
            if (measurementData.ProvidesSpectral)
            {
                var ssd = measurementData.SpectralData;
                if (ssd == null) return;

                for (int i = 0; i < ssd.Lambda.Length; i++)
                {
                    if (i < spectrumSize)
                    { spectrum[i] = (float)ssd.Value[i]; }
                }
            }
            
        }

        public static void DeviceDisconnect()
        {
            if (Device == null)
            {
                return;
            }

            Device?.Disconnect();
            // Assigning null goes through the setter, which detaches the event handlers from the
            // disconnected device.
            Device = null;
        }

        public static void GetError(ref string errMsg)
        {
            if (string.IsNullOrEmpty(nixErrMsg))
            {
                errMsg = "No Message";
            }
            else
            {
                errMsg = nixErrMsg;
            }
        }

        public async Task<bool> StartSearchingBluetoothDevice()
        {
            // Wait until the scanner is initialized
            await ScannerInitTask;

            // The search below returns false unless the scanner state is Idle, so initialization
            // is awaited first.
            try
            {
                long TimeoutMs = 20000;
                return RunDeviceSearchAsync(TimeoutMs).Result;                
            }
            catch (OperationCanceledException e)
            {
                return false;
            }
        }

        public async Task<bool> RunDeviceSearchAsync(long timeoutMs = 20000)
        {
            // Old results are cleared before the Idle check, so a refused search still empties
            // Devices; found devices are added by OnScanResult while the scan runs.
            Devices.Clear();
            if (Scanner.State != DeviceScannerState.Idle)
            {
                return false;
            }

            // RunContinuationsAsynchronously keeps the code after the await from running inline
            // inside the scanner's stop event.
            var completionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            // Complete when the scanner stops, e.g. after the timeout elapses.
            void Scanner_ScannerStopped(object sender, EventArgs args)
            {
                // The local handler unsubscribes itself so repeated searches do not stack
                // handlers, and TrySetResult tolerates a second stop event.
                if (Scanner != null)
                    (Scanner as IDeviceScannerEvents).ScannerStopped -= Scanner_ScannerStopped;
                completionSource.TrySetResult(true);
            }

            (Scanner as IDeviceScannerEvents).ScannerStopped += Scanner_ScannerStopped;
            Scanner.Start(timeoutMs);

            // Returns true once the scanner stops, whether or not any device was found.
            await completionSource.Task;
            return true;
        }

        public async Task<bool> StartSearchingUSBDevice()
        {
            // A running Bluetooth scan is stopped and earlier entries are cleared before the USB
            // listing. The method returns true for any non-empty list, even if every entry is
            // null.
            if (Scanner?.State == DeviceScannerState.Scanning) Scanner?.Stop();

            Devices.Clear();

            var devices = await Scanner.ListUsbDevicesAsync();
            if (devices != null && devices.Any())
            {

                foreach (var device in devices)
                {
                    if (device == null)
                        continue;
                    Devices[device.Id] = device;
                }
                return true;
            }
            return false;
        }

        public async Task<bool> FindDevice(string spectroType)
        {
            if (Devices.Count == 0)
            {
                return false;
            }
            try
            {
                // Find on SortedDevices returns the strongest-signal device whose name holds the
                // substrings for the requested type. An unrecognised type string leaves
                // foundDevice null, giving false. A name containing "Spectro L" also satisfies the
                // "Nix Spectro" case.
                IDeviceCompat foundDevice = null;
                if (spectroType.Equals("Nix Pro 2 and Mini 3"))
                {
                    foundDevice = SortedDevices.Find(proDevice => (proDevice.Name.Contains("Pro") || proDevice.Name.Contains("Mini 3")));
                }
                else if (spectroType.Equals("Nix Spectro"))
                {
                    foundDevice = SortedDevices.Find(proDevice => (proDevice.Name.Contains("Spectro")));
                }
                else if (spectroType.Equals("Nix Spectro L"))
                {
                    foundDevice = SortedDevices.Find(proDevice => (proDevice.Name.Contains("Spectro L")));
                }

                if ((foundDevice != null) && (foundDevice is not null))
                {
                    // Assigning through the property moves the event handlers to the chosen
                    // device.
                    Device = foundDevice;
                    return true;                    
                }
                else
                    return false;
            }
            catch (OperationCanceledException e)
            {                
                return false;
            }
        }

        public async Task<bool> Connect(IDeviceCompat device)
        {
            if (device != null)
            {
                var status = await device.ConnectAsync(); 
                // Only DeviceStatus.Success counts; any other status, or a null device, gives
                // false.
                if (status is DeviceStatus.Success) return true;
                else return false;
            }            
            return false;

        }

        public async Task<bool> RunFieldCalibrationAsync(IntPtr parent, string tileString)
        {
            // An empty tile string is filled from the device serial number when there is one.
            // Otherwise a dialog on a blocking STA thread asks for it, and cancelling leaves it
            // empty.
            if (string.IsNullOrEmpty(tileString))
            {
                if (string.IsNullOrEmpty(Device.SerialNumber))
                {
                    Thread t = new Thread(() =>
                    {
                        SimpleEdit dialog = new SimpleEdit(parent, tileString);
                        if (dialog.ShowDialog() == true)
                        {
                            // Retrieve the user input
                            tileString = dialog.UserTileNumber;
                        }
                    });
                    t.SetApartmentState(ApartmentState.STA);
                    t.IsBackground = true;
                    t.Start();
                    t.Join();
                }
                else
                {
                    tileString = Device.SerialNumber;
                }                
            }

            // An invalid tile or a null Device returns false without setting nixErrMsg; a
            // non-success calibration status is stored under its enum name.
            if (Device?.IsTileStringValid(tileString) == true)
            {
                try
                {
                    var result = await Device?.RunFieldCalibrationAsync(tileString);
                    if (result.Status is CommandStatus.Success) return true;

                    nixErrMsg = result.Status.ToString();
                }
                catch (OperationCanceledException e)
                {
                    return false;
                }
            }

            return false;
        }

        #region Event

        public void OnScannerCreated(object sender, ScannerCreatedEventArgs args)
        {
        }

        public void OnScannerStarted(object sender, EventArgs args)
        {
        }

        public void OnScannerStopped(object sender, EventArgs args)
        {
        }

        public void OnScanResult(object sender, ScanResultEventArgs args)
        {
            IDeviceCompat d = args.Device;
            // Entries whose Id contains "COM" are skipped; others are added or replace the entry
            // with the same Id.
            if ((d != null) && (!d.Id.Contains("COM")))
            {
                Devices[d.Id] = d;
            }
        }

        public static void AddDeviceEvents()
        {
            // Called by the Device setter after it has detached the previous device, so each
            // handler is subscribed once per selected device.
            if (Device != null)
            {
                Device.Connected += OnConnected;
                Device.Disconnected += OnDisconnected;

                // Battery (some devices)
                Device.BatteryStateChanged += OnBatteryStateChanged;
                Device.ExtPowerStateChanged += OnExtPowerStateChanged;
            }
        }

        public static void RemoveDeviceEvents()
        {
            if (Device != null)
            {
                Device.Connected -= OnConnected;
                Device.Disconnected -= OnDisconnected;

                // Battery (some devices)

                Device.BatteryStateChanged -= OnBatteryStateChanged;
                Device.ExtPowerStateChanged -= OnExtPowerStateChanged;
            }
        }

        public static void OnConnected(object sender, EventArgs args)
        {
        }

        public static void OnDisconnected(object sender, DeviceStatusArgs args)
        {
            // Handlers leave the current Device, and a non-success reason is recorded under its
            // enum name.
            RemoveDeviceEvents();

            DeviceStatus reason = args.Status;

            RemoveDeviceEvents();

            if (reason is not DeviceStatus.Success)
            {
                nixErrMsg = reason.ToString();
            }
        }

        public static void OnBatteryStateChanged(object sender, BatteryStateEventArgs args)
        {
            int newState = args.NewState;
            // Levels below 10 record "Low Battery"; the message is not cleared when the level
            // rises again.
            if (newState < 10)
            {
                nixErrMsg = "Low Battery";
            }
        }

        public static void OnExtPowerStateChanged(object sender, ExtPowerStateEventArgs args)
        {
        }

        #endregion
    }
}
