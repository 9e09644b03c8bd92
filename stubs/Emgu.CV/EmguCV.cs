// Stand-in for Emgu.CV 4.x (not served): only the members EvdeVik's AlignmentCamera and CameraSelect call.
// The image maths is handed on to the served OpenCvSharp4 (native runtime for Linux x64 only; none is served for Arm).
// VideoCapture is a stand-in camera: its frames are read from the image files named in the STANDIN_CAMERA_IMAGES
// setting (see the DirectShowLib stand-in), the device index picking the file; no file, no frame.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Cv = OpenCvSharp;

namespace Emgu.CV.CvEnum
{
    public enum CapProp { FrameWidth, FrameHeight, Brightness, Contrast, Saturation, Sharpness, Focus, Autofocus }
    public enum ImreadModes { Color = 1 }
    public enum DepthType { Cv32F = 5, Cv64F = 6 }
    public enum CalibType { Default = 0 }
    public enum Inter { Linear = 1 }
    public enum Warp { Default = 0 }
    public enum BorderType { Constant = 0 }
}

namespace Emgu.CV.Structure
{
    /// <summary>A colour type: its value as a scalar.</summary>
    public interface IColor
    {
        Cv.Scalar Scalar { get; }
    }

    public struct Bgr : IColor { public Cv.Scalar Scalar => default; }
    public struct Hsv : IColor { public Cv.Scalar Scalar => default; }
    public struct Gray : IColor { public Cv.Scalar Scalar => default; }

    public struct Bgra : IColor
    {
        readonly double b, g, r, a;
        public Bgra(double blue, double green, double red, double alpha) { b = blue; g = green; r = red; a = alpha; }
        public Cv.Scalar Scalar => new Cv.Scalar(b, g, r, a);
    }

    public struct MCvPoint3D32f
    {
        public float X, Y, Z;
        public MCvPoint3D32f(float x, float y, float z) { X = x; Y = y; Z = z; }
    }

    /// <summary>Termination criteria; its callers construct it empty, which means OpenCV's default.</summary>
    public struct MCvTermCriteria { }

    public struct MCvScalar
    {
        public double V0, V1, V2, V3;
        public MCvScalar(double v0, double v1, double v2, double v3) { V0 = v0; V1 = v1; V2 = v2; V3 = v3; }
        internal Cv.Scalar ToScalar() => new Cv.Scalar(V0, V1, V2, V3);
    }
}

namespace Emgu.CV
{
    /// <summary>Copies between OpenCV matrices of 8-bit pixels and GDI+ bitmaps, and converts BGR to HSV.</summary>
    internal static class Pixels
    {
        public static Bitmap ToBitmap(Cv.Mat m)
        {
            var format = m.Channels() == 4 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
            var bmp = new Bitmap(m.Cols, m.Rows, format);
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, format);
            var row = new byte[m.Cols * m.Channels()];
            for (int y = 0; y < bmp.Height; y++)
            {
                Marshal.Copy(m.Ptr(y), row, 0, row.Length);
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        public static Cv.Mat FromBitmap(Bitmap bitmap)
        {
            var m = new Cv.Mat(bitmap.Height, bitmap.Width, Cv.MatType.CV_8UC4);
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var row = new byte[bitmap.Width * 4];
            for (int y = 0; y < bitmap.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                Marshal.Copy(row, 0, m.Ptr(y), row.Length);
            }
            bitmap.UnlockBits(data);
            return m;
        }

        /// <summary>A copy of m in the layout of TColor: its callers hand BGR pixels for Hsv, else pixels already in that layout.</summary>
        public static Cv.Mat Convert<TColor>(Cv.Mat m) where TColor : struct, IColor
        {
            var dst = new Cv.Mat();
            if (typeof(TColor) == typeof(Hsv))
                Cv.Cv2.CvtColor(m, dst, Cv.ColorConversionCodes.BGR2HSV);
            else
                m.CopyTo(dst);
            return dst;
        }

        public static Cv.MatType Type(DepthType depth, int channels) => Cv.MatType.MakeType((int)depth, channels);
    }

    public class Mat : IDisposable
    {
        internal readonly Cv.Mat M;
        internal Mat(Cv.Mat m) { M = m; }

        public Mat() : this(new Cv.Mat()) { }
        public Mat(string fileName, ImreadModes mode) : this(Cv.Cv2.ImRead(fileName, (Cv.ImreadModes)mode)) { }
        public Mat(int rows, int cols, DepthType type, int channels, IntPtr data, int step)
            : this(Cv.Mat.FromPixelData(rows, cols, Pixels.Type(type, channels), data, step)) { }

