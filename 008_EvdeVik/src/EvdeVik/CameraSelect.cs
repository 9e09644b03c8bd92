/*
 * Shows a modal dialog that lists the DirectShow video inputs, previews the chosen one live, lets
 * the user tune brightness, contrast, saturation, sharpness and focus on the device, and reports
 * the outcome as a single string. Run builds the form from a ';'-separated argument string, shows
 * it unless the constructor already aborted, then stops the capture and returns m_sReturnValue:
 * "CANCELED" by default, "ERROR ..." on setup failure, or "ADD;..." from Apply. Frames move from
 * the capture's ImageGrabbed handler to OnPaint through m_image and m_bmpImage, guarded by the
 * static _locker and throttled by volatile flags so only one frame waits to be drawn. Changing the
 * camera only sets m_bCameraChange, and the next paint reopens the device through SetupCamera.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using DirectShowLib;
using System.Globalization;
using NixLibrary;
using EvdeVik.Utilities;

namespace EvdeVik
{
    public partial class CameraSelect : System.Windows.Forms.Form
    {
        /// <summary>
        /// Arguments are indexed by the _DEVICE_PATH.._POSITIONING_MODE constants. Fields 0, 7 and
        /// 8 are always read, and 1 to 6 only when the path is not "NONE", so a shorter string
        /// throws. For example, "NONE;;;;;;;true;false" adds a new camera with auto focus on.
        /// </summary>
        public static string Run(string sArguments)
        {
            CameraSelect caS = new CameraSelect(sArguments.Split(';'));
            // When the constructor hit an error it has already set m_bAbort and an "ERROR ..."
            // return value, so the dialog is never shown.
            if (!caS.m_bAbort) 
                caS.ShowDialog();
            // The capture outlives the closed dialog and is released here, before the return value
            // is read and the form is disposed.
            if (caS.m_capture != null)
            {
                caS.m_capture.Stop();
                caS.m_capture.Dispose();
                caS.m_capture = null;
            }
            string sRetVal = caS.m_sReturnValue;
            caS.Dispose();
            return sRetVal;
        }

        /// <summary>
        /// Static, so it is shared by every instance. It serialises grabbing a frame, drawing and
        /// disposing it, and closing the form.
        /// </summary>
        private static readonly object _locker = new object();
        static Mutex _bitmapMutex;
        /// <summary>
        /// Set when a frame is grabbed and cleared at the end of OnPaint or after a background
        /// erase. While it is set, ProcessFrame ignores new frames, so at most one grabbed frame
        /// waits to be painted.
        /// </summary>
        volatile bool m_bWait;
        /// <summary>
        /// Requests one full repaint including the background. ProcessFrame skips frames until
        /// OnPaint clears it.
        /// </summary>
        volatile bool m_bEraseBackground;
        volatile bool m_bSkipImageDraw;
        /// <summary>
        /// Raised while QueryFrame runs so that overlapping ImageGrabbed calls return at once.
        /// </summary>
        volatile bool m_bSkipCameraCapture;
        /// <summary>
        /// Starts true so that OnPaint and ProcessFrame do nothing until the first SetupCamera
        /// completes.
        /// </summary>
        volatile bool m_bCameraSetup = true;
        volatile Emgu.CV.VideoCapture m_capture;
        DsDevice[] m_capDevices;
        volatile Mat m_image;
        volatile Bitmap m_bmpImage;
        Rectangle m_rcImage;
        Rectangle m_rcPrevImage;
        int m_nCurrentIndex;
        bool m_bCameraChange;
        double m_dFrameWidth;
        double m_dFrameHeight;
        string m_sBrightness = "";
        string m_sContrast = "";
        string m_sSaturation = "";
        string m_sSharpness = "";
        string m_sFocus = "";
        string m_sReturnValue = "CANCELED";
        public volatile bool m_bAbort;
        /// <summary>
        /// Added to the device index when opening VideoCapture. In OpenCV's index encoding this
        /// selects the DirectShow backend, so combo index i opens the same device as
        /// m_capDevices[i].
        /// </summary>
        int DSHOW = 700;
        /// <summary>
        /// The code treats -1 in these defaults as "property not available": the matching slider is
        /// hidden and no value is pushed to the device.
        /// </summary>
        double m_dDefaultBrightness;
        double m_dDefaultContrast;
        double m_dDefaultSaturation;
        double m_dDefaultSharpness;
        double m_dDefaultFocus;
        /// <summary>
        /// Positions of fields in the ';'-split argument array. Apply writes fields 0 to 7 in the
        /// same order after its "ADD;" prefix.
        /// </summary>
        private const int _DEVICE_PATH = 0;
        private const int _NAME = 1;
        private const int _BRIGHTNESS = 2;
        private const int _CONTRAST = 3;
        private const int _SATURATION = 4;
        private const int _SHARPNESS = 5;
        private const int _FOCUS = 6;
        private const int _AUTO_FOCUS = 7;
        private const int _POSITIONING_MODE = 8;
        public string m_sError = "";
        string m_sDevicePath = "";
        bool m_bAutoFocus = true;
        bool m_bPositioningMode;

        /// <summary>
        /// InitializeComponent must run before TranslateUI and the Hide calls because they touch
        /// the controls. TranslateUI must follow the reads of the device path and the positioning
        /// flag because it branches on both.
        /// </summary>
        public CameraSelect(string[] args)
        {
            _bitmapMutex = new Mutex();
            myAbort = new DelegateAbort(Abort);

            InitializeComponent();
            m_sDevicePath = args[_DEVICE_PATH];
            m_bAutoFocus = bool.Parse(args[_AUTO_FOCUS]);
            m_bPositioningMode = bool.Parse(args[_POSITIONING_MODE]);
            TranslateUI();
            // Positioning mode keeps only the preview and the focus controls and freezes the name.
            if (m_bPositioningMode)
            {
                brightnessText.Hide();
                brightnessSlider.Hide();
                contrastText.Hide();
                contrastSlider.Hide();
                saturationText.Hide();
                saturationSlider.Hide();
                sharpnessText.Hide();
                sharpnessSlider.Hide();
                btnResetSettings.Hide();
                nameTxt.Enabled = false;
            }

            // A '.' decimal separator makes "12.5" parse the same under any system culture. Apply
            // formats with the same rule.
            System.Globalization.NumberFormatInfo nFmtInfo = new System.Globalization.NumberFormatInfo();
            nFmtInfo.NumberDecimalSeparator = ".";

            // Combo items are added in device order, so SelectedIndex doubles as the index into
            // m_capDevices in both SetupCamera and Apply.
            m_capDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
            foreach (DsDevice dev in m_capDevices)
            {
                cameraCmb.Items.Add(dev.Name);
            }
            // Check if there is a camera connected
            if (cameraCmb.Items.Count == 0)
            {
                // abort if no camera is detected
                m_bAbort = true;
                m_sReturnValue = String.Format("ERROR {0}", Translator.Translate(Properties.Resources.no_camera_found));
                this.Close();
                return;
            }
            // Editing an existing camera: the slider defaults come from the arguments rather than
            // from the device, and the combo is locked to the stored device path.
            if (m_sDevicePath != "NONE")
            {
                bool bFound = false;
                nameTxt.Text = args[_NAME];
                m_dDefaultBrightness = Double.Parse(args[_BRIGHTNESS], nFmtInfo);
                m_dDefaultContrast = Double.Parse(args[_CONTRAST], nFmtInfo);
                m_dDefaultSaturation = Double.Parse(args[_SATURATION], nFmtInfo);
                m_dDefaultSharpness = Double.Parse(args[_SHARPNESS], nFmtInfo);
                m_dDefaultFocus = Double.Parse(args[_FOCUS], nFmtInfo);
                for (int i = 0; i < m_capDevices.Length; i++)
                {
                    // There is no break, so if two devices share a path the last one is selected.
                    if (m_capDevices[i].DevicePath == m_sDevicePath)
                    {
                        // Setting SelectedIndex raises cameraCmb_SelectedIndexChanged, which
                        // stores m_nCurrentIndex; SetupCamera opens that index below.
                        cameraCmb.SelectedIndex = i;
                        bFound = true;
                    }
                }
                if (!bFound)
                {
                    m_bAbort = true;
                    m_sReturnValue = String.Format("ERROR {0}", Translator.Translate(Properties.Resources.camera_not_found));
                    this.Close();
                    return;
                }
                cameraCmb.Enabled = false;
            }
            else
            {
                // select the first camera by default
                cameraCmb.SelectedIndex = 0;
            }
            // Check for valid selection
            if (cameraCmb.SelectedIndex < 0 || cameraCmb.SelectedIndex >= m_capDevices.Length)
            {
                // Example message shape: "ERROR <invalid index text> -1. <detected text> 2." when
                // nothing is selected and two devices exist.
                m_bAbort = true;
                m_sReturnValue = String.Format("ERROR {0} {1}. {2} {3}.", Translator.Translate(Properties.Resources.invalid_camera_index),
                    cameraCmb.SelectedIndex, Translator.Translate(Properties.Resources.camera_number_detected), m_capDevices.Length);
                this.Close();
                return;
            }
            SetupCamera();
            // SetupCamera sets m_bAbort only when it gets no capture object.
            if (m_bAbort)
            {
                m_bAbort = true;
                m_sReturnValue = String.Format("ERROR {0}", Translator.Translate(Properties.Resources.camera_initialization_failed));
                this.Close();
                return;
            }
            nameTxt.KeyDown += new KeyEventHandler(nameTxt_KeyDown);
            // Runs the layout once so that m_rcImage uses the frame size SetupCamera has just read
            // back.
            OnResize(null);
        }

        public delegate void DelegateAbort();
        public DelegateAbort myAbort;
        /// <summary>
        /// Sets the flag before taking the lock so a frame grab in progress bails out, then closes
        /// only when no grab or draw holds _locker.
        /// </summary>
        public void Abort()
        {
            m_bAbort = true;
            lock (_locker)
                this.Close();
        }

        /// <summary>
        /// Title and button text depend on mode. Positioning mode uses camera_position and next, a
        /// "NONE" path uses add_camera, and any other path uses edit_camera and
        /// save_camera_settings. The m_s* strings become label prefixes such as "Brightness: 128".
        /// </summary>
        public void TranslateUI()
        {
			cameraLbl.Text = Translator.Translate(Properties.Resources.camera);
			nameLbl.Text = Translator.Translate(Properties.Resources.name);
			cancelBtn.Text = Translator.Translate(Properties.Resources._cancel);
			cameraPreview.Text = Translator.Translate(Properties.Resources.camera_preview);
			btnResetSettings.Text = Translator.Translate(Properties.Resources.reset);
			autoFocusCb.Text = Translator.Translate(Properties.Resources.auto_focus);
			m_sBrightness = Translator.Translate(Properties.Resources.brightness);
			m_sContrast = Translator.Translate(Properties.Resources.contrast);
			m_sSaturation = Translator.Translate(Properties.Resources.saturation);
			m_sSharpness = Translator.Translate(Properties.Resources.sharpness);
			m_sFocus = Translator.Translate(Properties.Resources.focus);

			// controlsTxt
			if (!m_bPositioningMode)
            {
                if (m_sDevicePath == "NONE")
                {
                    this.Text = Translator.Translate(Properties.Resources.add_camera);
                }
                else
                {
                    this.Text = Translator.Translate(Properties.Resources.edit_camera);
                }
                controlsTxt.Text = "";
            }
            else
            {
                // camera position mode
                this.Text = Translator.Translate(Properties.Resources.camera_position);
                controlsTxt.Text = Translator.Translate(Properties.Resources.camera_positioning_guide);
            }

            if (m_bPositioningMode)
            {
                addBtn.Text = Translator.Translate(Properties.Resources.next);
            }
            else
            {
                if (m_sDevicePath != "NONE")
                {
                    addBtn.Text = Translator.Translate(Properties.Resources.save_camera_settings);
                }
                else
                {
                    addBtn.Text = Translator.Translate(Properties.Resources.add_camera);
                }
            }
        }

        /// <summary>
        /// Reads the device's current values and needs an open m_capture. A property the code
        /// cannot use comes back as -1 and is hidden later.
        /// </summary>
        public void GetInitialSettings()
        {
            m_dDefaultBrightness = m_capture.GetCaptureProperty(Emgu.CV.CvEnum.CapProp.Brightness);
            m_dDefaultContrast = m_capture.GetCaptureProperty(Emgu.CV.CvEnum.CapProp.Contrast);
            m_dDefaultSaturation = m_capture.GetCaptureProperty(Emgu.CV.CvEnum.CapProp.Saturation);
            m_dDefaultSharpness = m_capture.GetCaptureProperty(Emgu.CV.CvEnum.CapProp.Sharpness);
            m_dDefaultFocus = m_capture.GetCaptureProperty(Emgu.CV.CvEnum.CapProp.Focus);
        }

        /// <summary>
        /// For each available property it sets the slider, the label and the device to the stored
        /// default. For example, 128.0 gives slider 128 and "Brightness: 128". TrackBar.Value
        /// throws outside the designer range of 0 to 255.
        /// </summary>
        public void SetInitialSliderValues()
        {
            if (m_dDefaultBrightness != -1)
            {
                brightnessSlider.Value = (int)m_dDefaultBrightness;
                brightnessText.Text = m_sBrightness + ": " + ((int)m_dDefaultBrightness).ToString();
                m_capture.SetCaptureProperty(CapProp.Brightness, m_dDefaultBrightness);
            }
            if (m_dDefaultContrast != -1)
            {
                contrastSlider.Value = (int)m_dDefaultContrast;
                contrastText.Text = m_sContrast + ": " + ((int)m_dDefaultContrast).ToString();
                m_capture.SetCaptureProperty(CapProp.Contrast, m_dDefaultContrast);
            }
            if (m_dDefaultSaturation != -1)
            {
                saturationSlider.Value = (int)m_dDefaultSaturation;
                saturationText.Text = m_sSaturation + ": " + ((int)m_dDefaultSaturation).ToString();
                m_capture.SetCaptureProperty(CapProp.Saturation, m_dDefaultSaturation);
            }
            if (m_dDefaultSharpness != -1)
            {
                sharpnessSlider.Value = (int)m_dDefaultSharpness;
                sharpnessText.Text = m_sSharpness + ": " + ((int)m_dDefaultSharpness).ToString();
                m_capture.SetCaptureProperty(CapProp.Sharpness, m_dDefaultSharpness);
            }
            if (m_dDefaultFocus != -1)
            {
                focusSlider.Value = (int)m_dDefaultFocus;
                focusText.Text = m_sFocus + ": " + ((int)m_dDefaultFocus).ToString();
                m_capture.SetCaptureProperty(CapProp.Focus, m_dDefaultFocus);
            }
            else
            {
                // Without a focus control, auto focus is forced on, so the disabled slider and the
                // checked box stay consistent.
                m_bAutoFocus = true;
            }
            focusSlider.Enabled = !m_bAutoFocus;
            autoFocusCb.Checked = m_bAutoFocus;
        }

        /// <summary>
        /// Positioning mode hides the four image sliders, but the focus controls depend only on
        /// whether focus is available.
        /// </summary>
        public void ShowHideControls()
        {
            if (m_dDefaultBrightness == -1 || m_bPositioningMode)
            {
                brightnessText.Hide();
                brightnessSlider.Hide();
            }
            else
            {
                brightnessText.Show();
                brightnessSlider.Show();
            }
            if (m_dDefaultContrast == -1 || m_bPositioningMode)
            {
                contrastText.Hide();
                contrastSlider.Hide();
            }
            else
            {
                contrastText.Show();
                contrastSlider.Show();
            }
            if (m_dDefaultSaturation == -1 || m_bPositioningMode)
            {
                saturationText.Hide();
                saturationSlider.Hide();
            }
            else
            {
                saturationText.Show();
                saturationSlider.Show();
            }
            if (m_dDefaultSharpness == -1 || m_bPositioningMode)
            {
                sharpnessText.Hide();
                sharpnessSlider.Hide();
            }
            else
            {
                sharpnessText.Show();
                sharpnessSlider.Show();
            }
            if (m_dDefaultFocus == -1)
            {
                focusText.Hide();
                focusSlider.Hide();
                autoFocusCb.Hide();
            }
            else
            {
                focusText.Show();
                focusSlider.Show();
                autoFocusCb.Show();
            }
        }

        /// <summary>
        /// Writes the stored defaults back to the device, manual focus only, then re-syncs the
        /// sliders and labels, which also re-applies the values.
        /// </summary>
        public void ResetSettings()
        {
            m_capture.SetCaptureProperty(CapProp.Brightness, m_dDefaultBrightness);
            m_capture.SetCaptureProperty(CapProp.Contrast, m_dDefaultContrast);
            m_capture.SetCaptureProperty(CapProp.Saturation, m_dDefaultSaturation);
            m_capture.SetCaptureProperty(CapProp.Sharpness, m_dDefaultSharpness);
            if (!m_bAutoFocus)
            {
                m_capture.SetCaptureProperty(CapProp.Focus, m_dDefaultFocus);
            }
            SetInitialSliderValues();
        }

        /// <summary>
        /// Holds m_bCameraSetup for the whole reopen so that frames and paints are ignored. It
        /// pauses 100 ms before and after releasing the old capture and 500 ms after requesting the
        /// resolution, before reading it back.
        /// </summary>
        public void SetupCamera()
        {
            m_bCameraSetup = true;
            Thread.Sleep(100);
            if (m_capture != null)
            {
                m_capture.Stop();
                m_capture.Dispose();
                m_capture = null;
            }
            Thread.Sleep(100);
            m_capture = new Emgu.CV.VideoCapture(m_nCurrentIndex + DSHOW);
            if (m_capture == null)
            {
                m_bAbort = true;
                return;
            }
            // If the camera is to be added for the first time, get the default settings from each control
            // Or get the default values if this is a positioning camera
            if (m_sDevicePath == "NONE" || m_dDefaultBrightness == -1)
            {
                GetInitialSettings();
            }
            // Show/Hide sliders based on the available controls
            ShowHideControls();
            // Set up trackbars
            SetInitialSliderValues();
            // Set up the default camera settings
            m_capture.SetCaptureProperty(CapProp.FrameWidth, 1920);
            m_capture.SetCaptureProperty(CapProp.FrameHeight, 1080);
            if (m_bAutoFocus)
            {
                m_capture.SetCaptureProperty(CapProp.Autofocus, 1);
            }
            Thread.Sleep(500);
            m_dFrameWidth = m_capture.GetCaptureProperty(CapProp.FrameWidth);
            m_dFrameHeight = m_capture.GetCaptureProperty(CapProp.FrameHeight);
            m_rcPrevImage = m_rcImage;
            Rectangle rcGroup = cameraPreview.ClientRectangle;

            // The image area is the preview's client size placed at the preview's position on the
            // form, made 20 px shorter and inset 5 px per side. For example, 789x520 becomes
            // 779x490.
            m_rcImage = cameraPreview.ClientRectangle;
            m_rcImage.Location = cameraPreview.Location;
            m_rcImage.Height -= 20;
            m_rcImage.Inflate(-5, -5);
            // Calculate the center of this rectangle so the picturebox will be aligned in the center
            double dInitialRatio = m_dFrameWidth / m_dFrameHeight;
            double dCurrentRatio = ((double)m_rcImage.Width / (double)m_rcImage.Height);
            if (dInitialRatio > dCurrentRatio)
            {
                // New width is greater than the current width
                m_rcImage.Height = (int)((float)m_rcImage.Width / dInitialRatio);
            }
            else
            {
                // New height is greater than the current height
                m_rcImage.Width = (int)((float)m_rcImage.Height * dInitialRatio);
            }
            // Determine the center of the client rectangle and align the control
            m_rcImage.Offset((rcGroup.Width - m_rcImage.Width) / 2, (rcGroup.Height - m_rcImage.Height) / 2);
            // Each SetupCamera creates a new capture, so the handler is attached once per capture
            // object. m_bCameraSetup is cleared only after Start, so early frames are dropped.
            m_capture.ImageGrabbed += ProcessFrame;
            m_capture.Start();
            m_bCameraSetup = false;
        }

        /// <summary>
        /// Raised by the capture for each grabbed frame. The flags are checked without the lock for
        /// speed, and m_bAbort is checked again inside it because Close may have happened while the
        /// handler waited.
        /// </summary>
        void ProcessFrame(object sender, EventArgs arg)
        {
            if (m_bAbort || m_bCameraSetup || m_bSkipCameraCapture)
                return;
            if (!m_bWait && !m_bEraseBackground && m_capture != null)
            {
                m_bWait = true;
                m_bSkipCameraCapture = true;
                lock (_locker)
                {
                    if (m_bAbort)
                        return;
                    m_image = m_capture.QueryFrame();
                    if (m_bAbort)
                        return;
                    // A failed grab resets both flags so that the next event can try again.
                    if (m_image == null)
                    {
                        m_bWait = false;
                        m_bSkipCameraCapture = false;
                        return;
                    }
                    // The bitmap and Mat stay alive until OnPaint draws them and disposes both
                    // under the same lock. Invalidating only m_rcImage limits the repaint to the
                    // preview.
                    m_bmpImage = m_image.Bitmap;
                    this.Invalidate(m_rcImage);
                }
                m_bSkipCameraCapture = false;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (m_bCameraSetup)
                return;
            // A full erase paints over the whole client area once, then clears m_bWait so that
            // grabbing resumes.
            if (m_bEraseBackground)
            {
                PaintEventArgs arg = new PaintEventArgs(e.Graphics, this.ClientRectangle);
                base.OnPaint(arg);
                m_bEraseBackground = false;
                m_bWait = false;
                return;
            }
            // Draws the frame scaled into m_rcImage, then disposes it so that ProcessFrame can
            // store the next one.
            if (!m_bSkipImageDraw)
            {
                m_bSkipImageDraw = true;
                lock (_locker)
                {
                    if (m_bmpImage != null)
                    {
                        e.Graphics.DrawImage(m_bmpImage, m_rcImage, 0, 0, m_bmpImage.Width, m_bmpImage.Height, GraphicsUnit.Pixel);
                        m_bmpImage.Dispose();
                        m_bmpImage = null;
                        if (m_image != null)
                        {
                            m_image.Dispose();
                            m_image = null;
                        }
                    }
                }
                m_bSkipImageDraw = false;
            }
            // The camera switch runs here on the UI thread. A full erase follows because the image
            // rectangle may have changed size.
            if (m_bCameraChange)
            {
                m_bCameraChange = false;
                SetupCamera();
                // Give the nametxt control focus
                nameTxt.Focus();
                m_bEraseBackground = true;
                this.Invalidate();
            }
            // Clearing m_bWait lets ProcessFrame accept the next frame only after this paint has
            // finished.
            m_bWait = false;
        }

        /// <summary>
        /// The background is painted only on request. A frame invalidation therefore draws the
        /// image over what is already on screen, without clearing the area first.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (m_bEraseBackground)
            {
                PaintEventArgs arg = new PaintEventArgs(e.Graphics, this.ClientRectangle);
                base.OnPaintBackground(arg);
            }
        }

        /// <summary>
        /// First nudges the window 2 px when its horizontal centre sits within 1 px of the screen's
        /// X or Width value. It then lays out controls from the client size: the bottom group 10 px
        /// above the bottom edge, and the right group 10 px from the right and reaching down to the
        /// bottom group.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Rectangle myRect = Screen.FromControl(this).Bounds;
            double dCenter = this.Bounds.X + this.Bounds.Width / 2;
            if (myRect.Width - 1 == dCenter || myRect.X - 1 == dCenter || myRect.Width == dCenter || myRect.X == dCenter)
            {
                this.Location = new Point(this.Location.X - 2, this.Location.Y);
            }
            if (myRect.Width + 1 == dCenter || myRect.X + 1 == dCenter)
            {
                this.Location = new Point(this.Location.X + 2, this.Location.Y);
            }
            // resize the controls
            // Resize groupbox
            Rectangle rect = this.ClientRectangle;
            Point pt = groupBottomBtns.Location;
            pt.Y = (rect.Height - (groupBottomBtns.Height + 10));
            groupBottomBtns.Location = pt;
            groupBottomBtns.Width = rect.Width - 20;

            addBtn.Width = groupBottomBtns.Width - 12;

            cancelBtn.Width = groupBottomBtns.Width - 12;

            pt = groupRightCtrls.Location;
            pt.X = (rect.Width - (groupRightCtrls.Width + 10));
            groupRightCtrls.Location = pt;
            groupRightCtrls.Height = rect.Height - (rect.Height - groupBottomBtns.Location.Y) - pt.Y;
            // Spare height is shared between five gaps. For example, 573 - 5×(20+69) - 30 - 30 =
            // 68, and 68/5 gives 13 px between each slider and the next label.
            double nTextMargin = ((groupRightCtrls.Height - ((brightnessText.Height + brightnessSlider.Height) * 5) - btnResetSettings.Height - 30) / 5.0);
            brightnessText.Location = new Point(brightnessText.Location.X, 20);
            brightnessSlider.Location = new Point(brightnessSlider.Location.X, brightnessText.Bottom);
            contrastText.Location = new Point(contrastText.Location.X, (brightnessSlider.Bottom + (int)nTextMargin));
            contrastSlider.Location = new Point(contrastSlider.Location.X, contrastText.Bottom);
            saturationText.Location = new Point(saturationText.Location.X, (contrastSlider.Bottom + (int)nTextMargin));
            saturationSlider.Location = new Point(saturationSlider.Location.X, saturationText.Bottom);
            sharpnessText.Location = new Point(sharpnessText.Location.X, (saturationSlider.Bottom + (int)nTextMargin));
            sharpnessSlider.Location = new Point(sharpnessSlider.Location.X, sharpnessText.Bottom);
            focusText.Location = new Point(focusText.Location.X, (sharpnessSlider.Bottom + (int)nTextMargin));
            autoFocusCb.Location = new Point(autoFocusCb.Location.X, focusText.Top);
            focusSlider.Location = new Point(focusSlider.Location.X, focusText.Bottom);

            btnResetSettings.Location = new Point(btnResetSettings.Location.X, (groupRightCtrls.Height - btnResetSettings.Height - 10));

            // Resize the picture box
            cameraPreview.Width = pt.X - 10 - cameraPreview.Location.X;
            cameraPreview.Height = groupBottomBtns.Location.Y - cameraPreview.Location.Y;
            // Distribute the remaining space between cameracmb and nameTxt
            int nRemaining = cameraPreview.Width;
            nRemaining -= cameraLbl.Width;
            nRemaining -= nameLbl.Width;
            nRemaining -= (20 + 10);
            cameraCmb.Location = new Point(cameraLbl.Right + 5, cameraCmb.Top);
            cameraCmb.Width = nRemaining / 2;
            nameLbl.Location = new Point(cameraCmb.Right + 20, nameLbl.Top);
            nameTxt.Location = new Point(nameLbl.Right + 5, nameTxt.Top);
            nameTxt.Width = cameraPreview.Right - nameTxt.Left;

            // Maintain the camera ratio while resizing
            Rectangle rcGroup = cameraPreview.ClientRectangle;
            // Same letterbox calculation as SetupCamera, without the 20 px trim and the 5 px
            // inset.
            m_rcImage = cameraPreview.ClientRectangle;
            m_rcImage.Location = cameraPreview.Location;
            double dInitialRatio = m_dFrameWidth / m_dFrameHeight;
            double dCurrentRatio = ((double)m_rcImage.Width / (double)m_rcImage.Height);
            if (dInitialRatio > dCurrentRatio)
            {
                // New width is greater than the current width
                m_rcImage.Height = (int)((float)m_rcImage.Width / dInitialRatio);
            }
            else
            {
                // New height is greater than the current height
                m_rcImage.Width = (int)((float)m_rcImage.Height * dInitialRatio);
            }
            // Determine the center of the client rectangle and align the control
            m_rcImage.Offset((rcGroup.Width - m_rcImage.Width) / 2, (rcGroup.Height - m_rcImage.Height) / 2);

            // A full erase is needed because controls moved and the normal background pass is
            // suppressed.
            m_bEraseBackground = true;
            this.Invalidate();
            groupBottomBtns.Invalidate();
            groupRightCtrls.Invalidate();
            cameraCmb.SelectionLength = 0;
        }

        /// <summary>
        /// Only records the choice. The reopen is deferred to the next OnPaint.
        /// </summary>
        private void cameraCmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_nCurrentIndex = cameraCmb.SelectedIndex;
            m_bCameraChange = true;
        }
        
        /// <summary>
        /// An empty name shows an error and leaves the dialog open. Otherwise the result has the
        /// form
        /// "ADD;&lt;path&gt;;&lt;name&gt;;&lt;b&gt;;&lt;c&gt;;&lt;s&gt;;&lt;sh&gt;;&lt;focus&gt;;&lt;auto&gt;;",
        /// for example "...;Front;128;32;64;2;-1;true;". Focus is -1 when the device has none.
        /// </summary>
        public void Apply()
        {
            if (nameTxt.Text.Length == 0)
            {
                MessageBox.Show(Translator.Translate(Properties.Resources.name_field_empty), 
                    Translator.Translate(Properties.Resources.error), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            // Generate set up string
            NumberFormatInfo nFmtInfo = new NumberFormatInfo();
            nFmtInfo.NumberDecimalSeparator = ".";
            string sString = "ADD;";
            sString += m_capDevices[m_nCurrentIndex].DevicePath + ";";
            sString += String.Format("{0};{1};{2};{3};{4};{5};{6};", nameTxt.Text, Convert.ToString(brightnessSlider.Value, nFmtInfo),
                Convert.ToString(contrastSlider.Value, nFmtInfo), Convert.ToString(saturationSlider.Value, nFmtInfo),
                Convert.ToString(sharpnessSlider.Value, nFmtInfo), Convert.ToString(m_dDefaultFocus != -1 ? focusSlider.Value : -1, nFmtInfo),
                Convert.ToString(autoFocusCb.Checked).ToLower());
            m_sReturnValue = sString;
            // Setting abort before Close stops frame handling. The lock keeps Close from running
            // during a grab or draw.
            m_bAbort = true;
            lock (_locker)
                this.Close();
        }

        private void addBtn_Click(object sender, EventArgs e)
        {
            Apply();
        }

        /// <summary>
        /// Pressing Enter in the name box is the same as clicking the Add button.
        /// </summary>
        private void nameTxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                Apply();
        }

        /// <summary>
        /// Leaves m_sReturnValue as "CANCELED".
        /// </summary>
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            m_bAbort = true;
            lock (_locker)
                this.Close();
        }

        /// <summary>
        /// Slider changes are applied to the device at once, so the preview shows their effect.
        /// </summary>
        private void brightnessSlider_Scroll(object sender, EventArgs e)
        {
            m_capture.SetCaptureProperty(CapProp.Brightness, brightnessSlider.Value);
            brightnessText.Text = m_sBrightness + ": " + brightnessSlider.Value.ToString();
        }

        private void contrastSlider_Scroll(object sender, EventArgs e)
        {
            m_capture.SetCaptureProperty(CapProp.Contrast, contrastSlider.Value);
            contrastText.Text = m_sContrast + ": " + contrastSlider.Value.ToString();
        }

        private void saturationSlider_Scroll(object sender, EventArgs e)
        {
            m_capture.SetCaptureProperty(CapProp.Saturation, saturationSlider.Value);
            saturationText.Text = m_sSaturation + ": " + saturationSlider.Value.ToString();
        }

        private void sharpnessSlider_Scroll(object sender, EventArgs e)
        {
            m_capture.SetCaptureProperty(CapProp.Sharpness, sharpnessSlider.Value);
            sharpnessText.Text = m_sSharpness + ": " + sharpnessSlider.Value.ToString();
        }

        private void focusSlider_Scroll(object sender, EventArgs e)
        {
            // Focus moves are ignored while auto focus is on, since the slider is disabled then.
            if (!m_bAutoFocus)
            {
                m_capture.SetCaptureProperty(CapProp.Focus, focusSlider.Value);
                focusText.Text = m_sFocus + ": " + focusSlider.Value.ToString();
            }
        }

        private void btnResetSettings_Click(object sender, EventArgs e)
        {
            ResetSettings();
        }

        /// <summary>
        /// The flag is updated even without a capture. Turning auto focus off copies the device's
        /// current focus into the slider so that manual control starts from there, and that value
        /// must fit 0 to 255.
        /// </summary>
        private void autoFocusCb_CheckedChanged(object sender, EventArgs e)
        {
            m_bAutoFocus = autoFocusCb.Checked;
            if (m_capture == null)
                return;
            if (m_bAutoFocus)
            {
                m_capture.SetCaptureProperty(CapProp.Autofocus, 1);
                focusSlider.Enabled = false;
            }
            else
            {
                m_capture.SetCaptureProperty(CapProp.Autofocus, 0);
                focusSlider.Value = (int)(m_capture.GetCaptureProperty(CapProp.Focus));
                focusSlider.Enabled = true;
                focusText.Text = m_sFocus + ": " + focusSlider.Value.ToString();
            }
        }
    }
}
