namespace EvdeVik
{
    partial class CameraSelect
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cameraPreview = new System.Windows.Forms.GroupBox();
            this.cameraCmb = new System.Windows.Forms.ComboBox();
            this.cameraLbl = new System.Windows.Forms.Label();
            this.nameLbl = new System.Windows.Forms.Label();
            this.nameTxt = new System.Windows.Forms.TextBox();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.addBtn = new System.Windows.Forms.Button();
            this.brightnessSlider = new System.Windows.Forms.TrackBar();
            this.contrastSlider = new System.Windows.Forms.TrackBar();
            this.sharpnessSlider = new System.Windows.Forms.TrackBar();
            this.saturationSlider = new System.Windows.Forms.TrackBar();
            this.btnResetSettings = new System.Windows.Forms.Button();
            this.brightnessText = new System.Windows.Forms.Label();
            this.contrastText = new System.Windows.Forms.Label();
            this.sharpnessText = new System.Windows.Forms.Label();
            this.saturationText = new System.Windows.Forms.Label();
            this.groupBottomBtns = new System.Windows.Forms.GroupBox();
            this.groupRightCtrls = new System.Windows.Forms.GroupBox();
            this.focusSlider = new System.Windows.Forms.TrackBar();
            this.autoFocusCb = new System.Windows.Forms.CheckBox();
            this.focusText = new System.Windows.Forms.Label();
            this.controlsTxt = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.brightnessSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.contrastSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sharpnessSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.saturationSlider)).BeginInit();
            this.groupBottomBtns.SuspendLayout();
            this.groupRightCtrls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.focusSlider)).BeginInit();
            this.SuspendLayout();
            // 
            // cameraPreview
            // 
            this.cameraPreview.Location = new System.Drawing.Point(12, 55);
            this.cameraPreview.Name = "cameraPreview";
            this.cameraPreview.Size = new System.Drawing.Size(789, 520);
            this.cameraPreview.TabIndex = 1;
            this.cameraPreview.TabStop = false;
            this.cameraPreview.Text = "Camera Preview";
            this.cameraPreview.Visible = false;
            // 
            // cameraCmb
            // 
            this.cameraCmb.BackColor = System.Drawing.SystemColors.Window;
            this.cameraCmb.FormattingEnabled = true;
            this.cameraCmb.Location = new System.Drawing.Point(146, 13);
            this.cameraCmb.Name = "cameraCmb";
            this.cameraCmb.Size = new System.Drawing.Size(276, 28);
            this.cameraCmb.TabIndex = 0;
            this.cameraCmb.SelectedIndexChanged += new System.EventHandler(this.cameraCmb_SelectedIndexChanged);
            // 
            // cameraLbl
            // 
            this.cameraLbl.AutoSize = true;
            this.cameraLbl.Location = new System.Drawing.Point(8, 16);
            this.cameraLbl.Name = "cameraLbl";
            this.cameraLbl.Size = new System.Drawing.Size(65, 20);
            this.cameraLbl.TabIndex = 2;
            this.cameraLbl.Text = "Camera";
            this.cameraLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nameLbl
            // 
            this.nameLbl.AutoSize = true;
            this.nameLbl.Location = new System.Drawing.Point(428, 16);
            this.nameLbl.Name = "nameLbl";
            this.nameLbl.Size = new System.Drawing.Size(51, 20);
            this.nameLbl.TabIndex = 3;
            this.nameLbl.Text = "Name";
            this.nameLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nameTxt
            // 
            this.nameTxt.Location = new System.Drawing.Point(536, 13);
            this.nameTxt.Name = "nameTxt";
            this.nameTxt.Size = new System.Drawing.Size(265, 26);
            this.nameTxt.TabIndex = 4;
            // 
            // cancelBtn
            // 
            this.cancelBtn.Location = new System.Drawing.Point(6, 58);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(1153, 36);
            this.cancelBtn.TabIndex = 5;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // addBtn
            // 
            this.addBtn.Location = new System.Drawing.Point(6, 16);
            this.addBtn.Name = "addBtn";
            this.addBtn.Size = new System.Drawing.Size(1153, 36);
            this.addBtn.TabIndex = 6;
            this.addBtn.Text = "Add Camera";
            this.addBtn.UseVisualStyleBackColor = true;
            this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
            // 
            // brightnessSlider
            // 
            this.brightnessSlider.LargeChange = 15;
            this.brightnessSlider.Location = new System.Drawing.Point(6, 66);
            this.brightnessSlider.Maximum = 255;
            this.brightnessSlider.Name = "brightnessSlider";
            this.brightnessSlider.Size = new System.Drawing.Size(358, 69);
            this.brightnessSlider.TabIndex = 7;
            this.brightnessSlider.TickFrequency = 10;
            this.brightnessSlider.Scroll += new System.EventHandler(this.brightnessSlider_Scroll);
            // 
            // contrastSlider
            // 
            this.contrastSlider.LargeChange = 15;
            this.contrastSlider.Location = new System.Drawing.Point(6, 161);
            this.contrastSlider.Maximum = 255;
            this.contrastSlider.Name = "contrastSlider";
            this.contrastSlider.Size = new System.Drawing.Size(358, 69);
            this.contrastSlider.TabIndex = 8;
            this.contrastSlider.TickFrequency = 10;
            this.contrastSlider.Scroll += new System.EventHandler(this.contrastSlider_Scroll);
            // 
            // sharpnessSlider
            // 
            this.sharpnessSlider.LargeChange = 15;
            this.sharpnessSlider.Location = new System.Drawing.Point(6, 351);
            this.sharpnessSlider.Maximum = 255;
            this.sharpnessSlider.Name = "sharpnessSlider";
            this.sharpnessSlider.Size = new System.Drawing.Size(358, 69);
            this.sharpnessSlider.TabIndex = 9;
            this.sharpnessSlider.TickFrequency = 10;
            this.sharpnessSlider.Scroll += new System.EventHandler(this.sharpnessSlider_Scroll);
            // 
            // saturationSlider
            // 
            this.saturationSlider.LargeChange = 15;
            this.saturationSlider.Location = new System.Drawing.Point(6, 256);
            this.saturationSlider.Maximum = 255;
            this.saturationSlider.Name = "saturationSlider";
            this.saturationSlider.Size = new System.Drawing.Size(358, 69);
            this.saturationSlider.TabIndex = 10;
            this.saturationSlider.TickFrequency = 10;
            this.saturationSlider.Scroll += new System.EventHandler(this.saturationSlider_Scroll);
            // 
            // btnResetSettings
            // 
            this.btnResetSettings.BackColor = System.Drawing.SystemColors.ControlLight;
            this.btnResetSettings.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.btnResetSettings.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.btnResetSettings.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.InactiveCaption;
            this.btnResetSettings.Location = new System.Drawing.Point(6, 527);
            this.btnResetSettings.Name = "btnResetSettings";
            this.btnResetSettings.Size = new System.Drawing.Size(358, 30);
            this.btnResetSettings.TabIndex = 11;
            this.btnResetSettings.Text = "Reset";
            this.btnResetSettings.UseVisualStyleBackColor = true;
            this.btnResetSettings.Click += new System.EventHandler(this.btnResetSettings_Click);
            // 
            // brightnessText
            // 
            this.brightnessText.AutoSize = true;
            this.brightnessText.Location = new System.Drawing.Point(6, 43);
            this.brightnessText.Name = "brightnessText";
            this.brightnessText.Size = new System.Drawing.Size(85, 20);
            this.brightnessText.TabIndex = 12;
            this.brightnessText.Text = "Brightness";
            // 
            // contrastText
            // 
            this.contrastText.AutoSize = true;
            this.contrastText.Location = new System.Drawing.Point(6, 138);
            this.contrastText.Name = "contrastText";
            this.contrastText.Size = new System.Drawing.Size(70, 20);
            this.contrastText.TabIndex = 13;
            this.contrastText.Text = "Contrast";
            // 
            // sharpnessText
            // 
            this.sharpnessText.AutoSize = true;
            this.sharpnessText.Location = new System.Drawing.Point(6, 328);
            this.sharpnessText.Name = "sharpnessText";
            this.sharpnessText.Size = new System.Drawing.Size(86, 20);
            this.sharpnessText.TabIndex = 14;
            this.sharpnessText.Text = "Sharpness";
            // 
            // saturationText
            // 
            this.saturationText.AutoSize = true;
            this.saturationText.Location = new System.Drawing.Point(6, 233);
            this.saturationText.Name = "saturationText";
            this.saturationText.Size = new System.Drawing.Size(83, 20);
            this.saturationText.TabIndex = 15;
            this.saturationText.Text = "Saturation";
            // 
            // groupBottomBtns
            // 
            this.groupBottomBtns.Controls.Add(this.addBtn);
            this.groupBottomBtns.Controls.Add(this.cancelBtn);
            this.groupBottomBtns.Location = new System.Drawing.Point(12, 573);
            this.groupBottomBtns.Name = "groupBottomBtns";
            this.groupBottomBtns.Size = new System.Drawing.Size(1165, 100);
            this.groupBottomBtns.TabIndex = 16;
            this.groupBottomBtns.TabStop = false;
            // 
            // groupRightCtrls
            // 
            this.groupRightCtrls.Controls.Add(this.btnResetSettings);
            this.groupRightCtrls.Controls.Add(this.focusSlider);
            this.groupRightCtrls.Controls.Add(this.autoFocusCb);
            this.groupRightCtrls.Controls.Add(this.focusText);
            this.groupRightCtrls.Controls.Add(this.sharpnessSlider);
            this.groupRightCtrls.Controls.Add(this.sharpnessText);
            this.groupRightCtrls.Controls.Add(this.saturationSlider);
            this.groupRightCtrls.Controls.Add(this.saturationText);
            this.groupRightCtrls.Controls.Add(this.contrastSlider);
            this.groupRightCtrls.Controls.Add(this.contrastText);
            this.groupRightCtrls.Controls.Add(this.controlsTxt);
            this.groupRightCtrls.Controls.Add(this.brightnessText);
            this.groupRightCtrls.Controls.Add(this.brightnessSlider);
            this.groupRightCtrls.Location = new System.Drawing.Point(807, 2);
            this.groupRightCtrls.Name = "groupRightCtrls";
            this.groupRightCtrls.Size = new System.Drawing.Size(370, 573);
            this.groupRightCtrls.TabIndex = 17;
            this.groupRightCtrls.TabStop = false;
            // 
            // focusSlider
            // 
            this.focusSlider.LargeChange = 15;
            this.focusSlider.Location = new System.Drawing.Point(6, 446);
            this.focusSlider.Maximum = 255;
            this.focusSlider.Name = "focusSlider";
            this.focusSlider.Size = new System.Drawing.Size(358, 69);
            this.focusSlider.TabIndex = 17;
            this.focusSlider.TickFrequency = 10;
            this.focusSlider.Scroll += new System.EventHandler(this.focusSlider_Scroll);
            // 
            // autoFocusCb
            // 
            this.autoFocusCb.AutoSize = true;
            this.autoFocusCb.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.autoFocusCb.Location = new System.Drawing.Point(247, 422);
            this.autoFocusCb.Name = "autoFocusCb";
            this.autoFocusCb.Size = new System.Drawing.Size(117, 24);
            this.autoFocusCb.TabIndex = 19;
            this.autoFocusCb.Text = "Auto Focus";
            this.autoFocusCb.UseVisualStyleBackColor = true;
            this.autoFocusCb.CheckedChanged += new System.EventHandler(this.autoFocusCb_CheckedChanged);
            // 
            // focusText
            // 
            this.focusText.AutoSize = true;
            this.focusText.Location = new System.Drawing.Point(6, 423);
            this.focusText.Name = "focusText";
            this.focusText.Size = new System.Drawing.Size(53, 20);
            this.focusText.TabIndex = 18;
            this.focusText.Text = "Focus";
            // 
            // controlsTxt
            // 
            this.controlsTxt.AutoSize = true;
            this.controlsTxt.Location = new System.Drawing.Point(10, 17);
            this.controlsTxt.MaximumSize = new System.Drawing.Size(358, 0);
            this.controlsTxt.Name = "controlsTxt";
            this.controlsTxt.Size = new System.Drawing.Size(97, 20);
            this.controlsTxt.TabIndex = 16;
            this.controlsTxt.Text = "Edit controls";
            // 
            // CameraSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1186, 685);
            this.Controls.Add(this.groupRightCtrls);
            this.Controls.Add(this.groupBottomBtns);
            this.Controls.Add(this.nameTxt);
            this.Controls.Add(this.nameLbl);
            this.Controls.Add(this.cameraLbl);
            this.Controls.Add(this.cameraCmb);
            this.Controls.Add(this.cameraPreview);
            this.Name = "CameraSelect";
            this.Text = "Add Camera";
            ((System.ComponentModel.ISupportInitialize)(this.brightnessSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contrastSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sharpnessSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.saturationSlider)).EndInit();
            this.groupBottomBtns.ResumeLayout(false);
            this.groupRightCtrls.ResumeLayout(false);
            this.groupRightCtrls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.focusSlider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox cameraPreview;
        private System.Windows.Forms.ComboBox cameraCmb;
        private System.Windows.Forms.Label cameraLbl;
        private System.Windows.Forms.Label nameLbl;
        private System.Windows.Forms.TextBox nameTxt;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.Button addBtn;
        private System.Windows.Forms.TrackBar brightnessSlider;
        private System.Windows.Forms.TrackBar contrastSlider;
        private System.Windows.Forms.TrackBar sharpnessSlider;
        private System.Windows.Forms.TrackBar saturationSlider;
        private System.Windows.Forms.Button btnResetSettings;
        private System.Windows.Forms.Label brightnessText;
        private System.Windows.Forms.Label contrastText;
        private System.Windows.Forms.Label sharpnessText;
        private System.Windows.Forms.Label saturationText;
        private System.Windows.Forms.GroupBox groupBottomBtns;
        private System.Windows.Forms.GroupBox groupRightCtrls;
        private System.Windows.Forms.Label controlsTxt;
        private System.Windows.Forms.Label focusText;
        private System.Windows.Forms.TrackBar focusSlider;
        private System.Windows.Forms.CheckBox autoFocusCb;
    }
}
