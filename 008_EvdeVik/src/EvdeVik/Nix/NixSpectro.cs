/*
 * Wraps a serial-port spectrophotometer from NixLibrary as a set of static, blocking calls.
 * Connect finds the first port whose description contains the fixed device name, builds the device
 * and hooks its events. Each action sets nixState, starts the device operation, then polls
 * waitForDeviceState until an event handler writes the expected state or about 30 seconds pass.
 * Scan results and the latest error code and message sit in static fields that GetColor,
 * GetSpectrum and GetError read later, so ScanColor must succeed before the getters are used.
 */
using NixLibrary;
using EvdeVik.RemoteCommunication;
using EvdeVik.Utilities;
using System;
using System.Linq;
using System.Threading;
using static EvdeVik.Nix.NixSpectro;

namespace EvdeVik.Nix
{
    public class NixSpectro
    {
        public enum PSpectroDeviceState
        {
            //event states
            Connecting,
            Disconnected,
            Ready,

            //Action states
            ScanningColor,
            SettingUpdate,
            ScanComplete,
            FieldCalibrating
        }

        static volatile NixSpectroDevice nixDevice;
        /// <summary>
        /// Written by the action methods and the event handlers, and polled by waitForDeviceState;
        /// volatile makes each poll read the current value rather than a cached one.
        /// </summary>
        static volatile PSpectroDeviceState nixState = PSpectroDeviceState.Disconnected;
        /// <summary>
        /// Set by OnScanComplete; stays null until the first scan completes, and each later scan
        /// replaces it.
        /// </summary>
        public static ScannedSpectralData nixScannedSpectralData;

        /// <summary>
        /// Last error or status from any handler or from Calibrate; later events overwrite it and
        /// nothing here clears it. 255 marks errors raised locally: tile mismatch and API lock.
        /// </summary>
        public static byte nixErrCode;
        public static string nixErrMsg;

        /// <summary>
        /// Tile key for the current calibration, shared with the dialog thread in Calibrate so the
        /// typed value is visible after Join.
        /// </summary>
        private static string UserTileKey = "";


        //Scanning section

