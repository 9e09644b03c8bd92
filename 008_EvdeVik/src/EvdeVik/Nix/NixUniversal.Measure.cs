using NixUniversalSDK;
using System;
using System.Threading.Tasks;

namespace EvdeVik.Nix
{
    public partial class NixUniversal
    {
        /// <summary>
        /// Measures with the current device and keeps the result in measurementData, which
        /// GetColorResult and GetSpectrumResult read.
        /// </summary>
        public async Task<bool> MeasureAsync()
        {
            if (Device == null)
                return false;
            try
            {
                measurementData = await Device.MeasureAsync();
            }
            catch (OperationCanceledException e)
            {
                nixErrMsg = "Fail to measure";
                return false;
            }
            return measurementData != null;
        }
    }
}
