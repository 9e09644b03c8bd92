using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using EvdeVik;
using Xunit;

namespace Tests.EvdeVik
{
    /// <summary>A fact that runs only where OpenCvSharp's native runtime is served (Linux x64).</summary>
    public sealed class OpenCvFactAttribute : FactAttribute
    {
        public OpenCvFactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
                Skip = "OpenCvSharp's native runtime is served for x64 only; there is none for Arm, so the camera maths cannot run here.";
        }
    }

    /// <summary>Camera alignment on the stand-in camera, whose photo is a chessboard the test draws.</summary>
    public class CameraAlignmentTests : IDisposable
    {
        // The print: 8 x 6 squares of 50 px, photographed sheared and moved on a 640 x 480 frame.
        readonly Matrix photo = new Matrix(1, 0.08f, 0.15f, 1, 100, 60);
        readonly WorkFolder w = new WorkFolder();

        public CameraAlignmentTests()
        {
            using (var bmp = new Bitmap(640, 480))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.Transform = photo;
                for (int i = 0; i < 8; i++)
                    for (int j = 0; j < 6; j++)
                        if ((i + j) % 2 == 0)
                            g.FillRectangle(Brushes.Black, i * 50, j * 50, 50, 50);
                bmp.Save(w.File("photo.png"));
            }
            Environment.SetEnvironmentVariable("STANDIN_CAMERA_IMAGES", w.File("photo.png"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STANDIN_CAMERA_IMAGES", null);
            w.Dispose();
        }

        // Media 80 x 60 units, accuracy level 0 (5 points), the photo as overlay, a 1310 x 1000 client, camera settings left alone.
        string Args(string type, string marks) => string.Join(";", type, w.File("print.png"), w.File("photo.png"), "80", "60", "0", "0,0,0,0,0,0,0,0", "0,0",
            marks, w.File("photo.png"), "1310", "1000", "0,0", "0", "0", "0", "0", "0", "camera", "-1", "-1", "-1", "-1", "-1", "false");

        [OpenCvFact]
        public void Silent_alignment_calibrates_on_the_photo_and_saves_the_print_straightened()
        {
            // Calibration points (corners TL, TR, BL, BR, then centre) are given as screen marks. This client shows
            // the photo pane 1:1 at x 10, 10 px below the button group (whose height follows the font), and a mark's
            // centre is 13 px into it.
            int top;
            using (var probe = new AlignmentCamera(Args("silent", "0,0").Split(';')))
                top = probe.Controls.OfType<GroupBox>().Single().Bottom + 10;
            var points = new[] { new PointF(0, 0), new PointF(400, 0), new PointF(0, 300), new PointF(400, 300), new PointF(200, 150) };
            photo.TransformPoints(points);
            Assert.Equal("APPLY", AlignmentCamera.Run(Args("silent", string.Join(",", points.Select(p => (int)Math.Round(p.X) - 3 + "," + ((int)Math.Round(p.Y) + top - 13))))));

            // The media comes out one pixel per unit: squares of 10 px, straight again.
            using (var print = new Bitmap(w.File("print.png")))
            {
                Assert.Equal(new Size(80, 60), print.Size);
                for (int i = 0; i < 8; i++)
                    for (int j = 0; j < 6; j++)
                        Assert.True((i + j) % 2 == 0 == print.GetPixel(i * 10 + 5, j * 10 + 5).GetBrightness() < 0.5f, "square " + i + "," + j);
            }
        }

        [OpenCvFact]
        public void Stream_hands_every_corrected_frame_to_the_host_callback()
        {
            int frames = 0;
            AlignmentCamera.CopyBitmapDelegate copy = (length, bitmap, buffer) => { Interlocked.Increment(ref frames); return 0; };
            string buffer = AlignmentCamera.Stream(Args("stream", "97,192,497,192,97,492,497,492,297,342"), copy);
            try
            {
                Assert.True(long.TryParse(buffer, out long address) && address != 0, buffer);
                for (int i = 0; i < 100 && frames < 3; i++)
                    Thread.Sleep(100);
                Assert.True(frames >= 3, frames + " frames");

                // One empty frame (the stand-in camera gives none while its image is away) does not end the stream.
                File.Move(w.File("photo.png"), w.File("away.png"));
                Thread.Sleep(1500);
                int before = frames;
                File.Move(w.File("away.png"), w.File("photo.png"));
                for (int i = 0; i < 100 && frames <= before; i++)
                    Thread.Sleep(100);
                Assert.True(frames > before, frames + " frames, none after the empty one");
            }
            finally { AlignmentCamera.StopThread(); }
        }
    }
}