        public static bool Connect()
        {
            // get the list of devices
            string[] serialPorts = NixLibrary.SerialPortTools.SerialPortPopulate();
            // Stays empty when no port matches; then no device is created, and the wait below runs
            // to its timeout and returns false unless nixState already equals Ready.
            string nixDeviceSerialPort = "";
            for (int i = 0; i < serialPorts.Length; i++)
            {
                string serialPort = serialPorts[i];
                if (serialPort.Contains("Nix Spectro 2"))
                {
                    nixDeviceSerialPort = serialPort;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(nixDeviceSerialPort))
            {
                // Handlers are attached to each new device; they drive nixState and the error
                // fields that every blocking call depends on.
                nixDevice = new NixSpectroDevice(nixDeviceSerialPort);

                //Add event
                nixDevice.DeviceConnecting += OnDeviceConnecting;
                nixDevice.DeviceReady += OnDeviceReady;
                nixDevice.ScanComplete += OnScanComplete;
                nixDevice.DeviceDisconnected += OnDeviceDisconnected;
                nixDevice.ApiLocked += OnApiLocked;
                nixDevice.SerialPortError += OnSerialPortError;
                nixDevice.ScanProgress += OnScanProgress;
                nixDevice.FieldCalibrationProgress += OnFieldCalibrationProgress;
                nixDevice.SettingUpdated += OnSettingUpdated;
            }
            return waitForDeviceState(PSpectroDeviceState.Ready);
        }

        public static bool IsDriverInstalled()
        {
            bool ret = false;
            string[] serialPorts = NixLibrary.SerialPortTools.SerialPortPopulate();
            for (int i = 0; i < serialPorts.Length; i++)
            {
                string serialPort = serialPorts[i];
                if (serialPort.Contains("Nix Spectro 2"))
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        public static bool Calibrate(IntPtr parent, ref string refTileKey)
        {
            // The state is changed first so the later wait for Ready cannot end early on a Ready
            // left over from Connect.
            nixState = PSpectroDeviceState.FieldCalibrating;

            UserTileKey = refTileKey;

            //User input
            if (string.IsNullOrEmpty(UserTileKey))
            {
                // WPF windows need an STA thread, so the dialog gets its own; Join blocks the
                // caller until the user closes it.
                Thread t = new Thread(() =>
                {
                    SimpleEdit dialog = new SimpleEdit(parent, UserTileKey);
                    if (dialog.ShowDialog() == true)
                    {
                        // Retrieve the user input
                        UserTileKey = dialog.UserTileNumber;
                    }
                });
                t.SetApartmentState(ApartmentState.STA);
                t.IsBackground = true;
                t.Start();
                t.Join();
            }

            bool ret = false;
            // The key must appear inside the device's pixel sensor serial number; the ref argument
            // is updated only when calibration then reaches Ready.
            if (nixDevice.PixelSensorSerialNumber.Contains(UserTileKey))
            {
                nixDevice.FieldCalibration(UserTileKey);
                ret = waitForDeviceState(PSpectroDeviceState.Ready);
                if (ret)
                {
                    refTileKey = UserTileKey;
                }

            }
            else
            {
                string str = Translator.Translate(Properties.Resources.tile_not_matching_device);
                nixErrCode = 255;
                nixErrMsg = str;
            }
            return ret;
        }

        public static bool ScanColor()
        {
            // Setting ScanningColor first clears any earlier ScanComplete, so the wait below ends
            // only on this scan's event.
            nixState = PSpectroDeviceState.ScanningColor;

            nixDevice.Scan(nixDevice.SCAN_MODE_M1);

            return waitForDeviceState(PSpectroDeviceState.ScanComplete);
        }

        public static void GetColor(ref double[] lab, int labSize)
        {
            // Takes the first three values for the D50 reference white from the last scan; lab
            // must hold at least three elements.
            double[] value = nixScannedSpectralData.LABValue("D50", "2");
            lab[0] = value[0];
            lab[1] = value[1];
            lab[2] = value[2];
        }

        public static void GetSpectrum(ref float[] spectrum, int spectrumSize)
        {
            // Copies as many values as both the scan and spectrumSize allow: 31 wavelengths into
            // spectrumSize 40 fills indices 0–30 and leaves the rest untouched, while spectrumSize
            // 10 copies only 0–9.
            for (int xi = 0; xi < nixScannedSpectralData.Lambda.Length; xi++)
            {
                if (xi < spectrumSize)
                { spectrum[xi] = nixScannedSpectralData.Reflectance[xi]; }
            }
        }

        public static void GetError(ref byte errCode, ref string errMsg)
        {
            errCode = nixErrCode;
            // An empty message forces code 0 and "No Message" even if a code was stored; the
            // stored fields are left unchanged.
            if (string.IsNullOrEmpty(nixErrMsg))
            {
                errCode = 0;
                errMsg = "No Message";
            }
            else
            {
                errMsg = nixErrMsg;
            }
        }

        public static bool Disconnect()
        {
            // Completion is seen only through OnDeviceDisconnected setting the state.
            nixDevice.DeviceDisconnect();
            nixDevice = null;

            return waitForDeviceState(PSpectroDeviceState.Disconnected);
        }

        /// <summary>
        /// Polls every 30 ms and gives up after 1001 sleeps, about 30 seconds. It returns true at
        /// once when nixState already matches, which is why callers set a different state before
        /// starting an action.
        /// </summary>
        static bool waitForDeviceState(PSpectroDeviceState state)
        {
            bool ret = true;
            int idx = 0;
            while (nixState != state)
            {
                System.Threading.Thread.Sleep(30);
                idx++;
                if (idx > 1000)
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        #region event

        public static void OnDeviceConnecting(object source, EventArgs e)
        {
            nixState = PSpectroDeviceState.Connecting;
        }

        public static void OnDeviceReady(object source, EventArgs e)
        {
            nixState = PSpectroDeviceState.Ready;
        }

        public static void OnScanComplete(object source, ScannedSpectralData e)
        {
            // The data is stored before the state changes, so a ScanColor caller released by
            // ScanComplete finds the new result.
            nixScannedSpectralData = e;
            nixState = PSpectroDeviceState.ScanComplete;
        }

        public static void OnApiLocked(object source, ApiLockedEventArgs e)
        {
            string lockedSN = e.ApiLockedPixelSerialNumber;
            nixErrCode = 255;
            nixErrMsg = "API Locked for PixelSerialNumber: " + lockedSN;
        }

        public static void OnDeviceDisconnected(object source, EventArgs e)
        {
            nixState = PSpectroDeviceState.Disconnected;
        }

        public static void OnSerialPortError(object source, SerialPortErrorEventArgs e)
        {
            nixErrCode = e.ErrorCode;
            nixErrMsg = e.ErrorMessage;
        }


        public static void OnScanProgress(object source, ScanProgressEventArgs e)
        {
            // Scan status overwrites the error fields, so after a scan GetError returns the last
            // status message.
            nixErrCode = e.ScanStatusCode;
            nixErrMsg = e.ScanStatusMessage;
        }

        public static void OnFieldCalibrationProgress(object source, FieldCalibrationProgressEventArgs e)
        {
            nixErrCode = e.ErrorCode;
            nixErrMsg = e.ErrorMessage;

            // Code 0 counts as a finished calibration and sets Ready, which ends Calibrate's wait;
            // other codes only record the error.
            if (nixErrCode == 0)
            {
                nixState = PSpectroDeviceState.Ready;
            }
        }

        public static void OnSettingUpdated(object source, SpectroSetting e)
        {
        }

        #endregion
    }

}
