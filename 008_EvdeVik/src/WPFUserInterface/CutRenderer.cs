/*
 * Rasterises a CutObjects tree into a 24-bit BMP file. Render paints a white canvas of dFileWidth
 * by dFileHeight pixels, hands it to RenderCutObjects, and saves it with the codec GetEncoder
 * finds. RenderCutObjects walks every subpolygon segment by segment, scaling coordinates by
 * resolution / 2.54 and flipping Y. Each segment becomes a line or an arc in a GraphicsPath.
 * Depending on the flags, that path is then stroked with a pen in the object's colour or filled.
 * Set LineWidth and IsDash before rendering, since every pen reads them.
 */
using NativeCuttingNest;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace WPFUserInterface
{
    public class CutRenderer
    {
        public CutRenderer()
        {
            LineWidth = 2;
            IsDash = true;
        }

        public int LineWidth { get; set; }
        public Boolean IsDash { get; set; }

        private void RenderCutObjects(CutObjects cutObjects, Graphics graphics, double dFileWidth, double dImageWidth, double dFileHeight, double dImageHeight, Boolean bFilled, Boolean bHalfcut, bool vectoronly, int resolution)
        {

            int i = 0;

            // path collects closed geometry, and without vectoronly all geometry, while
            // vectorOnlyPath holds only open subpolygons in vectoronly mode. Each is reset after
            // drawing, so segments do not leak into the next subpolygon or polygon.
            GraphicsPath path = new GraphicsPath(FillMode.Alternate);
            GraphicsPath vectorOnlyPath = new GraphicsPath(FillMode.Alternate);
            // Scale from vertex units to pixels: resolution 254 gives 100, so a vertex at x = 1.5
            // lands on pixel 150.
            double dPixelsPerInch = resolution / 2.54;

            foreach (CutObject cutObject in cutObjects)
            {
                // With bFilled set, half-cut objects are skipped unless bHalfcut is also set, and
                // with bHalfcut set only half-cut objects pass. Render passes both as false, so
                // neither test skips anything there.
                if (bFilled && cutObject.Halfcut && !bHalfcut)
                { continue; }

                if (!cutObject.Halfcut && bHalfcut)
                { continue; }

                Pen pen = new Pen(cutObject.CutColor, LineWidth);
                if(IsDash)
                {
                    pen.DashStyle = DashStyle.Dash;
                }
                pen.LineJoin = LineJoin.Round;
                pen.EndCap = LineCap.Round;
                pen.StartCap = LineCap.Round;

                foreach (CutPolygon cutPolygon in cutObject)
                {
                    int j = 0;

                    foreach (CutSubPolygon cutSubPolygon in cutPolygon)
                    {

                        for (int k = 0; k < cutSubPolygon.Count; k++)
                        {
                            // An open subpolygon has no closing edge, so k = 0 is skipped. With
                            // three vertices an open one yields segments 0 to 1 and 1 to 2, while
                            // a closed one also yields 2 to 0 first.
                            if (k == 0 && !cutSubPolygon.Closed)
                            {
                                continue;
                            }
                            CutVertex p0;
                            if (k == 0)
                                p0 = cutSubPolygon[cutSubPolygon.Count - 1]; // From last vertex
                            else
                                p0 = cutSubPolygon[k - 1]; // From previous vertex

                            CutVertex p1 = cutSubPolygon[k]; //To current vertex

                            double x = p0.GetX() * dPixelsPerInch;
                            // Y is subtracted from dFileHeight because bitmap rows grow downward,
                            // so y = 0 lands on the bottom edge.
                            double y = dFileHeight - (p0.GetY() * dPixelsPerInch);

                            double lastx1 = p1.GetX() * dPixelsPerInch;
                            double lasty1 = dFileHeight - (p1.GetY() * dPixelsPerInch);

                            // The bulge is taken from the segment's start vertex and scaled like a
                            // coordinate, so the line test depends on resolution: at scale 100,
                            // any raw bulge under 0.01 in magnitude draws as a straight line.
                            double bulge = p0.GetBulge() * dPixelsPerInch;
                            if (Math.Abs(bulge) < 1) //If Bulge is NOT an Arc
                            {
                                // In vectoronly mode, open segments go to vectorOnlyPath so they
                                // are stroked rather than swept into the per-polygon fill.
                                if(!cutSubPolygon.Closed && vectoronly)
                                { vectorOnlyPath.AddLine(new PointF((float)x, (float)y), new PointF((float)lastx1, (float)lasty1)); }
                                else
                                { path.AddLine(new PointF((float)x, (float)y), new PointF((float)lastx1, (float)lasty1)); }
                            }
                            else //Arc Equations
                            {
                                // A is the chord in pixels and B the same chord in vertex units.
                                // The Y flip keeps lengths, so A is B times the scale and M below
                                // equals NZ.
                                double A = Math.Sqrt(Math.Pow(lastx1 - x, 2) + Math.Pow(lasty1 - y, 2));
                                double B = Math.Sqrt(Math.Pow(p1.GetX() - p0.GetX(), 2) + Math.Pow(p1.GetY() - p0.GetY(), 2));


                                // The bulge acts as the arc's height h over its chord c, and 2h/c
                                // is the tangent of a quarter of the swept angle. For a semicircle
                                // with A = 200 and scaled bulge 100, M = 1, so X2 = 0, R = 100 and
                                // Radians = 4 * atan(1) = pi, centred on the chord midpoint.
                                double M = 2 * bulge / A;
                                double NZ = 2 * p0.GetBulge() / B;

                                // X2 times the chord-length perpendicular (lasty1 - y, x - lastx1)
                                // moves the centre off the chord midpoint by a distance of |R -
                                // h|.
                                double X2 = (M - (1 / M)) / (2 * 2);
                                // This is R = h/2 + c²/(8h) written with M, and Abs keeps it
                                // positive for negative bulges.
                                double R = Math.Abs(A * (M + (1 / M)) / (2 * 2));

                                double Radians = 4 * Math.Atan(NZ);
                                double CenterX = (x + lastx1) / 2 + X2 * (lasty1 - y);
                                double CenterY = (y + lasty1) / 2 - X2 * (lastx1 - x);

                                // The sweep is folded into the range -pi to pi, so for M = 2 the
                                // value 4 * atan(2), about 4.43, becomes about -1.85.
                                if (Radians > Math.PI)
                                {
                                    Radians = -2 * Math.PI + Radians;
                                }
                                else if (Radians < -Math.PI)
                                {
                                    Radians = 2 * Math.PI + Radians;
                                }

                                RectangleF rect = new RectangleF(new PointF((float)(CenterX - R), (float)(CenterY - R)), new SizeF((float)(2 * R), (float)(2 * R)));

                                // In these Y-down pixel coordinates, Atan2 runs clockwise from the
                                // x-axis, the same sense AddArc uses for its start angle in
                                // degrees.
                                double a1 = Math.Atan2(y - CenterY, x - CenterX);
                                double a2 = Math.Atan2(lasty1 - CenterY, lastx1 - CenterX);

                                float f1 = (float)(a1 * 180 / Math.PI);
                                float f2 = (float)(a2 * 180 / Math.PI);
                                float vary = (float)(Radians * 180 / Math.PI);
                                if (vary < -180)
                                {
                                    vary += 360;
                                }
                                else if (vary > 180)
                                {
                                    vary -= 360;
                                }

                                if(!cutSubPolygon.Closed && vectoronly)
                                { vectorOnlyPath.AddArc(rect, f1, vary); }
                                else
                                { path.AddArc(rect, f1, vary); }
                            }
                        }

                        // Outside vectoronly mode, each subpolygon is filled or stroked on its own
                        // and path is then cleared.
                        if (!vectoronly)
                        {
                            if (bFilled)
                            {
                                if (cutObject.Halfcut)
                                {
                                    SolidBrush brush = new SolidBrush(Color.FromArgb(225, 225, 225));
                                    graphics.FillPath(brush, path);
                                }
                                else
                                {
                                    graphics.FillPath(Brushes.White, path);
                                }
                            }
                            else
                            {
                                RectangleF r = path.GetBounds();
                                // Outlines smaller than one pixel in both width and height are
                                // discarded rather than drawn.
                                if(r.Height < 1 && r.Width < 1)
                                { path.Reset(); }
                                else
                                { graphics.DrawPath(pen, path); }
                            }
                            path.Reset();
                        }
                        else
                        {
                            // An open subpolygon is stroked at once if it spans at least a pixel,
                            // while a closed one is only closed as a figure and kept in path.
                            if (!cutSubPolygon.Closed)
                            {
                                RectangleF r = vectorOnlyPath.GetBounds();
                                if (r.Height >= 1 || r.Width >= 1)
                                { graphics.DrawPath(pen, vectorOnlyPath); }
                                vectorOnlyPath.Reset();
                            }
                            else
                            { path.CloseFigure(); }
                        }

                        ++j;
                    }

                    // The polygon's closed figures are filled together in the object's colour.
                    // FillMode.Alternate makes a figure nested inside another show as a hole.
                    if (vectoronly)
                    {
                        graphics.FillPath(new SolidBrush(cutObject.CutColor), path);
                        path.Reset();
                    }
                }
                ++i;
            }
            path.Dispose();
        }

        // Render the cut objects to an image, and save it to fileName
        public void Render(CutObjects cutObjects, string FileName, double dFileWidth, double dFileHeight, double dImageWidth, double dImageHeight, bool VectorOnly, int Res)
        {
            // An empty collection writes no file.
            if (cutObjects.Count() > 0)
            {
                // Both sizes are truncated to int, so dFileWidth and dFileHeight act as pixel
                // sizes, matching the Y flip in RenderCutObjects.
                using (Bitmap bmp = new Bitmap((int)(dFileWidth), (int)(dFileHeight), PixelFormat.Format24bppRgb))
                {
                    using (Graphics graphics = Graphics.FromImage(bmp))
                    {
                        graphics.SmoothingMode = SmoothingMode.HighQuality;
                        graphics.InterpolationMode = InterpolationMode.High;
                        graphics.CompositingQuality = CompositingQuality.HighQuality;

                        ImageCodecInfo bmpEncoder = GetEncoder(ImageFormat.Bmp);
                        var encoderParameters = new EncoderParameters(2);
                        encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, 100L);
                        encoderParameters.Param[1] = new EncoderParameter(Encoder.ColorDepth, 24L);

                        Brush bgBrush = Brushes.White;
                        graphics.FillRectangle(bgBrush, new Rectangle(0, 0, bmp.Width, bmp.Height));

                        // Argument order here is width, image width, height, image height, unlike
                        // Render's own order. Both flags are false, so every object takes part.
                        RenderCutObjects(cutObjects, graphics, dFileWidth, dImageWidth, dFileHeight, dImageHeight, false, false, VectorOnly, Res);

                        bmp.Save(FileName, bmpEncoder, encoderParameters);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first codec whose FormatID equals the format's Guid, or null when none
        /// matches.
        /// </summary>
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
