/*
 * A Windows Forms dialog for building a PostScript swatch job. The user picks a layout with one of
 * six radio buttons, spot colours, fixed tints and min/max/increment ranges, and each radio
 * handler enables only the controls that layout reads. On LostFocus the range boxes are clamped to
 * 0–100 and the increment is brought back in line with the spread. The tint boxes are clamped on
 * every text change. OnCreate writes PostScript definitions taken from the controls, then the
 * matching .dat file from the PDF\Resource folder under the startup path, then a trailer for the
 * CMY and CMYK layouts. The output goes to the hot folder when a queue name is set, and otherwise
 * to a file the user picks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using EvdeVik.Properties;
using EvdeVik.Utilities;

namespace EvdeVik.Forms
{
	public class CreateSwatchDialog : Form
	{
		/// <summary>
		/// When true, OnCreate writes the ColorVariation definitions from the two step-size combos
		/// whatever layout is chosen. With the 3xSpot + 1xTint layout it also switches to the
		/// 4-spot snippet and writes no MyTint.
		/// </summary>
		public bool m_bVariable;
		/// <summary>
		/// A non-empty value sends the job to m_szHotFolder instead of a save dialog, and its first
		/// five characters form the output file name.
		/// </summary>
		public string m_szQName = "";
		/// <summary>
		/// Written verbatim after the ColorVariation definitions, and only when m_bVariable is set
		/// and the text is not empty.
		/// </summary>
		public string szColorVariation = "";
		/// <summary>
		/// Used only in the message shown when m_szHotFolder does not exist.
		/// </summary>
		public string m_szQueueName = "";
		/// <summary>
		/// Directory that receives the .ps file when m_szQName is set.
		/// </summary>
		public string m_szHotFolder = "";

		private IContainer components;
		internal RadioButton Cmyk1SpotRadioButton;
		internal RadioButton Cmy1SpotRadioButton;
		internal Label TitleLabel;
		internal Button CreateButton;
		internal TextBox Tint4TextBox;
		internal TextBox Tint3TextBox;
		internal TextBox Tint2TextBox;
		internal TextBox Tint1TextBox;
		internal Label Tint4Label;
		internal Label Tint3Label;
		internal Label Tint2Label;
		internal Label Tint1Label;
		internal Label Spot4Label;
		internal Label Spot3Label;
		internal Label Spot2Label;
		internal Label Spot1Label;
		internal ComboBox Spot4ComboBox;
		internal ComboBox Spot3ComboBox;
		internal ComboBox Spot2ComboBox;
		internal ComboBox Spot1ComboBox;
		internal RadioButton Spot34TintRadioButton;
		internal RadioButton Spot31TintRadioButton;
		internal RadioButton Spot3RadioButton;
		internal RadioButton Spot2RadioButton;
		internal Button DoneButton;
		internal Label StartColorLabel;
		internal ComboBox Spot1StepSizeComboBox;
		internal Label Spot1StepSizeLabel;
		internal Label ColorLabel;
		internal ComboBox Spot2StepSizeComboBox;
		internal Label Spot2StepSizeLabel;
		internal Label MinTintLabel;
		internal Label MaxTintLabel;
		internal Label IncrementLabel;
		internal TextBox Spot1MinTintBox;
		internal TextBox Spot1MaxTintBox;
		internal TextBox Spot1IncrementBox;
		internal TextBox Spot2MinTintBox;
		internal TextBox Spot2MaxTintBox;
		internal TextBox Spot2IncrementBox;
		internal TextBox Spot3MinTintBox;
		internal TextBox Spot3MaxTintBox;
		internal TextBox Spot3IncrementBox;

		public CreateSwatchDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// position window in center of screen.
			CenterToScreen();
		}

		/// <summary>
		/// Spot2RadioButton is checked in InitializeComponent before its CheckedChanged handler is
		/// attached, so that handler never runs at startup. This handler disables the third range
		/// row so the form matches the default 2xSpot layout.
		/// </summary>
		private void OnLoadPage(object sender, EventArgs e)
		{
			//first disable the third spot's tint boxes
			foreach (TextBox tb in spot3tints)
			{
				tb.Enabled = false;
			}
		}

		/// <summary>
		/// Returns StartupPath\Queues\&lt;queue&gt;\AutoLoad\, or null when m_szQName is null or
		/// empty. OnCreate only tests the result for null or empty and never writes to this path.
		/// </summary>
		private string GetAutoHotFolder()
		{
			string concatenatedString = null;

			if (!string.IsNullOrEmpty(m_szQName))
			{
				concatenatedString = System.Windows.Forms.Application.StartupPath;
				concatenatedString += "\\Queues\\";
				concatenatedString += m_szQName;
				concatenatedString += "\\AutoLoad\\";
			}

			return concatenatedString;
		}

		private void EnableTextBoxes(TextBox[] TextBoxArray, bool bEnable)
		{
			foreach (TextBox tb in TextBoxArray)
			{
				tb.Enabled = bEnable;
			}
		}

		/// <summary>
		/// CheckedChanged is raised both when a button gains the check and when it loses it, so
		/// each of these handlers also runs for the button being unchecked. For 2xSpot, only the
		/// first two spots and their range rows are used.
		/// </summary>
		private void OnRadio2xSpotCheckedChanged(object sender, EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.create_1page_swatch);
			Spot2ComboBox.Enabled = true;
			Spot3ComboBox.Enabled = false;
			Spot4ComboBox.Enabled = false;

			TextBox[] tint_group = { Tint1TextBox, Tint2TextBox, Tint3TextBox, Tint4TextBox };
			EnableTextBoxes(tint_group, false);
			EnableTextBoxes(spot1tints, true);
			EnableTextBoxes(spot2tints, true);
			EnableTextBoxes(spot3tints, false);
		}

		/// <summary>
		/// Sets no title directly. UpdateSwatchesLabel rewrites the title only while
		/// Spot3RadioButton is checked, so this handler running for the button that lost the check
		/// leaves the title alone.
		/// </summary>
		private void OnRadio3xSpotCheckedChanged(object sender, EventArgs e)
		{
			Spot2ComboBox.Enabled = true;
			Spot3ComboBox.Enabled = true;
			Spot4ComboBox.Enabled = false;

			TextBox[] tint_group = { Tint1TextBox, Tint2TextBox, Tint3TextBox, Tint4TextBox };
			EnableTextBoxes(tint_group, false);
			EnableTextBoxes(spot1tints, true);
			EnableTextBoxes(spot2tints, true);
			EnableTextBoxes(spot3tints, true);
			UpdateSwatchesLabel();
		}

		/// <summary>
		/// The 3-spot-plus-tint layouts use all four spot combos and no range rows. This one takes
		/// only Tint1.
		/// </summary>
		private void OnRadio3xSpot1TintsCheckedChanged(object sender, EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.create_12page_swatch_tint);
			Spot2ComboBox.Enabled = true;
			Spot3ComboBox.Enabled = true;
			Spot4ComboBox.Enabled = true;

			Tint1TextBox.Enabled = true;
			Tint2TextBox.Enabled = false;
			Tint3TextBox.Enabled = false;
			Tint4TextBox.Enabled = false;
			EnableTextBoxes(spot1tints, false);
			EnableTextBoxes(spot2tints, false);
			EnableTextBoxes(spot3tints, false);
		}

		private void OnRadio3xSpot4TintsCheckedChanged(object sender, EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.create_12page_swatch_4tints);
			Spot2ComboBox.Enabled = true;
			Spot3ComboBox.Enabled = true;
			Spot4ComboBox.Enabled = true;

			TextBox[] tint_group = { Tint1TextBox, Tint2TextBox, Tint3TextBox, Tint4TextBox };
			EnableTextBoxes(tint_group, true);
			EnableTextBoxes(spot1tints, false);
			EnableTextBoxes(spot2tints, false);
			EnableTextBoxes(spot3tints, false);
		}

		/// <summary>
		/// The CMY and CMYK layouts need one spot colour and one tint, and OnCreate reads only
		/// Spot1ComboBox and Tint1TextBox for them.
		/// </summary>
		private void OnRadioCmy1xSpotCheckedChanged(object sender, EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.create_cmy_swatch);
			Spot2ComboBox.Enabled = false;
			Spot3ComboBox.Enabled = false;
			Spot4ComboBox.Enabled = false;

			Tint1TextBox.Enabled = true;
			Tint2TextBox.Enabled = false;
			Tint3TextBox.Enabled = false;
			Tint4TextBox.Enabled = false;
			EnableTextBoxes(spot1tints, false);
			EnableTextBoxes(spot2tints, false);
			EnableTextBoxes(spot3tints, false);
		}

		private void OnRadioCmyk1xSpotCheckedChanged(object sender, EventArgs e)
		{
			TitleLabel.Text = Translator.Translate(Resources.create_cmyk_swatch);
			Spot2ComboBox.Enabled = false;
			Spot3ComboBox.Enabled = false;
			Spot4ComboBox.Enabled = false;

			Tint1TextBox.Enabled = true;
			Tint2TextBox.Enabled = false;
			Tint3TextBox.Enabled = false;
			Tint4TextBox.Enabled = false;
			EnableTextBoxes(spot1tints, false);
			EnableTextBoxes(spot2tints, false);
			EnableTextBoxes(spot3tints, false);
		}

		/// <summary>
		/// Clamps a box to the range; text that does not parse as a number becomes the minimum. A
		/// value equal to a bound is rewritten in its plain form, so "0.0" becomes "0".
		/// </summary>
		private void VerifyTextBoxRange(TextBox TintTextBox, double dMin = 0.0, double dMax = 100.0)
		{
			double dValue;
			if (!double.TryParse(TintTextBox.Text, out dValue))
			{
				TintTextBox.Text = dMin.ToString();
			}
			if (Convert.ToDouble(TintTextBox.Text) <= dMin)
			{
				TintTextBox.Text = dMin.ToString();
			}
			if (Convert.ToDouble(TintTextBox.Text) >= dMax)
			{
				TintTextBox.Text = dMax.ToString();
			}
		}

		/// <summary>
		/// Runs after the sender has been clamped. It reads all three boxes of one row and repairs
		/// them so that min &lt; max and the increment fits the spread. The sender's Name decides
		/// which box gets reset.
		/// </summary>
		private void VerifySpotTints(TextBox TintMin, TextBox TintMax, TextBox TintStep, object sender)
		{
			double dMin = Convert.ToDouble(TintMin.Text);
			double dMax = Convert.ToDouble(TintMax.Text);
			double dStep = Convert.ToDouble(TintStep.Text);

			double spread = dMax - dMin;
			TextBox theBox = sender as TextBox;
			// Example: min 60 and max 40 with the Min box losing focus gives min 0 and spread 40,
			// so the step is 4. The same values with the Max box losing focus give max 100 and
			// spread 40, so the step is also 4. If the Increment box lost focus, the spread stays
			// 10 and the step becomes 1.
			if (dMin >= dMax)
			{
				//capture typing error here and reset
				double lastChanceSpread = 10.0;
				if (theBox.Name.Contains("Min"))
				{
					TintMin.Text = (0).ToString();
					lastChanceSpread = dMax - 0.0;
				}
				else if (theBox.Name.Contains("Max"))
				{
					TintMax.Text = (100).ToString();
					lastChanceSpread = 100.0 - dMin;
				}
				double lastChanceStep = lastChanceSpread / 10;
				if (lastChanceStep < 1)
				{
					lastChanceStep = 1;
				}
				TintStep.Text = lastChanceStep.ToString();
				return;
			}
			// The default step is one tenth of the spread but never below 1. A range of 0..100
			// gives 10, and 20..25 gives 0.5, which is raised to 1.
			double default_step_value = spread / 10;
			if (default_step_value < 1)
			{
				default_step_value = 1;
			}
			//keep a step the user entered as long as it fits the spread
			if (dStep <= 0 || dStep > spread || !theBox.Name.Contains("Increment"))
			{
				TintStep.Text = default_step_value.ToString();
			}
		}

		/// <summary>
		/// dynamically updates output printed count based on first spot3 refresh
		/// </summary>
		private void UpdateSwatchesLabel()
		{
			double dMin = Convert.ToDouble(this.Spot3MinTintBox.Text);
			double dMax = Convert.ToDouble(this.Spot3MaxTintBox.Text);
			double dStep = Convert.ToDouble(this.Spot3IncrementBox.Text);

			// Example: 0..100 with step 10 gives 11 swatches. A step of 30 gives 4.33, which
			// rounds up to 5.
			double swatchCount = (dMax - dMin) / dStep + 1;
			int swatchCountInt = Convert.ToInt32(Math.Ceiling(swatchCount));
			if (this.Spot3RadioButton.Checked)
			{
				string originalLabel = Translator.Translate(Resources.create_12page_swatch);
				// Swaps the "(*v*)12" marker in the translated title for the same marker followed
				// by the computed count. Both pieces go through Translator so they match the
				// translated title.
				string theFixedPieces = Translator.Translate("(*v*)12");
				string thereplacementV = Translator.Translate("(*v*)" + swatchCountInt.ToString());
				TitleLabel.Text= originalLabel.Replace(theFixedPieces,thereplacementV);
			}
		}

		/// <summary>
		/// Wired to LostFocus on the first range row. Clamping comes before VerifySpotTints so that
		/// method parses in-range numbers.
		/// </summary>
		private void OnSpot1TintsChanged(object sender, EventArgs e)
		{
			TextBox theBox = sender as TextBox;
			if (theBox!=null)
			{
				this.VerifyTextBoxRange(theBox);
			}
			this.VerifySpotTints(Spot1MinTintBox, Spot1MaxTintBox, Spot1IncrementBox, sender);
		}

		private void OnSpot2TintsChanged(object sender, EventArgs e)
		{
			TextBox theBox = sender as TextBox;
			if (theBox != null)
			{
				this.VerifyTextBoxRange(theBox);
			}
			this.VerifySpotTints(Spot2MinTintBox, Spot2MaxTintBox, Spot2IncrementBox, sender);
		}

		/// <summary>
		/// Only the third row changes the title's swatch count, so only this handler refreshes it.
		/// </summary>
		private void OnSpot3TintsChanged(object sender, EventArgs e)
		{
			TextBox theBox = sender as TextBox;
			if (theBox != null)
			{
				this.VerifyTextBoxRange(theBox);
			}
			this.VerifySpotTints(Spot3MinTintBox, Spot3MaxTintBox, Spot3IncrementBox, sender);
			this.UpdateSwatchesLabel();
		}

		/// <summary>
		/// Runs on every keystroke. Text that does not parse, such as an empty box or a lone "-",
		/// is left as it is so typing can continue. Setting Text raises TextChanged again, but the
		/// new value is in range, so the second pass changes nothing.
		/// </summary>
		private void OnTint1TextChanged(object sender, EventArgs e)
		{
			decimal dLowLimit = 0;
			decimal dHighLimit = 100;
			double dParsed;
			if (!double.TryParse(Tint1TextBox.Text, out dParsed))
				return;
			if (Convert.ToDouble(Tint1TextBox.Text) < 0)
			{
				Tint1TextBox.Text = dLowLimit.ToString();
			}

			if (Convert.ToDouble(Tint1TextBox.Text) > 100)
			{
				Tint1TextBox.Text = dHighLimit.ToString();
			}
		}

		private void OnTint2TextChanged(object sender, EventArgs e)
		{
			decimal dLowLimit = 0;
			decimal dHighLimit = 100;
			double dParsed;
			if (!double.TryParse(Tint2TextBox.Text, out dParsed))
				return;
			if (Convert.ToDouble(Tint2TextBox.Text) < 0)
			{
				Tint2TextBox.Text = dLowLimit.ToString();
			}

			if (Convert.ToDouble(Tint2TextBox.Text) > 100)
			{
				Tint2TextBox.Text = dHighLimit.ToString();
			}
		}

		private void OnTint3TextChanged(object sender, EventArgs e)
		{
			decimal dLowLimit = 0;
			decimal dHighLimit = 100;
			double dParsed;
			if (!double.TryParse(Tint3TextBox.Text, out dParsed))
				return;
			if (Convert.ToDouble(Tint3TextBox.Text) < 0)
			{
				Tint3TextBox.Text = dLowLimit.ToString();
			}

			if (Convert.ToDouble(Tint3TextBox.Text) > 100)
			{
				Tint3TextBox.Text = dHighLimit.ToString();
			}
		}

		private void OnTint4TextChanged(object sender, EventArgs e)
		{
			decimal dLowLimit = 0;
			decimal dHighLimit = 100;
			double dParsed;
			if (!double.TryParse(Tint4TextBox.Text, out dParsed))
				return;
			if (Convert.ToDouble(Tint4TextBox.Text) < 0)
			{
				Tint4TextBox.Text = dLowLimit.ToString();
			}

			if (Convert.ToDouble(Tint4TextBox.Text) > 100)
			{
				Tint4TextBox.Text = dHighLimit.ToString();
			}
		}

		private void OnDone(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The radio chain sets the swatch name, the description and the snippet path. If no radio
		/// is checked, the snippet path stays empty, fails File.Exists, and the method stops with
		/// the not-found message.
		/// </summary>
		private void OnCreate(object sender, EventArgs e)
		{
			SaveFileDialog SaveFileDialog = new SaveFileDialog { Filter = "ps files (*.ps)|*.ps|All files (*.*)|*.*" };

			// default filter and other settings
			SaveFileDialog.FilterIndex = 1;
			SaveFileDialog.RestoreDirectory = true;
			SaveFileDialog.DefaultExt = ".ps";

			StreamWriter PageOut;
			StreamReader SnippetIn = null;
			string SnippetName = "";

			string ResourceDirectory;
			string szSwatchName = "";
			string szSwatchDescription = "";

			/* set up the Postscript output */
			ResourceDirectory = System.Windows.Forms.Application.StartupPath;
			ResourceDirectory += "\\PDF\\Resource\\";
			if (Spot2RadioButton.Checked == true)
			{
				szSwatchName = "2xSpot Swatch";
				szSwatchDescription = "1 pages of 2xSPOT tints";
				SnippetName = ResourceDirectory + "2xSpotData.dat";
			}
			else if (Spot3RadioButton.Checked == true)
			{
				szSwatchName = "3xSpot Swatch";
				szSwatchDescription = "12 pages of 3xSPOT tints";
				SnippetName = ResourceDirectory + "3xSpotData.dat";
			}
			else if (Spot31TintRadioButton.Checked == true)
			{
				szSwatchName = "3xSpot + 1xTint Swatch";
				szSwatchDescription = "12 pages of 3xSPOT + 1xTint tints";

				// In variable mode the snippet name is added to ResourceDirectory itself, which is
				// then copied into SnippetName.
				if (m_bVariable == true)
				{
					szSwatchName = "4xSpot Swatch";
					szSwatchDescription = "1 page of 4xSpot Swatch - 2 fixed and 2 variation";
					ResourceDirectory += "4Spot Swatch.dat";
				}
				else
				{
					ResourceDirectory += "3xSpot1xTintData.dat";
				}
				SnippetName = ResourceDirectory;
			}
			else if (Spot34TintRadioButton.Checked == true)
			{
				szSwatchName = "3xSpot + 4xTint Swatch";
				szSwatchDescription = "12 pages of 3xSPOT + 4xTint tints";
				SnippetName = ResourceDirectory + "3xSpot4xTintData.dat";
			}
			else if (Cmy1SpotRadioButton.Checked == true)
			{
				szSwatchName = "CMY + One %Spot Swatch";
				szSwatchDescription = "CMY + %Spot";
				SnippetName = ResourceDirectory + "CMY+Spot.dat";
			}
			else if (Cmyk1SpotRadioButton.Checked == true)
			{
				szSwatchName = "CMYK + One %Spot Swatch";
				szSwatchDescription = "CMYK + %Spot";
				SnippetName = ResourceDirectory + "CMYK+Spot.dat";
			}

			// The snippet is opened before any destination is chosen, so a missing resource stops
			// the job before a save dialog or hot-folder file is involved.
			if (File.Exists(SnippetName))
			{
				SnippetIn = File.OpenText(SnippetName);
			}
			else
			{
				MessageBox.Show(this, string.Format(Translator.Translate(Resources.File_could_not_be_found), SnippetName), Translator.Translate(Resources.Failed_to_Create_Swatch));
				return;
			}

			// Only whether m_szQName is set matters here; the job itself goes to m_szHotFolder,
			// not to the AutoLoad path. With no queue name it goes to the file chosen in
			// SaveFileDialog, and cancelling writes nothing.
			if (!string.IsNullOrEmpty(GetAutoHotFolder()) || SaveFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				if (string.IsNullOrEmpty(GetAutoHotFolder()))
				{
					SnippetName = SaveFileDialog.FileName;
				}
				else if (!Directory.Exists(m_szHotFolder))
				{
					MessageBox.Show(this, string.Format(Translator.Translate(Resources.Printer_Queue_could_not_be_found), m_szQueueName), Translator.Translate(Resources.Queue_not_found));
					if (SnippetIn != null)
					{
						SnippetIn.Close();
					}
					return;
				}
				else
				{
					// Example: hot folder D:\hot and queue "PressA" give D:\hot\Press.ps. A queue
					// of "Q1" gives D:\hot\Q1.ps. Any existing file with that name is deleted
					// first.
					SnippetName = m_szHotFolder;
					SnippetName += "\\";
					SnippetName += m_szQName.Substring(0, Math.Min(5, m_szQName.Length));
					SnippetName += ".ps";
					if (File.Exists(SnippetName))
						File.Delete(SnippetName);
				}
				PageOut = File.CreateText(SnippetName);

				// Writes the PostScript header comments, including the title and the chosen
				// description.
				PageOut.WriteLine("%!PS-Adobe-3.0");
				PageOut.WriteLine("%%Title: " + szSwatchName);
				PageOut.WriteLine("%");
				PageOut.WriteLine("% Created 2/6/11 by Alex Sample");
				PageOut.WriteLine("% Last modified 2/6/11 by Alex Sample");
				PageOut.WriteLine("%");
				PageOut.WriteLine("% Brarenix Swatch print");
				PageOut.WriteLine("%");
				PageOut.WriteLine("% PrintNoBlack - Procedure to print " + szSwatchDescription);
				PageOut.WriteLine("%");
				PageOut.WriteLine();
				if (m_bVariable == true)
				{
					PageOut.WriteLine("% Color Variation Enabled");
					PageOut.WriteLine("/ColorVariation1 " + this.Spot1StepSizeComboBox.SelectedItem.ToString() + " def");
					PageOut.WriteLine("/ColorVariation2 " + this.Spot2StepSizeComboBox.SelectedItem.ToString() + " def");
					PageOut.WriteLine();
					if (szColorVariation.Length>0)
					PageOut.WriteLine(szColorVariation);
				}
				// Primary1 and Primary2 are written for every layout, including CMY and CMYK where
				// Spot2ComboBox is disabled.
				PageOut.WriteLine("/Primary1 (" + Spot1ComboBox.Text + ") def");
				PageOut.WriteLine("/Primary2 (" + Spot2ComboBox.Text + ") def");
				if (Spot3RadioButton.Checked == true)
				{
					PageOut.WriteLine("/Primary3 (" + Spot3ComboBox.Text + ") def");
				}
				else if (Spot31TintRadioButton.Checked == true)
				{
					PageOut.WriteLine("/Primary3 (" + Spot3ComboBox.Text + ") def");
					PageOut.WriteLine("/Primary4 (" + Spot4ComboBox.Text + ") def");
					if (m_bVariable == true)
					{
						PageOut.WriteLine();
					}
					else
					{
						// Tints are entered as percent and written as fractions using the
						// invariant culture, so the decimal separator is always a point. For
						// example, "25" is written as 0.25.
						double dTint = Convert.ToDouble(Tint1TextBox.Text) / 100.0;
						PageOut.WriteLine("/MyTint " + dTint.ToString(CultureInfo.InvariantCulture) + " def");
					}
				}
				else if (Spot34TintRadioButton.Checked == true)
				{
					PageOut.WriteLine("/Primary3 (" + Spot3ComboBox.Text + ") def");
					PageOut.WriteLine("/Primary4 (" + Spot4ComboBox.Text + ") def");
					double dTint = Convert.ToDouble(Tint1TextBox.Text) / 100.0;
					PageOut.WriteLine("/MyTint1 " + dTint.ToString(CultureInfo.InvariantCulture) + " def");

					dTint = Convert.ToDouble(Tint2TextBox.Text) / 100.0;
					PageOut.WriteLine("/MyTint2 " + dTint.ToString(CultureInfo.InvariantCulture) + " def");

					dTint = Convert.ToDouble(Tint3TextBox.Text) / 100.0;
					PageOut.WriteLine("/MyTint3 " + dTint.ToString(CultureInfo.InvariantCulture) + " def");

					dTint = Convert.ToDouble(Tint4TextBox.Text) / 100.0;
					PageOut.WriteLine("/MyTint4 " + dTint.ToString(CultureInfo.InvariantCulture) + " def");
				}
				else if ((Cmy1SpotRadioButton.Checked == true) | (Cmyk1SpotRadioButton.Checked == true))
				{
					double dTint = Convert.ToDouble(Tint1TextBox.Text) / 100.0;
					PageOut.WriteLine("/MyTint " + dTint.ToString(CultureInfo.InvariantCulture) + " def");
				}
				// Range values are written in percent, unlike the tints. Mc3* is added only for
				// the 3xSpot layout.
				if ((Spot2RadioButton.Checked == true) || (Spot3RadioButton.Checked == true))
				{
					PageOut.WriteLine("/Mc1start " + Convert.ToDouble(this.Spot1MinTintBox.Text).ToString(CultureInfo.InvariantCulture) + " def");
					PageOut.WriteLine("/Mc1stop " + Convert.ToDouble(this.Spot1MaxTintBox.Text).ToString(CultureInfo.InvariantCulture) + " def");
					PageOut.WriteLine("/Mc1step " + Convert.ToDouble(this.Spot1IncrementBox.Text).ToString(CultureInfo.InvariantCulture) + " def");
					PageOut.WriteLine("/Mc2start " + Convert.ToDouble(this.Spot2MinTintBox.Text).ToString(CultureInfo.InvariantCulture) + " def");
					PageOut.WriteLine("/Mc2stop " + Convert.ToDouble(this.Spot2MaxTintBox.Text).ToString(CultureInfo.InvariantCulture) + " def");
					PageOut.WriteLine("/Mc2step " + Convert.ToDouble(this.Spot2IncrementBox.Text).ToString(CultureInfo.InvariantCulture) + " def");
				}
				if (Spot3RadioButton.Checked == true)
				{
					PageOut.WriteLine("/Mc3start " + Convert.ToDouble(this.Spot3MinTintBox.Text).ToString(CultureInfo.InvariantCulture) + " def");
					PageOut.WriteLine("/Mc3stop " + Convert.ToDouble(this.Spot3MaxTintBox.Text).ToString(CultureInfo.InvariantCulture) + " def");
					PageOut.WriteLine("/Mc3step " + Convert.ToDouble(this.Spot3IncrementBox.Text).ToString(CultureInfo.InvariantCulture) + " def");
				}
				// The snippet is appended after the definitions so that its code comes after the
				// names it may use.
				if (SnippetIn != null)
				{
					PageOut.Write(SnippetIn.ReadToEnd());
				}
				// CMY and CMYK set MyBlack to 0 or 1, call PrintNoBlack, and end with the ASCII
				// end-of-transmission character followed by a newline.
				if (Cmy1SpotRadioButton.Checked == true)
				{
					PageOut.WriteLine("/MyBlack 0 def");
					PageOut.WriteLine("PrintNoBlack");
					PageOut.WriteLine((char)4);
				}
				else if (Cmyk1SpotRadioButton.Checked == true)
				{
					PageOut.WriteLine("/MyBlack 1 def");
					PageOut.WriteLine("PrintNoBlack");
					PageOut.WriteLine((char)4);
				}

				PageOut.Close();
				if (SnippetIn != null)
				{
					SnippetIn.Close();
				}
			}
			else
			{
				// The user cancelled the save dialog: only the snippet reader is closed and no
				// file is written.
				SnippetIn.Close();
			}
		}

		/// <summary>
		/// No-op handlers that remain because InitializeComponent subscribes them.
		/// </summary>
		private void OnComboBoxSpot1SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		private void OnComboBoxSpot2SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		private void OnComboBoxPageSpot3SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		private void OnComboBoxTintSpot4SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds every control. The tint boxes start disabled, and the range boxes react on
		/// LostFocus, not on TextChanged. The spotNtints arrays are assigned near the end, before
		/// the Load handler and the radio handlers can use them.
		/// </summary>
		private void InitializeComponent()
		{
			Cmyk1SpotRadioButton = new RadioButton();
			Cmy1SpotRadioButton = new RadioButton();
			TitleLabel = new Label();
			CreateButton = new Button();
			Tint4TextBox = new TextBox();
			Tint3TextBox = new TextBox();
			Tint2TextBox = new TextBox();
			Tint1TextBox = new TextBox();
			Tint4Label = new Label();
			Tint3Label = new Label();
			Tint2Label = new Label();
			Tint1Label = new Label();
			Spot4Label = new Label();
			Spot3Label = new Label();
			Spot2Label = new Label();
			Spot1Label = new Label();
			Spot4ComboBox = new ComboBox();
			Spot3ComboBox = new ComboBox();
			Spot2ComboBox = new ComboBox();
			Spot1ComboBox = new ComboBox();
			Spot34TintRadioButton = new RadioButton();
			Spot31TintRadioButton = new RadioButton();
			Spot3RadioButton = new RadioButton();
			Spot2RadioButton = new RadioButton();
			DoneButton = new Button();
			StartColorLabel = new Label();
			Spot1StepSizeComboBox = new ComboBox();
			Spot1StepSizeLabel = new Label();
			ColorLabel = new Label();
			Spot2StepSizeComboBox = new ComboBox();
			Spot2StepSizeLabel = new Label();
			MinTintLabel = new Label();
			MaxTintLabel = new Label();
			IncrementLabel = new Label();
			Spot1MinTintBox = new TextBox();
			Spot1MaxTintBox = new TextBox();
			Spot1IncrementBox = new TextBox();
			Spot2MinTintBox = new TextBox();
			Spot2MaxTintBox = new TextBox();
			Spot2IncrementBox = new TextBox();
			Spot3MinTintBox = new TextBox();
			Spot3MaxTintBox = new TextBox();
			Spot3IncrementBox = new TextBox();
			SuspendLayout();
			// 
			// Cmyk1SpotRadioButton
			// 
			Cmyk1SpotRadioButton.AutoSize = true;
			Cmyk1SpotRadioButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Cmyk1SpotRadioButton.Location = new Point(18, 219);
			Cmyk1SpotRadioButton.Name = "Cmyk1SpotRadioButton";
			Cmyk1SpotRadioButton.Size = new Size(129, 20);
			Cmyk1SpotRadioButton.TabIndex = 7;
			Cmyk1SpotRadioButton.Text = Translator.Translate(Resources.cmyk_1spot);
			Cmyk1SpotRadioButton.UseVisualStyleBackColor = true;
			Cmyk1SpotRadioButton.CheckedChanged += OnRadioCmyk1xSpotCheckedChanged;
			// 
			// Cmy1SpotRadioButton
			// 
			Cmy1SpotRadioButton.AutoSize = true;
			Cmy1SpotRadioButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Cmy1SpotRadioButton.Location = new Point(18, 193);
			Cmy1SpotRadioButton.Name = "Cmy1SpotRadioButton";
			Cmy1SpotRadioButton.Size = new Size(118, 20);
			Cmy1SpotRadioButton.TabIndex = 6;
			Cmy1SpotRadioButton.Text = Translator.Translate(Resources.cmy_1spot);
			Cmy1SpotRadioButton.UseVisualStyleBackColor = true;
			Cmy1SpotRadioButton.CheckedChanged += OnRadioCmy1xSpotCheckedChanged;
			// 
			// TitleLabel
			// 
			TitleLabel.AutoSize = true;
			TitleLabel.Location = new Point(15, 10);
			TitleLabel.Name = "TitleLabel";
			TitleLabel.Size = new Size(230, 13);
			TitleLabel.TabIndex = 72;
			TitleLabel.Text = Translator.Translate(Resources.create_1page_swatch);
			// 
			// CreateButton
			// 
			CreateButton.Location = new Point(178, 310);
			CreateButton.Name = "CreateButton";
			CreateButton.Size = new Size(68, 30);
			CreateButton.TabIndex = 20;
			CreateButton.Text = Translator.Translate(Resources.create);
			CreateButton.UseVisualStyleBackColor = true;
			CreateButton.Click += OnCreate;
			// 
			// Tint4TextBox
			// 
			Tint4TextBox.Enabled = false;
			Tint4TextBox.Location = new Point(428, 266);
			Tint4TextBox.Name = "Tint4TextBox";
			Tint4TextBox.Size = new Size(42, 20);
			Tint4TextBox.TabIndex = 19;
			Tint4TextBox.Text = "75";
			Tint4TextBox.TextChanged += OnTint4TextChanged;
			// 
			// Tint3TextBox
			// 
			Tint3TextBox.Enabled = false;
			Tint3TextBox.Location = new Point(329, 265);
			Tint3TextBox.Name = "Tint3TextBox";
			Tint3TextBox.Size = new Size(42, 20);
			Tint3TextBox.TabIndex = 17;
			Tint3TextBox.Text = "50";
			Tint3TextBox.TextChanged += OnTint3TextChanged;
			// 
			// Tint2TextBox
			// 
			Tint2TextBox.Enabled = false;
			Tint2TextBox.Location = new Point(221, 266);
			Tint2TextBox.Name = "Tint2TextBox";
			Tint2TextBox.Size = new Size(42, 20);
			Tint2TextBox.TabIndex = 15;
			Tint2TextBox.Text = "25";
			Tint2TextBox.TextChanged += OnTint2TextChanged;
			// 
			// Tint1TextBox
			// 
			Tint1TextBox.Enabled = false;
			Tint1TextBox.Location = new Point(118, 266);
			Tint1TextBox.Name = "Tint1TextBox";
			Tint1TextBox.Size = new Size(42, 20);
			Tint1TextBox.TabIndex = 13;
			Tint1TextBox.Text = "10";
			Tint1TextBox.TextChanged += OnTint1TextChanged;
			// 
			// Tint4Label
			// 
			Tint4Label.AutoSize = true;
			Tint4Label.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Tint4Label.Location = new Point(382, 266);
			Tint4Label.Name = "Tint4Label";
			Tint4Label.Size = new Size(40, 16);
			Tint4Label.TabIndex = 18;
			Tint4Label.Text = Translator.Translate(Resources.tint4);
			// 
			// Tint3Label
			// 
			Tint3Label.AutoSize = true;
			Tint3Label.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Tint3Label.Location = new Point(283, 266);
			Tint3Label.Name = "Tint3Label";
			Tint3Label.Size = new Size(40, 16);
			Tint3Label.TabIndex = 16;
			Tint3Label.Text = Translator.Translate(Resources.tint3);
			// 
			// Tint2Label
			// 
			Tint2Label.AutoSize = true;
			Tint2Label.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Tint2Label.Location = new Point(175, 266);
			Tint2Label.Name = "Tint2Label";
			Tint2Label.Size = new Size(40, 16);
			Tint2Label.TabIndex = 14;
			Tint2Label.Text = Translator.Translate(Resources.tint2);
			// 
			// Tint1Label
			// 
			Tint1Label.AutoSize = true;
			Tint1Label.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Tint1Label.Location = new Point(72, 266);
			Tint1Label.Name = "Tint1Label";
			Tint1Label.Size = new Size(40, 16);
			Tint1Label.TabIndex = 12;
			Tint1Label.Text = Translator.Translate(Resources.tint1);
			// 
			// Spot4Label
			// 
			Spot4Label.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot4Label.Location = new Point(204, 169);
			Spot4Label.Name = "Spot4Label";
			Spot4Label.Size = new Size(92, 16);
			Spot4Label.TabIndex = 62;
			Spot4Label.Text = Translator.Translate(Resources.tintspot4);
			Spot4Label.TextAlign = ContentAlignment.MiddleRight;
			// 
			// Spot3Label
			// 
			Spot3Label.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot3Label.Location = new Point(204, 143);
			Spot3Label.Name = "Spot3Label";
			Spot3Label.Size = new Size(92, 16);
			Spot3Label.TabIndex = 61;
			Spot3Label.Text = Translator.Translate(Resources.pagespot3);
			Spot3Label.TextAlign = ContentAlignment.MiddleRight;
			// 
			// Spot2Label
			// 
			Spot2Label.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot2Label.Location = new Point(204, 117);
			Spot2Label.Name = "Spot2Label";
			Spot2Label.Size = new Size(92, 16);
			Spot2Label.TabIndex = 60;
			Spot2Label.Text = Translator.Translate(Resources.spot2);
			Spot2Label.TextAlign = ContentAlignment.MiddleRight;
			// 
			// Spot1Label
			// 
			Spot1Label.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot1Label.Location = new Point(204, 91);
			Spot1Label.Name = "Spot1Label";
			Spot1Label.Size = new Size(92, 16);
			Spot1Label.TabIndex = 59;
			Spot1Label.Text = Translator.Translate(Resources.spot1);
			Spot1Label.TextAlign = ContentAlignment.MiddleRight;
			// 
			// Spot4ComboBox
			// 
			Spot4ComboBox.Enabled = false;
			Spot4ComboBox.FormattingEnabled = true;
			Spot4ComboBox.Location = new Point(303, 168);
			Spot4ComboBox.Name = "Spot4ComboBox";
			Spot4ComboBox.Size = new Size(154, 21);
			Spot4ComboBox.TabIndex = 11;
			Spot4ComboBox.SelectedIndexChanged += OnComboBoxTintSpot4SelectedIndexChanged;
			// 
			// Spot3ComboBox
			// 
			Spot3ComboBox.Enabled = false;
			Spot3ComboBox.FormattingEnabled = true;
			Spot3ComboBox.Location = new Point(303, 142);
			Spot3ComboBox.Name = "Spot3ComboBox";
			Spot3ComboBox.Size = new Size(154, 21);
			Spot3ComboBox.TabIndex = 10;
			Spot3ComboBox.SelectedIndexChanged += OnComboBoxPageSpot3SelectedIndexChanged;
			// 
			// Spot2ComboBox
			// 
			Spot2ComboBox.FormattingEnabled = true;
			Spot2ComboBox.Location = new Point(303, 116);
			Spot2ComboBox.Name = "Spot2ComboBox";
			Spot2ComboBox.Size = new Size(154, 21);
			Spot2ComboBox.TabIndex = 9;
			Spot2ComboBox.SelectedIndexChanged += OnComboBoxSpot1SelectedIndexChanged;
			// 
			// Spot1ComboBox
			// 
			Spot1ComboBox.FormattingEnabled = true;
			Spot1ComboBox.Location = new Point(303, 90);
			Spot1ComboBox.Name = "Spot1ComboBox";
			Spot1ComboBox.Size = new Size(154, 21);
			Spot1ComboBox.TabIndex = 8;
			Spot1ComboBox.SelectedIndexChanged += OnComboBoxSpot2SelectedIndexChanged;
			// 
			// Spot34TintRadioButton
			// 
			Spot34TintRadioButton.AutoSize = true;
			Spot34TintRadioButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot34TintRadioButton.Location = new Point(18, 167);
			Spot34TintRadioButton.Name = "Spot34TintRadioButton";
			Spot34TintRadioButton.Size = new Size(116, 20);
			Spot34TintRadioButton.TabIndex = 5;
			Spot34TintRadioButton.Text = Translator.Translate(Resources.spot34);
			Spot34TintRadioButton.UseVisualStyleBackColor = true;
			Spot34TintRadioButton.CheckedChanged += OnRadio3xSpot4TintsCheckedChanged;
			// 
			// Spot31TintRadioButton
			// 
			Spot31TintRadioButton.AutoSize = true;
			Spot31TintRadioButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot31TintRadioButton.Location = new Point(18, 141);
			Spot31TintRadioButton.Name = "Spot31TintRadioButton";
			Spot31TintRadioButton.Size = new Size(116, 20);
			Spot31TintRadioButton.TabIndex = 4;
			Spot31TintRadioButton.Text = Translator.Translate(Resources.spot31);
			Spot31TintRadioButton.UseVisualStyleBackColor = true;
			Spot31TintRadioButton.CheckedChanged += OnRadio3xSpot1TintsCheckedChanged;
			// 
			// Spot3RadioButton
			// 
			Spot3RadioButton.AutoSize = true;
			Spot3RadioButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot3RadioButton.Location = new Point(18, 115);
			Spot3RadioButton.Name = "Spot3RadioButton";
			Spot3RadioButton.Size = new Size(67, 20);
			Spot3RadioButton.TabIndex = 3;
			Spot3RadioButton.Text = Translator.Translate(Resources.spot3);
			Spot3RadioButton.UseVisualStyleBackColor = true;
			Spot3RadioButton.CheckedChanged += OnRadio3xSpotCheckedChanged;
			// 
			// Spot2RadioButton
			// 
			Spot2RadioButton.AutoSize = true;
			Spot2RadioButton.Checked = true;
			Spot2RadioButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot2RadioButton.Location = new Point(18, 89);
			Spot2RadioButton.Name = "Spot2RadioButton";
			Spot2RadioButton.Size = new Size(67, 20);
			Spot2RadioButton.TabIndex = 2;
			Spot2RadioButton.TabStop = true;
			Spot2RadioButton.Text = Translator.Translate(Resources.spot2x);
			Spot2RadioButton.UseVisualStyleBackColor = true;
			Spot2RadioButton.CheckedChanged += OnRadio2xSpotCheckedChanged;
			// 
			// DoneButton
			// 
			DoneButton.Location = new Point(255, 310);
			DoneButton.Name = "DoneButton";
			DoneButton.Size = new Size(68, 30);
			DoneButton.TabIndex = 21;
			DoneButton.Text = Translator.Translate(Resources.done);
			DoneButton.UseVisualStyleBackColor = true;
			DoneButton.Click += OnDone;
			// 
			// StartColorLabel
			// 
			StartColorLabel.AutoSize = true;
			StartColorLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			StartColorLabel.Location = new Point(15, 31);
			StartColorLabel.Name = "StartColorLabel";
			StartColorLabel.Size = new Size(70, 16);
			StartColorLabel.TabIndex = 59;
			StartColorLabel.Text = Translator.Translate(Resources.start_color);
			// 
			// Spot1StepSizeComboBox
			// 
			Spot1StepSizeComboBox.FormattingEnabled = true;
			Spot1StepSizeComboBox.Location = new Point(131, 56);
			Spot1StepSizeComboBox.Name = "Spot1StepSizeComboBox";
			Spot1StepSizeComboBox.Size = new Size(86, 21);
			Spot1StepSizeComboBox.TabIndex = 0;
			// 
			// Spot1StepSizeLabel
			// 
			Spot1StepSizeLabel.AutoSize = true;
			Spot1StepSizeLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot1StepSizeLabel.Location = new Point(15, 58);
			Spot1StepSizeLabel.Name = "Spot1StepSizeLabel";
			Spot1StepSizeLabel.Size = new Size(106, 16);
			Spot1StepSizeLabel.TabIndex = 59;
			Spot1StepSizeLabel.Text = Translator.Translate(Resources.spot_1step);
			// 
			// ColorLabel
			// 
			ColorLabel.AutoSize = true;
			ColorLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			ColorLabel.Location = new Point(96, 31);
			ColorLabel.Name = "ColorLabel";
			ColorLabel.Size = new Size(47, 16);
			ColorLabel.TabIndex = 59;
			ColorLabel.Text = Translator.Translate(Resources.colors);
			// 
			// Spot2StepSizeComboBox
			// 
			Spot2StepSizeComboBox.FormattingEnabled = true;
			Spot2StepSizeComboBox.Location = new Point(371, 56);
			Spot2StepSizeComboBox.Name = "Spot2StepSizeComboBox";
			Spot2StepSizeComboBox.Size = new Size(86, 21);
			Spot2StepSizeComboBox.TabIndex = 1;
			// 
			// Spot2StepSizeLabel
			// 
			Spot2StepSizeLabel.AutoSize = true;
			Spot2StepSizeLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Spot2StepSizeLabel.Location = new Point(259, 58);
			Spot2StepSizeLabel.Name = "Spot2StepSizeLabel";
			Spot2StepSizeLabel.Size = new Size(106, 16);
			Spot2StepSizeLabel.TabIndex = 59;
			Spot2StepSizeLabel.Text = Translator.Translate(Resources.spot_2step);
			// 
			// MinTintLabel
			// 
			MinTintLabel.AutoSize = true;
			MinTintLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MinTintLabel.Location = new Point(470, 63);
			MinTintLabel.Name = "MinTintLabel";
			MinTintLabel.Size = new Size(90, 16);
			MinTintLabel.TabIndex = 0;
			MinTintLabel.Text = Translator.Translate(Resources.min_tint);
			MinTintLabel.TextAlign = ContentAlignment.BottomLeft;
			// 
			// MaxTintLabel
			// 
			MaxTintLabel.AutoSize = true;
			MaxTintLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			MaxTintLabel.Location = new Point(570, 63);
			MaxTintLabel.Name = "MaxTintLabel";
			MaxTintLabel.Size = new Size(90, 16);
			MaxTintLabel.TabIndex = 0;
			MaxTintLabel.Text = Translator.Translate(Resources.max_tint);
			MaxTintLabel.TextAlign = ContentAlignment.BottomLeft;
			// 
			// IncrementLabel
			// 
			IncrementLabel.AutoSize = true;
			IncrementLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
			IncrementLabel.Location = new Point(670, 63);
			IncrementLabel.Name = "IncrementLabel";
			IncrementLabel.Size = new Size(90, 16);
			IncrementLabel.TabIndex = 0;
			IncrementLabel.Text = Translator.Translate(Resources.increment_label);
			IncrementLabel.TextAlign = ContentAlignment.BottomLeft;
			// 
			// Spot1MinTintBox
			// 
			Spot1MinTintBox.Enabled = true;
			Spot1MinTintBox.Location = new Point(473, 90);
			Spot1MinTintBox.Name = "Spot1MinTintBox";
			Spot1MinTintBox.Size = new Size(50, 20);
			Spot1MinTintBox.TabIndex = 71;
			Spot1MinTintBox.Text = "0";
			Spot1MinTintBox.LostFocus += OnSpot1TintsChanged;
			// 
			// Spot1MaxTintBox
			// 
			Spot1MaxTintBox.Enabled = true;
			Spot1MaxTintBox.Location = new Point(573, 90);
			Spot1MaxTintBox.Name = "Spot1MaxTintBox";
			Spot1MaxTintBox.Size = new Size(50, 20);
			Spot1MaxTintBox.TabIndex = 72;
			Spot1MaxTintBox.Text = "100";
			Spot1MaxTintBox.LostFocus += OnSpot1TintsChanged;
			// 
			// Spot1IncrementBox
			// 
			Spot1IncrementBox.Enabled = true;
			Spot1IncrementBox.Location = new Point(673, 90);
			Spot1IncrementBox.Name = "Spot1IncrementBox";
			Spot1IncrementBox.Size = new Size(50, 20);
			Spot1IncrementBox.TabIndex = 73;
			Spot1IncrementBox.Text = "10";
			Spot1IncrementBox.LostFocus += OnSpot1TintsChanged;
			// 
			// Spot2MinTintBox
			// 
			Spot2MinTintBox.Enabled = true;
			Spot2MinTintBox.Location = new Point(473, 116);
			Spot2MinTintBox.Name = "Spot2MinTintBox";
			Spot2MinTintBox.Size = new Size(50, 20);
			Spot2MinTintBox.TabIndex = 74;
			Spot2MinTintBox.Text = "0";
			Spot2MinTintBox.LostFocus += OnSpot2TintsChanged;
			// 
			// Spot2MaxTintBox
			// 
			Spot2MaxTintBox.Enabled = true;
			Spot2MaxTintBox.Location = new Point(573, 116);
			Spot2MaxTintBox.Name = "Spot2MaxTintBox";
			Spot2MaxTintBox.Size = new Size(50, 20);
			Spot2MaxTintBox.TabIndex = 75;
			Spot2MaxTintBox.Text = "100";
			Spot2MaxTintBox.LostFocus += OnSpot2TintsChanged;
			// 
			// Spot2IncrementBox
			// 
			Spot2IncrementBox.Enabled = true;
			Spot2IncrementBox.Location = new Point(673, 116);
			Spot2IncrementBox.Name = "Spot2IncrementBox";
			Spot2IncrementBox.Size = new Size(50, 20);
			Spot2IncrementBox.TabIndex = 76;
			Spot2IncrementBox.Text = "10";
			Spot2IncrementBox.LostFocus += OnSpot2TintsChanged;
			// 
			// Spot3MinTintBox
			// 
			Spot3MinTintBox.Enabled = true;
			Spot3MinTintBox.Location = new Point(473, 142);
			Spot3MinTintBox.Name = "Spot3MinTintBox";
			Spot3MinTintBox.Size = new Size(50, 20);
			Spot3MinTintBox.TabIndex = 77;
			Spot3MinTintBox.Text = "0";
			Spot3MinTintBox.LostFocus += OnSpot3TintsChanged;
			// 
			// Spot3MaxTintBox
			// 
			Spot3MaxTintBox.Enabled = true;
			Spot3MaxTintBox.Location = new Point(573, 142);
			Spot3MaxTintBox.Name = "Spot3MaxTintBox";
			Spot3MaxTintBox.Size = new Size(50, 20);
			Spot3MaxTintBox.TabIndex = 78;
			Spot3MaxTintBox.Text = "100";
			Spot3MaxTintBox.LostFocus += OnSpot3TintsChanged;
			// 
			// Spot3IncrementBox
			// 
			Spot3IncrementBox.Enabled = true;
			Spot3IncrementBox.Location = new Point(673, 142);
			Spot3IncrementBox.Name = "Spot3IncrementBox";
			Spot3IncrementBox.Size = new Size(50, 20);
			Spot3IncrementBox.TabIndex = 79;
			Spot3IncrementBox.Text = "10";
			Spot3IncrementBox.LostFocus += OnSpot3TintsChanged;
			// 
			// CreateSwatchDialog
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(773, 377);
			Controls.Add(Cmyk1SpotRadioButton);
			Controls.Add(Cmy1SpotRadioButton);
			Controls.Add(TitleLabel);
			Controls.Add(CreateButton);
			Controls.Add(Tint4TextBox);
			Controls.Add(Tint3TextBox);
			Controls.Add(Tint2TextBox);
			Controls.Add(Tint1TextBox);
			Controls.Add(Tint4Label);
			Controls.Add(Tint3Label);
			Controls.Add(Tint2Label);
			Controls.Add(Tint1Label);
			Controls.Add(Spot4Label);
			Controls.Add(Spot3Label);
			Controls.Add(Spot2Label);
			Controls.Add(Spot2StepSizeLabel);
			Controls.Add(Spot1StepSizeLabel);
			Controls.Add(ColorLabel);
			Controls.Add(StartColorLabel);
			Controls.Add(Spot1Label);
			Controls.Add(Spot4ComboBox);
			Controls.Add(Spot3ComboBox);
			Controls.Add(Spot2ComboBox);
			Controls.Add(Spot2StepSizeComboBox);
			Controls.Add(Spot1StepSizeComboBox);
			Controls.Add(Spot1ComboBox);
			Controls.Add(Spot34TintRadioButton);
			Controls.Add(Spot31TintRadioButton);
			Controls.Add(Spot3RadioButton);
			Controls.Add(Spot2RadioButton);
			Controls.Add(DoneButton);
			Controls.Add(MinTintLabel);
			Controls.Add(MaxTintLabel);
			Controls.Add(IncrementLabel);
			Controls.Add(Spot1MinTintBox);
			Controls.Add(Spot1MaxTintBox);
			Controls.Add(Spot1IncrementBox);
			Controls.Add(Spot2MinTintBox);
			Controls.Add(Spot2MaxTintBox);
			Controls.Add(Spot2IncrementBox);
			Controls.Add(Spot3MinTintBox);
			Controls.Add(Spot3MaxTintBox);
			Controls.Add(Spot3IncrementBox);
			spot1tints = new TextBox[] { Spot1MinTintBox, Spot1MaxTintBox, Spot1IncrementBox };
			spot2tints = new TextBox[] { Spot2MinTintBox, Spot2MaxTintBox, Spot2IncrementBox };
			spot3tints = new TextBox[] { Spot3MinTintBox, Spot3MaxTintBox, Spot3IncrementBox };
			Name = "CreateSwatchDialog";
			Text = Translator.Translate(Resources.create_swatch);
			Load += OnLoadPage;
			ResumeLayout(false);
            PerformLayout();
		}

		/// <summary>
		/// The min, max and increment boxes of one range row, enabled and disabled together by
		/// EnableTextBoxes.
		/// </summary>
		private TextBox[] spot1tints { get; set; }

		private TextBox[] spot2tints { get; set; }

		private TextBox[] spot3tints { get; set; }
		#endregion
	}
}
