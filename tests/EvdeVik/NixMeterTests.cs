using System;
using EvdeVik.Nix;
using NixLibrary;
using NixUniversalSDK;
using Xunit;

namespace Tests.EvdeVik
{
    /// <summary>The Nix colour meters on their stand-in devices: not found without one, then connect, calibrate, measure.</summary>
    public class NixMeterTests
    {
        [Fact]
        public void NixSpectro_is_not_found_without_a_meter_and_measures_Lab_D50_with_one()
        {
            Assert.False(NixSpectro.IsDriverInstalled());

            SerialPortTools.Ports = new[] { "COM1", "COM4 - Nix Spectro 2" };
            NixSpectroDevice.Sample = new ScannedSpectralData(new[] { 61.2, -4.5, 30.25 }, new[] { 400, 410, 420 }, new[] { 0.1f, 0.2f, 0.3f });
            try
            {
                Assert.True(NixSpectro.IsDriverInstalled());
                Assert.True(NixSpectro.Connect());

                string tile = "BAD";        // a tile key that is not part of the sensor's serial number is refused
                Assert.False(NixSpectro.Calibrate(IntPtr.Zero, ref tile));
                byte code = 0; string message = null;
                NixSpectro.GetError(ref code, ref message);
                Assert.Equal(255, code);
                tile = "0001";
                Assert.True(NixSpectro.Calibrate(IntPtr.Zero, ref tile));

                Assert.True(NixSpectro.ScanColor());
                var lab = new double[3];
                NixSpectro.GetColor(ref lab, 3);
                Assert.Equal(new[] { 61.2, -4.5, 30.25 }, lab);
                var spectrum = new float[2];   // copies no more than the caller's size
                NixSpectro.GetSpectrum(ref spectrum, 2);
                Assert.Equal(new[] { 0.1f, 0.2f }, spectrum);
                Assert.True(NixSpectro.Disconnect());
            }
            finally { SerialPortTools.Ports = new string[0]; }
        }

        [Fact]
        public void NixUniversal_finds_no_meter_without_one_and_measures_XYZ_as_Lab_with_one()
        {
            Assert.False(NixUniversal.USBDeviceDiscovery());
            Assert.False(NixUniversal.NixFindDevice("Nix Spectro"));

            // Y = 18.4186 % of the D50 white is L* 50, neutral.
            DeviceScanner.Devices.Add(new StandInDevice { Id = "USB-7", Name = "Nix Spectro 2", SerialNumber = "NS2-77", Xyz = new[] { 17.7592, 18.4186, 15.1972 } });
            try
            {
                Assert.True(NixUniversal.USBDeviceDiscovery());
                Assert.False(NixUniversal.NixFindDevice("Nix Pro 2 and Mini 3"));
                Assert.True(NixUniversal.NixFindDevice("Nix Spectro"));
                Assert.True(NixUniversal.Connect());
                Assert.False(NixUniversal.Calibrate(IntPtr.Zero, "WRONG"));
                Assert.True(NixUniversal.Calibrate(IntPtr.Zero, ""));     // no tile given: the device's serial number

                Assert.True(NixUniversal.MeasureColor());
                var lab = new double[3];
                NixUniversal.GetColorResult(ref lab, 3);
                Assert.Equal(50.0, lab[0], 3);
                Assert.Equal(0.0, lab[1], 2);
                Assert.Equal(0.0, lab[2], 2);
                NixUniversal.DeviceDisconnect();
                Assert.Null(NixUniversal.Device);
            }
            finally { DeviceScanner.Devices.Clear(); }
        }
    }
}
