using System;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceModel; // For service
using System.ServiceModel.Discovery;
using System.ServiceModel.Description;
using System.Threading;
using System.IO;
using EvdeVik.Utilities;
using DirectShowLib;
using System.Runtime.InteropServices;
using System.Drawing.Text;
using Emgu.CV.CvEnum;
using System.Numerics;
using System.Drawing.Imaging;
using Emgu.CV;
using Emgu.CV.Structure;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace EvdeVik
{

    /// <summary>
    /// Paints through two off-screen buffers: g2 holds the photo and markers at zoom 1, and g holds
    /// the whole client area. The zoomed part of g2 and the rectified area image are copied into g
    /// before it is shown. Marker positions are kept in client coordinates of the unzoomed photo
    /// panel; zoom and pan only change how g2 is sampled.
    /// </summary>
    public class AlignmentCamera : Form
    {
        /// <summary>
        /// The one instance the static entry points create and StopThread later closes; each Run or
        /// Stream call replaces it.
        /// </summary>
        private static AlignmentCamera mainForm;
        /// <summary>
        /// Values of the first argument field that pick the mode. sImportImage is instead compared
        /// with the device path field, so an image file replaces the camera in any mode.
        /// </summary>
        private static string sSilent = "silent";
        private static string sQuick = "quick";
        private static string sStream = "stream";
        private static string sImportImage = "ImportImage";

        /// <summary>
        /// Gap in pixels around and between the photo and area panels. ResizeControls puts the
        /// photo panel's top-left at (m_nXPadding, m_nXPadding * 2 + uiGroup.Height), which
        /// PointZoomAdjust and FindCorners assume.
        /// </summary>
        int m_nXPadding = 10;

        string m_strSaveLoc = "";
        string m_sDevicePath = "";
        string m_sName = "";
        SizeF m_szMedia = new SizeF(14f, 16f);
        /// <summary>
        /// One offset pair per possible calibration point, filled from the argument string; this
        /// file only loads them and writes them back on apply.
        /// </summary>
        PointF[] m_ptCalibrationOffsets = new PointF[13];
        /// <summary>
        /// Closing the dialog without Apply leaves this default, which Run and Stream then return.
        /// </summary>
        public string m_sReturnValue = "CANCELED";
        /// <summary>
        /// Client area invalidated around a dragged marker; MouseDown and MouseMove size it from
        /// the cursor, the zoom, the marker size and the label width.
        /// </summary>
        Rectangle m_rcRedraw = new Rectangle(0, 0, 16, 16);
        /// <summary>
        /// Zoom factors of the photo and area panels, powers of two from 1 to 16 set by OnZoom.
        /// </summary>
        int m_nCurrentZoom = 1;
        int m_nCurrentAreaZoom = 1;
        /// <summary>
        /// Zoom and point-placement buttons drawn over the panels; ResizeControls positions and
        /// sizes them, and these defaults only hold until then.
        /// </summary>
        Rectangle m_rcZoomIn = new Rectangle(Point.Empty, new Size(25, 25));
        Rectangle m_rcZoomOut = new Rectangle(Point.Empty, new Size(25, 25));
        Rectangle m_rcAreaZoomIn = new Rectangle(Point.Empty, new Size(25, 25));
        Rectangle m_rcAreaZoomOut = new Rectangle(Point.Empty, new Size(25, 25));
        Rectangle m_rcPointSupport = new Rectangle(Point.Empty, new Size(25, 25));
        /// <summary>
        /// Line width and inner padding of the zoom icons, derived from the button size in
        /// ResizeControls.
        /// </summary>
        int m_nZoomIconWidth = 1;
        int m_nZoomIconPadding = 1;
        public string m_sError = "";
        string m_sPlacePoints = "";

        /// <summary>
        /// Added to the device index for every VideoCapture this form opens.
        /// </summary>
        int DSHOW = 700;
        int m_nMaxAccuracyLevel = 3;
        /// <summary>
        /// Markers used for calibration: 5, 9 or 13 for accuracy levels 0, 1 and 2, set by
        /// ChangeAccuracyLevel.
        /// </summary>
        int m_nNumberOfPoints = 5;
        int m_nMaxNumberOfPoints = 13;
        /// <summary>
        /// Index into m_rcCornerPoints of the marker being dragged or nudged, or -1 when none is
        /// selected.
        /// </summary>
        int m_nSelectedPoint = -1;
        /// <summary>
        /// Offset from a marker rectangle's top-left corner to its centre. Markers are 25 by 25, so
        /// 13 is the centre pixel, used for the crosshair and by FindCorners.
        /// </summary>
        int m_nCornerHalfWidth = 13;
        int m_nCornerHalfHeight = 13;
        /// <summary>
        /// Current photo panel size divided by m_rcOriginalRect; ResizeControls uses the change in
        /// this ratio to move the markers along with the panel.
        /// </summary>
        double m_dScaleWidth = 1;
        double m_dScaleHeight = 1;
        /// <summary>
        /// Shared with the capture callback thread. m_bStreamWait is set while a frame is processed
        /// and cleared by PreformShapeDetection; m_bStreamCameraSetup blocks frames while
        /// SetupCamera reopens the device; m_bStreamSkipCameraCapture is held from the frame query
        /// until SetPhoto has handed the result over.
        /// </summary>
        volatile bool m_bStreamWait = false;
        volatile bool m_bStreamCameraSetup = true;
        volatile bool m_bStreamSkipCameraCapture = false;

        public bool m_bSilent = false;

        public bool m_bStream = false;
        bool m_bQuickCalibration = false;
        bool m_bImportImage = false;
        int m_nImageMargins = 0;
        int m_nLMargin = 0;
        int m_nTMargin = 0;
        int m_nRMargin = 0;
        int m_nBMargin = 0;
        bool m_bCalibrate = false;
        /// <summary>
        /// Positions of each field in the semicolon-separated argument string. For example, field 6
        /// holds eight comma-separated corner coordinates and field 12 a window position "x,y".
        /// </summary>
        private const int _TYPE = 0;
        private const int _IMAGE_SAVE_LOCATION = 1;
        private const int _DEVICE_PATH = 2;
        private const int _MEDIA_WIDTH = 3;
        private const int _MEDIA_HEIGHT = 4;
        private const int _ACCURACY_LEVEL = 5;
        private const int _CORNER_POINTS = 6;
        private const int _CALIBRATION_OFFSETS = 7;
        private const int _CAMERA_CALIBRATION_POINTS = 8;
        private const int _OVERLAY_IMAGE = 9;
        private const int _CLIENT_WIDTH = 10;
        private const int _CLIENT_HEIGHT = 11;
        private const int _WINDOW_POS = 12;
        private const int _IMAGE_MARGINS = 13;
        private const int _LMARGIN = 14;
        private const int _TMARGIN = 15;
        private const int _RMARGIN = 16;
        private const int _BMARGIN = 17;
        private const int _NAME = 18;
        private const int _BRIGHTNESS = 19;
        private const int _CONTRAST = 20;
        private const int _SATURATION = 21;
        private const int _SHARPNESS = 22;
        private const int _FOCUS = 23;
        private const int _AUTO_FOCUS = 24;

        /// <summary>
        /// Position of the configured device in m_capDevices, or 0 when no device path is given.
        /// </summary>
        int m_nCurrentDeviceIndex;

        /// <summary>
        /// When set, the next OnPaintBackground erases the form and buffer g once; partial redraws
        /// leave it false to avoid flicker.
        /// </summary>
        bool m_bEraseBackground = false;
        Point m_ptMouseLocation;
        bool m_bAlignmentChange = false;
        /// <summary>
        /// Lets one resize pass without relayout; OnResize clears it after skipping.
        /// </summary>
        bool m_bSupressResize = false;
        /// <summary>
        /// Set while Initialize selects the saved accuracy, so the combo handler recomputes the
        /// points without running detection or invalidating.
        /// </summary>
        bool bSurpressRedraw = false;
        /// <summary>
        /// Tells the next OnPaint to clip both buffers to the unzoomed area of the invalidated
        /// rectangle while a marker is dragged.
        /// </summary>
        bool m_bPointMoveRedraw = false;

        /// <summary>
        /// Number of calibration markers placed so far. Markers 4 to 3 + this count are drawn, and
        /// the rectified area is shown only once the count reaches m_nNumberOfPoints.
        /// </summary>
        int m_nCurrentPlacementPoint = 0;
        /// <summary>
        /// Pan of the photo panel in panel pixels at zoom 1; the visible source window starts here
        /// and is Width/zoom wide, kept in range by BoundZoom. The Area pair does the same for the
        /// rectified panel.
        /// </summary>
        double m_dCurrentXOff = 0;
        double m_dCurrentYOff = 0;
        double m_dCurrentAreaXOff = 0;
        double m_dCurrentAreaYOff = 0;
        /// <summary>
        /// Side of the zoom buttons, clamped to 16..48 in ResizeControls; also the width of the
        /// crosshair icon inside the point-support box.
        /// </summary>
        int m_nZoomBtnSize = 48;
        public bool m_bAbort = false;
        public bool m_bPrint = false;

        VideoCapture m_capture;
        DsDevice[] m_capDevices;
        double m_dBrightness;
        double m_dContrast;
        double m_dSaturation;
        double m_dSharpness;
        double m_dFocus;
        bool m_bAutoFocus = false;
        Mat m_image;
        Image<Bgr, byte> m_bgrImg;

        Image<Hsv, byte> m_img;
        Bitmap m_bmpImage;
        Bitmap m_bmpAreaImage;
        /// <summary>
        /// m_fullImgOverlay is the overlay file as loaded; m_imgOverlay is the copy in which the
        /// colour tiers above the current accuracy level are made transparent.
        /// </summary>
        Image m_imgOverlay = null;
        Image m_fullImgOverlay = null;
        /// <summary>
        /// Photo panel, rectified area panel and the part of the area panel covered by the overlay,
        /// all in client coordinates.
        /// </summary>
        Rectangle m_rcImage;
        Rectangle m_rcAreaImage;
        Rectangle m_rcOverlayImage;

        /// <summary>
        /// Target positions of the calibration points in media units, indexed like markers 4
        /// onward.
        /// </summary>
        PointF[] m_ptDst;
        ImageAttributes m_ImageAttributes;
        double m_dOverlayWidthScale;
        double m_dOverlayHeightScale;
        double m_dOverlayXPosition;
        double m_dOverlayYPosition;

        /// <summary>
        /// Debounce for arrow-key nudges: each nudge restarts it, and detection runs once, 600 ms
        /// after the last nudge.
        /// </summary>
        System.Windows.Forms.Timer m_timeNudgeRedraw;
        int m_nAccuracyLevel = 0;
        /// <summary>
        /// Marker rectangles in client coordinates of the unzoomed photo panel. Indices 0-3 are the
        /// corner markers and 4-16 the up to 13 calibration markers, in the order of m_ptDst.
        /// </summary>
        Rectangle[] m_rcCornerPoints;
        /// <summary>
        /// Label rectangle for each marker, 30 pixels to its right and 35 wide; it is moved
        /// together with the marker.
        /// </summary>
        Rectangle[] m_rcText;
        float m_fHalfLineWidth;
        float m_fHalfLineHeight;
        Rectangle m_rcOriginalRect;
        /// <summary>
        /// g2 buffers the photo with markers over m_rcImage and g the whole client area; OnPaint
        /// composes g from g2 and renders g to the screen.
        /// </summary>
        BufferedGraphicsContext myContext = null;
        BufferedGraphicsContext myContext2 = null;
        BufferedGraphics g = null;
        BufferedGraphics g2 = null;

        Font m_ftPointNumbers;
        Font m_ftPointSupportNumbers;
        StringFormat m_sfText;
        /// <summary>
        /// Held by ProcessFrame while it replaces the frame, and by Abort around Close, so the form
        /// is not closed during a frame query.
        /// </summary>
        private static readonly object _locker = new object();

        [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

        /// <summary>
        /// Abort wrapped in a delegate in stream mode and exposed to callers outside the form.
        /// </summary>
        public delegate void DelegateAbort();
        public DelegateAbort myAbort;

        /// <summary>
        /// True from starting the stream thread until StopThread; StopThread does nothing while it
        /// is false.
        /// </summary>
        static bool threadRunning = false;

        static Mutex _bitmapMutex;

        private delegate PointF LoadPoint(
            PointF pbAnchor);

        private delegate PointF corner(
            Rectangle pbAnchor);

        /// <summary>
        /// m_streamPointer is the unmanaged buffer handed back to the caller in stream mode, twice
        /// m_bmpSize bytes long. m_bmpSize is the stride times the height of the rectified bitmap
        /// at setup.
        /// </summary>
        public IntPtr m_streamBitmap;
        public IntPtr m_streamPointer;
        public Bitmap m_stream;
        public int m_bmpSize;
        /// <summary>
        /// Caller-supplied copy routine using the cdecl convention; SetPhoto passes it the byte
        /// count, an HBITMAP of the rectified image and the destination buffer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate Int32 CopyBitmapDelegate(Int32 length, IntPtr pSrcBitmap, IntPtr pDestBitmap);
        CopyBitmapDelegate m_CBD;

        /// <summary>
        /// Runs the interactive, quick or silent dialog and returns its result string. In
        /// interactive camera mode the camera selection dialog runs first. Fields 7 and 8 of an
        /// "ADD" reply replace the focus and autofocus arguments, "CANCELED" and "ERROR" replies
        /// are returned as they are, and any other reply becomes a camera position error. After the
        /// form closes, the timer is stopped and the capture, form and static instance are
        /// released.
        /// </summary>
        public static string Run(string sArguments)
        {
            string[] sArgs = sArguments.Split(';');
            // Because of the && chain, selection is skipped when the mode is silent or quick, or
            // when the device field names an imported image.
            if (sArgs[_TYPE] != sSilent && sArgs[_TYPE] != sQuick && sArgs[_DEVICE_PATH] != sImportImage)
            {
                // Passes the eight camera fields in argument order, followed by a trailing "true".
                string sReturn = CameraSelect.Run(string.Format("{0};{1};{2};{3};{4};{5};{6};{7};true", sArgs[_DEVICE_PATH], sArgs[_NAME], sArgs[_BRIGHTNESS], sArgs[_CONTRAST], sArgs[_SATURATION], sArgs[_SHARPNESS], sArgs[_FOCUS], sArgs[_AUTO_FOCUS]));
                if (sReturn.StartsWith("ADD"))
                {
                    string[] sReturns = sReturn.Split(';');
                    sArgs[_FOCUS] = sReturns[7];
                    sArgs[_AUTO_FOCUS] = sReturns[8];
                }
                else if (sReturn.StartsWith("CANCELED"))
                {
                    return "CANCELED";
                }
                else if (sReturn.StartsWith("ERROR"))
                {
                    return sReturn;
                }
                else
                {
                    return string.Format("ERROR {0}", Translator.Translate(Properties.Resources.camera_position_error));
                }
            }

            mainForm = new AlignmentCamera(sArgs);
            // Silent runs finish inside the constructor, and an abort during Initialize has
            // already set an error, so only the remaining cases need the modal dialog.
            if (!mainForm.m_bSilent && !mainForm.m_bAbort)
            {
                mainForm.ShowDialog();
            }
            // The result is read before the capture and form are released.
            string sOutput = mainForm.m_sReturnValue;
            mainForm.m_timeNudgeRedraw.Stop();
            if (mainForm.m_capture != null)
            {
                mainForm.m_capture.Stop();
                mainForm.m_capture.Dispose();
                mainForm.m_capture = null;
            }
            mainForm.Dispose();
            mainForm = null;
            GC.Collect();
            return sOutput;
        }

        /// <summary>
        /// Like Run, but the selection dialog is skipped only for "stream". In stream mode no
        /// dialog is shown: Initialize has already started continuous capture, a background thread
        /// is started, and the returned string is the address of the frame buffer. Any other mode
        /// shows the dialog and returns its result.
        /// </summary>
        public static string Stream(string sArguments, CopyBitmapDelegate cbd)
        {
            string[] sArgs = sArguments.Split(';');
            if (sArgs[_TYPE] != sStream)
            {
                string sReturn = CameraSelect.Run(string.Format("{0};{1};{2};{3};{4};{5};{6};{7};true", sArgs[_DEVICE_PATH], sArgs[_NAME], sArgs[_BRIGHTNESS], sArgs[_CONTRAST], sArgs[_SATURATION], sArgs[_SHARPNESS], sArgs[_FOCUS], sArgs[_AUTO_FOCUS]));
                if (sReturn.StartsWith("ADD"))
                {
                    string[] sReturns = sReturn.Split(';');
                    sArgs[_FOCUS] = sReturns[7];
                    sArgs[_AUTO_FOCUS] = sReturns[8];
                }
                else if (sReturn.StartsWith("CANCELED"))
                {
                    return "CANCELED";
                }
                else if (sReturn.StartsWith("ERROR"))
                {
                    return sReturn;
                }
                else
                    return string.Format("ERROR {0}", Translator.Translate(Properties.Resources.camera_position_error));
            }

            mainForm = new AlignmentCamera(sArgs, cbd);
            if (!mainForm.m_bStream && !mainForm.m_bAbort)
            {
                mainForm.ShowDialog();
            }
            string sOutput = mainForm.m_sReturnValue;
            mainForm.m_timeNudgeRedraw.Stop();
            // The thread only waits for m_bAbort; frames arrive on the capture callback, not on
            // this thread.
            if (mainForm.m_bStream)
            {
                Thread mThread = new Thread(mainForm.StreamThread);
                mThread.Start();
                threadRunning = true;
            }
            return sOutput;
        }

        /// <summary>
        /// Ends a running stream. Abort sets m_bAbort, which ends StreamThread's loop and makes
        /// ProcessFrame ignore further frames; then the capture is stopped and the form disposed.
        /// </summary>
        public static void StopThread()
        {
            if (threadRunning)
            {
                threadRunning = false;
                mainForm.Abort();
                if (mainForm.m_capture != null)
                {
                    mainForm.m_capture.Stop();
                    mainForm.m_capture.Dispose();
                    mainForm.m_capture = null;
                }
                mainForm.Dispose();
            }
        }

        /// <summary>
        /// cbd is stored first so it is in place when the capture started by Initialize begins
        /// delivering frames.
        /// </summary>
        public AlignmentCamera(string[] args, CopyBitmapDelegate cbd)
        {
            m_CBD = cbd;
            Initialize(args);
        }

        public AlignmentCamera(string[] args)
        {
            Initialize(args);
        }

        /// <summary>
        /// Builds the whole form state from the argument fields in this order: mode flags, margins
        /// and media size, camera settings, device lookup, first photo, target points, controls and
        /// window placement, overlay, accuracy, saved markers, buffers and first detection. Each
        /// failure sets m_bAbort and an "ERROR" return value and stops early, so later fields and
        /// controls may be left unset.
        /// </summary>
        public void Initialize(string[] args)
        {
            // Four corner markers plus the 13 possible calibration markers, all starting at (200,
            // 200).
            m_rcCornerPoints = new Rectangle[m_nMaxNumberOfPoints + 4];
            for (int i = 0; i < m_nMaxNumberOfPoints + 4; i++)
            {
                m_rcCornerPoints[i] = new Rectangle(new Point(200, 200), new Size(25, 25));
            }
            m_rcText = new Rectangle[m_nMaxNumberOfPoints + 4];

            // At most one of silent, quick and stream is set; any other type value gives the
            // normal interactive mode with calibration.
            if (args[_TYPE] == sSilent)
            {
                m_bSilent = true;
            }
            else if (args[_TYPE] == sQuick)
            {
                m_bQuickCalibration = true;
            }
            else if (args[_TYPE] == sStream)
            {
                m_bStream = true;
                _bitmapMutex = new Mutex();
                myAbort = new DelegateAbort(Abort);
            }
            if (args[_DEVICE_PATH] == sImportImage)
            {
                m_bImportImage = true;
            }

            // Numbers in the argument string are parsed with '.' as the decimal separator,
            // whatever the current culture.
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            m_strSaveLoc = args[_IMAGE_SAVE_LOCATION];
            m_sDevicePath = args[_DEVICE_PATH];
            m_sName = args[_NAME];
            m_nImageMargins = int.Parse(args[_IMAGE_MARGINS]);
            m_nLMargin = int.Parse(args[_LMARGIN]);
            m_nTMargin = int.Parse(args[_TMARGIN]);
            m_nRMargin = int.Parse(args[_RMARGIN]);
            m_nBMargin = int.Parse(args[_BMARGIN]);
            m_szMedia.Width = float.Parse(args[_MEDIA_WIDTH], nfi);
            m_szMedia.Height = float.Parse(args[_MEDIA_HEIGHT], nfi);
            // Overlay placement as fractions of the media size. For example, width 14 with image
            // margin 1 and no side margins gives a width scale of 1 - 2/14 ≈ 0.857 and an x
            // position of 1/14 ≈ 0.071, which ResizeControls applies to the area panel.
            m_dOverlayWidthScale = 1 - (m_nImageMargins * 2d + m_nLMargin + m_nRMargin) / m_szMedia.Width;
            m_dOverlayHeightScale = 1 - (m_nImageMargins * 2d + m_nTMargin + m_nBMargin) / m_szMedia.Height;
            m_dOverlayXPosition = ((m_nImageMargins + m_nLMargin) / m_szMedia.Width);
            m_dOverlayYPosition = ((m_nImageMargins + m_nTMargin) / m_szMedia.Height);
            // Half a guide-line width in media units, proportional to the inner size between the
            // margins; GetImagePoints insets the targets by it.
            m_fHalfLineWidth = 0.001992032f * (m_szMedia.Width - m_nImageMargins * 2 - m_nLMargin - m_nRMargin);
            m_fHalfLineHeight = 0.001992032f * (m_szMedia.Height - m_nImageMargins * 2 - m_nTMargin - m_nBMargin);

            // Label font height follows the 25-pixel marker size minus 2.
            m_ftPointNumbers = new Font(DefaultFont.FontFamily, m_rcCornerPoints[0].Height - 2, FontStyle.Bold, GraphicsUnit.Pixel);
            m_ftPointSupportNumbers = new Font(DefaultFont.FontFamily, m_rcCornerPoints[0].Height - 2, FontStyle.Bold, GraphicsUnit.Pixel);
            m_sfText = new StringFormat();
            m_sfText.Alignment = StringAlignment.Center;
            m_sfText.LineAlignment = StringAlignment.Center;

            m_dBrightness = double.Parse(args[_BRIGHTNESS], nfi);
            m_dContrast = double.Parse(args[_CONTRAST], nfi);
            m_dSaturation = double.Parse(args[_SATURATION], nfi);
            m_dSharpness = double.Parse(args[_SHARPNESS], nfi);
            m_dFocus = double.Parse(args[_FOCUS], nfi);
            m_bAutoFocus = bool.Parse(args[_AUTO_FOCUS]);


            m_timeNudgeRedraw = new System.Windows.Forms.Timer();
            m_timeNudgeRedraw.Tick += new EventHandler(OnNudgeRedraw);
            m_timeNudgeRedraw.Interval = 600;

            // An imported image needs no device. Otherwise the device path must match one of the
            // DirectShow video inputs, and an empty path selects the first one.
            if (!m_bImportImage)
            {
                bool bFound = false;
                m_capDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

                if (m_sDevicePath.Length == 0)
                {
                    m_nCurrentDeviceIndex = 0;
                    bFound = true;
                }
                else
                {
                    int i = 0;
                    foreach (var device in m_capDevices)
                    {
                        if (device.DevicePath == m_sDevicePath)
                        {
                            m_nCurrentDeviceIndex = i;
                            bFound = true;
                            break;
                        }
                        i++;
                    }
                }

                // An unknown device path aborts with a not-found error before any capture is
                // attempted.
                if (!bFound)
                {
                    m_bAbort = true;
                    m_sReturnValue = string.Format("ERROR {0}", Translator.Translate(Properties.Resources.camera_not_found));
                    return;
                }
            }

            // The first frame is taken now because layout, target points and detection all need
            // the image size and pixels.
            TakePhoto(m_bSilent);
            if (m_image == null)
            {
                if (m_bImportImage)
                    m_sReturnValue = string.Format("ERROR {0}", Translator.Translate(Properties.Resources.image_import_failed));
                else
                    m_sReturnValue = string.Format("ERROR {0}", Translator.Translate(Properties.Resources.camera_access_error));

                m_bAbort = true;
                return;
            }
            // Targets are computed here for level 0 and again when the accuracy combo is set
            // below.
            GetImagePoints();
            InitializeComponent();

            if (m_bImportImage)
                videoBtn.Hide();

            int nClientWidth = int.Parse(args[_CLIENT_WIDTH]);
            int nClientHeight = int.Parse(args[_CLIENT_HEIGHT]);
            // The window position field is "x,y", each part parsed as a double and truncated. The
            // saved size and position are used only when both client dimensions are non-zero;
            // otherwise the window opens maximized.
            int[] WindowPos = args[_WINDOW_POS].Split(',').Select(s => (int)Convert.ToDouble(s, nfi)).ToArray();

            if (nClientWidth != 0 && nClientHeight != 0)
            {
                this.SetClientSizeCore(nClientWidth, nClientHeight);
                this.StartPosition = FormStartPosition.Manual;
                if (WindowPos.Length == 2)
                {
                    this.Location = new Point(WindowPos[0], WindowPos[1]);
                }
            }
            else
            {
                this.WindowState = FormWindowState.Maximized;
            }

            // Silent mode draws nothing, so only the other modes need the overlay file, the
            // translated texts and the input handlers.
            if (!m_bSilent)
            {
                if (!File.Exists(args[_OVERLAY_IMAGE]))
                {
                    m_sReturnValue = string.Format("ERROR {0} {1}", Translator.Translate(Properties.Resources.calibration_image_not_found), args[_OVERLAY_IMAGE]);
                    m_bAbort = true;
                    return;
                }
                m_ImageAttributes = new ImageAttributes();
                // Under the GDI+ colour matrix the source colour channels are zeroed, the
                // translation row adds 1 to red, and alpha is scaled by 0.3, so the overlay is
                // drawn in red at 30% of its own opacity.
                ColorMatrix cmColorMatrix = new ColorMatrix(new float[][]
                {
                    new float[] {0, 0, 0, 0, 0},
                    new float[] {0, 0, 0, 0, 0},
                    new float[] {0, 0, 0, 0, 0},
                    new float[] {0, 0, 0, 0.3f, 0},
                    new float[] {1, 0, 0, 0, 1}
                });
                m_ImageAttributes.SetColorMatrix(cmColorMatrix,
                ColorMatrixFlag.Default,
                ColorAdjustType.Bitmap);

                // Kept unchanged; ChangeAccuracyLevel derives m_imgOverlay from it.
                m_fullImgOverlay = Image.FromFile(args[_OVERLAY_IMAGE]);
                if (m_fullImgOverlay == null)
                {
                    m_sReturnValue = string.Format("ERROR {0} {1}", Translator.Translate(Properties.Resources.calibration_image_not_found), args[_OVERLAY_IMAGE]);
                    m_bAbort = true;
                    return;
                }

                TranslateUI();
                InitializeEventHandlers();
            }

            // populate the combo box
            for (int i = 0; i < m_nMaxAccuracyLevel; i++)
            {
                // Combo entries are numbered from 1 for display; the selected index is the
                // accuracy level itself.
                accuracyCombo.Items.Add(string.Format("{0}: {1}", Translator.Translate(Properties.Resources.camera_accuracy_level), i + 1));
            }
            m_nAccuracyLevel = int.Parse(args[_ACCURACY_LEVEL]);
            // Setting SelectedIndex raises the combo handler, which runs ChangeAccuracyLevel and
            // so sizes m_ptDst and m_imgOverlay for the saved level.
            bSurpressRedraw = true;
            accuracyCombo.SelectedIndex = m_nAccuracyLevel;
            bSurpressRedraw = false;

            // Saved markers are loaded in this order: eight corner coordinates, calibration
            // offsets, then calibration marker positions. The last also sets how many markers
            // count as placed.
            LoadPoints(args[_CORNER_POINTS], false, false);
            LoadPoints(args[_CALIBRATION_OFFSETS], true, false);
            LoadPoints(args[_CAMERA_CALIBRATION_POINTS], false, true);

            // Labels are rebuilt after loading because the markers have moved.
            for (int i = 0; i < m_rcCornerPoints.Length; i++)
            {
                m_rcText[i] = m_rcCornerPoints[i];
                m_rcText[i].Offset(30, 0);
                m_rcText[i].Width = 35;
            }

            // Reference size for scaling the markers in later resizes.
            m_rcOriginalRect = m_rcImage;

            // Both buffers draw onto this form's graphics; ResizeControls reallocates them to new
            // sizes.
            myContext = new BufferedGraphicsContext();
            g = myContext.Allocate(this.CreateGraphics(),
               m_rcImage);
            myContext2 = new BufferedGraphicsContext();
            g2 = myContext2.Allocate(this.CreateGraphics(),
               m_rcImage);
            PreformShapeDetection();
            this.ResizeRedraw = true;
            ResizeControls();

            // Silent mode saves the rectified image and reports APPLY without showing a window,
            // then frees all images.
            if (m_bSilent)
            {
                SavePhoto();
                m_sReturnValue = "APPLY";
                ClearImages();
            }
            else if (m_bStream)
            {

                SetupCamera();

                // Locks the rectified bitmap only to read its 24-bit stride. For example, a 400 by
                // 300 bitmap has a 1200-byte stride and m_bmpSize 360000, so 720000 bytes are
                // allocated.
                BitmapData bmpData = (m_bmpAreaImage.LockBits(new Rectangle(Point.Empty, m_bmpAreaImage.Size), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb));
                m_bmpSize = bmpData.Stride * bmpData.Height;
                m_bmpAreaImage.UnlockBits(bmpData);

                m_streamPointer = Marshal.AllocHGlobal(m_bmpSize * 2);

                if (m_bAbort)
                {
                    m_bAbort = true;
                    m_sReturnValue = string.Format("ERROR {0}", Translator.Translate(Properties.Resources.camera_initialization_failed));
                    this.Close();
                    return;
                }
                // The buffer address in decimal is the stream result the caller uses to read
                // frames.
                m_sReturnValue = m_streamPointer.ToString();
            }
            else if (!m_bQuickCalibration)
            {
                // Quick mode skips calibration, leaving the corner markers editable and the
                // overlay hidden.
                StartCalibration();
            }
        }

        /// <summary>
        /// Parses a comma-separated list of '.'-decimal numbers into one of three marker sets.
        /// Calibration offsets are read as X,Y pairs, up to 13 pairs, and a trailing odd value is
        /// ignored. Calibration marker positions are truncated to integers and set as the top-left
        /// corners of markers 4 onward; the list must hold an even count of at most 26 values. The
        /// corner list needs at least eight values, for markers 0 to 3.
        /// </summary>
        public void LoadPoints(string strLoadPoints, bool bCalibration, bool bCameraPoints)
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            if (bCalibration)
            {
                float[] fValues = strLoadPoints.Split(',').Select(s => Convert.ToSingle(s, nfi)).ToArray();
                for (int i = 0; i + 1 < fValues.Length && i / 2 < m_ptCalibrationOffsets.Length; i = i + 2)
                {
                    m_ptCalibrationOffsets[i / 2] = new PointF(fValues[i], fValues[i + 1]);
                }
            }
            else if (bCameraPoints)
            {
                int[] nValues = strLoadPoints.Split(',').Select(s => (int)Convert.ToDouble(s, nfi)).ToArray();
                for (int i = 0; i < nValues.Length; i = i + 2)
                {
                    // Pair k sets marker 4 + k. The placement count becomes one past the last pair
                    // that is not (0, 0), so "10,20,30,40,0,0" gives 2.
                    m_rcCornerPoints[4 + i / 2].Location = new Point(nValues[i], nValues[i + 1]);
                    if (m_rcCornerPoints[4 + i / 2].Location != Point.Empty)
                    {
                        m_nCurrentPlacementPoint = (i / 2) + 1;
                    }
                }
            }
            else
            {
                int[] nValues = strLoadPoints.Split(',').Select(s => (int)Convert.ToDouble(s, nfi)).ToArray();
                m_rcCornerPoints[0].Location = new Point(nValues[0], nValues[1]);
                m_rcCornerPoints[1].Location = new Point(nValues[2], nValues[3]);
                m_rcCornerPoints[2].Location = new Point(nValues[4], nValues[5]);
                m_rcCornerPoints[3].Location = new Point(nValues[6], nValues[7]);
            }
        }


        /// <summary>
        /// Subscribes the handler on every control, descending into containers, so arrow keys
        /// pressed in any child reach ArrowSupport_PreviewKeyDown.
        /// </summary>
        public void ArrowSupport(Control.ControlCollection cControls, PreviewKeyDownEventHandler pkdehArrowSupport)
        {
            foreach (Control cCont in cControls)
            {
                cCont.PreviewKeyDown += pkdehArrowSupport;
                Control.ControlCollection cContained = cCont.Controls;
                if (cContained.Count != 0)
                {
                    ArrowSupport(cContained, pkdehArrowSupport);
                }
            }
        }


        /// <summary>
        /// The mouse handlers go on the form itself because the panels and markers are painted in
        /// OnPaint rather than being controls.
        /// </summary>
        public void InitializeEventHandlers()
        {
            PreviewKeyDownEventHandler pkdehArrowSupport = new PreviewKeyDownEventHandler(ArrowSupport_PreviewKeyDown);
            ArrowSupport(this.Controls, pkdehArrowSupport);
            KeyPreview = true;

            this.MouseDown += new MouseEventHandler(CornerControl_MouseDown);
            this.MouseMove += new MouseEventHandler(CornerControl_MouseMove);
            this.MouseUp += new MouseEventHandler(CornerControl_MouseUp);
            this.MouseWheel += new MouseEventHandler(CornerControl_MouseWheel);
        }


        /// <summary>
        /// Import mode changes the window title and turns the photo button into an import button;
        /// the remaining texts are the same in both modes.
        /// </summary>
        public void TranslateUI()
        {

            if (m_bImportImage)
            {
                Text = Translator.Translate(Properties.Resources.alignment_camera_window_image);
                photoBtn.Text = Translator.Translate(Properties.Resources.import_new_image);
            }
            else
            {
                Text = Translator.Translate(Properties.Resources.alignment_camera_window);
                photoBtn.Text = Translator.Translate(Properties.Resources.update_picture);
            }
            resetBtn.Text = Translator.Translate(Properties.Resources.reset);
            videoBtn.Text = Translator.Translate(Properties.Resources.camera_position);
            applyBtn.Text = Translator.Translate(Properties.Resources.apply);
            cancelBtn.Text = Translator.Translate(Properties.Resources._cancel);
            guideLabel.Text = Translator.Translate(Properties.Resources.camera_adjustment_note);
            m_sPlacePoints = Translator.Translate(Properties.Resources.place_points_guide);
        }

        /// <summary>
        /// Fills m_image from a chosen file or from one camera frame, then derives the BGR and HSV
        /// images and two bitmap copies from it. If the file dialog is cancelled, m_image keeps its
        /// previous value and nothing is rebuilt. If the camera returns no frame, m_image becomes
        /// null and the derived images are left as they were. The camera is opened and released
        /// within this call.
        /// </summary>
        public void TakePhoto(bool bFinalPhoto = false)
        {
            if (m_bImportImage)
            {
                OpenFileDialog open = new OpenFileDialog();
                if (open.ShowDialog() == DialogResult.OK)
                {
                    m_image = new Mat(open.FileName, ImreadModes.Color);
                }
                open.Dispose();
                if (m_image == null)
                    return;
            }
            else
            {
                // The device is opened on every call and m_capture is null again afterwards, which
                // videoBtn_Click relies on.
                m_capture = new VideoCapture(m_nCurrentDeviceIndex + DSHOW);
                if (m_capture == null)
                {
                    m_bAbort = true;
                    return;
                }

                bool bReturn = true;
                // Requests 20000 by 20000; the size of the frame actually returned sets the image
                // size used from here on. A setting of -1 leaves that property at the device's
                // current value.
                bReturn &= m_capture.SetCaptureProperty(CapProp.FrameWidth, 20000);
                bReturn &= m_capture.SetCaptureProperty(CapProp.FrameHeight, 20000);
                if (m_dBrightness != -1)
                    bReturn &= m_capture.SetCaptureProperty(CapProp.Brightness, m_dBrightness);
                if (m_dContrast != -1)
                    bReturn &= m_capture.SetCaptureProperty(CapProp.Contrast, m_dContrast);
                if (m_dSaturation != -1)
                    bReturn &= m_capture.SetCaptureProperty(CapProp.Saturation, m_dSaturation);
                if (m_dSharpness != -1)
                    bReturn &= m_capture.SetCaptureProperty(CapProp.Sharpness, m_dSharpness);
                // Autofocus on takes precedence; a fixed focus value is written only when
                // autofocus is off.
                if (m_bAutoFocus)
                    bReturn &= m_capture.SetCaptureProperty(CapProp.Autofocus, 1);
                if (m_dFocus != -1 && !m_bAutoFocus)
                {
                    bReturn &= m_capture.SetCaptureProperty(CapProp.Autofocus, 0);
                    bReturn &= m_capture.SetCaptureProperty(CapProp.Focus, m_dFocus);
                }

                // Waits two seconds after configuring the device before reading the single frame.
                Thread.Sleep(2000);
                m_image = m_capture.QueryFrame();
                m_capture.Dispose();
                m_capture = null;
                if (m_image == null)
                {
                    return;
                }
            }

            // m_bmpImage is what the photo panel draws; m_bmpAreaImage is replaced by
            // PreformShapeDetection.
            m_bgrImg = m_image.ToImage<Bgr, byte>();
            m_img = m_image.ToImage<Hsv, byte>();
            m_bmpImage = m_bgrImg.ToBitmap();
            m_bmpAreaImage = m_bgrImg.ToBitmap();
        }

        /// <summary>
        /// Runs detection first so the saved PNG matches the current markers.
        /// </summary>
        public void SavePhoto()
        {
            PreformShapeDetection();
            if (m_bmpAreaImage != null)
                m_bmpAreaImage.Save(m_strSaveLoc, ImageFormat.Png);
        }

        /// <summary>
        /// Applies the OpenCV lens distortion model to pixel points. Each point is normalised with
        /// the camera matrix, scaled by the radial terms k1, k2 and k3, shifted by the tangential
        /// terms p1 and p2, and mapped back to pixels. The camera matrix is read row-major (fx at
        /// 0, cx at 2, fy at 4, cy at 5), and distCoeffs needs at least five rows. Example with
        /// only k1 = 0.1, fx = 1000 and cx = 960: X 1460 gives 0.5, r² 0.25, factor 1.025, result
        /// 1472.5.
        /// </summary>
        public PointF[] Distort(PointF[] points, Mat cameraMatrix, Mat distCoeffs)
        {
            PointF[] distorted = new PointF[points.Length];
            double[] camera = new double[9];
            cameraMatrix.CopyTo(camera);
            double[] distorts = new double[distCoeffs.Height];
            distCoeffs.CopyTo(distorts);
            double m_dCameraCenterX = camera[2];
            double m_dCameraCenterY = camera[5];
            double m_dCameraFX = camera[0];
            double m_dCameraFY = camera[4];
            double radialDistortionCoefficient1 = distorts[0];
            double radialDistortionCoefficient2 = distorts[1];
            double tangentialDistortionCoefficient1 = distorts[2];
            double tangentialDistortionCoefficient2 = distorts[3];
            double radialDistortionCoefficient3 = distorts[4];

            for (int i = 0; i < points.Length; i++)
            {
                double m_dInputIntermV = (points[i].X - m_dCameraCenterX) / m_dCameraFX;
                double m_dInputIntermU = (points[i].Y - m_dCameraCenterY) / m_dCameraFY;
                double m_dRSquared = (m_dInputIntermV * m_dInputIntermV) + (m_dInputIntermU * m_dInputIntermU);
                // The radial factor 1 + k1 r² + k2 r⁴ + k3 r⁶ is applied to both coordinates.
                double m_dInputIntermX = m_dInputIntermV * (1d + radialDistortionCoefficient1 * m_dRSquared + radialDistortionCoefficient2 * m_dRSquared * m_dRSquared + radialDistortionCoefficient3 * m_dRSquared * m_dRSquared * m_dRSquared);
                double m_dInputIntermY = m_dInputIntermU * (1d + radialDistortionCoefficient1 * m_dRSquared + radialDistortionCoefficient2 * m_dRSquared * m_dRSquared + radialDistortionCoefficient3 * m_dRSquared * m_dRSquared * m_dRSquared);
                m_dInputIntermX += 2 * tangentialDistortionCoefficient1 * m_dInputIntermV * m_dInputIntermU + tangentialDistortionCoefficient2 * (m_dRSquared + 2 * m_dInputIntermV * m_dInputIntermV);
                m_dInputIntermY += tangentialDistortionCoefficient1 * (m_dRSquared + 2 * m_dInputIntermU * m_dInputIntermU) + 2 * tangentialDistortionCoefficient2 * m_dInputIntermV * m_dInputIntermU;
                // Back from normalised to pixel coordinates.
                m_dInputIntermX = (m_dInputIntermX * m_dCameraFX) + m_dCameraCenterX;
                m_dInputIntermY = (m_dInputIntermY * m_dCameraFY) + m_dCameraCenterY;

                distorted[i] = new PointF((float)m_dInputIntermX, (float)m_dInputIntermY);
            }
            return distorted;
        }

        /// <summary>
        /// Produces m_bmpAreaImage, the rectified media area. The calibration markers, converted to
        /// bitmap pixels, and their targets in media units form a single planar view for
        /// CalibrateCamera, which estimates the camera matrix and distortion. The frame and the
        /// marker points are then undistorted, and the first four undistorted points define a
        /// perspective warp onto their inset-corner targets in a media-sized image, one pixel per
        /// media unit. Finally it sets m_bAlignmentChange so OnPaint redraws the area panel, and
        /// clears m_bStreamWait for the stream loop.
        /// </summary>
        public void PreformShapeDetection()
        {
            if (m_image == null)
                return;

            float destWidth = m_szMedia.Width;
            float destHeight = m_szMedia.Height;

            UMat oldImage = new UMat();
            UMat dest = new UMat();
            // Marker centres in source pixels, one per current calibration point and matching
            // m_ptDst by index.
            PointF[] SrcArray = FindCorners(true, true, true);
            // A single view with z = 0 for every target, as CalibrateCamera expects for a flat
            // pattern.
            MCvPoint3D32f[][] objectPointsArray = new MCvPoint3D32f[][] { new MCvPoint3D32f[m_ptDst.Length] };

            for (int i = 0; i < m_ptDst.Length; i++)
            {
                objectPointsArray[0][i] = new MCvPoint3D32f(m_ptDst[i].X, m_ptDst[i].Y, 0);
            }

            // Starting values: an identity camera matrix and eight zero distortion coefficients.
            Mat cameraMatrix = Mat.Eye(3, 3, Emgu.CV.CvEnum.DepthType.Cv64F, 1);
            Mat distCoeffs = Mat.Zeros(8, 1, Emgu.CV.CvEnum.DepthType.Cv64F, 1);
            PointF[][] pointsArray = new PointF[][] { SrcArray };
            Mat matrix = new Mat();
            // Pins the marker array so a 1 by N two-channel float Mat can wrap it; the copy into
            // matrix is made before the handle is freed.
            GCHandle handle = GCHandle.Alloc(SrcArray, GCHandleType.Pinned);
            try
            {
                IntPtr pointer = handle.AddrOfPinnedObject();
                using (Mat _One = new Mat(1, SrcArray.Length, Emgu.CV.CvEnum.DepthType.Cv32F, 2, pointer, 0))
                    _One.CopyTo(matrix);
            }
            finally
            {
                if (handle.IsAllocated)
                    handle.Free();
            }

            CvInvoke.CalibrateCamera(
                objectPointsArray,
                pointsArray,
                m_bgrImg.Size,
                cameraMatrix,
                distCoeffs,
                CalibType.Default,
                new MCvTermCriteria(),
                out Mat[] rotationVector,
                out Mat[] translationVector
                );

            // The whole frame, corrected for the estimated distortion, goes into dest.
            CvInvoke.Undistort(m_bgrImg, dest, cameraMatrix, distCoeffs, null);

            Mat input = new Mat();
            PointF[] inputPoints = new PointF[SrcArray.Length];
            // Passing the camera matrix as the new projection keeps the undistorted points in
            // pixel coordinates, matching the undistorted frame in dest.
            CvInvoke.UndistortPoints(matrix, input, cameraMatrix, distCoeffs, null, cameraMatrix);
            input.CopyTo(inputPoints);
            input.Dispose();

            PointF[] SrcPts = new PointF[] {
                            inputPoints[0],
                            inputPoints[1],
                            inputPoints[2],
                            inputPoints[3]};
            PointF[] destPts = new PointF[] {
                        m_ptDst[0],
                        m_ptDst[1],
                        m_ptDst[2],
                        m_ptDst[3]};

            // When the first undistorted point is NaN, no warp is attempted and the undistorted
            // full frame becomes the area image.
            if (!float.IsNaN(SrcPts[0].X))
            {
                Mat transform = CvInvoke.GetPerspectiveTransform(SrcPts, destPts);
                // The output size is the media size truncated to whole pixels, so 14 by 16 media
                // gives a 14 by 16 image.
                Size dimensions = new Size((int)destWidth, (int)destHeight);
                if (oldImage != null && transform != null)
                    CvInvoke.WarpPerspective(dest, oldImage, transform,
                        dimensions, Emgu.CV.CvEnum.Inter.Linear,
                        Emgu.CV.CvEnum.Warp.Default,
                        Emgu.CV.CvEnum.BorderType.Constant, new MCvScalar());
            }
            else
            {
                // The previous bitmap is disposed before it is replaced.
                m_bmpAreaImage?.Dispose();
                m_bmpAreaImage = dest.ToImage<Bgr, byte>().ToBitmap();
                dest.Dispose();
                oldImage.Dispose();
                GC.Collect();
                m_bAlignmentChange = true;
                m_bStreamWait = false;
                return;
            }
            m_bmpAreaImage?.Dispose();
            m_bmpAreaImage = oldImage.ToImage<Bgr, byte>().ToBitmap();
            dest.Dispose();
            oldImage.Dispose();
            GC.Collect();
            m_bAlignmentChange = true;
            m_bStreamWait = false;
        }

        /// <summary>
        /// Computes m_ptDst in media units for the current level. The four corners of the printable
        /// area are inset by the image margin, the side margin and half a guide line; then come the
        /// centre, the edge midpoints and the quarter points. Indices 0-3 are top-left, top-right,
        /// bottom-left and bottom-right; 4 is the centre; 5-8 are the top, right, bottom and left
        /// midpoints; 9-12 are the quarter points in corner order. m_nNumberOfPoints must already
        /// be 9 or 13 for levels 1 and 2, since the array is sized from it.
        /// </summary>
        public void GetImagePoints()
        {
            float origLeftAnchor = (float)m_nImageMargins + m_nLMargin + m_fHalfLineWidth;
            float origRightAnchor = m_szMedia.Width - m_nImageMargins - m_fHalfLineWidth - m_nRMargin;
            float origBottomAnchor = m_szMedia.Height - m_nBMargin - m_nImageMargins - m_fHalfLineHeight;
            float origTopAnchor = (float)m_nImageMargins + m_nTMargin + m_fHalfLineHeight;

            // With 14 by 16 media and no margins, the centre is (7, 8) and the quarter points lie
            // near (3.5, 4) and (10.5, 12), each nudged toward the centre by half of the half
            // line.
            float origThirdLineCameraX = m_nImageMargins + m_nLMargin + ((m_szMedia.Width - m_nImageMargins * 2 - m_nLMargin - m_nRMargin) / 2f);
            float origThirdLineCameraY = m_nImageMargins + m_nTMargin + ((m_szMedia.Height - m_nImageMargins * 2 - m_nTMargin - m_nBMargin) / 2f);
            float width = m_szMedia.Width - m_nImageMargins * 2 - m_nLMargin - m_nRMargin;
            float height = m_szMedia.Height - m_nImageMargins * 2 - m_nTMargin - m_nBMargin;

            m_ptDst = new PointF[m_nNumberOfPoints];
            if (m_nAccuracyLevel >= 0)
            {
                m_ptDst[0] = new PointF(origLeftAnchor, origTopAnchor);
                m_ptDst[1] = new PointF(origRightAnchor, origTopAnchor);
                m_ptDst[2] = new PointF(origLeftAnchor, origBottomAnchor);
                m_ptDst[3] = new PointF(origRightAnchor, origBottomAnchor);
                m_ptDst[4] = new PointF(origThirdLineCameraX, origThirdLineCameraY);
            }
            if (m_nAccuracyLevel >= 1)
            {
                m_ptDst[5] = new PointF(origThirdLineCameraX, origTopAnchor);
                m_ptDst[6] = new PointF(origRightAnchor, origThirdLineCameraY);
                m_ptDst[7] = new PointF(origThirdLineCameraX, origBottomAnchor);
                m_ptDst[8] = new PointF(origLeftAnchor, origThirdLineCameraY);
            }
            if (m_nAccuracyLevel >= 2)
            {
                m_ptDst[9] = new PointF((width * .25f) + m_nImageMargins + m_nLMargin + m_fHalfLineWidth / 2, (height * .25f) + m_nImageMargins + m_nTMargin + m_fHalfLineHeight / 2);
                m_ptDst[10] = new PointF((width * .75f) + m_nImageMargins + m_nLMargin - m_fHalfLineWidth / 2, (height * .25f) + m_nImageMargins + m_nTMargin + m_fHalfLineHeight / 2);
                m_ptDst[11] = new PointF((width * .25f) + m_nImageMargins + m_nLMargin + m_fHalfLineWidth / 2, (height * .75f) + m_nImageMargins + m_nTMargin - m_fHalfLineHeight / 2);
                m_ptDst[12] = new PointF((width * .75f) + m_nImageMargins + m_nLMargin - m_fHalfLineWidth / 2, (height * .75f) + m_nImageMargins + m_nTMargin - m_fHalfLineHeight / 2);
            }
        }

        /// <summary>
        /// Returns marker centres for the four corner markers or for the current calibration
        /// markers. With bReferencePosition, the centre is moved into source-bitmap pixels: the
        /// panel origin is subtracted, the 13-pixel half size added, and the result scaled by
        /// bitmap size over panel size. For example, X 110 on an 800-wide panel showing a 1600-wide
        /// bitmap gives (110 - 10 + 13) * 2 = 226. Without it, the raw top-left corner in client
        /// coordinates is returned, the form LoadPoints reads back.
        /// </summary>
        private PointF[] FindCorners(bool bCalibrationCorners = false, bool bReorder = true, bool bReferencePosition = true)
        {
            corner Co = delegate (Rectangle n)
            {
                if (bReferencePosition)
                {
                    PointF imagePoint = n.Location;
                    imagePoint.X -= m_nXPadding;
                    imagePoint.Y -= (m_nXPadding * 2 + uiGroup.Height);
                    imagePoint.X += m_nCornerHalfWidth;
                    imagePoint.Y += m_nCornerHalfHeight;
                    imagePoint.X = (float)(imagePoint.X * ((double)m_bmpImage.Width / m_rcImage.Width));
                    imagePoint.Y = (float)(imagePoint.Y * ((double)m_bmpImage.Height / m_rcImage.Height));

                    return imagePoint;
                }
                else
                {
                    return n.Location;
                }
            };

            // Calibration markers start at index 4, after the four corner markers.
            PointF[] pfPoints = new PointF[bCalibrationCorners ? m_nNumberOfPoints : 4];

            if (!bCalibrationCorners)
            {
                for (int i = 0; i < 4; i++)
                {
                    pfPoints[i] = Co(m_rcCornerPoints[i]);
                }
            }
            else
            {
                for (int i = 0; i < m_nNumberOfPoints; i++)
                {
                    pfPoints[i] = Co(m_rcCornerPoints[i + 4]);
                }
            }
            return pfPoints;
        }

        /// <summary>
        /// Lays out the photo and area panels side by side under the control group, keeping both
        /// aspect ratios. The sum of the two aspect ratios is compared with the free width over the
        /// free height. If the pair is narrower, both panels take the full height; otherwise the
        /// free width is split between them in proportion. Marker scaling, buffer reallocation and
        /// a detection rerun follow.
        /// </summary>
        public void ResizeControls()
        {
            // Three paddings across (left, between the panels, right) and three down (top, below
            // the group, bottom).
            int nHeight = this.ClientSize.Height - m_nXPadding * 3 - uiGroup.Height;
            int nWidth = this.ClientSize.Width - m_nXPadding * 3;
            int xLoc;
            int yLoc;

            if (m_image != null)
            {
                double imgRatio = (double)m_image.Width / (double)m_image.Height;
                double imgRatioA = (double)(m_szMedia.Width) / m_szMedia.Height;
                double tRatio = imgRatioA + imgRatio;
                double largestBound = (double)nWidth / nHeight;

                // Example: a 1600 by 1200 image (1.333) and 14 by 16 media (0.875) sum to 2.208.
                // In 1000 by 600 of free space the width is the limit, giving a 604 by 453 photo
                // panel and a 396 by 453 area panel.
                if (tRatio < largestBound)
                {
                    m_rcImage = new Rectangle(m_nXPadding, m_nXPadding * 2 + uiGroup.Height, (int)((nHeight) * imgRatio + 0.5), nHeight);
                    m_rcAreaImage = new Rectangle(m_rcImage.Right + m_nXPadding, m_nXPadding * 2 + uiGroup.Height, (int)((nHeight) * imgRatioA + 0.5), nHeight);
                }
                else
                {
                    m_rcImage = new Rectangle(m_nXPadding, m_nXPadding * 2 + uiGroup.Height, (int)(nWidth * (imgRatio / tRatio) + 0.5), (int)(nWidth / tRatio + 0.5));
                    m_rcAreaImage = new Rectangle(m_rcImage.Right + m_nXPadding, m_nXPadding * 2 + uiGroup.Height, (int)(nWidth * (imgRatioA / tRatio) + 0.5), (int)(nWidth / tRatio + 0.5));
                }

                // The overlay rectangle uses the fractions from Initialize; a width scale of 0.857
                // on a 396-wide area panel gives 339 pixels.
                m_rcOverlayImage = new Rectangle((int)(m_rcAreaImage.Left + m_rcAreaImage.Width * m_dOverlayXPosition + 0.5), (int)(m_rcAreaImage.Top + m_rcAreaImage.Height * m_dOverlayYPosition + 0.5), (int)(m_rcAreaImage.Width * m_dOverlayWidthScale + 0.5), (int)(m_rcAreaImage.Height * m_dOverlayHeightScale + 0.5));

                // Buttons scale with the panel at 1/30 of its width, clamped to 16..48; a 604-wide
                // panel gives 20.
                int buttonSize = m_rcImage.Width / 30;

                if (buttonSize > 48)
                    buttonSize = 48;
                else if (buttonSize < 16)
                    buttonSize = 16;

                int buttonPadding = buttonSize / 2;
                m_nZoomBtnSize = buttonSize;

                m_rcZoomIn = new Rectangle(m_rcImage.Right - buttonSize - buttonPadding, m_rcImage.Top + buttonPadding, buttonSize, buttonSize);
                m_rcZoomOut = new Rectangle(m_rcImage.Right - buttonSize - buttonPadding, m_rcImage.Top + buttonSize + buttonPadding, buttonSize, buttonSize);
                m_rcAreaZoomIn = new Rectangle(m_rcAreaImage.Right - buttonSize - buttonPadding, m_rcAreaImage.Top + buttonPadding, buttonSize, buttonSize);
                m_rcAreaZoomOut = new Rectangle(m_rcAreaImage.Right - buttonSize - buttonPadding, m_rcAreaImage.Top + buttonSize + buttonPadding, buttonSize, buttonSize);
                m_rcPointSupport = new Rectangle(m_rcImage.Left + buttonPadding, m_rcImage.Top + buttonPadding, buttonSize * 3, buttonSize);
                m_ftPointSupportNumbers.Dispose();
                m_ftPointSupportNumbers = new Font(DefaultFont.FontFamily, m_rcPointSupport.Height - m_nZoomIconPadding * 2, FontStyle.Bold, GraphicsUnit.Pixel);
                m_nZoomIconWidth = buttonSize / 10;
                if (m_nZoomIconWidth < 1)
                    m_nZoomIconWidth = 1;
                m_nZoomIconPadding = buttonSize / 5;

                if (g != null)
                {

                    // Markers are scaled by the change since the last layout rather than from the
                    // original size. If the panel grows from 800 to 1000 wide, the factor is 1.25,
                    // and a marker centre 100 pixels from the panel edge moves to 125.
                    double dPreScaleWidth = m_dScaleWidth;
                    double dPreScaleHeight = m_dScaleHeight;
                    m_dScaleWidth = (double)(m_rcImage.Width) / m_rcOriginalRect.Width;
                    m_dScaleHeight = (double)(m_rcImage.Height) / m_rcOriginalRect.Height;
                    dPreScaleWidth = m_dScaleWidth / dPreScaleWidth;
                    dPreScaleHeight = m_dScaleHeight / dPreScaleHeight;

                    // Each marker is shifted to panel-relative coordinates, scaled around its
                    // centre and shifted back, and its label is re-attached.
                    for (int i = 0; i < m_rcCornerPoints.Length; i++)
                    {
                        m_rcCornerPoints[i].Offset(-m_nXPadding, -(m_nXPadding * 2 + uiGroup.Height));
                        m_rcCornerPoints[i].X = ((int)(((m_rcCornerPoints[i].X + m_nCornerHalfWidth)) * dPreScaleWidth + 0.5) - m_nCornerHalfWidth);
                        m_rcCornerPoints[i].Y = ((int)(((m_rcCornerPoints[i].Y + m_nCornerHalfHeight)) * dPreScaleWidth + 0.5) - m_nCornerHalfHeight);
                        m_rcCornerPoints[i].Offset(m_nXPadding, m_nXPadding * 2 + uiGroup.Height);

                        m_rcText[i] = m_rcCornerPoints[i];
                        m_rcText[i].Offset(30, 0);
                        m_rcText[i].Width = 35;
                    }
                    // The buffers are reallocated at the new size: g for the whole client area, g2
                    // for the photo panel plus 10 pixels on each side.
                    g.Dispose();
                    g = myContext.Allocate(this.CreateGraphics(),
                        new Rectangle(Point.Empty, ClientSize));

                    Rectangle rcAlloc = m_rcImage;
                    rcAlloc.Inflate(10, 10);
                    g2.Dispose();
                    g2 = myContext2.Allocate(this.CreateGraphics(), rcAlloc);
                }
            }

            xLoc = m_nXPadding;
            yLoc = m_nXPadding;

            uiGroup.Width = ClientSize.Width - m_nXPadding * 2;
            uiGroup.Location = new Point(xLoc, yLoc);

            // Reruns detection, then forces a full erase and repaint.
            PreformShapeDetection();
            m_bEraseBackground = true;
            Invalidate();
        }

        /// <summary>
        /// Minimized windows are skipped, and m_bSupressResize swallows exactly one resize.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (WindowState != FormWindowState.Minimized)
            {
                if (!m_bSupressResize)
                {
                    ResizeControls();
                    return;
                }
                m_bSupressResize = false;
            }
        }

        /// <summary>
        /// Composes the frame in the buffers and presents it. The photo is drawn unzoomed into g2
        /// together with the corner or calibration markers. g2 is then rendered into a temporary
        /// bitmap, and the window of size panel/zoom at the pan offset is stretched over the photo
        /// panel in g. The zoom and placement controls follow; when m_bAlignmentChange is set, the
        /// area panel is drawn and zoomed the same way, this time sampling from g.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Pen bb = new Pen(Color.Black, 3.0f);
            Pen rr = new Pen(Color.FromArgb(255, 255, 0, 0), 2.0f);
            Pen gg = new Pen(Color.FromArgb(255, 0, 128, 0), 2.0f);
            Pen bbb = new Pen(Color.FromArgb(255, 0, 0, 255), 2.0f);
            Pen ggg = new Pen(Color.FromArgb(120, 0, 255, 0), 2.0f);
            Pen gggg = new Pen(Color.FromArgb(80, 0, 255, 0), 2.0f);
            Pen zoomPen = new Pen(Color.FromArgb(255, 0, 0, 0), m_nZoomIconWidth);
            Brush wW = new SolidBrush(Color.FromArgb(120, 255, 255, 255));
            Brush rR = new SolidBrush(Color.FromArgb(255, 255, 0, 0));
            Brush gG = new SolidBrush(Color.FromArgb(255, 0, 128, 0));
            Brush bB = new SolidBrush(Color.FromArgb(255, 0, 0, 255));
            Brush wWW = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
            Brush bBB = new SolidBrush(Color.FromArgb(255, 0, 0, 0));

            // While a marker is dragged, only the invalidated region is redrawn. Its size is
            // divided by the zoom and its position mapped with PointZoomAdjust so the clip lands
            // on the unzoomed buffer; a 122 by 64 region at zoom 2 becomes 61 by 32.
            if (m_bPointMoveRedraw)
            {
                Rectangle nRedraw = new Rectangle(Point.Empty, pe.ClipRectangle.Size);
                nRedraw.Width = nRedraw.Width / m_nCurrentZoom;
                nRedraw.Height = nRedraw.Height / m_nCurrentZoom;
                nRedraw.Location = PointZoomAdjust(pe.ClipRectangle.Location);
                nRedraw.Inflate(3, 3);
                g.Graphics.Clip = new Region(nRedraw);
                g2.Graphics.Clip = new Region(nRedraw);
                m_bPointMoveRedraw = false;
            }
            else if (m_nCurrentZoom != 1 && !m_bAlignmentChange)
            {
                // When zoomed, drawing is limited to the source window that will be visible.
                Rectangle rcZoomImage = m_rcImage;
                rcZoomImage.Width = rcZoomImage.Width / m_nCurrentZoom;
                rcZoomImage.Height = rcZoomImage.Height / m_nCurrentZoom;
                rcZoomImage.Offset((int)m_dCurrentXOff, (int)m_dCurrentYOff);
                g.Graphics.Clip = new Region(rcZoomImage);
                g2.Graphics.Clip = new Region(rcZoomImage);
            }
            if (m_image != null)
            {
                g2.Graphics.DrawImage(m_bmpImage, m_rcImage, 0, 0,
                     m_bmpImage.Width, m_bmpImage.Height, GraphicsUnit.Pixel);

                if (m_bAlignmentChange)
                {

                    // Until all calibration markers are placed, the area panel shows the placement
                    // guide text on black instead of the rectified image.
                    if (m_nCurrentPlacementPoint >= m_nNumberOfPoints)
                    {
                        g.Graphics.DrawImage(m_bmpAreaImage, m_rcAreaImage, 0, 0,
                            m_bmpAreaImage.Width, m_bmpAreaImage.Height, GraphicsUnit.Pixel);
                        g.Graphics.DrawRectangle(bb, m_rcAreaImage);

                        // Quick mode shows the rectified image without the overlay.
                        if (!m_bQuickCalibration)
                        {
                            g.Graphics.DrawImage(m_imgOverlay, m_rcOverlayImage, 0, 0,
                            m_imgOverlay.Width, m_imgOverlay.Height, GraphicsUnit.Pixel, m_ImageAttributes);
                        }
                    }
                    else
                    {
                        g.Graphics.FillRectangle(bBB, m_rcAreaImage);
                        g.Graphics.DrawString(m_sPlacePoints, m_ftPointNumbers, wWW, m_rcAreaImage, m_sfText);
                    }
                }
            }

            // Outside calibration, only the corner markers are drawn, except the one currently
            // selected. In calibration, placed markers are drawn with 1-based labels: red for 1-5,
            // green for 6-9 and blue for 10-13, matching the overlay tiers.
            if (!m_bCalibrate)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (m_nSelectedPoint != i)
                    {
                        g2.Graphics.DrawLine(bbb,
                            m_rcCornerPoints[i].Left + m_nCornerHalfWidth,
                            m_rcCornerPoints[i].Top,
                            m_rcCornerPoints[i].Left + m_nCornerHalfWidth,
                            m_rcCornerPoints[i].Bottom);

                        g2.Graphics.DrawLine(bbb,
                            m_rcCornerPoints[i].Left,
                            m_rcCornerPoints[i].Top + m_nCornerHalfHeight,
                            m_rcCornerPoints[i].Right,
                            m_rcCornerPoints[i].Top + m_nCornerHalfHeight);

                        g2.Graphics.DrawEllipse(bbb, m_rcCornerPoints[i]);
                    }
                }
            }
            else
            {
                for (int i = 4; i < m_nNumberOfPoints + 4; i++)
                {
                    // Stops at the first unplaced marker; with three placed, labels 1 to 3 are
                    // drawn.
                    if (i - 3 <= m_nCurrentPlacementPoint)
                    {
                        Pen pPen;
                        Brush bBrush;
                        if (i - 3 <= 5)
                        {
                            pPen = rr;
                            bBrush = rR;
                        }
                        else if (i - 3 <= 9)
                        {
                            pPen = gg;
                            bBrush = gG;
                        }
                        else
                        {
                            pPen = bbb;
                            bBrush = bB;
                        }

                        int j = i - 3;
                        g2.Graphics.DrawLine(pPen,
                            m_rcCornerPoints[i].Left + m_nCornerHalfWidth,
                            m_rcCornerPoints[i].Top,
                            m_rcCornerPoints[i].Left + m_nCornerHalfWidth,
                            m_rcCornerPoints[i].Bottom);

                        g2.Graphics.DrawLine(pPen,
                            m_rcCornerPoints[i].Left,
                            m_rcCornerPoints[i].Top + m_nCornerHalfHeight,
                            m_rcCornerPoints[i].Right,
                            m_rcCornerPoints[i].Top + m_nCornerHalfHeight);

                        g2.Graphics.DrawEllipse(pPen, m_rcCornerPoints[i]);

                        g2.Graphics.DrawString(j.ToString(), m_ftPointNumbers, bBrush, m_rcText[i]);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // A negative width, which ResizeControls produces when the client area is smaller than
            // the paddings, ends painting here.
            if (m_rcImage.Width < 0)
                return;

            g.Graphics.Clip = new Region(pe.ClipRectangle);

            // Source window in client coordinates. For example, an 800 by 600 panel at zoom 4
            // panned by (300, 200) copies the 200 by 150 area that starts 300 and 200 pixels into
            // the panel.
            int nRcZoomWidth = m_rcImage.Width / m_nCurrentZoom;
            int nRcZoomHeight = m_rcImage.Height / m_nCurrentZoom;
            Point nCurrentOffset = new Point(m_rcImage.Left + (int)m_dCurrentXOff, m_rcImage.Top + (int)m_dCurrentYOff);
            Point oldRcImageLocation = m_rcImage.Location;
            // The bitmap spans from the client origin to the panel's far edge because g2 renders
            // at its allocated client position.
            Bitmap oldImage = new Bitmap(m_rcImage.Width + oldRcImageLocation.X, m_rcImage.Height + oldRcImageLocation.Y);
            Graphics ooo = Graphics.FromImage(oldImage);
            g2.Render(ooo);
            ooo.Dispose();
            Rectangle imageDestRect = new Rectangle(nCurrentOffset, new Size(nRcZoomWidth, nRcZoomHeight));
            Rectangle rcImageDest = m_rcImage;
            g.Graphics.DrawImage(oldImage, rcImageDest, imageDestRect, GraphicsUnit.Pixel);
            oldImage.Dispose();
            g.Graphics.DrawRectangle(bb, rcImageDest);
            // A translucent white backing goes behind both zoom buttons, then the plus and minus
            // icons are drawn.
            g.Graphics.FillRectangle(wW, m_rcZoomIn.Left, m_rcZoomIn.Top, m_rcZoomIn.Width, m_rcZoomOut.Bottom - m_rcZoomIn.Top);
            g.Graphics.DrawRectangle(zoomPen, m_rcZoomIn);
            g.Graphics.DrawRectangle(zoomPen, m_rcZoomOut);
            g.Graphics.DrawLine(zoomPen, (m_rcZoomIn.Left + m_rcZoomIn.Right) / 2, m_rcZoomIn.Top + m_nZoomIconPadding, (m_rcZoomIn.Left + m_rcZoomIn.Right) / 2, m_rcZoomIn.Bottom - m_nZoomIconPadding);
            g.Graphics.DrawLine(zoomPen, m_rcZoomIn.Left + m_nZoomIconPadding, (m_rcZoomIn.Top + m_rcZoomIn.Bottom) / 2, m_rcZoomIn.Right - m_nZoomIconPadding, (m_rcZoomIn.Top + m_rcZoomIn.Bottom) / 2);
            g.Graphics.DrawLine(zoomPen, m_rcZoomOut.Left + m_nZoomIconPadding, (m_rcZoomOut.Top + m_rcZoomOut.Bottom) / 2, m_rcZoomOut.Right - m_nZoomIconPadding, (m_rcZoomOut.Top + m_rcZoomOut.Bottom) / 2);

            // The point-support box is shown only while markers remain to be placed.
            if (m_nCurrentPlacementPoint < m_nNumberOfPoints)
            {
                g.Graphics.FillRectangle(wW, m_rcPointSupport.Left, m_rcPointSupport.Top, m_rcPointSupport.Width, m_rcPointSupport.Height);
                g.Graphics.DrawRectangle(zoomPen, m_rcPointSupport);
            }

            // The icon colour follows the tier of the next marker: markers 1-5 red, 6-9 green, 10
            // onward blue, matching the marker labels.
            Pen wbPen;
            Brush wbBrush;
            if (m_nCurrentPlacementPoint < 5)
            {
                wbPen = rr;
                wbBrush = rR;
            }
            else if (m_nCurrentPlacementPoint < 9)
            {
                wbPen = gg;
                wbBrush = gG;
            }
            else
            {
                wbPen = bbb;
                wbBrush = bB;
            }
            // The left square of the box holds the crosshair icon and the rest holds the counter
            // text.
            Rectangle ptIconIn = m_rcPointSupport;
            ptIconIn.Width = m_nZoomBtnSize;
            ptIconIn.Inflate(-m_nZoomIconPadding, -m_nZoomIconPadding);
            Rectangle ptIconOut = m_rcPointSupport;
            ptIconOut.Width = m_rcPointSupport.Width - m_nZoomBtnSize;
            ptIconOut.X += m_nZoomBtnSize;
            ptIconOut.Y += m_nZoomIconPadding / 2;
            // Shows the next marker number, as in "3/9"; texts shorter than five characters get
            // one leading space so they line up closer to "10/13".
            string ptIconText = string.Format("{0}/{1}", m_nCurrentPlacementPoint + 1, m_nNumberOfPoints);
            if (ptIconText.Length < 5)
                ptIconText = string.Format(" {0}", ptIconText);

            if (m_nCurrentPlacementPoint <= m_nNumberOfPoints - 1)
            {
                g.Graphics.DrawLine(wbPen, ptIconIn.Left, (ptIconIn.Top + ptIconIn.Bottom) / 2, ptIconIn.Right, (ptIconIn.Top + ptIconIn.Bottom) / 2);
                g.Graphics.DrawLine(wbPen, (ptIconIn.Left + ptIconIn.Right) / 2, ptIconIn.Top, (ptIconIn.Left + ptIconIn.Right) / 2, ptIconIn.Bottom);
                g.Graphics.DrawEllipse(wbPen, ptIconIn);
                g.Graphics.DrawString(ptIconText, m_ftPointSupportNumbers, wbBrush, ptIconOut);
            }

            // The area panel is recomposed only after detection, an area zoom or an area pan;
            // clearing the flag lets marker drags repaint without recomposing it.
            if (m_bAlignmentChange)
            {
                if (m_nCurrentPlacementPoint >= m_nNumberOfPoints)
                {
                    int nAreaRcZoomWidth = m_rcAreaImage.Width / m_nCurrentAreaZoom;
                    int nAreaRcZoomHeight = m_rcAreaImage.Height / m_nCurrentAreaZoom;
                    Point nAreaCurrentOffset = new Point(m_rcAreaImage.Left + (int)m_dCurrentAreaXOff, m_rcAreaImage.Top + (int)m_dCurrentAreaYOff);
                    Point oldAreaRcLocation = m_rcAreaImage.Location;
                    // Same zoom composition as the photo panel, but sampled from g itself, since
                    // the area image was drawn there above.
                    Bitmap oldAreaImage = new Bitmap(m_rcAreaImage.Width + oldAreaRcLocation.X, m_rcAreaImage.Height + oldAreaRcLocation.Y);
                    Graphics aaa = Graphics.FromImage(oldAreaImage);
                    g.Render(aaa);
                    aaa.Dispose();
                    Rectangle areaImageDestRect = new Rectangle(nAreaCurrentOffset, new Size(nAreaRcZoomWidth, nAreaRcZoomHeight));
                    Rectangle rcAreaImageDest = m_rcAreaImage;
                    g.Graphics.DrawImage(oldAreaImage, rcAreaImageDest, areaImageDestRect, GraphicsUnit.Pixel);
                    oldAreaImage.Dispose();
                    g.Graphics.DrawRectangle(bb, rcAreaImageDest);

                    g.Graphics.FillRectangle(wW, m_rcAreaZoomIn.Left, m_rcAreaZoomIn.Top, m_rcAreaZoomIn.Width, m_rcAreaZoomOut.Bottom - m_rcAreaZoomIn.Top);
                    g.Graphics.DrawRectangle(zoomPen, m_rcAreaZoomIn);
                    g.Graphics.DrawRectangle(zoomPen, m_rcAreaZoomOut);
                    g.Graphics.DrawLine(zoomPen, (m_rcAreaZoomIn.Left + m_rcAreaZoomIn.Right) / 2, m_rcAreaZoomIn.Top + m_nZoomIconPadding, (m_rcAreaZoomIn.Left + m_rcAreaZoomIn.Right) / 2, m_rcAreaZoomIn.Bottom - m_nZoomIconPadding);
                    g.Graphics.DrawLine(zoomPen, m_rcAreaZoomIn.Left + m_nZoomIconPadding, (m_rcAreaZoomIn.Top + m_rcAreaZoomIn.Bottom) / 2, m_rcAreaZoomIn.Right - m_nZoomIconPadding, (m_rcAreaZoomIn.Top + m_rcAreaZoomIn.Bottom) / 2);
                    g.Graphics.DrawLine(zoomPen, m_rcAreaZoomOut.Left + m_nZoomIconPadding, (m_rcAreaZoomOut.Top + m_rcAreaZoomOut.Bottom) / 2, m_rcAreaZoomOut.Right - m_nZoomIconPadding, (m_rcAreaZoomOut.Top + m_rcAreaZoomOut.Bottom) / 2);
                    m_bAlignmentChange = false;
                }
            }
            // Presents g on the form and resets the clips so the next paint starts unclipped.
            g.Render();
            g.Graphics.ResetClip();
            g2.Graphics.ResetClip();

            bb.Dispose();
            rr.Dispose();
            gg.Dispose();
            bbb.Dispose();
            ggg.Dispose();
            gggg.Dispose();
            zoomPen.Dispose();
            wW.Dispose();
            rR.Dispose();
            gG.Dispose();
            bB.Dispose();
            wWW.Dispose();
            bBB.Dispose();
        }

        /// <summary>
        /// Silent mode keeps the form hidden whatever asks to show it.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (m_bSilent)
            {
                value = false;
            }

            base.SetVisibleCore(value);
        }

        /// <summary>
        /// Erasing only on request avoids flicker from frequent partial invalidations; the second
        /// call also clears the photo panel area in buffer g.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (g != null)
            {
                if (m_bEraseBackground)
                {
                    base.OnPaintBackground(e);

                    PaintEventArgs pe2 = new PaintEventArgs(g.Graphics, m_rcImage);
                    base.OnPaintBackground(pe2);

                    m_bEraseBackground = false;
                }
            }
        }

        /// <summary>
        /// Fires once after the last arrow nudge: it runs detection, repaints and then stops
        /// itself.
        /// </summary>
        private void OnNudgeRedraw(Object source, EventArgs e)
        {
            PreformShapeDetection();
            m_bEraseBackground = false;
            Invalidate();
            m_timeNudgeRedraw.Stop();
        }
        /// <summary>
        /// Arrow keys move the selected marker and its label by one client pixel and restart the
        /// debounce timer. Marking them as input keys, even with no marker selected, stops them
        /// from moving focus between controls.
        /// </summary>
        private void ArrowSupport_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right ||
                e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                if (m_nSelectedPoint != -1)
                {
                    if (e.KeyCode == Keys.Left)
                    {
                        m_rcCornerPoints[m_nSelectedPoint].X -= 1;
                        m_rcText[m_nSelectedPoint].X -= 1;
                    }
                    if (e.KeyCode == Keys.Right)
                    {
                        m_rcCornerPoints[m_nSelectedPoint].X += 1;
                        m_rcText[m_nSelectedPoint].X += 1;
                    }
                    if (e.KeyCode == Keys.Up)
                    {
                        m_rcCornerPoints[m_nSelectedPoint].Y -= 1;
                        m_rcText[m_nSelectedPoint].Y -= 1;
                    }
                    if (e.KeyCode == Keys.Down)
                    {
                        m_rcCornerPoints[m_nSelectedPoint].Y += 1;
                        m_rcText[m_nSelectedPoint].Y += 1;
                    }

                    m_bEraseBackground = false;
                    Invalidate();
                    m_timeNudgeRedraw.Stop();
                    m_timeNudgeRedraw.Start();
                }
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Keeps the pan inside the panel: each offset stays between 0 and Width * (1 - 1/zoom).
        /// That is 600 for an 800-wide panel at zoom 4, so the 200-wide window never runs past the
        /// edge; at zoom 1 both offsets become 0.
        /// </summary>
        public void BoundZoom()
        {
            if (m_dCurrentXOff < 0)
            {
                m_dCurrentXOff = 0;
            }
            else if (m_dCurrentXOff > m_rcImage.Width * (1d - 1d / (double)m_nCurrentZoom))
            {
                m_dCurrentXOff = m_rcImage.Width * (1d - 1d / (double)m_nCurrentZoom);
            }

            if (m_dCurrentYOff < 0)
            {
                m_dCurrentYOff = 0;
            }
            else if (m_dCurrentYOff > m_rcImage.Height * (1d - 1d / (double)m_nCurrentZoom))
            {
                m_dCurrentYOff = m_rcImage.Height * (1d - 1d / (double)m_nCurrentZoom);
            }
        }

        /// <summary>
        /// Same bounds for the area panel, using its own zoom and pan.
        /// </summary>
        public void BoundAreaZoom()
        {
            if (m_dCurrentAreaXOff < 0)
            {
                m_dCurrentAreaXOff = 0;
            }
            else if (m_dCurrentAreaXOff > m_rcAreaImage.Width * (1d - 1d / (double)m_nCurrentAreaZoom))
            {
                m_dCurrentAreaXOff = m_rcAreaImage.Width * (1d - 1d / (double)m_nCurrentAreaZoom);
            }

            if (m_dCurrentAreaYOff < 0)
            {
                m_dCurrentAreaYOff = 0;
            }
            else if (m_dCurrentAreaYOff > m_rcAreaImage.Height * (1d - 1d / (double)m_nCurrentAreaZoom))
            {
                m_dCurrentAreaYOff = m_rcAreaImage.Height * (1d - 1d / (double)m_nCurrentAreaZoom);
            }
        }

        /// <summary>
        /// Maps a client point on the zoomed photo panel to the unzoomed coordinates the markers
        /// use: the point is taken relative to the panel origin, divided by the zoom, and the pan
        /// is added. At zoom 2 with pan 100, a click 300 pixels into the panel maps to 250 pixels
        /// into it.
        /// </summary>
        public Point PointZoomAdjust(Point point)
        {
            point.X -= m_nXPadding;
            point.Y -= (m_nXPadding * 2 + uiGroup.Height); ;
            point.X = point.X / m_nCurrentZoom;
            point.Y = point.Y / m_nCurrentZoom;
            point.X += (int)m_dCurrentXOff;
            point.Y += (int)m_dCurrentYOff;
            point.X += m_nXPadding;
            point.Y += (m_nXPadding * 2 + uiGroup.Height); ;
            return point;
        }

        /// <summary>
        /// Doubles or halves the zoom of whichever panel contains ptZoom, clamped to 1..16; when
        /// the clamp applies, the pan and display stay unchanged. Zooming in shifts the pan toward
        /// the point: going from zoom 1 to 2 with the point 200 pixels in adds 100. Zooming out
        /// subtracts the point's distance over twice the new zoom, and the bound function then
        /// clamps the result.
        /// </summary>
        public void OnZoom(int nDelta, Point ptZoom)
        {
            if (m_rcImage.Contains(ptZoom))
            {
                if (nDelta < 0)
                {

                    m_nCurrentZoom = m_nCurrentZoom / 2;
                }
                else
                {
                    m_nCurrentZoom = m_nCurrentZoom * 2;
                }

                if (m_nCurrentZoom < 1)
                {
                    m_nCurrentZoom = 1;
                }
                else if (m_nCurrentZoom > 16)
                {
                    m_nCurrentZoom = 16;
                }
                else
                {
                    if (nDelta > 0)
                    {
                        m_dCurrentXOff += (ptZoom.X - m_rcImage.X) / m_nCurrentZoom;
                        m_dCurrentYOff += (ptZoom.Y - m_rcImage.Y) / m_nCurrentZoom;
                    }
                    else
                    {
                        m_dCurrentXOff -= (ptZoom.X - m_rcImage.X) / (m_nCurrentZoom * 2);
                        m_dCurrentYOff -= (ptZoom.Y - m_rcImage.Y) / (m_nCurrentZoom * 2);
                    }

                    BoundZoom();
                    m_bEraseBackground = false;
                    Invalidate();
                }
            }
            else if (m_rcAreaImage.Contains(ptZoom))
            {
                if (nDelta < 0)
                {

                    m_nCurrentAreaZoom = m_nCurrentAreaZoom / 2;
                }
                else
                {
                    m_nCurrentAreaZoom = m_nCurrentAreaZoom * 2;
                }

                if (m_nCurrentAreaZoom < 1)
                {
                    m_nCurrentAreaZoom = 1;
                }
                else if (m_nCurrentAreaZoom > 16)
                {
                    m_nCurrentAreaZoom = 16;
                }
                else
                {
                    if (nDelta > 0)
                    {
                        m_dCurrentAreaXOff += (ptZoom.X - m_rcAreaImage.X) / m_nCurrentAreaZoom;
                        m_dCurrentAreaYOff += (ptZoom.Y - m_rcAreaImage.Y) / m_nCurrentAreaZoom;
                    }
                    else
                    {
                        m_dCurrentAreaXOff -= (ptZoom.X - m_rcAreaImage.X) / (m_nCurrentAreaZoom * 2);
                        m_dCurrentAreaYOff -= (ptZoom.Y - m_rcAreaImage.Y) / (m_nCurrentAreaZoom * 2);
                    }

                    BoundAreaZoom();
                    // Area zoom must recompose the area panel, so the alignment flag is set.
                    m_bAlignmentChange = true;
                    m_bEraseBackground = false;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Places the next calibration marker at the click position inside the point-support box
        /// and selects it, so the same mouse press can drag it onto the image. Nothing happens once
        /// every marker is placed. Only the box is invalidated here; the drag repaints the rest.
        /// </summary>
        public void OnPointSupportClick(Point ptMouse)
        {
            if (m_nCurrentPlacementPoint > m_nNumberOfPoints - 1)
                return;
            m_nSelectedPoint = m_nCurrentPlacementPoint + 4;
            m_rcCornerPoints[m_nSelectedPoint].Location = PointZoomAdjust(ptMouse);

            m_bEraseBackground = false;
            this.Invalidate(m_rcPointSupport);
            m_nCurrentPlacementPoint++;
        }

        private void CornerControl_MouseWheel(object sender, MouseEventArgs e)
        {
            OnZoom(e.Delta, e.Location);
        }

        /// <summary>
        /// A left press first looks for a marker under the zoom-mapped cursor: corner markers only
        /// outside calibration, calibration markers only inside it. If none is hit, the zoom
        /// buttons and the point-support box are tested in client coordinates, and the zoom buttons
        /// zoom around the panel centre. The middle button only records where a pan starts.
        /// </summary>
        private void CornerControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {

                m_nSelectedPoint = -1;
                for (int i = 0; i < m_nNumberOfPoints + 4; i++)
                {
                    if (m_rcCornerPoints[i].Contains(PointZoomAdjust(e.Location)))
                    {
                        if (i <= 3 && !m_bCalibrate)
                        {
                            m_nSelectedPoint = i;
                            break;
                        }
                        else if (i > 3 && m_bCalibrate)
                        {
                            m_nSelectedPoint = i;
                            break;
                        }
                    }
                }

                if (m_nSelectedPoint == -1)
                {
                    if (m_rcZoomIn.Contains(e.Location))
                    {
                        OnZoom(1, new Point((m_rcImage.Left + m_rcImage.Right) / 2, (m_rcImage.Top + m_rcImage.Bottom) / 2));
                    }
                    else if (m_rcZoomOut.Contains(e.Location))
                    {
                        OnZoom(-1, new Point((m_rcImage.Left + m_rcImage.Right) / 2, (m_rcImage.Top + m_rcImage.Bottom) / 2));
                    }
                    else if (m_rcAreaZoomIn.Contains(e.Location))
                    {
                        OnZoom(1, new Point((m_rcAreaImage.Left + m_rcAreaImage.Right) / 2, (m_rcAreaImage.Top + m_rcAreaImage.Bottom) / 2));
                    }
                    else if (m_rcAreaZoomOut.Contains(e.Location))
                    {
                        OnZoom(-1, new Point((m_rcAreaImage.Left + m_rcAreaImage.Right) / 2, (m_rcAreaImage.Top + m_rcAreaImage.Bottom) / 2));
                    }
                    else if (m_rcPointSupport.Contains(e.Location))
                    {
                        OnPointSupportClick(e.Location);
                    }

                    // Area to invalidate on the first drag move: marker plus label around the
                    // cursor, scaled by the zoom and grown by 3 pixels per zoom step on each side.
                    // At zoom 2 this is 122 by 52, or 134 by 64 after inflating.
                    m_rcRedraw = new Rectangle(
                        e.Location.X - m_nCornerHalfWidth * m_nCurrentZoom,
                        e.Location.Y - m_nCornerHalfHeight * m_nCurrentZoom,
                        (m_nCornerHalfWidth * 2 + m_rcText[0].Width) * m_nCurrentZoom,
                        m_nCornerHalfHeight * m_nCurrentZoom * 2);

                    m_rcRedraw.Inflate(3 * m_nCurrentZoom, 3 * m_nCurrentZoom);
                }
                m_ptMouseLocation = e.Location;
                this.Focus();
            }
            else if (e.Button == MouseButtons.Middle)
            {
                m_ptMouseLocation = e.Location;
                this.Focus();
            }
        }

        /// <summary>
        /// A left drag with a selected marker moves it, keeping its centre inside the photo panel.
        /// A middle drag, or a left drag on empty space, pans the panel under the cursor by the
        /// mouse movement divided by that panel's zoom.
        /// </summary>
        private void CornerControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && m_nSelectedPoint != -1)
            {
                Point movementLoc = PointZoomAdjust(e.Location);

                int movementX = movementLoc.X;
                int movementY = movementLoc.Y;
                // The clamp is applied to the unzoomed centre, so the whole 25-pixel marker stays
                // within the panel.
                if ((movementX - m_nCornerHalfWidth) < m_rcImage.Left)
                {
                    movementX = m_rcImage.Left + m_nCornerHalfWidth;
                }

                if ((movementX + m_nCornerHalfWidth) > m_rcImage.Right)
                {
                    movementX = m_rcImage.Right - m_nCornerHalfWidth;
                }

                if ((movementY - m_nCornerHalfHeight) < m_rcImage.Top)
                {
                    movementY = m_rcImage.Top + m_nCornerHalfHeight;
                }

                if ((movementY + m_nCornerHalfHeight) > m_rcImage.Bottom)
                {
                    movementY = m_rcImage.Bottom - m_nCornerHalfHeight;
                }

                // The label follows 30 pixels to the right of the marker.
                m_rcCornerPoints[m_nSelectedPoint].X = movementX - m_nCornerHalfWidth;
                m_rcCornerPoints[m_nSelectedPoint].Y = movementY - m_nCornerHalfHeight;

                m_rcText[m_nSelectedPoint].X = movementX - m_nCornerHalfWidth + 30;
                m_rcText[m_nSelectedPoint].Y = movementY - m_nCornerHalfHeight;

                m_ptMouseLocation = e.Location;
                m_bEraseBackground = false;
                m_bPointMoveRedraw = true;
                // The previous area is invalidated first, then the area is recomputed around the
                // new cursor and invalidated too, so no trail is left.
                this.Invalidate(m_rcRedraw);

                m_rcRedraw = new Rectangle(
                    e.Location.X - m_nCornerHalfWidth * m_nCurrentZoom,
                    e.Location.Y - m_nCornerHalfHeight * m_nCurrentZoom,
                    (m_nCornerHalfWidth * 2 + m_rcText[0].Width) * m_nCurrentZoom,
                    m_nCornerHalfHeight * m_nCurrentZoom * 2);
                m_rcRedraw.Inflate(3 * m_nCurrentZoom, 3 * m_nCurrentZoom);
                m_bEraseBackground = false;
                m_bPointMoveRedraw = true;
                this.Invalidate(m_rcRedraw);
            }
            else if (e.Button == MouseButtons.Middle || (e.Button == MouseButtons.Left && m_nSelectedPoint == -1))
            {
                // The pan applies to whichever panel is under the cursor now, not the one where
                // the drag started.
                if (m_rcImage.Contains(e.Location))
                {
                    // Moving the mouse 20 pixels right at zoom 2 lowers the offset by 10, so the
                    // content follows the cursor.
                    m_dCurrentXOff += (m_ptMouseLocation.X - e.X) / (double)m_nCurrentZoom;
                    m_dCurrentYOff += (m_ptMouseLocation.Y - e.Y) / (double)m_nCurrentZoom;
                    BoundZoom();
                    m_ptMouseLocation = e.Location;
                    m_bEraseBackground = false;
                    Invalidate();
                }
                else if (m_rcAreaImage.Contains(e.Location))
                {
                    m_dCurrentAreaXOff += (m_ptMouseLocation.X - e.X) / (double)m_nCurrentAreaZoom;
                    m_dCurrentAreaYOff += (m_ptMouseLocation.Y - e.Y) / (double)m_nCurrentAreaZoom;
                    BoundAreaZoom();
                    m_ptMouseLocation = e.Location;
                    m_bAlignmentChange = true;
                    m_bEraseBackground = false;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Every left release reruns detection, including after zoom clicks and pans.
        /// </summary>
        private void CornerControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                PreformShapeDetection();
                m_bEraseBackground = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Moves rcCalibrate one marker width from rcCorner toward rcOppositeCorner, measured
        /// between top-left corners. With the corner at (0, 0), the opposite corner at (30, 40) and
        /// width 25, the unit vector (0.6, 0.8) times 25 puts it at (15, 20). When the two corners
        /// coincide, the diagonal (1, 1) is used instead of normalising a zero vector.
        /// </summary>
        public void RepositionCorner(ref Rectangle rcCalibrate, Rectangle rcCorner, Rectangle rcOppositeCorner)
        {
            float distance = rcCorner.Width;

            Vector2 vectorIn = new Vector2(rcOppositeCorner.Location.X - rcCorner.Location.X, rcOppositeCorner.Location.Y - rcCorner.Location.Y);
            if (vectorIn.X == 0 && vectorIn.Y == 0)
            {
                vectorIn = new Vector2(1, 1);
            }
            vectorIn = Vector2.Normalize(vectorIn);

            vectorIn = Vector2.Multiply(vectorIn, distance);
            rcCalibrate.Location = new Point(rcCorner.Location.X + (int)vectorIn.X, rcCorner.Location.Y + (int)vectorIn.Y);
        }

        /// <summary>
        /// Switches to calibration markers: it clears the selection, shows the three calibration
        /// notes and reruns detection with a full erase.
        /// </summary>
        public void StartCalibration()
        {
            m_bCalibrate = true;
            m_nSelectedPoint = -1;
            this.applyBtn.Text = Translator.Translate(Properties.Resources.apply);
            this.cancelBtn.Text = Translator.Translate(Properties.Resources._cancel);
            this.guideLabel.Text = string.Format("{0}\n{1}\n{2}",
                Translator.Translate(Properties.Resources.camera_calibration_note_1),
                Translator.Translate(Properties.Resources.camera_calibration_note_2),
                Translator.Translate(Properties.Resources.camera_calibration_note_3));

            PreformShapeDetection();
            m_bEraseBackground = true;
            this.Invalidate();
        }

        /// <summary>
        /// Leaves calibration mode and takes a fresh camera photo unless an imported image is in
        /// use, then reruns detection and restores the adjustment texts.
        /// </summary>
        public void StopCalibration()
        {
            m_bCalibrate = false;
            m_nSelectedPoint = -1;

            if (!m_bImportImage)
            {
                TakePhoto(false);
            }

            PreformShapeDetection();
            m_bEraseBackground = true;
            this.Invalidate();
            this.applyBtn.Text = Translator.Translate(Properties.Resources.apply);
            this.cancelBtn.Text = Translator.Translate(Properties.Resources._cancel);
            this.guideLabel.Text = Translator.Translate(Properties.Resources.camera_adjustment_note);
        }

        /// <summary>
        /// Takes a new photo or imports a new image, depending on the mode, and reruns detection
        /// with the markers where they are.
        /// </summary>
        private void photoBtn_Click(object sender, EventArgs e)
        {

            TakePhoto();
            PreformShapeDetection();
            m_bEraseBackground = true;
            this.Invalidate();
        }

        /// <summary>
        /// Writes the offsets of the points in use as "x,y,x,y...;" with '.' decimals, so two
        /// points give "1.5,2,0,0;". Only the first m_nNumberOfPoints of the 13 are written.
        /// </summary>
        public string WriteCalibrationOffsetString(NumberFormatInfo nfi)
        {
            string returnValue = "";
            for (int i = 0; i < m_nNumberOfPoints; i++)
            {
                returnValue += string.Format("{0},{1}", Convert.ToString(m_ptCalibrationOffsets[i].X, nfi), Convert.ToString(m_ptCalibrationOffsets[i].Y, nfi));
                if (i != m_nNumberOfPoints - 1)
                {
                    returnValue += ",";
                }
            }
            returnValue += ";";
            return returnValue;
        }

        /// <summary>
        /// Same layout for any point array; an empty array yields ";".
        /// </summary>
        public string WritePointsString(PointF[] points, NumberFormatInfo nfi)
        {
            string returnValue = "";
            for (int i = 0; i < points.Length; i++)
            {
                returnValue += string.Format("{0},{1}", Convert.ToString(points[i].X, nfi), Convert.ToString(points[i].Y, nfi));
                if (i != points.Length - 1)
                {
                    returnValue += ",";
                }
            }
            returnValue += ";";
            return returnValue;
        }

        /// <summary>
        /// In calibration mode it first leaves calibration, which retakes the photo, and then calls
        /// itself, so the result is always built by the corner-mode branch. That branch saves the
        /// PNG and builds "APPLY;level;corners;offsets;calibration
        /// markers;width,height;x,y;focus;autofocus;" with '.' decimals. Images and buffers are
        /// freed before the form closes.
        /// </summary>
        private void applyBtn_Click(object sender, EventArgs e)
        {
            if (!m_bCalibrate)
            {
                SavePhoto();
                // Raw top-left positions in client coordinates, the form LoadPoints expects back
                // together with the saved client size.
                PointF[] ptDst = FindCorners(false, false, false);
                PointF[] ptDstCalibrated = FindCorners(true, false, false);

                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";

                string sData = "APPLY;";
                //ACCURACY
                sData += string.Format("{0};", m_nAccuracyLevel);
                //CORNER
                sData += string.Format("{0},{1},{2},{3},{4},{5},{6},{7};", Convert.ToString(ptDst[0].X, nfi), Convert.ToString(ptDst[0].Y, nfi),
                    Convert.ToString(ptDst[1].X, nfi), Convert.ToString(ptDst[1].Y, nfi), Convert.ToString(ptDst[2].X, nfi), Convert.ToString(ptDst[2].Y, nfi),
                    Convert.ToString(ptDst[3].X, nfi), Convert.ToString(ptDst[3].Y, nfi));
                //CALIBRATION
                sData += WriteCalibrationOffsetString(nfi);
                //CAMERA POINTS
                sData += WritePointsString(ptDstCalibrated, nfi);
                //WINDOWSIZE
                sData += string.Format("{0},{1};", ClientSize.Width, ClientSize.Height);
                //WINDOWPOS
                sData += string.Format("{0},{1};", Location.X, Location.Y);
                //FOCUS
                sData += string.Format("{0};{1};", Convert.ToString(m_dFocus, nfi), m_bAutoFocus ? "true" : "false");
                m_sReturnValue = sData;

                ClearImages();
                this.Close();
            }
            else
            {
                StopCalibration();
                applyBtn_Click(sender, e);
            }
        }

        /// <summary>
        /// Disposes every image, bitmap, overlay, buffer and buffer context and sets each field to
        /// null, so a second call finds nothing to dispose.
        /// </summary>
        public void ClearImages()
        {
            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }
            if (m_bgrImg != null)
            {
                m_bgrImg.Dispose();
                m_bgrImg = null;
            }
            if (m_img != null)
            {
                m_img.Dispose();
                m_img = null;
            }
            if (m_bmpImage != null)
            {
                m_bmpImage.Dispose();
                m_bmpImage = null;
            }
            if (m_bmpAreaImage != null)
            {
                m_bmpAreaImage.Dispose();
                m_bmpAreaImage = null;
            }
            if (m_imgOverlay != null)
            {
                m_imgOverlay.Dispose();
                m_imgOverlay = null;
            }
            if (m_fullImgOverlay != null)
            {
                m_fullImgOverlay.Dispose();
                m_fullImgOverlay = null;
            }
            if (g != null)
            {
                g.Dispose();
                g = null;
            }
            if (g2 != null)
            {
                g2.Dispose();
                g2 = null;
            }
            if (myContext != null)
            {
                myContext.Dispose();
                myContext = null;
            }
            if (myContext2 != null)
            {
                myContext2.Dispose();
                myContext2 = null;
            }
            GC.Collect();
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sets the level and its point count (5, 9 or 13 for 0, 1 or 2; any other value keeps the
        /// old count), recomputes the targets and, outside silent mode, rebuilds m_imgOverlay.
        /// Overlay pixels that are strongly red, green or blue, with the other colour channels at
        /// zero and alpha at least 1, are made transparent when the level is below 0, 1 and 2
        /// respectively. So level 1 keeps the red and green marks and hides the blue ones.
        /// </summary>
        public void ChangeAccuracyLevel(int nAccuracy)
        {
            m_nAccuracyLevel = nAccuracy;
            if (nAccuracy == 0)
            {
                m_nNumberOfPoints = 5;
            }
            else if (nAccuracy == 1)
            {
                m_nNumberOfPoints = 9;
            }
            else if (nAccuracy == 2)
            {
                m_nNumberOfPoints = 13;
            }

            GetImagePoints();
            if (!m_bSilent)
            {

                // Works on a fresh copy of the loaded overlay each time, so a higher level can
                // bring back marks a lower level removed.
                Image<Bgra, byte> img = new Image<Bgra, byte>((Bitmap)m_fullImgOverlay);
                Mat oi = img.Mat;
                if (m_nAccuracyLevel < 0)
                {
                    Image<Gray, byte> thresholdImgTopLeft = img.InRange(new Bgra(0, 0, 200, 1), new Bgra(0, 0, 255, 255));
                    oi.SetTo(new MCvScalar(0, 0, 0, 0), thresholdImgTopLeft);
                }
                if (m_nAccuracyLevel < 1)
                {
                    Image<Gray, byte> thresholdImgThirds = img.InRange(new Bgra(0, 200, 0, 1), new Bgra(0, 255, 0, 255));
                    oi.SetTo(new MCvScalar(0, 0, 0, 0), thresholdImgThirds);
                }
                if (m_nAccuracyLevel < 2)
                {
                    Image<Gray, byte> thresholdImgFourths = img.InRange(new Bgra(200, 0, 0, 1), new Bgra(255, 0, 0, 255));
                    oi.SetTo(new MCvScalar(0, 0, 0, 0), thresholdImgFourths);
                }
                // The masked Mat is copied back before conversion to the bitmap that OnPaint
                // draws.
                oi.CopyTo(img);
                m_imgOverlay = img.ToBitmap();
            }
        }

        /// <summary>
        /// Runs for user changes and for the initial selection in Initialize; detection and repaint
        /// are skipped while bSurpressRedraw is set. Focus moves to the photo button afterwards.
        /// </summary>
        private void accuracyCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeAccuracyLevel(accuracyCombo.SelectedIndex);
            photoBtn.Focus();
            if (!bSurpressRedraw)
            {
                PreformShapeDetection();
                m_bEraseBackground = true;
                this.Invalidate();
            }
        }

        /// <summary>
        /// After confirmation, all 17 markers return to (200, 200) and the placement count to 0, so
        /// the calibration markers must be placed again.
        /// </summary>
        private void resetButton_Click(object sender, EventArgs e)
        {
            String messageBoxText = Translator.Translate(Properties.Resources.camera_point_reset_warning);
            String caption = Translator.Translate(Properties.Resources.reset_points);
            MessageBoxButtons button = MessageBoxButtons.OKCancel;

            if (System.Windows.Forms.MessageBox.Show(messageBoxText, caption, button) == System.Windows.Forms.DialogResult.OK)
            {
                m_nCurrentPlacementPoint = 0;
                for (int i = 0; i < m_rcCornerPoints.Length; i++)
                {
                    m_rcCornerPoints[i] = new Rectangle(new Point(200, 200), new Size(25, 25));
                }
                PreformShapeDetection();
                m_bEraseBackground = true;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Reopens camera selection with the current device and settings, with autofocus written in
        /// lowercase like the argument string. On an "ADD" reply, the new focus settings are stored
        /// and a new photo is taken. Outside stream mode m_capture is null here, because TakePhoto
        /// releases the device.
        /// </summary>
        private void videoBtn_Click(object sender, EventArgs e)
        {

            if (m_capture == null)
            {

                string sReturn = CameraSelect.Run(string.Format("{0};{1};{2};{3};{4};{5};{6};{7};true",
                    m_sDevicePath, m_sName, m_dBrightness, m_dContrast, m_dSaturation, m_dSharpness, m_dFocus, m_bAutoFocus.ToString().ToLower()));

                if (sReturn.StartsWith("ADD"))
                {
                    NumberFormatInfo nfi = new NumberFormatInfo();
                    nfi.NumberDecimalSeparator = ".";
                    string[] sReturns = sReturn.Split(';');
                    m_dFocus = double.Parse(sReturns[7], nfi);
                    m_bAutoFocus = bool.Parse(sReturns[8]);
                    TakePhoto();
                    PreformShapeDetection();
                    m_bEraseBackground = true;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Reopens the device for continuous capture at 1920 by 1080. m_bStreamCameraSetup stays
        /// set until capture has started, so ProcessFrame ignores frames during setup. The sleeps
        /// separate releasing the old device, opening the new one and starting it.
        /// </summary>
        public void SetupCamera()
        {
            m_bStreamCameraSetup = true;
            Thread.Sleep(100);
            if (m_capture != null)
            {
                m_capture.Stop();
                m_capture.Dispose();
                m_capture = null;
            }
            Thread.Sleep(100);
            m_capture = new VideoCapture(m_nCurrentDeviceIndex + DSHOW);
            if (m_capture == null)
            {
                m_bAbort = true;
                return;
            }
            m_capture.SetCaptureProperty(CapProp.FrameWidth, 1920);
            m_capture.SetCaptureProperty(CapProp.FrameHeight, 1080);
            if (m_bAutoFocus)
            {
                m_capture.SetCaptureProperty(CapProp.Autofocus, 1);
            }
            Thread.Sleep(500);
            // Frames are delivered to ProcessFrame once Start runs.
            m_capture.ImageGrabbed += ProcessFrame;
            m_capture.Start();
            m_bStreamCameraSetup = false;
        }

        /// <summary>
        /// Capture callback in stream mode that processes one frame at a time. Both flags are set
        /// before the lock; m_bStreamWait is cleared by PreformShapeDetection and the skip flag
        /// after SetPhoto, so frames arriving meanwhile return at the first check. Inside the lock,
        /// the previous frame is disposed and a new one queried, with m_bAbort rechecked so Abort
        /// can end processing. A null frame clears both flags and waits for the next callback.
        /// </summary>
        private void ProcessFrame(object sender, EventArgs arg)
        {
            if (m_bAbort || m_bStreamCameraSetup || m_bStreamSkipCameraCapture)
                return;

            if (!m_bStreamWait)
            {
                if (m_capture != null)
                {
                    m_bStreamWait = true;
                    m_bStreamSkipCameraCapture = true;

                    lock (_locker)
                    {
                        if (m_bAbort)
                            return;
                        if (m_image != null)
                        {
                            m_image.Dispose();
                        }
                        m_image = m_capture.QueryFrame();

                        if (m_bAbort)
                            return;

                        if (m_image == null)
                        {
                            m_bStreamWait = false;
                            m_bStreamSkipCameraCapture = false;
                            return;
                        }
                        else
                        {
                            if (m_bgrImg != null)
                            {
                                m_bgrImg.Dispose();
                            }
                            m_bgrImg = m_image.ToImage<Bgr, byte>(false);
                        }
                    }

                    // Detection and the hand-over run outside the lock.
                    PreformShapeDetection();
                    SetPhoto();
                    m_bStreamSkipCameraCapture = false;
                }
            }
        }

        /// <summary>
        /// Hands the rectified frame to the caller: an HBITMAP of m_bmpAreaImage, m_bmpSize and the
        /// stream buffer go to the copy delegate. The bitmap is then disposed and set to null, and
        /// the next detection creates a new one. A failed GetHbitmap is written to the console and
        /// a zero handle is passed on.
        /// </summary>
        public void SetPhoto()
        {
            IntPtr hbmp = (IntPtr)0;
            try
            {
                hbmp = m_bmpAreaImage.GetHbitmap();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            m_CBD(m_bmpSize, hbmp, m_streamPointer);
            m_bmpAreaImage.Dispose();
            m_bmpAreaImage = null;
        }

        /// <summary>
        /// m_bAbort is set before the lock is taken, so ProcessFrame stops at its next check.
        /// </summary>
        public void Abort()
        {
            m_bAbort = true;
            // Taking the lock waits for any frame query in progress before the form closes.
            lock (_locker)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Keeps a thread alive for the stream until m_bAbort is set.
        /// </summary>
        public void StreamThread()
        {
            while (!m_bAbort)
            {
                //do nothing, loop till true
            }
        }

        /// <summary>
        /// Disposes the designer components; images and buffers are freed separately by
        /// ClearImages.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label guideLabel = null;
        private System.Windows.Forms.Button cancelBtn = null;
        /// <summary>
        /// Its height enters every computation of the panel origin and of the space left for the
        /// panels.
        /// </summary>
        private System.Windows.Forms.GroupBox uiGroup = null;
        private System.Windows.Forms.Button applyBtn = null;
        private System.Windows.Forms.ComboBox accuracyCombo = null;
        private System.Windows.Forms.Button photoBtn = null;
        private System.Windows.Forms.Button resetBtn = null;
        private System.Windows.Forms.Button videoBtn = null;

        /// <summary>
        /// Creates the control group across the top with the photo, camera, accuracy, reset, guide,
        /// apply and cancel controls. TranslateUI replaces the English texts set here in non-silent
        /// modes, and ResizeControls recomputes the group's width.
        /// </summary>
        private void InitializeComponent()
        {
            this.photoBtn = new System.Windows.Forms.Button();
            this.guideLabel = new System.Windows.Forms.Label();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.uiGroup = new System.Windows.Forms.GroupBox();
            this.videoBtn = new System.Windows.Forms.Button();
            this.resetBtn = new System.Windows.Forms.Button();
            this.accuracyCombo = new System.Windows.Forms.ComboBox();
            this.applyBtn = new System.Windows.Forms.Button();
            this.uiGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // photoBtn
            // 
            this.photoBtn.Location = new System.Drawing.Point(10, 26);
            this.photoBtn.Name = "photoBtn";
            this.photoBtn.Size = new System.Drawing.Size(190, 35);
            this.photoBtn.TabIndex = 16;
            this.photoBtn.Text = "Photo";
            this.photoBtn.UseVisualStyleBackColor = true;
            this.photoBtn.Click += new System.EventHandler(this.photoBtn_Click);
            // 
            // guideLabel
            // 
            this.guideLabel.Location = new System.Drawing.Point(402, 26);
            this.guideLabel.Name = "guideLabel";
            this.guideLabel.Size = new System.Drawing.Size(763, 76);
            this.guideLabel.TabIndex = 17;
            this.guideLabel.Text = "Put the anchor marks on the corners of the platten";
            // 
            // cancelBtn
            // 
            this.cancelBtn.Location = new System.Drawing.Point(1171, 67);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(186, 35);
            this.cancelBtn.TabIndex = 18;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // uiGroup
            // 
            this.uiGroup.Controls.Add(this.videoBtn);
            this.uiGroup.Controls.Add(this.resetBtn);
            this.uiGroup.Controls.Add(this.accuracyCombo);
            this.uiGroup.Controls.Add(this.applyBtn);
            this.uiGroup.Controls.Add(this.guideLabel);
            this.uiGroup.Controls.Add(this.cancelBtn);
            this.uiGroup.Controls.Add(this.photoBtn);
            this.uiGroup.Location = new System.Drawing.Point(12, 12);
            this.uiGroup.Name = "uiGroup";
            this.uiGroup.Padding = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.uiGroup.Size = new System.Drawing.Size(1370, 115);
            this.uiGroup.TabIndex = 19;
            this.uiGroup.TabStop = false;
            // 
            // videoBtn
            // 
            this.videoBtn.Location = new System.Drawing.Point(206, 26);
            this.videoBtn.Name = "videoBtn";
            this.videoBtn.Size = new System.Drawing.Size(190, 35);
            this.videoBtn.TabIndex = 20;
            this.videoBtn.Text = "Camera Position";
            this.videoBtn.UseVisualStyleBackColor = true;
            this.videoBtn.Click += new System.EventHandler(this.videoBtn_Click);
            // 
            // resetBtn
            // 
            this.resetBtn.Location = new System.Drawing.Point(206, 67);
            this.resetBtn.Name = "resetBtn";
            this.resetBtn.Size = new System.Drawing.Size(190, 35);
            this.resetBtn.TabIndex = 23;
            this.resetBtn.Text = "Reset";
            this.resetBtn.UseVisualStyleBackColor = true;
            this.resetBtn.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // accuracyCombo
            // 
            this.accuracyCombo.FormattingEnabled = true;
            this.accuracyCombo.Location = new System.Drawing.Point(10, 71);
            this.accuracyCombo.Name = "accuracyCombo";
            this.accuracyCombo.Size = new System.Drawing.Size(190, 28);
            this.accuracyCombo.TabIndex = 22;
            this.accuracyCombo.SelectedIndexChanged += new System.EventHandler(this.accuracyCombo_SelectedIndexChanged);
            // 
            // applyBtn
            // 
            this.applyBtn.Location = new System.Drawing.Point(1171, 26);
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.Size = new System.Drawing.Size(186, 35);
            this.applyBtn.TabIndex = 19;
            this.applyBtn.Text = "Apply";
            this.applyBtn.UseVisualStyleBackColor = true;
            this.applyBtn.Click += new System.EventHandler(this.applyBtn_Click);
            // 
            // AlignmentCamera
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1394, 768);
            this.Controls.Add(this.uiGroup);
            this.Name = "AlignmentCamera";
            this.Text = " ";
            this.uiGroup.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
