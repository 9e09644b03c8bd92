// Stand-in for DirectShowLib (Windows COM camera list, not served): the members EvdeVik's AlignmentCamera and
// CameraSelect call. The cameras are stand-in devices: one per image file named in the STANDIN_CAMERA_IMAGES
// setting (environment variable, paths separated by Path.PathSeparator); none when it is not set. The Emgu.CV
// stand-in's VideoCapture reads its frames from the same files, in the same order.
using System;
using System.IO;
using System.Linq;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class DsDevice
    {
        public string Name { get; private set; }

        /// <summary>The image file the stand-in camera shows.</summary>
        public string DevicePath { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            string setting = Environment.GetEnvironmentVariable("STANDIN_CAMERA_IMAGES");
            if (category != FilterCategory.VideoInputDevice || string.IsNullOrEmpty(setting))
                return new DsDevice[0];
            return setting.Split(Path.PathSeparator).Select(file => new DsDevice
            {
                Name = "Stand-in camera (" + Path.GetFileName(file) + ")",
                DevicePath = file
            }).ToArray();
        }
    }
}