        public static Mat Eye(int rows, int cols, DepthType type, int channels) => new Mat(Cv.Mat.Eye(rows, cols, Pixels.Type(type, channels)).ToMat());
        public static Mat Zeros(int rows, int cols, DepthType type, int channels) => new Mat(Cv.Mat.Zeros(rows, cols, Pixels.Type(type, channels)).ToMat());

        public int Width => M.Cols;
        public int Height => M.Rows;

        /// <summary>Copies the values of a double matrix into the array.</summary>
        public void CopyTo(double[] values)
        {
            M.GetArray(out double[] all);
            Array.Copy(all, values, Math.Min(all.Length, values.Length));
        }

        /// <summary>Copies the points of a two-channel float matrix into the array.</summary>
        public void CopyTo(PointF[] points)
        {
            M.GetArray(out Cv.Point2f[] all);
            for (int i = 0; i < Math.Min(all.Length, points.Length); i++)
                points[i] = new PointF(all[i].X, all[i].Y);
        }

        public void CopyTo(Mat destination) => M.CopyTo(destination.M);

        public void CopyTo<TColor, TDepth>(Image<TColor, TDepth> destination) where TColor : struct, IColor
        {
            if (destination.Data != M)
                M.CopyTo(destination.Data);
        }

        public Image<TColor, TDepth> ToImage<TColor, TDepth>(bool tryShareData = false) where TColor : struct, IColor
            => new Image<TColor, TDepth>(Pixels.Convert<TColor>(M));

        public void SetTo(MCvScalar value, Image<Gray, byte> mask) => M.SetTo(value.ToScalar(), mask.Data);

        public Bitmap Bitmap => Pixels.ToBitmap(M);

        public void Dispose() => M.Dispose();
    }

    public class UMat : IDisposable
    {
        internal readonly Cv.Mat M = new Cv.Mat();

        public Image<TColor, TDepth> ToImage<TColor, TDepth>() where TColor : struct, IColor
            => new Image<TColor, TDepth>(Pixels.Convert<TColor>(M));

        public void Dispose() => M.Dispose();
    }

    /// <summary>An image of 8-bit pixels in the layout of TColor.</summary>
    public class Image<TColor, TDepth> : IDisposable where TColor : struct, IColor
    {
        internal readonly Cv.Mat Data;
        internal Image(Cv.Mat data) { Data = data; }

        public Image(Bitmap bitmap) : this(Pixels.Convert<TColor>(Pixels.FromBitmap(bitmap))) { }

        /// <summary>The image's own pixels, shared.</summary>
        public Mat Mat => new Mat(Data);

        public Size Size => new Size(Data.Cols, Data.Rows);

        public Bitmap ToBitmap() => Pixels.ToBitmap(Data);

        /// <summary>A mask that is 255 where every channel lies within [lower, higher].</summary>
        public Image<Gray, byte> InRange(TColor lower, TColor higher)
        {
            var mask = new Cv.Mat();
            Cv.Cv2.InRange(Data, lower.Scalar, higher.Scalar, mask);
            return new Image<Gray, byte>(mask);
        }

        public void Dispose() => Data.Dispose();
    }

    public static class CvInvoke
    {
        public static double CalibrateCamera(MCvPoint3D32f[][] objectPoints, PointF[][] imagePoints, Size imageSize, Mat cameraMatrix, Mat distortionCoeffs,
            CalibType calibrationType, MCvTermCriteria termCriteria, out Mat[] rotationVectors, out Mat[] translationVectors)
        {
            var objects = objectPoints.Select(view => (Cv.Mat)Cv.Mat.FromArray(view.Select(p => new Cv.Point3f(p.X, p.Y, p.Z)).ToArray())).ToList();
            var images = imagePoints.Select(view => (Cv.Mat)Cv.Mat.FromArray(view.Select(p => new Cv.Point2f(p.X, p.Y)).ToArray())).ToList();
            var flags = (Cv.CalibrationFlags)calibrationType;
            // OpenCV 4.13 refuses to fit more unknowns (9 intrinsic + 6 per view) than there are residuals (2 per
            // point), which older OpenCV fitted; with so few points only the focal lengths are fitted, the principal
            // point held at the centre and the distortion at zero.
            if (imagePoints.Sum(view => 2 * view.Length) <= 9 + 6 * imagePoints.Length)
                flags |= Cv.CalibrationFlags.FixPrincipalPoint | Cv.CalibrationFlags.ZeroTangentDist
                       | Cv.CalibrationFlags.FixK1 | Cv.CalibrationFlags.FixK2 | Cv.CalibrationFlags.FixK3;
            try
            {
                double error = Cv.Cv2.CalibrateCamera(objects, images, new Cv.Size(imageSize.Width, imageSize.Height), cameraMatrix.M, distortionCoeffs.M,
                    out Cv.Mat[] r, out Cv.Mat[] t, flags);
                rotationVectors = r.Select(m => new Mat(m)).ToArray();
                translationVectors = t.Select(m => new Mat(m)).ToArray();
                return error;
            }
            catch (Cv.OpenCVException)
            {
                // Points that fit no camera (e.g. all marks on one spot, or too few) give a NaN camera, which the caller
                // (AlignmentCamera.PreformShapeDetection) detects in the undistorted points.
                cameraMatrix.M.SetTo(Cv.Scalar.All(double.NaN));
                distortionCoeffs.M.SetTo(Cv.Scalar.All(double.NaN));
                rotationVectors = translationVectors = new Mat[0];
                return double.NaN;
            }
            finally { objects.Concat(images).ToList().ForEach(m => m.Dispose()); }
        }

