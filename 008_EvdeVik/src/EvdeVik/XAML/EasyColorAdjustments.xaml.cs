/*
 * A dialog that edits layer and color-adjustment settings passed in as two XML strings, each
 * loaded into its own data object that the window's controls work on. The combo box lists are
 * built before InitializeComponent, so they already exist when the controls are created. After
 * that, the Initialized handler hides the layer panels when layer support is off, or selects the
 * top layer, and sets the correction-mode controls. The layer-change handler shows or hides panels
 * from the chosen layer's flags and white usage. The radio-button properties switch the correction
 * type and reset the merge value. On OK both objects are written back to XML in the two output
 * strings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using EvdeVik.Data;
using EvdeVik.Utilities;

namespace EvdeVik.XAML
{
	/// <summary>
	/// Interaction logic for EasyColorAdjustments.xaml
	/// </summary>
	public partial class EasyColorAdjustments : Window
	{
		//Properties
		public ColorAdjustData colorAdjustData { get; set; }
		public LayerData layerData { get; set; }
		/// <summary>
		/// Each list pairs a stored integer value with display text, filled once by
		/// InitializedComboBoxChoices.
		/// </summary>
		public ObservableCollection<CmbChoice> alphaCmbChoices { get; set; }
		public ObservableCollection<CmbChoice> clearCmbChoices { get; set; }
		public ObservableCollection<CmbChoice> underbaseChokeChoices { get; set; }
		public ObservableCollection<CmbChoice> underbaseStrengthChoices { get; set; }
		public ObservableCollection<CmbChoice> highlightCmbChoices { get; set; }
		/// <summary>
		/// Set from the constructor argument; the handlers read it to decide whether the holes
		/// panel is ever shown.
		/// </summary>
		public bool m_bShowHolesUI;
		public HolesPreviewPopup popupPreview;
		
		//outputs
		public string sOutColorAdjustData = "";
		/// <summary>
		/// Both stay empty unless OK is pressed, so the caller should read them only after a true
		/// dialog result.
		/// </summary>
		public string sOutLayerData = "";
		
		
		/// <summary>
		/// The data objects are loaded and the choice lists built before InitializeComponent,
		/// because the control setup that follows reads them.
		/// </summary>
		public EasyColorAdjustments(string sInLayerData, string sInColorAdjustData, bool bShowHolesUI)
		{
			layerData = new LayerData();
						
			layerData.LoadFromXML(sInLayerData);			
						
			colorAdjustData = new ColorAdjustData();
			colorAdjustData.LoadFromXML(sInColorAdjustData);

			m_bShowHolesUI = bShowHolesUI;

			InitializedComboBoxChoices();
			InitializeComponent();
			gammaEditBox.ShowSpinButtons = false;
		}

		/// <summary>
		/// Runs once the XAML has been loaded, so every named panel exists here and can be shown,
		/// hidden or disabled.
		/// </summary>
		private void ecaWnd_Initialized(object sender, EventArgs e)
		{			
			if (!layerData.Enabled)
			{
				// if layerData is empty, then we don't have any layer or profile support.
				// the image will be flattened to one solid type, but we can use as a 
				// plug-in for Color Adjustments and Contone.
				layerPanel.Visibility = Visibility.Collapsed;
				maxInkPanel.Visibility = Visibility.Collapsed;
				holesUIPanel.Visibility = Visibility.Collapsed;
			}
			else
			{
				// select the top layer				
				Layer TopLayer = layerData.lstLayers.ElementAt(layerData.lstLayers.Count - 1);
				// The last list element is treated as the top layer, so an enabled LayerData is
				// expected to hold at least one layer.
				this.cmbLayers.SelectedItem = TopLayer;

				if (m_bShowHolesUI)
				{
					// The hole controls follow the top layer's ink-removal flag, and the alpha
					// ones also need useAlpha == 1. For example, ink removal on with useAlpha 0
					// enables the dot-size controls but leaves the alpha-gamma controls disabled.
					dotSizePanel.IsEnabled = TopLayer.bInkRemovalEnabled;
					sizeLabelPanel.IsEnabled = TopLayer.bInkRemovalEnabled;
					gammaAlphaPanel.IsEnabled = TopLayer.bInkRemovalEnabled;
					alphaGammaPanel.IsEnabled = TopLayer.bInkRemovalEnabled && TopLayer.useAlpha == 1;

					alphaLabelPanel.IsEnabled = TopLayer.bInkRemovalEnabled && TopLayer.useAlpha == 1;
					alphaSecondLabelPanel.IsEnabled = TopLayer.bInkRemovalEnabled && TopLayer.useAlpha == 1;
				}
				else
				{
					holesUIPanel.Visibility = Visibility.Collapsed;
				}
			}

			// Graphic mode forces the merge value to 0 and locks the merge controls.
			// UpdateMergeCtrls is needed because the value is changed in code rather than through
			// the controls.
			if (colorAdjustData.CorrectionType == (int)CORRECTION_TYPE.CORR_GRAPHIC)
			{
				this.mergeControls.IsEnabled = false;
				this.colorAdjustData.MergeSlider = 0;
				UpdateMergeCtrls();
				this.chromaControls.IsEnabled = true;
				this.iccLabels.Visibility = Visibility.Hidden;
			}
			else if (colorAdjustData.CorrectionType == (int)CORRECTION_TYPE.CORR_ICC)
			{
				// ICC mode hides the merge and chroma controls. Photo mode takes neither branch
				// and keeps the controls as the XAML sets them.
				this.mergeControls.Visibility = Visibility.Hidden;
				this.chromaControls.Visibility = Visibility.Hidden;
				this.iccLabels.Visibility = Visibility.Hidden;
			}
		}

		// handles changing the properties panel based on chosen layer
		public void OnLayerChange(object sender, SelectionChangedEventArgs e)
		{
            // The selection can change while the XAML is still loading, before cmbLayers is
            // assigned; this check skips that early call.
            if (cmbLayers != null)
            {
                Layer lyr = (cmbLayers.SelectedItem as Layer);

                // Color controls are shown only for CMYK layers, and the alpha panel only when the
                // layer has alpha enabled.
                if (lyr.bCMYK)
                {
                    colorPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    colorPanel.Visibility = Visibility.Collapsed;
                }

                if (lyr.alphaEnabled == false)
                {
                    alphaPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    alphaPanel.Visibility = Visibility.Visible;
                }


                // Handle white usage
                switch ((EvdeVik.Data.Layer.WHITE_USAGE)lyr.whiteUsage)
                {
                    // whiteUsage is stored as an int and cast to the enum. Underbase shows the
                    // choke and strength controls inside the underbase panel and hides the
                    // highlight ones.
                    case EvdeVik.Data.Layer.WHITE_USAGE.WU_UNDERBASE:
                        underbasePanel.Visibility = Visibility.Visible;
                        underbaseLabel.Visibility = Visibility.Visible;
                        underbaseChoke.Visibility = Visibility.Visible;
                        underbaseStrength.Visibility = Visibility.Visible;
                        highlightLabel.Visibility = Visibility.Collapsed;
                        highlightMaxInk.Visibility = Visibility.Collapsed;
                        highlightPanel.Visibility = Visibility.Collapsed;
                        underbaseCoveragePanel.Visibility = Visibility.Collapsed;
                        break;
                    // Highlight shows only the highlight panel. The underbase child controls keep
                    // their last visibility, but their panel is collapsed.
                    case EvdeVik.Data.Layer.WHITE_USAGE.WU_HIGHLIGHT:
                        underbasePanel.Visibility = Visibility.Collapsed;
                        highlightPanel.Visibility = Visibility.Visible;
                        underbaseCoveragePanel.Visibility = Visibility.Collapsed;
                        break;
                    case EvdeVik.Data.Layer.WHITE_USAGE.WU_UNDERBASE_COVERAGE:
                        highlightPanel.Visibility = Visibility.Collapsed;
                        underbasePanel.Visibility = Visibility.Collapsed;
                        underbaseCoveragePanel.Visibility = Visibility.Visible;
                        break;
                    // Underbase plus highlight uses the underbase panel with both its underbase
                    // and highlight controls visible, rather than the separate highlight panel.
                    case EvdeVik.Data.Layer.WHITE_USAGE.WU_UNDERBASE_HIGHLIGHT:
                        highlightPanel.Visibility = Visibility.Collapsed;
                        underbasePanel.Visibility = Visibility.Visible;
                        underbaseLabel.Visibility = Visibility.Visible;
                        underbaseChoke.Visibility = Visibility.Visible;
                        underbaseStrength.Visibility = Visibility.Visible;
                        highlightLabel.Visibility = Visibility.Visible;
                        highlightMaxInk.Visibility = Visibility.Visible;
                        underbaseCoveragePanel.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        // For any other usage value, a layer that has white still gets the
                        // underbase panel, but with all its choke, strength and highlight controls
                        // collapsed.
                        if (lyr.bHasWhite)
                        {
                            underbasePanel.Visibility = Visibility.Visible;
                            underbaseLabel.Visibility = Visibility.Collapsed;
                            underbaseChoke.Visibility = Visibility.Collapsed;
                            underbaseStrength.Visibility = Visibility.Collapsed;
                            highlightLabel.Visibility = Visibility.Collapsed;
                            highlightMaxInk.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            underbasePanel.Visibility = Visibility.Collapsed;
                        }
                        highlightPanel.Visibility = Visibility.Collapsed;
                        underbaseCoveragePanel.Visibility = Visibility.Collapsed;
                        break;
                }

                // handle clear
                if (lyr.clearEnabled == false)
                {
                    clearPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    clearPanel.Visibility = Visibility.Visible;
                }



                // Reapplied on each layer change, since the branches above do not touch the holes
                // panel.
                if (m_bShowHolesUI)
                {
                    holesUIPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    holesUIPanel.Visibility = Visibility.Collapsed;
                }
            }
        }

		// Event Handlers

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// Cancel button was pressed
			DialogResult = false;
			// The output strings are left empty on cancel.
			this.Close();
		}

		/// <summary>
		/// Both objects are serialized before DialogResult is set, so the outputs are filled by the
		/// time ShowDialog returns true.
		/// </summary>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// OK button was pressed
			colorAdjustData.WriteToXML(ref sOutColorAdjustData);
			layerData.WriteToXML(ref sOutLayerData);			
			DialogResult = true;					
			this.Close();
		}

		/// <summary>
		/// The chosen preview image depends on useAlpha, so the preview is rebuilt after the alpha
		/// controls are enabled or disabled.
		/// </summary>
		private void OnUseAlpha(object sender, RoutedEventArgs e)
		{
			CheckBox cb = (sender as CheckBox);

			alphaGammaPanel.IsEnabled = cb.IsChecked.Value;
			alphaLabelPanel.IsEnabled = cb.IsChecked.Value;
			alphaSecondLabelPanel.IsEnabled = cb.IsChecked.Value;

			HolePreviewUpdate();
		}

		/// <summary>
		/// Repeats the enable rules used in the Initialized handler, but for the currently selected
		/// layer and the new checkbox state.
		/// </summary>
		private void OninkRemovalEnable(object sender, RoutedEventArgs e)
		{
			CheckBox cb = (sender as CheckBox);

			dotSizePanel.IsEnabled = cb.IsChecked.Value;
			sizeLabelPanel.IsEnabled = cb.IsChecked.Value;
			gammaAlphaPanel.IsEnabled = cb.IsChecked.Value;

			Layer lyr = (cmbLayers.SelectedItem as Layer);
			alphaGammaPanel.IsEnabled = cb.IsChecked.Value && lyr.useAlpha == 1;
			
			alphaLabelPanel.IsEnabled = cb.IsChecked.Value && lyr.useAlpha == 1;
			alphaSecondLabelPanel.IsEnabled = cb.IsChecked.Value && lyr.useAlpha == 1;

			// Hidden rather than Collapsed, so the preview keeps its layout space while ink
			// removal is off.
			holesPreview.Visibility = cb.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
		}
	

		// Control Events
		
		public bool ValueAsICCSetting
		{
			// The three radio-button properties each map to one CorrectionType value. Their
			// getters tell WPF which button to check, and their setters switch the mode and the
			// related controls.
			get { return colorAdjustData.CorrectionType == (int)CORRECTION_TYPE.CORR_ICC; }
			set 
			{
				// Checking one radio button makes WPF uncheck the others, whose bindings then call
				// their setters with false; acting only when the value is true stops
				// those calls from changing the mode.
				if (value)
				{
					colorAdjustData.CorrectionType = (int)CORRECTION_TYPE.CORR_ICC;
					this.iccLabels.Visibility = Visibility.Hidden;
					this.mergeControls.Visibility = Visibility.Hidden;
					this.chromaControls.Visibility = Visibility.Hidden;
				}
			}
		}

		/// <summary>
		/// Photo mode turns the merge controls on and resets the merge value to 100. For example,
		/// switching from Graphics moves it from 0 to 100.
		/// </summary>
		public bool ValueAsPhoto
		{
			get { return colorAdjustData.CorrectionType == (int)CORRECTION_TYPE.CORR_PHOTO; }
			set 
			{
				if (value)
				{
					colorAdjustData.CorrectionType = (int)CORRECTION_TYPE.CORR_PHOTO;
					this.iccLabels.Visibility = Visibility.Visible;					
					this.mergeControls.Visibility = Visibility.Visible;
					this.chromaControls.Visibility = Visibility.Visible;
					this.mergeControls.IsEnabled = true;
					this.colorAdjustData.MergeSlider = 100;
					UpdateMergeCtrls();
					this.chromaControls.IsEnabled = true;
				}
			}
		}

		/// <summary>
		/// Graphics mode applies the same settings as the graphic branch of the Initialized
		/// handler: merge locked at 0 and chroma enabled.
		/// </summary>
		public bool ValueAsGraphics
		{
			get { return colorAdjustData.CorrectionType == (int)CORRECTION_TYPE.CORR_GRAPHIC; }
			set 
			{
				if (value)
				{
					colorAdjustData.CorrectionType = (int)CORRECTION_TYPE.CORR_GRAPHIC;
					this.iccLabels.Visibility = Visibility.Hidden;
					this.mergeControls.Visibility = Visibility.Visible;
					this.chromaControls.Visibility = Visibility.Visible;
					this.mergeControls.IsEnabled = false;
					this.colorAdjustData.MergeSlider = 0;
					UpdateMergeCtrls();
					this.chromaControls.IsEnabled = true;
				}
			}
		}

		/// <summary>
		/// Pushes a MergeSlider value set in code to both the slider and the numeric box by making
		/// each binding re-read its source. Both controls must have a binding on their Value
		/// property for this to work.
		/// </summary>
		private void UpdateMergeCtrls()
		{
			BindingExpression beMergeSlider = this.mergeSlider.GetBindingExpression(System.Windows.Controls.Primitives.RangeBase.ValueProperty);
			BindingExpression beNumeric = this.mergeNumbox.GetBindingExpression(EvdeVik.Controls.NumericBox.ValueProperty);
			beMergeSlider.UpdateTarget();
			beNumeric.UpdateTarget();
		}

		private void InitializedComboBoxChoices()
		{
			// The labels are translated once here and appended to the numeric text of selected
			// entries.
			string sNone = Translator.Translate(Properties.Resources.none);
			string sMinimum = Translator.Translate(Properties.Resources.minimum);
			string sMedium = Translator.Translate(Properties.Resources.medium);
			string sMaximum = Translator.Translate(Properties.Resources.maximum);
			string sExreme = Translator.Translate(Properties.Resources.extreme);
			string sWeak = Translator.Translate(Properties.Resources.weak);
			string sStrong = Translator.Translate(Properties.Resources.strong);
			string sWhiteUnder = Translator.Translate(Properties.Resources.white_under_black);
			string sManualCurve = Translator.Translate(Properties.Resources.manual_curve);

			// Alpha cmb boxes
			alphaCmbChoices = new ObservableCollection<CmbChoice>();

			// This gives 41 entries from -20 to 20. The label is chosen by absolute value, so -3
			// and 3 both read as medium.
			for (int i = -20; i <= 20; ++i)
			{
				CmbChoice cc = new CmbChoice();
				cc.value = i;
				cc.sDisplay = i.ToString();

				switch (Math.Abs(i))
				{
					case 0:
						cc.sDisplay += " " + sNone;
						break;
					case 2:
						cc.sDisplay += " " + sMinimum;
						break;
					case 3:
						cc.sDisplay += " " + sMedium;
						break;
					case 5:
						cc.sDisplay += " " + sMaximum;
						break;
					case 10:
						cc.sDisplay += " " + sExreme;
						break;
				}

				alphaCmbChoices.Add(cc);
			}

			clearCmbChoices = new ObservableCollection<CmbChoice>();
			// This gives 721 entries from 0 to 720, labelled only at 0, 2, 3, 5 and 10.
			for (int i = 0; i <= 720; ++i)
			{
				CmbChoice cc = new CmbChoice();
				cc.value = i;
				cc.sDisplay = i.ToString();

				switch (i)
				{
					case 0:
						cc.sDisplay += " " + sNone;
						break;
					case 2:
						cc.sDisplay += " " + sMinimum;
						break;
					case 3:
						cc.sDisplay += " " + sMedium;
						break;
					case 5:
						cc.sDisplay += " " + sMaximum;
						break;
					case 10:
						cc.sDisplay += " " + sExreme;
						break;
				}

				clearCmbChoices.Add(cc);
			}

			underbaseChokeChoices = new ObservableCollection<CmbChoice>();
			// This gives 21 entries from 0 to 20, using the same labels as the clear list.
			for (int i = 0; i <= 20; ++i)
			{
				CmbChoice cc = new CmbChoice();
				cc.value = i;
				cc.sDisplay = i.ToString();

				switch (i)
				{
					case 0:
						cc.sDisplay += " " + sNone;
						break;
					case 2:
						cc.sDisplay += " " + sMinimum;
						break;
					case 3:
						cc.sDisplay += " " + sMedium;
						break;
					case 5:
						cc.sDisplay += " " + sMaximum;
						break;
					case 10:
						cc.sDisplay += " " + sExreme;
						break;
				}

				underbaseChokeChoices.Add(cc);
			}

			underbaseStrengthChoices = new ObservableCollection<CmbChoice>();
			// The stored value is one less than the displayed number. For example, i = 19 stores
			// 18 and displays "19 0% " followed by the white-under label. This runs up to i = 29,
			// which stores 28 and shows the strong 100% text.
			for (int i = 1; i <= 30; ++i)
			{
				CmbChoice cc = new CmbChoice();
				cc.value = i-1;
				
				if (i == 29)
				{
					// Case 29 below overwrites this text completely, so the number 29 is never
					// shown.
					cc.sDisplay = sStrong;
				}
				else
				{
					cc.sDisplay = i.ToString();
				}

				switch (i)
				{
					case 9:
						cc.sDisplay += " " + sWeak;
						break;
					case 19:
						cc.sDisplay += " 0% " + sWhiteUnder;
						break;
					case 20:
						cc.sDisplay += " 10% " + sWhiteUnder;
						break;
					case 21:
						cc.sDisplay += " 20% " + sWhiteUnder;
						break;
					case 22:
						cc.sDisplay += " 30% " + sWhiteUnder;
						break;
					case 23:
						cc.sDisplay += " 40% " + sWhiteUnder;
						break;
					case 24:
						cc.sDisplay += " 50% " + sWhiteUnder;
						break;
					case 25:
						cc.sDisplay += " 60% " + sWhiteUnder;
						break;
					case 26:
						cc.sDisplay += " 70% " + sWhiteUnder;
						break;
					case 27:
						cc.sDisplay += " 80% " + sWhiteUnder;
						break;
					case 28:
						cc.sDisplay += " 90% " + sWhiteUnder;
						break;
					case 29:
						cc.sDisplay = sStrong + " 100% " + sWhiteUnder;
						break;
					case 30:
						// The last entry, stored as 29, shows only the manual-curve label with no
						// number.
						cc.sDisplay = sManualCurve;
						break;
				}

				underbaseStrengthChoices.Add(cc);
			}

			highlightCmbChoices = new ObservableCollection<CmbChoice>();
			// This gives 19 entries where the value equals the displayed number, with labels at 9,
			// 14 and 19.
			for (int i = 1; i <= 19; ++i)
			{
				CmbChoice cc = new CmbChoice();
				cc.value = i;
				cc.sDisplay = i.ToString();

				switch (i)
				{
					case 9:
						cc.sDisplay += " " + sWeak;
						break;
					case 14:
						cc.sDisplay += " " + sMedium;
						break;
					case 19:
						cc.sDisplay += " " + sStrong;
						break;
				}

				highlightCmbChoices.Add(cc);
			}
		}

		/// <summary>
		/// Both sliders only trigger a preview rebuild from the selected layer's current values.
		/// </summary>
		private void HoleSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			HolePreviewUpdate();
		}

		private void TransparencyHoleSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			HolePreviewUpdate();
		}

		/// <summary>
		/// Builds the image name in two string.Format passes on "{0}HolesPreview.jpg": the first
		/// inserts the alpha part plus a new "{0}", and the second inserts the threshold part. For
		/// example, useAlpha 1, gamma 1.0 and threshold 100 give "10-{0}HolesPreview.jpg", then
		/// "10-128HolesPreview.jpg".
		/// </summary>
		private void HolePreviewUpdate()
		{
			Layer lyr = (cmbLayers.SelectedItem as Layer);

			if(lyr == null)
			{
				return;
			}

			double ThresholdOffset = lyr.thresholdOffset;
			double GammaAlpha = lyr.gammaAlpha;

			string sLayerName = "{0}HolesPreview.jpg";

			// A zero offset always uses the "00-00" image, whatever the alpha settings are.
			if (ThresholdOffset == 0)
			{
				sLayerName = string.Format(sLayerName, "00-00");
				sLayerName = "/EvdeVik;component/Controls/Images/Holes Preview/" + sLayerName;
				holesPreviewImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(sLayerName, UriKind.Relative));
				holesPreviewImageBig.Source = holesPreviewImage.Source;
				return;
			}
			else
			{
				// Alpha gamma is grouped into five ranges: below 0.5 gives 03, below 0.8 gives 07,
				// below 1.5 gives 10, below 4 gives 20, and anything else gives 80. Without alpha
				// the prefix is 00.
				if (lyr.useAlpha == 1)
				{
					if (GammaAlpha < 0.5)
						sLayerName = string.Format(sLayerName, "03-{0}");
					else if (GammaAlpha < 0.8)
						sLayerName = string.Format(sLayerName, "07-{0}");
					else if (GammaAlpha < 1.5)
						sLayerName = string.Format(sLayerName, "10-{0}");
					else if (GammaAlpha < 4)
						sLayerName = string.Format(sLayerName, "20-{0}");
					else
						sLayerName = string.Format(sLayerName, "80-{0}");
				}
				else
					sLayerName = string.Format(sLayerName, "00-{0}");

				// The threshold offset is grouped into four ranges: below 96 gives 64, below 160
				// gives 128, below 255 gives 192, and 255 or more gives 255. Negative offsets fall
				// into the first range.
				if (ThresholdOffset < 96)
					sLayerName = string.Format(sLayerName, "64");
				else if (ThresholdOffset < 160)
					sLayerName = string.Format(sLayerName, "128");
				else if (ThresholdOffset < 255)
					sLayerName = string.Format(sLayerName, "192");
				else
					sLayerName = string.Format(sLayerName, "255");
			}

			sLayerName = "/EvdeVik;component/Controls/Images/Holes Preview/" + sLayerName;
			// Pack URI to an image compiled into the EvdeVik assembly; both previews share the
			// one bitmap.
			holesPreviewImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(sLayerName, UriKind.Relative));
			holesPreviewImageBig.Source = holesPreviewImage.Source;
		}
	}
}
