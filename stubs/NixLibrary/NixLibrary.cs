// Stand-in for NixLibrary (the serial Nix Spectro 2 SDK, not served): the members EvdeVik's Nix/NixSpectro.cs calls.
// The meter is a plain stand-in device: no serial port is listed (the meter is not found) unless a test or host puts
// one in SerialPortTools.Ports; it then connects, calibrates and "scans" NixSpectroDevice.Sample, raising its events
// from another thread shortly after each command, as a device does.
using System;
using System.Threading.Tasks;

namespace NixLibrary
{
    public static class SerialPortTools
    {
        /// <summary>The serial port names the stand-in lists, e.g. "COM3 - Nix Spectro 2"; empty: no meter.</summary>
        public static string[] Ports = new string[0];

        public static string[] SerialPortPopulate() => (string[])Ports.Clone();
    }

    public class ScannedSpectralData
    {
        readonly double[] labD50;

        /// <param name="labD50">The sample's Lab under D50, 2° observer.</param>
        /// <param name="lambda">Wavelengths in nm.</param>
        /// <param name="reflectance">Reflectance at each wavelength.</param>
        public ScannedSpectralData(double[] labD50, int[] lambda, float[] reflectance)
        {
            this.labD50 = labD50;
            Lambda = lambda;
            Reflectance = reflectance;
        }

        public int[] Lambda { get; }
        public float[] Reflectance { get; }

        /// <summary>The stand-in knows only D50 / 2°; other conditions are refused.</summary>
        public double[] LABValue(string illuminant, string observer)
        {
            if (illuminant != "D50" || observer != "2")
                throw new NotSupportedException("The stand-in meter reports Lab for D50 / 2° only.");
            return (double[])labD50.Clone();
        }
    }

    public class ApiLockedEventArgs : EventArgs { public string ApiLockedPixelSerialNumber { get; set; } }
    public class SerialPortErrorEventArgs : EventArgs { public byte ErrorCode { get; set; } public string ErrorMessage { get; set; } }
    public class ScanProgressEventArgs : EventArgs { public byte ScanStatusCode { get; set; } public string ScanStatusMessage { get; set; } }
    public class FieldCalibrationProgressEventArgs : EventArgs { public byte ErrorCode { get; set; } public string ErrorMessage { get; set; } }
    public class SpectroSetting { }

    public class NixSpectroDevice
    {
        /// <summary>What the stand-in meter measures.</summary>
        public static ScannedSpectralData Sample = new ScannedSpectralData(new double[] { 50, 0, 0 }, new[] { 400, 500, 600, 700 }, new[] { 0.18f, 0.18f, 0.18f, 0.18f });

        /// <summary>The serial number of the stand-in meter's sensor; a tile key must be part of it.</summary>
        public static string SerialNumber = "NX2-0001";

        public readonly byte SCAN_MODE_M1 = 1;

        public NixSpectroDevice(string serialPort)
        {
            if (Array.IndexOf(SerialPortTools.Ports, serialPort) >= 0)
                Later(() => { DeviceConnecting?.Invoke(this, EventArgs.Empty); DeviceReady?.Invoke(this, EventArgs.Empty); });
        }

        public event EventHandler DeviceConnecting;
        public event EventHandler DeviceReady;
        public event EventHandler DeviceDisconnected;
        public event EventHandler<ScannedSpectralData> ScanComplete;
        public event EventHandler<ApiLockedEventArgs> ApiLocked;
        public event EventHandler<SerialPortErrorEventArgs> SerialPortError;
        public event EventHandler<ScanProgressEventArgs> ScanProgress;
        public event EventHandler<FieldCalibrationProgressEventArgs> FieldCalibrationProgress;
        public event EventHandler<SpectroSetting> SettingUpdated;

        public string PixelSensorSerialNumber => SerialNumber;

        public void FieldCalibration(string tileKey)
            => Later(() => FieldCalibrationProgress?.Invoke(this, new FieldCalibrationProgressEventArgs { ErrorCode = 0, ErrorMessage = "Calibrated" }));

        public void Scan(byte mode)
            => Later(() =>
            {
                ScanProgress?.Invoke(this, new ScanProgressEventArgs { ScanStatusCode = 0, ScanStatusMessage = "Scan complete" });
                ScanComplete?.Invoke(this, Sample);
            });

        public void DeviceDisconnect() => Later(() => DeviceDisconnected?.Invoke(this, EventArgs.Empty));

        static void Later(Action raise) => Task.Delay(20).ContinueWith(_ => raise());
    }
}