        public static void Undistort(Image<Bgr, byte> src, UMat dst, Mat cameraMatrix, Mat distortionCoeffs, Mat newCameraMatrix)
            => Cv.Cv2.Undistort(src.Data, dst.M, cameraMatrix.M, distortionCoeffs.M, newCameraMatrix?.M);

        public static void UndistortPoints(Mat src, Mat dst, Mat cameraMatrix, Mat distCoeffs, Mat R, Mat P)
            => Cv.Cv2.UndistortPoints(src.M, dst.M, cameraMatrix.M, distCoeffs.M, R?.M, P?.M);

        public static Mat GetPerspectiveTransform(PointF[] src, PointF[] dest)
            => new Mat(Cv.Cv2.GetPerspectiveTransform(src.Select(p => new Cv.Point2f(p.X, p.Y)), dest.Select(p => new Cv.Point2f(p.X, p.Y))));

        public static void WarpPerspective(UMat src, UMat dst, Mat mapMatrix, Size dsize, Inter interpolationType, Warp warpType, BorderType borderMode, MCvScalar borderValue)
            => Cv.Cv2.WarpPerspective(src.M, dst.M, mapMatrix.M, new Cv.Size(dsize.Width, dsize.Height),
                (Cv.InterpolationFlags)((int)interpolationType | (int)warpType), (Cv.BorderTypes)borderMode, borderValue.ToScalar());
    }

    /// <summary>
    /// Stand-in camera: device index (less the backend's multiple of 100) picks a file of STANDIN_CAMERA_IMAGES;
    /// every frame is that file read anew. Properties set are kept and read back; unknown ones read -1 (not
    /// supported), the frame size reads the image's size. Start raises ImageGrabbed about ten times a second.
    /// </summary>
    public class VideoCapture : IDisposable
    {
        readonly string file;
        readonly Dictionary<CapProp, double> properties = new Dictionary<CapProp, double>();
        volatile bool grabbing;

        public event EventHandler ImageGrabbed;

        public VideoCapture(int camIndex)
        {
            string setting = Environment.GetEnvironmentVariable("STANDIN_CAMERA_IMAGES");
            string[] files = string.IsNullOrEmpty(setting) ? new string[0] : setting.Split(Path.PathSeparator);
            if (camIndex % 100 < files.Length)
                file = files[camIndex % 100];
        }

        public bool SetCaptureProperty(CapProp property, double value)
        {
            properties[property] = value;
            return file != null;
        }

        public double GetCaptureProperty(CapProp property)
        {
            if (property == CapProp.FrameWidth || property == CapProp.FrameHeight)
            {
                using (var frame = QueryFrame())
                    return frame == null ? 0 : property == CapProp.FrameWidth ? frame.Width : frame.Height;
            }
            return properties.TryGetValue(property, out double value) ? value : -1;
        }

        public Mat QueryFrame()
        {
            if (file == null || !File.Exists(file))
                return null;
            var frame = Cv.Cv2.ImRead(file, Cv.ImreadModes.Color);
            return frame.Empty() ? null : new Mat(frame);
        }

        public void Start()
        {
            grabbing = true;
            new Thread(() =>
            {
                while (grabbing)
                {
                    ImageGrabbed?.Invoke(this, EventArgs.Empty);
                    Thread.Sleep(100);
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => grabbing = false;

        public void Dispose() => Stop();
    }
}
