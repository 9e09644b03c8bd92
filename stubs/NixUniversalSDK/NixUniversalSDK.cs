// Stand-in for NixUniversalSDK (the USB/Bluetooth Nix colour meter SDK, not served): the members EvdeVik's
// Nix/NixUniversal.cs calls, plus IDeviceCompat.MeasureAsync that its measuring half uses. The meters are plain
// stand-in devices: the scanner finds none unless a test or host adds a StandInDevice to DeviceScanner.Devices.
// Colour data is XYZ (0-100, D50) and converts in place to CIE Lab.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NixUniversalSDK
{
    public enum DeviceScannerState { Idle, Scanning }
    public enum DeviceStatus { Success }
    public enum CommandStatus { Success, ErrorInvalidArgument }
    public enum ReferenceWhite { D50 }
    public enum ColorType { Xyz, Lab }

    public class ScannerCreatedEventArgs : EventArgs { }
    public class ScanResultEventArgs : EventArgs { public IDeviceCompat Device { get; set; } }
    public class DeviceStatusArgs : EventArgs { public DeviceStatus Status { get; set; } }
    public class BatteryStateEventArgs : EventArgs { public int NewState { get; set; } }
    public class ExtPowerStateEventArgs : EventArgs { }
    public class CommandResult { public CommandStatus Status { get; set; } }

    public interface IDeviceScanner
    {
        DeviceScannerState State { get; }
        Task<DeviceScannerState> InitializeAsync();
        void Start(long timeoutMs);
        void Stop();
        Task<IEnumerable<IDeviceCompat>> ListUsbDevicesAsync();
    }

    public interface IDeviceScannerEvents
    {
        event EventHandler<ScannerCreatedEventArgs> ScannerCreated;
        event EventHandler ScannerStarted;
        event EventHandler ScannerStopped;
        event EventHandler<ScanResultEventArgs> ScanResult;
    }

    public interface IDeviceCompat
    {
        string Id { get; }
        string Name { get; }
        string SerialNumber { get; }
        int Rssi { get; }
        event EventHandler Connected;
        event EventHandler<DeviceStatusArgs> Disconnected;
        event EventHandler<BatteryStateEventArgs> BatteryStateChanged;
        event EventHandler<ExtPowerStateEventArgs> ExtPowerStateChanged;
        Task<DeviceStatus> ConnectAsync();
        void Disconnect();
        bool IsTileStringValid(string tile);
        Task<CommandResult> RunFieldCalibrationAsync(string tile);
        /// <summary>Measures the sample under the meter; null when there is no measurement.</summary>
        Task<IMeasurementData> MeasureAsync();
    }

    public interface IMeasurementData
    {
        bool ProvidesSpectral { get; }
        SpectralData SpectralData { get; }
        IColorData ToColorData(ReferenceWhite white, ColorType type);
    }

    public interface IColorData
    {
        ColorType Type { get; }
        double[] Value { get; }
        /// <summary>Converts this colour in place.</summary>
        void ConvertTo(ColorType type);
    }

    public class SpectralData
    {
        public int[] Lambda { get; set; }
        public double[] Value { get; set; }
    }

    /// <summary>Finds the devices listed in Devices, over USB at once or as a Bluetooth scan that stops by itself.</summary>
    public class DeviceScanner : IDeviceScanner, IDeviceScannerEvents
    {
        public static List<IDeviceCompat> Devices = new List<IDeviceCompat>();

        public DeviceScannerState State { get; private set; } = DeviceScannerState.Idle;
        public event EventHandler<ScannerCreatedEventArgs> ScannerCreated;
        public event EventHandler ScannerStarted;
        public event EventHandler ScannerStopped;
        public event EventHandler<ScanResultEventArgs> ScanResult;

        public Task<DeviceScannerState> InitializeAsync()
        {
            ScannerCreated?.Invoke(this, new ScannerCreatedEventArgs());
            return Task.FromResult(State);
        }

        public void Start(long timeoutMs)
        {
            State = DeviceScannerState.Scanning;
            ScannerStarted?.Invoke(this, EventArgs.Empty);
            foreach (var device in Devices.ToList())
                ScanResult?.Invoke(this, new ScanResultEventArgs { Device = device });
            Stop();
        }

        public void Stop()
        {
            State = DeviceScannerState.Idle;
            ScannerStopped?.Invoke(this, EventArgs.Empty);
        }

        public Task<IEnumerable<IDeviceCompat>> ListUsbDevicesAsync() => Task.FromResult<IEnumerable<IDeviceCompat>>(Devices.ToList());
    }

    /// <summary>A stand-in meter: it accepts its own serial number as tile string and measures Xyz.</summary>
    public class StandInDevice : IDeviceCompat
    {
        public string Id { get; set; } = "USB-1";
        public string Name { get; set; } = "Nix Spectro 2";
        public string SerialNumber { get; set; } = "NS2-0001";
        public int Rssi { get; set; }
        /// <summary>The sample under the meter, XYZ (D50, 0-100).</summary>
        public double[] Xyz { get; set; } = { 96.42, 100, 82.51 };

        public event EventHandler Connected;
        public event EventHandler<DeviceStatusArgs> Disconnected;
        public event EventHandler<BatteryStateEventArgs> BatteryStateChanged;
        public event EventHandler<ExtPowerStateEventArgs> ExtPowerStateChanged;

        public Task<DeviceStatus> ConnectAsync()
        {
            Connected?.Invoke(this, EventArgs.Empty);
            return Task.FromResult(DeviceStatus.Success);
        }

        public void Disconnect() => Disconnected?.Invoke(this, new DeviceStatusArgs { Status = DeviceStatus.Success });

        public bool IsTileStringValid(string tile) => tile == SerialNumber;

        public Task<CommandResult> RunFieldCalibrationAsync(string tile)
            => Task.FromResult(new CommandResult { Status = IsTileStringValid(tile) ? CommandStatus.Success : CommandStatus.ErrorInvalidArgument });

        public Task<IMeasurementData> MeasureAsync() => Task.FromResult<IMeasurementData>(new Measurement(Xyz));

        class Measurement : IMeasurementData
        {
            readonly double[] xyz;
            public Measurement(double[] xyz) { this.xyz = (double[])xyz.Clone(); }
            public bool ProvidesSpectral => SpectralData != null;
            public SpectralData SpectralData { get; }

            public IColorData ToColorData(ReferenceWhite white, ColorType type)
            {
                var color = new ColorData(ColorType.Xyz, (double[])xyz.Clone());
                color.ConvertTo(type);
                return color;
            }
        }

        class ColorData : IColorData
        {
            public ColorData(ColorType type, double[] value) { Type = type; Value = value; }
            public ColorType Type { get; private set; }
            public double[] Value { get; }

            public void ConvertTo(ColorType type)
            {
                if (type == Type || type != ColorType.Lab)
                    return;
                // CIE 1976 L*a*b* relative to the D50 white.
                double F(double t) => t > 216.0 / 24389 ? Math.Pow(t, 1.0 / 3) : (24389.0 / 27 * t + 16) / 116;
                double fx = F(Value[0] / 96.42), fy = F(Value[1] / 100), fz = F(Value[2] / 82.51);
                Value[0] = 116 * fy - 16;
                Value[1] = 500 * (fx - fy);
                Value[2] = 200 * (fy - fz);
                Type = ColorType.Lab;
            }
        }
    }
}
