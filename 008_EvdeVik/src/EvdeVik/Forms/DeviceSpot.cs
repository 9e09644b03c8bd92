/*
 * Edits a per-printer table of named device spot colors. On load it scans the Printers folder for
 * .pdx files to fill the printer list. Selecting a printer rebuilds DriverStuff: an xColors table
 * of ink models read from .pdx files, and a SPOT table of named spots merged from
 * PDF\Resource\SpotDevice\<short name>.xml. Selecting a color model binds DataGridView3 to a
 * filtered view of SPOT and titles columns f1..fN with that model's channel names. Spots come in
 * through grid edits, XML or CxF import, the native measure callback, or constructor arguments,
 * and are written back by Save, Export or the save prompts. myshorty maps each PrinterComboBox
 * index to a short name, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.Resources;
using System.Runtime.InteropServices;

using System.Xml;
using System.IO;
using System.Text.RegularExpressions;

using EvdeVik.CxFColors;

namespace EvdeVik.Forms
{
	public class DeviceSpot : Form
    {
		/// <summary>
		/// Channel count of the selected color model. OnColorSelctionChanged sets it, and
		/// OnDataGridValidate uses it to find the channel cells f1..fNumfs at grid columns
		/// 3..Numfs+2.
		/// </summary>
		public int Numfs = 0;
		/// <summary>
		/// Stays 0 until the first OnPrinterSelctionChanged finishes. After that, changing printer
		/// asks to save first, and the constructor's spot and spot names are no longer added.
		/// </summary>
		public int FirstRun = 0;
		/// <summary>
		/// Short name of the printer whose tables are in DriverStuff. It names the XML file that is
		/// saved and loaded, so it must be read before it is replaced on a printer change.
		/// </summary>
		public string mcurrentshort;
		/// <summary>
		/// Parallel to PrinterComboBox.Items: entry n is the short name for item n. Holds at most
		/// 1999 accepted printers.
		/// </summary>
		public string[] myshorty = new string[1999];
		/// <summary>
		/// Application startup folder with a trailing backslash, so relative folder names are
		/// appended directly.
		/// </summary>
		public string MyRootPath;
		/// <summary>
		/// Working tables of the current printer: xColors (ink models) and SPOT (named spots). Save
		/// and the prompts write the whole data set.
		/// </summary>
		public DataSet DriverStuff = new DataSet("SPOT_LOOKUP");
		/// <summary>
		/// Scratch data set that XML files are read into before their SPOT table is merged into
		/// DriverStuff; it is cleared before each read.
		/// </summary>
		public DataSet FileStuff = new DataSet("SPOT_LOOKUP");

		/// <summary>
		/// Long printer name to preselect on load; matched exactly against each .pdx LONGNAME.
		/// </summary>
		private string m_szPrinter = "";
		/// <summary>
		/// Color model name to preselect. OnImportCXF also tests it for "CMY White".
		/// </summary>
		private string m_szColor = "";
		private string m_szHotFolder = "";
		/// <summary>
		/// Long name from the selected printer's .pdx. It is passed to the swatch dialogs and names
		/// the custom ink model folder.
		/// </summary>
		private string m_szQName = "";
		private string m_szQueueName = "";
		/// <summary>
		/// Text holding one bracketed, space-separated value list, parsed by AddSpot on the first
		/// printer selection.
		/// </summary>
		private string m_szSpot = "";
		/// <summary>
		/// XML text with a SpotNameList root and SpotName children. AddSpotName reads it on the
		/// first printer selection.
		/// </summary>
		private string m_szSpotNameList = "";
		/// <summary>
		/// Set by a second click on the same row header; the following CellMouseClick reads it and
		/// always clears it.
		/// </summary>
		private bool m_bDeleteRow = false;
		/// <summary>
		/// Row whose delete mark is drawn in black by OnDataGridRowPostPaint; -1 when no row is
		/// marked.
		/// </summary>
		private int m_nRowIndex = -1;
		private int m_nPrevRowIndex = -1;

		/// <summary>
		/// Apostrophe used to quote values in DataTable.Select and RowFilter expressions.
		/// </summary>
		private readonly char singleQuote = Convert.ToChar(39);
		/// <summary>
		/// Same value as Numfs; OnDataGridCellValidating uses it to bound the channel cells it
		/// fills with 0.
		/// </summary>
		public int miCols = 0;

		#region Measure dialog related fields

		/// <summary>
		/// Element name LAB_FromString expects in the measure reply.
		/// </summary>
		private const string COLORLAB = "COLORLAB";
		/// <summary>
		/// Root element of the conversion request built in OnMeasureButtonClick.
		/// </summary>
		private const string CONVERTLAB = "CONVERT_LAB";
		/// <summary>
		/// Doubled to give the StringBuilder capacity passed to the native callback.
		/// </summary>
		private const int MAX_BUFFER_SIZE = 524288;
		/// <summary>
		/// Last L, A and B values parsed by LAB_FromString; they keep earlier values when parsing
		/// fails.
		/// </summary>
		private double dL;
		private double dA;
		private double dB;
		/// <summary>
		/// Count of '|' parts minus one, set by OpenWindow and sent as OutChannels in the
		/// conversion request. It is static, so it is shared by every form instance.
		/// </summary>
		private static int nPlanes = 0;
		/// <summary>
		/// Static counter appended to generated names of measured colors. It increases on each
		/// successful conversion across all instances, so names stay distinct within the process.
		/// </summary>
		private static int nNameCount = 0;
		/// <summary>
		/// Native pointer stored by OpenWindow and handed back on every QueryMeasureDialog call.
		/// </summary>
		public static IntPtr theQueue = IntPtr.Zero;

		/// <summary>
		/// Native callback that takes a query string and writes its reply into the StringBuilder,
		/// bounded by the given capacity.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public delegate void MeasureDialogDelegate(string query, StringBuilder result, int capcity, IntPtr nativeQueue);
		public static MeasureDialogDelegate QueryMeasureDialog;

		/// <summary>
		/// Dictionary keyed by queue pointer, created on first access. OpenWindow returns early
		/// when its queue is already a key.
		/// </summary>
		private static readonly Lazy<ConcurrentDictionary<IntPtr, DeviceSpot>> lazyInstance =
			   new Lazy<ConcurrentDictionary<IntPtr, DeviceSpot>>(() => new ConcurrentDictionary<IntPtr, DeviceSpot>());

		#endregion Measure dialog related fields

		/// <summary>
		/// State passed by reference into HelpMeNow: the target device channels, the grid row being
		/// written, and whether any channel matched by name.
		/// </summary>
		private struct CxFColorValues
		{
			public Dictionary<int, string> deviceChannels;
			public DataRowView dataRowView;
			public bool bSuccess;
		}

		/// <summary>
		/// Splits data on '|' and drops empty parts; for example "Name|50|30" gives three parts and
		/// nPlanes 2. Fewer than two parts leaves every static unchanged. nPlanes is set before the
		/// dictionary check, so it is updated even when that check returns early.
		/// </summary>
		public static void OpenWindow(IntPtr pQueue, string data, MeasureDialogDelegate dsDelegate)
		{
			Queue<string> parts = new Queue<string>(data.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
			if (parts.Count < 2) //  at a minimum we need a name and a tint
				return;

			nPlanes = parts.Count - 1;

			if (lazyInstance.Value.ContainsKey(pQueue))
				return;

			theQueue = pQueue;
			QueryMeasureDialog = dsDelegate;
        }

		/// <summary>
		/// Each constructor stores its arguments before InitializeComponent. OnLoadForm and the
		/// handlers it triggers read them once the form loads.
		/// </summary>
		public DeviceSpot(string szPrinter, string szColor, string szQueueName, string szHotFolder)
		{
			m_szColor = szColor;
			m_szPrinter = szPrinter;
			m_szQueueName = szQueueName;
			m_szHotFolder = szHotFolder;
			InitializeComponent();
			this.CenterToScreen();
		}

		/// <summary>
		/// Adds a spot value list that AddSpot turns into a row on the first printer selection.
		/// </summary>
		public DeviceSpot(string szPrinter, string szColor, string szQueueName, string szHotFolder, string szSpot)
		{
			m_szColor = szColor;
			m_szPrinter = szPrinter;
			m_szQueueName = szQueueName;
			m_szHotFolder = szHotFolder;
			m_szSpot = szSpot;
			InitializeComponent();
			this.CenterToScreen();
		}

		/// <summary>
		/// Also takes a SpotName list that AddSpotName adds as name-only rows.
		/// </summary>
		public DeviceSpot(string szPrinter, string szColor, string szQueueName, string szHotFolder, string szSpot, string szSpotNameList)
		{
			m_szColor = szColor;
			m_szPrinter = szPrinter;
			m_szQueueName = szQueueName;
			m_szHotFolder = szHotFolder;
			m_szSpot = szSpot;
			m_szSpotNameList = szSpotNameList;
			InitializeComponent();
			this.CenterToScreen();
		}

		/// <summary>
		/// Fills PrinterComboBox from .pdx files and selects the requested printer. That selection
		/// starts the chain that builds the tables and binds the grid.
		/// </summary>
		private void OnLoadForm(object sender, EventArgs e)
		{
			XmlDocument xmlDoc = new XmlDocument();
			int n = 0;
			int indexPrinter = -1;

			// Only the files of the Printers folder itself are read, because no subfolder is ever
			// pushed onto the stack.
			Stack<string> pending = new Stack<string>(20);

			MyRootPath = Application.StartupPath;
			MyRootPath = MyRootPath + "\\";

			string szInputPath = MyRootPath + "Printers";
			string szDeviceDataPath = MyRootPath + @"PDF\Resource\SpotDevice";

			// Creates the spot data folder up front, so later WriteXml calls to it have a
			// directory to write into.
			if (!Directory.Exists(szDeviceDataPath))
				Directory.CreateDirectory(szDeviceDataPath);

			pending.Push(szInputPath);
			while (pending.Count > 0)
			{
				string path = pending.Pop();
				string[] next = null;
				// A folder that cannot be read or no longer exists is skipped rather than ending
				// the scan.
				try
				{
					next = Directory.GetFiles(path);
				}
				catch (UnauthorizedAccessException e1)
				{
					continue;
				}
				catch (DirectoryNotFoundException e2)
				{
					continue;
				}
				foreach (string r in next)
				{
					try
					{
						FileInfo myfi = new FileInfo(r);
						// The extension test ignores case, since both sides are compared in upper
						// case.
						if (myfi.Extension.ToUpper() == ".PDX")
						{
							XmlTextReader PDXTextReader = new XmlTextReader(myfi.DirectoryName + @"\" + myfi.Name);
							// A null resolver stops the reader from fetching external DTDs or
							// entities named in the .pdx.
							PDXTextReader.XmlResolver = null;
							// The same XmlDocument is reused; Load replaces its previous content
							// for each file.
							xmlDoc.Load(PDXTextReader);
							XmlElement root = xmlDoc.DocumentElement;
							XmlNode NodeLongName = root.SelectSingleNode("descendant::LONGNAME");
							string szL = root.SelectSingleNode("descendant::SHORTNAME").InnerXml;
							string szI = NodeLongName.InnerXml;
							// Five short names are left out of the list. Any other .pdx must have
							// both SHORTNAME and LONGNAME nodes, because their values are read
							// unconditionally.
							if ((szL != "BMP") & (szL != "NULLPIE") & (szL != "GDIPRT") & (szL != "GDISEPS") & (szL != "GDIPOSTS"))
							{
								this.PrinterComboBox.Items.Add(szI);
								if (m_szPrinter.CompareTo(szI) == 0)
								{
									indexPrinter = n;
								}
								// Only files that add a combo item also take a myshorty slot,
								// which keeps n equal to the item index.
								myshorty[n] = szL;
								n++;
							}
						}
					}
					catch (System.IO.FileNotFoundException ExcpFile)
					{
					}
				}
			}
			// Setting SelectedIndex raises OnPrinterSelctionChanged, which builds DriverStuff.
			// Without a name match the first printer is used.
			if (this.PrinterComboBox.Items.Count > 0)
			{
				if (indexPrinter != -1)
					PrinterComboBox.SelectedIndex = indexPrinter;
				else
					PrinterComboBox.SelectedIndex = 0;
			}
			// Printer and color are fixed once loaded; only the grid and buttons stay usable.
			ColorVariatiobnButton.Hide();
			PrinterComboBox.Enabled = false;
			ColorsComboBox.Enabled = false;
		}

		/// <summary>
		/// Merges the SPOT table of a chosen XML file into the current SPOT table. A row with the
		/// same name, SHORTNAME and nColor key takes the file's values; other rows are added.
		/// </summary>
		private void OnImport(System.Object sender, System.EventArgs e)
		{
			OpenFileDialog opendlg = new OpenFileDialog();

			DataTable dt = DriverStuff.Tables["SPOT"];
			FileStuff.Tables.Clear();

			try
			{
				opendlg.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
				opendlg.FilterIndex = 1;
				opendlg.RestoreDirectory = true;
				opendlg.DefaultExt = ".xlt";

				if (opendlg.ShowDialog() == DialogResult.OK)
				{
					string szFileName = opendlg.FileName;
					// ReadXml infers tables from the file, so a file without SPOT elements merges
					// nothing.
					FileStuff.ReadXml(szFileName);

					foreach (DataTable table in FileStuff.Tables)
					{
						if (table.TableName == "SPOT")
						{
							DataTable f = FileStuff.Tables["SPOT"];
							// MissingSchemaAction.Add adds to the current table any columns the
							// file has and the table lacks.
							dt.Merge(f, false, MissingSchemaAction.Add);
						}
					}
				}
			}
			catch (IOException exception)
			{
				exception.GetType();
			}
		}

		/// <summary>
		/// Writes only the SPOT table, with each spot as one element whose fields are attributes.
		/// xColors is not exported.
		/// </summary>
		private void OnExport(System.Object sender, System.EventArgs e)
		{
			SaveFileDialog exportdlg = new SaveFileDialog();

			DataTable dt = DriverStuff.Tables["SPOT"];

			exportdlg.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
			exportdlg.FilterIndex = 1;
			exportdlg.RestoreDirectory = true;
			exportdlg.DefaultExt = ".xlt";

			if (exportdlg.ShowDialog() == DialogResult.OK)
			{
				string szFileName = exportdlg.FileName;
				dt.WriteXml(szFileName);
			}
		}

		/// <summary>
		/// Fills the four spot lists of a new swatch dialog with the selected model's channel
		/// names. Columns of an xColors row are: 2 holds NumColors and 3 onward hold f1..f64. With
		/// NumColors 4, i runs 1..4 and reads columns 3..6. fRow[0] is read without a count check,
		/// so a row must match the current printer and color.
		/// </summary>
		private void OnCreateSwatch(System.Object sender, System.EventArgs e)
		{
			DataTable DevColors = DriverStuff.Tables["xColors"];
			DataRow[] fRow;

			CreateSwatchDialog csdlg = new CreateSwatchDialog();
			csdlg.m_szQName = m_szQName;
			csdlg.m_szHotFolder = m_szHotFolder;
			csdlg.m_szQueueName = m_szQueueName;

			fRow = DevColors.Select("SHORTNAME = " + singleQuote + this.myshorty[this.PrinterComboBox.SelectedIndex] + singleQuote + "and nColor = " + singleQuote + ColorsComboBox.Text + singleQuote);

			int i, numfs = Convert.ToInt32(fRow[0][2]);
			for (i = 1; i <= numfs; i++)
			{
				csdlg.Spot1ComboBox.Items.Add(fRow[0][i + 2]);
				csdlg.Spot2ComboBox.Items.Add(fRow[0][i + 2]);
				csdlg.Spot3ComboBox.Items.Add(fRow[0][i + 2]);
				csdlg.Spot4ComboBox.Items.Add(fRow[0][i + 2]);
			}

			// A plain swatch needs no start color or step sizes, so those controls are hidden.
			csdlg.StartColorLabel.Hide();
			csdlg.ColorLabel.Hide();
			csdlg.Spot1StepSizeLabel.Hide();
			csdlg.Spot1StepSizeComboBox.Hide();
			csdlg.Spot2StepSizeLabel.Hide();
			csdlg.Spot2StepSizeComboBox.Hide();

			// Defaults are spot 1 → first channel, spot 2 → second, spot 3 → third, each falling
			// back to the first. With two channels this gives 0, 1, 0, 0. The lists need at least
			// one item.
			csdlg.Spot1ComboBox.SelectedIndex = 0;
			if (csdlg.Spot2ComboBox.Items.Count > 1)
			{
				csdlg.Spot2ComboBox.SelectedIndex = 1;
			}
			else
			{
				csdlg.Spot2ComboBox.SelectedIndex = 0;
			}

			if (csdlg.Spot3ComboBox.Items.Count > 2)
			{
				csdlg.Spot3ComboBox.SelectedIndex = 2;
			}
			else
			{
				csdlg.Spot3ComboBox.SelectedIndex = 0;
			}

			csdlg.Spot4ComboBox.SelectedIndex = 0;
			csdlg.ShowDialog();
		}

		/// <summary>
		/// Same channel lists as OnCreateSwatch, plus a start-color block built from the grid's
		/// selected cells for variation swatches.
		/// </summary>
		private void OnCreateVariableSwatch(System.Object sender, System.EventArgs e)
		{
			DataTable DevColors = DriverStuff.Tables["xColors"];
			DataRow[] fRow;
			CreateSwatchDialog csdlg = new CreateSwatchDialog();
			csdlg.m_szQName = m_szQName;
			csdlg.m_szHotFolder = m_szHotFolder;
			csdlg.m_szQueueName = m_szQueueName;
			csdlg.m_bVariable = true;
			fRow = DevColors.Select("SHORTNAME = " + singleQuote + this.myshorty[this.PrinterComboBox.SelectedIndex] + singleQuote + "and nColor = " + singleQuote + ColorsComboBox.Text + singleQuote);

			int i, numfs = Convert.ToInt32(fRow[0][2]);
			for (i = 1; i <= numfs; i++)
			{
				csdlg.Spot1ComboBox.Items.Add(fRow[0][i + 2]);
				csdlg.Spot2ComboBox.Items.Add(fRow[0][i + 2]);
				csdlg.Spot3ComboBox.Items.Add(fRow[0][i + 2]);
				csdlg.Spot4ComboBox.Items.Add(fRow[0][i + 2]);
			}

			var selectedCells = DataGridView3.SelectedCells;
			if(selectedCells.Count > 0)
            {
				var szHeader = new StringBuilder();
				var szColorVariation = new StringBuilder();
				szHeader.Clear();
				szColorVariation.Clear();
				for (int i_cell = 0; i_cell < selectedCells.Count; i_cell++)
				{
					var cell = selectedCells[i_cell];
					// A cell is used only if its text is non-empty. Because i_cell counts every
					// selected cell, an empty cell still uses up its position.
					bool bValidCell = cell.Value != null && cell.Value.ToString().Length > 0;
					if(bValidCell)
                    {
						//	it's OK to append the strings
						if(i_cell == 0)
                        {
							// Cells are taken by their position in SelectedCells, not by column:
							// positions 0, 1 and 2 become comment lines for name, printer and
							// color.
							szColorVariation.Append("% Name " + cell.Value.ToString());
						}
						else if (i_cell == 1)
						{
							szColorVariation.Append("% Printer " + cell.Value.ToString());
						}
						else if (i_cell == 2)
						{
							szColorVariation.Append("% Color " + cell.Value.ToString());
							szColorVariation.Append(Environment.NewLine);
							szColorVariation.Append(Environment.NewLine);
							szColorVariation.Append("% Start Color center of the grid");
						}
						else
						{
							//	parse the column header
							var header = cell.OwningColumn;
							// Later cells become definitions named after the column header. A
							// header "Cyan" with value 40 gives "/CSCyan 40 def", and "Cyan  40
							// " in the label text.
							szColorVariation.Append("/CS" + header.HeaderText.ToString() + " " + cell.Value.ToString() + " def");
							szHeader.Append(header.HeaderText.ToString() + "  " + cell.Value.ToString() + "     ");
						}
						szColorVariation.Append(Environment.NewLine);
					}
				}

				// szHeader is filled only when a cell from position 3 onward had a value. Without
				// one, the start color label and the spot 1 step controls are hidden.
				if(szColorVariation.Length > 0 && szHeader.Length > 0 )
                {
					csdlg.szColorVariation = szColorVariation.ToString();
					csdlg.ColorLabel.Text = szHeader.ToString();
					// Step size choices given as text; the first, 0.5, is preselected for both
					// varying spots.
					csdlg.Spot1StepSizeComboBox.Items.Add("0.5");
					csdlg.Spot1StepSizeComboBox.Items.Add("1");
					csdlg.Spot1StepSizeComboBox.Items.Add("2");
					csdlg.Spot1StepSizeComboBox.Items.Add("5");
					csdlg.Spot1StepSizeComboBox.SelectedIndex = 0;
					
					csdlg.Spot2StepSizeComboBox.Items.Add("0.5");
					csdlg.Spot2StepSizeComboBox.Items.Add("1");
					csdlg.Spot2StepSizeComboBox.Items.Add("2");
					csdlg.Spot2StepSizeComboBox.Items.Add("5");
					csdlg.Spot2StepSizeComboBox.SelectedIndex = 0;
					
				}
				else
                {
					csdlg.StartColorLabel.Hide();
					csdlg.ColorLabel.Hide();
					csdlg.Spot1StepSizeLabel.Hide();
					csdlg.Spot1StepSizeComboBox.Hide();
				}
            }

			csdlg.Spot1ComboBox.SelectedIndex = 0;
			if (csdlg.Spot2ComboBox.Items.Count > 1)
			{
				csdlg.Spot2ComboBox.SelectedIndex = 1;
			}
			else
			{
				csdlg.Spot2ComboBox.SelectedIndex = 0;
			}

			if (csdlg.Spot3ComboBox.Items.Count > 2)
			{
				csdlg.Spot3ComboBox.SelectedIndex = 2;
			}
			else
			{
				csdlg.Spot3ComboBox.SelectedIndex = 0;
			}

			csdlg.Spot4ComboBox.SelectedIndex = 0;

			// Variable swatches vary two spots and keep two fixed, so the tint controls and some
			// mode buttons are hidden, and the spot labels are changed to say which spots vary.
			csdlg.Spot34TintRadioButton.Hide();
			csdlg.Cmy1SpotRadioButton.Hide();
			csdlg.Cmyk1SpotRadioButton.Hide();
			csdlg.Tint4TextBox.Hide();
			csdlg.Tint3TextBox.Hide();
			csdlg.Tint2TextBox.Hide();
			csdlg.Tint1TextBox.Hide();
			csdlg.Tint4Label.Hide();
			csdlg.Tint3Label.Hide();
			csdlg.Tint2Label.Hide();
			csdlg.Tint1Label.Hide();

			csdlg.Spot31TintRadioButton.Text = Utilities.Translator.Translate(Properties.Resources.spot3);
			csdlg.Spot1Label.Text = Utilities.Translator.Translate(Properties.Resources.spot_var1);
			csdlg.Spot2Label.Text = Utilities.Translator.Translate(Properties.Resources.spot_var2);
			csdlg.Spot3Label.Text = Utilities.Translator.Translate(Properties.Resources.fixed_spot1);
			csdlg.Spot4Label.Text = Utilities.Translator.Translate(Properties.Resources.fixed_spot2);
			csdlg.ShowDialog();
		}

		/// <summary>
		/// Offers to save the outgoing printer's data, then rebuilds both tables for the newly
		/// selected printer. The save uses mcurrentshort before it is reassigned, so the old data
		/// goes to the old printer's file.
		/// </summary>
		private void OnPrinterSelctionChanged(object sender, System.EventArgs e)
		{
			DataTable Drivers;
			int nSelectedColor, x;

			if (FirstRun > 0)
			{
				string message = Utilities.Translator.Translate(Properties.Resources.do_you_want_to_save_changes_to_the_current_printer);
				string caption = Utilities.Translator.Translate(Properties.Resources.save_changes);
				if (MessageBox.Show(message, caption,
					MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					string szPathAndFileName = MyRootPath + @"PDF\Resource\SpotDevice\" + this.mcurrentshort + ".xml";
					DriverStuff.WriteXml(szPathAndFileName);
				}
			}

			this.mcurrentshort = this.myshorty[this.PrinterComboBox.SelectedIndex];
			// Clearing discards any unsaved edits for the previous printer.
			DriverStuff.Tables.Clear();
			// Column order matters: SHORTNAME is 0, nColor 1, NumColors 2, f1..f64 are 3..66, then
			// DevColor and ClinksComp. Other methods read channel names by these positions.
			Drivers = DriverStuff.Tables.Add("xColors");
			Drivers.Columns.Add("SHORTNAME", typeof(string));
			Drivers.Columns.Add("nColor", typeof(string));
			Drivers.Columns.Add("NumColors", typeof(int));
			for (x = 1; x <= 64; x++)
			{
				Drivers.Columns.Add("f" + x.ToString().Trim(), typeof(string));
			}
			Drivers.Columns.Add("DevColor", typeof(string));
			Drivers.Columns.Add("ClinksComp", typeof(string));
			PopulateColors(ref Drivers);
			nSelectedColor = PopulateColorComboBox(ref Drivers);

			//	initialize data table which will keep named spots
			var SpotsDataTable = DriverStuff.Tables.Add("SPOT");
			SpotsDataTable.Columns.Add("name", typeof(string));
			SpotsDataTable.Columns["name"].ColumnMapping = MappingType.Attribute;
			SpotsDataTable.Columns.Add("SHORTNAME", typeof(string));
			SpotsDataTable.Columns["SHORTNAME"].ColumnMapping = MappingType.Attribute;
			SpotsDataTable.Columns.Add("nColor", typeof(string));
			SpotsDataTable.Columns["nColor"].ColumnMapping = MappingType.Attribute;
			for (x = 1; x <= 64; x++)
			{
				SpotsDataTable.Columns.Add("f" + x.ToString().Trim(), typeof(string));
				SpotsDataTable.Columns["f" + x.ToString().Trim()].ColumnMapping = MappingType.Attribute;
			}

			// The three-part key lets one spot name exist once per printer and color model.
			// Rows.Contains and Merge match rows by it.
			DataColumn[] PrimaryKeys =
			{
				SpotsDataTable.Columns[0],
				SpotsDataTable.Columns[1],
				SpotsDataTable.Columns[2]
			};
			SpotsDataTable.PrimaryKey = PrimaryKeys;

			// Runs while FirstRun is still 0 on the first selection, so only then are the
			// constructor's spot and names added.
			PopulateSpots(ref SpotsDataTable, FirstRun, nSelectedColor);

			// Setting SelectedIndex raises OnColorSelctionChanged, which binds the grid to the new
			// SPOT table.
			if (ColorsComboBox.Items.Count > 0)
			{
				if (nSelectedColor != -1)
					ColorsComboBox.SelectedIndex = nSelectedColor;
				else
					ColorsComboBox.SelectedIndex = 0;
			}

			FirstRun = 1;
		}

		/// <summary>
		/// Appends channel names from CLINKSCOMPOSITE and then PLANEORDER at ColorArray[i],
		/// advancing i. Names already at 1..i-1 are first removed as "/Name" from both strings. For
		/// example, with Cyan..Black at 1..4 and i 5, the PLANEORDER "X [/Cyan /Magenta /Yellow
		/// /Black /Orange]" reduces to "/Orange". Orange is then stored at 5, making i 6, if a
		/// SEPARATION/PLANE is named Orange.
		/// </summary>
		private void Append_ColorArray_From_CLINKSCOMPOSITE_PLANEORDER(XmlNode NColor2, string[] ColorArray, ref int i)
		{
			string linksComposite = NColor2.SelectSingleNode("CLINKSCOMPOSITE")?.InnerText ?? "";

			//	get prebuilt and custom ink models
			var planeOrderNode = NColor2.SelectSingleNode("PLANEORDER");
			var planeOrder = planeOrderNode != null ? planeOrderNode.InnerText : "";
			// A space after the first character drops the first token, keeping the text from that
			// space on.
			if (planeOrder.IndexOf(' ') > 0)
				planeOrder = planeOrder.Substring(planeOrder.IndexOf(' '));

			//	remove the colors already read from the lists
			for (int k = 1; k < i; k++)
            {
				if(ColorArray[k].Length > 0)
                {
					var clrString = "/" + ColorArray[k];
					linksComposite = linksComposite.Replace(clrString, "");
					planeOrder = planeOrder.Replace(clrString, "");
				}
			}

			//	prepare collection of Clinks composite color names
			linksComposite = linksComposite.Trim(new[] { '[', ']', ' ' });
			// Runs of spaces are collapsed to one, so Split yields no empty tokens between names.
			linksComposite = System.Text.RegularExpressions.Regex.Replace(linksComposite, @"[ ]{2,}", @" ", System.Text.RegularExpressions.RegexOptions.None);
			var linkColors = linksComposite.Split(' ');
			// Splitting an empty string gives one empty token, which is why the first token's
			// length is also tested.
			bool bHasLinkColors = (linkColors.Count() > 0 && linkColors[0].Length > 0);

			//	prepare collection of Planeorder colors
			planeOrder = planeOrder.Trim(new[] { '[', ']', ' ' });
			planeOrder = System.Text.RegularExpressions.Regex.Replace(planeOrder, @"[ ]{2,}", @" ", System.Text.RegularExpressions.RegexOptions.None);
			var planeColors = planeOrder.Split(' ');
			bool bHasPlaneColors = (planeColors.Count() > 0 && planeColors[0].Length > 0);

			//	prepare collection of plane names
			var planeNames = new List<string>();
			foreach (XmlNode plane in NColor2.SelectNodes("SEPARATION/PLANE"))
			{
				// Every PLANE must carry a name attribute; its value is read without a null check.
				planeNames.Add(plane.Attributes.GetNamedItem("name").Value);
			}

			//	add color to ColorArray if it is a valid plane

			if (bHasLinkColors)
				foreach (var linkColor in linkColors)
					if(planeNames.Any(plane => plane == linkColor.Substring(1)))		//	check if color is a valid plane
						if(!ColorArray.Contains(linkColor.Substring(1)))              //  check if color was already read
                            ColorArray[i++] = linkColor.Substring(1);


			// PLANEORDER is read after CLINKSCOMPOSITE, so names from the composite come first in
			// the channel order.
			if (bHasPlaneColors)
				foreach (var planeColor in planeColors)
					if (planeNames.Any(plane => plane == planeColor.Substring(1)))        //	check if color is a valid plane
						if (!ColorArray.Contains(planeColor.Substring(1)))                //  check if color was already read
							ColorArray[i++] = planeColor.Substring(1);
		}

		/// <summary>
		/// Adds one xColors row for each NCOLOR2 element in the printer's .pdx and in every .pdx
		/// under "&lt;long name&gt; Custom Ink Models". Only elements whose PLANEORDER names a
		/// known color space are kept. A row's channels are the built-in process colors of that
		/// space, followed by the extra planes from
		/// Append_ColorArray_From_CLINKSCOMPOSITE_PLANEORDER.
		/// </summary>
		private void PopulateColors(ref DataTable ArrayOfColors)
		{
			XmlTextReader PDXTextReader = new XmlTextReader(this.MyRootPath + @"Printers\" + this.myshorty[this.PrinterComboBox.SelectedIndex] + ".pdx");
			PDXTextReader.XmlResolver = null;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(PDXTextReader);
			XmlNode root = xmlDoc.DocumentElement;
			XmlNode NodeLongName = root.SelectSingleNode("descendant::LONGNAME");
			m_szQName = NodeLongName.InnerXml;
			XmlNode NodeShortName = root.SelectSingleNode("descendant::SHORTNAME");

			var nodes = new List<XmlNodeList>();

			//	get node lists from all ink model documents
			//	start with a prebuilt model document... contained in a single pdx for now
			nodes.Add(root.SelectNodes("//NCOLOR2"));

			//	add custom models documents from all pdx's in custom models folder
			string customModelsFolderPath1 = this.MyRootPath + @"Printers\" + m_szQName + @" Custom Ink Models";
			if (Directory.Exists(customModelsFolderPath1))
			{
				foreach (var file in Directory.GetFiles(customModelsFolderPath1))
				{
					FileInfo fileInfo = new FileInfo(file);

					if (fileInfo.Extension.ToUpper() == ".PDX")
					{
						string szPDXPathName = fileInfo.DirectoryName + @"\" + fileInfo.Name;

						if (File.Exists(szPDXPathName))
						{
							XmlDocument xmlDoc2 = new XmlDocument();
							XmlTextReader customTextReader = new XmlTextReader(szPDXPathName);
							customTextReader.XmlResolver = null;
							xmlDoc2.Load(customTextReader);
							XmlElement root2 = xmlDoc2.DocumentElement;
							nodes.Add(root2.SelectNodes("//NCOLOR2"));
						}
					}
				}
			}

			//	iterate ink model collections
			foreach (var modelCollections in nodes)
				foreach (XmlNode NColor2 in modelCollections)
				{
					string linksComposite = "";
					string szDevColor = "CMYK";
					// Index 0 is never used, so channel j sits at szColors[j] and is stored as
					// column fj; only f1..f64 exist.
					string[] szColors = new string[127];

					int i = 1;

					XmlNode NodeAttributes = NColor2.SelectSingleNode("PLANEORDER");
					XmlNode NodeName = NColor2.SelectSingleNode("CLINKSCOMPOSITE");
					if (NodeName != null)
						linksComposite = NodeName.InnerText;
					// Every NCOLOR2 must have a PLANEORDER child, because its text is read without
					// a null check.
					string szAttributes = NodeAttributes.InnerText;

					// Elements whose PLANEORDER names none of these five color spaces add no row.
					if (szAttributes.IndexOf("DeviceCMYK") >= 0 | szAttributes.IndexOf("SpotColor") >= 0 | szAttributes.IndexOf("DeviceX") >= 0 | szAttributes.IndexOf("DeviceRGB") >= 0 | szAttributes.IndexOf("DeviceCMY ") >= 0)
					{
						if (szAttributes.IndexOf("DeviceCMYK") >= 0)
						{
							// "DeviceCMYKX" also contains "DeviceCMYK", so CMYK channels are added
							// for both; the trailing space in "DeviceCMY " keeps CMYK text out of
							// the CMY branch.
							if (szAttributes.IndexOf("DeviceCMYKX") >= 0)
							{
								szDevColor = "CMYKX";
							}
							else
							{
								szDevColor = "CMYK";
							}

							szColors[i] = "Cyan";
							szColors[i + 1] = "Magenta";
							szColors[i + 2] = "Yellow";
							szColors[i + 3] = "Black";
							i = i + 4;
						}

						if (szAttributes.IndexOf("DeviceRGB") >= 0)
						{
							szDevColor = "RGB";
							szColors[i] = "Red";
							szColors[i + 1] = "Green";
							szColors[i + 2] = "Blue";
							i = i + 3;
						}

						if (szAttributes.IndexOf("DeviceCMY ") >= 0)
						{
							szDevColor = "CMY";
							szColors[i] = "Cyan";
							szColors[i + 1] = "Magenta";
							szColors[i + 2] = "Yellow";
							i = i + 3;
						}

						// Later tests overwrite szDevColor, so text naming both DeviceCMYK and
						// SpotColor yields "SPOT" and still keeps the four CMYK channels.
						if (szAttributes.IndexOf("SpotColor") >= 0)
						{
							szDevColor = "SPOT";
							//	SPECIFICALLY DONT CHECK HERE THAT THE COLORS ARE NEEDED FOR PLANEORDER
						}

						if (szAttributes.IndexOf("DeviceX") >= 0)
						{
							szDevColor = "XCOLR";
						}

						Append_ColorArray_From_CLINKSCOMPOSITE_PLANEORDER(NColor2, szColors, ref i);

						DataRow row = ArrayOfColors.NewRow();
						row["SHORTNAME"] = NodeShortName.InnerXml;
						row["DevColor"] = szDevColor;
						row["ClinksComp"] = linksComposite;
						row["nColor"] = NColor2.Attributes.GetNamedItem("name").Value;
						// i starts at 1 and always points at the next free slot, so i - 1 is the
						// number of channels stored.
						row["NumColors"] = (i - 1);

						for (int j = 1; j <= (i - 1); j++)
						{
							row["f" + j.ToString().Trim()] = szColors[j];
						}
						ArrayOfColors.Rows.Add(row);
					}
				}
		}

		/// <summary>
		/// Lists the model names (column 1) of the current printer's xColors rows. It returns the
		/// index of the row equal to m_szColor, the last one if several match, or -1 when none
		/// does.
		/// </summary>
		private int PopulateColorComboBox(ref DataTable ArrayOfColors)
		{
			ColorsComboBox.Items.Clear();
			int nSelectedItem = -1;
			DataRow[] myrow = ArrayOfColors.Select("SHORTNAME = " + singleQuote + this.myshorty[this.PrinterComboBox.SelectedIndex] + singleQuote);
			for (int n = 0; n <= myrow.GetUpperBound(0); n++)
			{
				ColorsComboBox.Items.Add(myrow[n][1]);
				if (m_szColor.CompareTo(myrow[n][1].ToString()) == 0)
				{
					nSelectedItem = n;
				}
			}
			return nSelectedItem;
		}

		/// <summary>
		/// Loads the saved spot file, if any, into the SPOT table. On the first selection, when the
		/// color is known, it then adds the constructor's spot and spot names. Both branches add
		/// the same rows, so those rows are added whether or not a saved SPOT table exists.
		/// </summary>
		private void PopulateSpots(ref DataTable ArrayOfDrivers, int FirstRun, int nSelColor)
		{
			FileStuff.Tables.Clear();
			string szPathAndFileName = MyRootPath + @"PDF\Resource\SpotDevice\" + this.mcurrentshort + ".xml";
			if (System.IO.File.Exists(szPathAndFileName))
				FileStuff.ReadXml(szPathAndFileName);

			bool bFoundWithinSpotDevice = false;

			foreach (DataTable table in FileStuff.Tables)
			{
				if (table.TableName == "SPOT")
				{
					bFoundWithinSpotDevice = true;
					DataTable f = FileStuff.Tables["SPOT"];
					ArrayOfDrivers.Merge(f, false, MissingSchemaAction.Add);
					if ((FirstRun == 0) & (nSelColor != -1))
					{
						if (m_szSpot.Length != 0)
							AddSpot(ref ArrayOfDrivers, nSelColor);

						if (m_szSpotNameList.Length != 0)
							AddSpotName(ref ArrayOfDrivers, nSelColor);
					}
				}
			}

			if (!bFoundWithinSpotDevice)
			{
				if ((FirstRun == 0) & (nSelColor != -1))
				{
					if (m_szSpot.Length != 0)
						AddSpot(ref ArrayOfDrivers, nSelColor);

					if (m_szSpotNameList.Length != 0)
						AddSpotName(ref ArrayOfDrivers, nSelColor);
				}
			}
		}

		/// <summary>
		/// Builds one row from m_szSpot, named by the translated name_request text, for the current
		/// printer and model. The text between the last '[' and last ']' is used minus its final
		/// character. So "[10 20 30 ]" gives "10 20 30", which becomes f1=10, f2=20, f3=30. The row
		/// is skipped if its key already exists.
		/// </summary>
		private void AddSpot(ref DataTable ArrayOfDrivers, int nSelColor)
		{
			DataRow row = ArrayOfDrivers.NewRow();
			row["name"] = Utilities.Translator.Translate(Properties.Resources.name_request);
			row["SHORTNAME"] = mcurrentshort;
			row["nColor"] = ColorsComboBox.Items[nSelColor].ToString();
			int nStart = m_szSpot.LastIndexOf('[') + 1;
			int nEnd = m_szSpot.LastIndexOf(']') - 1;
			string temp = m_szSpot.Substring(nStart, nEnd - nStart);
			temp.Trim();
			string[] values = temp.Split(' ');
			for (int i = 0; i < values.Length; i++)
			{
				string szFx = "f" + (i + 1).ToString().Trim();
				row[szFx] = values[i];
			}

			// ItemArray positions 0–2 are name, SHORTNAME and nColor, the table's primary key.
			object[] PrimaryKeys =
			{
				row.ItemArray[0],
				row.ItemArray[1],
				row.ItemArray[2]
			};

			if (!ArrayOfDrivers.Rows.Contains(PrimaryKeys))
			{
				ArrayOfDrivers.Rows.Add(row);
			}
		}

		/// <summary>
		/// Adds a name-only row for each SpotName child under a SpotNameList root; the channel
		/// columns are left empty. Malformed XML makes LoadXml throw out of this method.
		/// </summary>
		private void AddSpotName(ref DataTable ArrayOfDrivers, int nSelColor)
		{
			var spotNameDoc = new XmlDocument();
			spotNameDoc.LoadXml(m_szSpotNameList);
			var spotNameList = spotNameDoc.DocumentElement;
			if (spotNameList != null && spotNameList.Name == "SpotNameList")
			{
				foreach (XmlNode delimeter in spotNameList.ChildNodes)
					if (delimeter.Name == "SpotName")
					{
						var szSpotName = delimeter.InnerXml;
						DataRow row = ArrayOfDrivers.NewRow();
						row["name"] = szSpotName;
						row["SHORTNAME"] = mcurrentshort;
						row["nColor"] = ColorsComboBox.Items[nSelColor].ToString();

						bool exists = false;
						// A name is skipped if any row already has it, whatever its printer or
						// model.
						foreach (var x in ArrayOfDrivers.Rows)
						{
							if (((DataRow)x)["name"].ToString().CompareTo(szSpotName) == 0)
								exists = true;
						}

						if (!exists)
						{
							ArrayOfDrivers.Rows.Add(row);
						}
					}
			}
		}

		private void OnColorSelctionChanged(object sender, EventArgs e)
		{

			// Before rebinding, the current row is checked using the outgoing model's Numfs, which
			// is only replaced further down. The grid starts disabled, so the first selection only
			// enables it.
			if (DataGridView3.Enabled)
				OnDataGridValidate();
			else
				DataGridView3.Enabled = true;

			DataTable colors = DriverStuff.Tables["xColors"];

			DataRow[] myRow = colors.Select("SHORTNAME = " + singleQuote + this.myshorty[this.PrinterComboBox.SelectedIndex] + singleQuote + "and nColor = " + singleQuote + ColorsComboBox.Text + singleQuote);
			// Column 2 of the xColors row is NumColors; a matching row must exist.
			int numfs = Convert.ToInt32(myRow[0][2]);
			Numfs = numfs;
			miCols = numfs;

			// A new view each time, filtered to the current printer and model, so rows of other
			// models stay in the table but are not shown.
			DataView dv = new DataView();

			dv.Table = DriverStuff.Tables["SPOT"];
			dv.AllowDelete = true;
			dv.AllowEdit = true;
			dv.AllowNew = true;
			dv.RowFilter = "SHORTNAME = " + singleQuote + this.myshorty[this.PrinterComboBox.SelectedIndex] + singleQuote + "and nColor = " + singleQuote + ColorsComboBox.Text + singleQuote;

			DataGridView3.DataSource = dv;

			DataGridView3.Columns["SHORTNAME"].Visible = false;
			DataGridView3.Columns["nColor"].Visible = false;

			// Shows f1..fN titled with the model's channel names and hides the rest. For a
			// four-channel model, f1..f4 show Cyan, Magenta, Yellow, Black, and f5..f64 are
			// hidden.
			for (int i = 1; i <= numfs; i++)
			{
				DataGridView3.Columns["f" + i.ToString().Trim()].HeaderText = myRow[0][i + 2].ToString();
			}

			for (int i = 1; i <= numfs; i++)
			{
				DataGridView3.Columns["f" + i.ToString().Trim()].Visible = true;
			}

			for (int i = numfs + 1; i <= 64; i++)
			{
				DataGridView3.Columns["f" + i.ToString().Trim()].Visible = false;
			}

			DataGridView3.Columns["name"].HeaderText = Utilities.Translator.Translate(Properties.Resources.spot_color_name);
			DataGridView3.Columns["name"].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
			DataGridView3.Columns["name"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			DataGridView3.Columns["name"].MinimumWidth = 200;

		}

		/// <summary>
		/// Fills a row's empty printer and model cells with the current selection. For an empty
		/// name it sets a warning. When any other column is validated, it also sets every empty
		/// channel cell to 0; with miCols 4 that is cells 3..6.
		/// </summary>
		private void OnDataGridCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			string szHeader = DataGridView3.Columns[e.ColumnIndex].HeaderText;

			// The grid's placeholder new row is left alone until the user starts it.
			if (DataGridView3.Rows[e.RowIndex].IsNewRow)
				return;

			if (DBNull.Value.Equals(DataGridView3.Rows[e.RowIndex].Cells[1].Value))
				DataGridView3.Rows[e.RowIndex].Cells[1].Value = myshorty[this.PrinterComboBox.SelectedIndex];

			if (DBNull.Value.Equals(DataGridView3.Rows[e.RowIndex].Cells[2].Value))
				DataGridView3.Rows[e.RowIndex].Cells[2].Value = ColorsComboBox.Text;

			if (szHeader.Equals(Properties.Resources.spot_color_name) && string.IsNullOrEmpty(e.FormattedValue.ToString()))
			{
				DataGridView3.Rows[e.RowIndex].ErrorText = Utilities.Translator.Translate(Properties.Resources.spot_name_warning);
			}

			if (szHeader.Equals(Properties.Resources.spot_color_name))
				return;

			for (int n = 3; n <= (miCols + 2); n++)
			{
				if (DBNull.Value.Equals(DataGridView3.Rows[e.RowIndex].Cells[n].Value))
				{
					DataGridView3.Rows[e.RowIndex].Cells[n].Value = 0;
				}
			}
		}

		/// <summary>
		/// Removes the current row after a message if its name or any of its first Numfs channel
		/// cells is empty.
		/// </summary>
		private void OnDataGridValidate()
		{
			if (DataGridView3.CurrentRow != null)
			{
				int nRow;
				bool bRowExists = true;

				nRow = DataGridView3.CurrentRow.Index;

				if (DBNull.Value.Equals(DataGridView3.Rows[nRow].Cells[0].Value))
				{
					bRowExists = false;
				}

				for (int n = 3; n <= (Numfs + 2); n++)
				{
					if (DBNull.Value.Equals(DataGridView3.Rows[nRow].Cells[n].Value))
					{
						bRowExists = false;
					}
				}

				if (!bRowExists)
				{
					string message = Utilities.Translator.Translate(Properties.Resources.row_Incomplete);
					string caption = Utilities.Translator.Translate(Properties.Resources.current_row_is_incomplete_and_will_be_deleted);
					MessageBox.Show(caption, message);
					DataGridView3.Rows.RemoveAt(nRow);
				}
			}
		}

		/// <summary>
		/// Shows the incomplete-row message for every data error. Constraint errors outside commit,
		/// parsing and leave-control contexts are marked on the row and cell instead of being
		/// thrown.
		/// </summary>
		private void OnDataGridDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			string szMessage = Utilities.Translator.Translate(Properties.Resources.row_Incomplete);
			string szCaption = Utilities.Translator.Translate(Properties.Resources.current_row_is_incomplete_and_will_be_deleted);
			MessageBox.Show(szCaption, szMessage);
			if (e.Context == DataGridViewDataErrorContexts.CurrentCellChange)
			{
				szCaption = "Cell change";
				MessageBox.Show(szCaption);
			}

			else if ((e.Context != DataGridViewDataErrorContexts.Commit) && (e.Context != DataGridViewDataErrorContexts.Parsing) && (e.Context != DataGridViewDataErrorContexts.LeaveControl) && (e.Exception is ConstraintException))
			{
				szCaption = "an error";
				DataGridView view = (DataGridView)sender;
				view.Rows[e.RowIndex].ErrorText = szCaption;
				view.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = szCaption;
				e.ThrowException = false;
			}
		}

		/// <summary>
		/// Reads the model from one CxF color. More than four n-color values give their names in
		/// lower case. Four CMYK values give cyan..black, and three RGB values give cyan, magenta,
		/// yellow, since InsertCxFColor maps RGB onto CMY. Anything else gives an empty list. The
		/// list length is later used as the color mode.
		/// </summary>
		List<string> GetCxFColorModel(EvdeVik.CxFColors.CxFColorObject cfx_Color)
		{
			var clrModel = new List<string>();

			// The n-color count is tested first, so it takes priority over a CMYK set.
			int count = cfx_Color.ColorValuesCMYKN.Count();
			
			if (count > 4)
            {
				//	n-color
				clrModel = new List<String>();
				foreach (var color in cfx_Color.ColorValuesCMYKN)
					clrModel.Add(color.Item1.ToLower());
			}
			else if(cfx_Color.ColorValuesCMYK.Count() == 4)
            {
				clrModel = new List<String>() { "cyan", "magenta", "yellow", "black" };
			}
			else if (cfx_Color.ColorValuesRGB.Count() == 3)
			{
				clrModel = new List<String>() { "cyan", "magenta", "yellow" };
			}

			return clrModel;
		}

		//	get current device/printer available channels
		Dictionary<int, string> GetCurrentPMChannels()
		{
			// Keys are grid and row column indexes 3..NumColors+2, and values are lower-case
			// channel names. A CMYK model gives {3:"cyan", 4:"magenta", 5:"yellow", 6:"black"}.
			var device_channels = new Dictionary<int, string>();

			DataRow[] fRow;
			DataTable DevColors = DriverStuff.Tables["xColors"];

			fRow = DevColors.Select("SHORTNAME = " + singleQuote + this.myshorty[this.PrinterComboBox.SelectedIndex] + singleQuote + "and nColor = " + singleQuote + ColorsComboBox.Text + singleQuote);
			int nRowCount = Convert.ToInt32(fRow[0][2]) + 2;

			//	all capable planes on pm
			//	not all will be used, but we need to know all active planes
			for (int n = 3; n <= nRowCount; n++)
			{
				device_channels.Add(n, fRow[0][n].ToString().ToLower());
			}

			return device_channels;
		}

		/// <summary>
		/// Writes a value into each device channel's column, in the dictionary's order. A CxF value
		/// whose name matches the channel, ignoring case, is rounded to three places, so 12.3456
		/// becomes "12.346", and it sets bSuccess. Without a name match the value at the same
		/// position is used if both lists have equal length; otherwise the value is 0.
		/// </summary>
		private static void HelpMeNow(ref List<Tuple<string, decimal>> ColorValues, ref CxFColorValues b)
		{
			int index = 0;
			int countCxFValues = ColorValues.Count();
			int countChannels = b.deviceChannels.Count();

			foreach (var dvc_channel in b.deviceChannels)
			{
				//	or there is an exact match
				var matchingForm = ColorValues.Where(clr => clr.Item1.ToLower() == dvc_channel.Value).FirstOrDefault();
				if (matchingForm == null)
				{
					//	perfect match, just increment as color value starts at 0
					//	or we just start slapping things in order
					if (countCxFValues == countChannels && index < countCxFValues)
						b.dataRowView[dvc_channel.Key] = Convert.ToString(decimal.Round(ColorValues[index].Item2, 3));
					else
						b.dataRowView[dvc_channel.Key] = Convert.ToString(0);
				}
				else
				{
					//	exact match
					b.dataRowView[dvc_channel.Key] = Convert.ToString(decimal.Round(matchingForm.Item2, 3));
					b.bSuccess = true;
				}

				// index advances for every channel, so positional fallback pairs the nth channel
				// with the nth CxF value.
				index++;
			}
		}

		/// <summary>
		/// Updates the grid row whose name equals the CxF color name, or adds a new one, then fills
		/// its channels by mode. It returns true only if at least one channel matched by name. Find
		/// needs the view sorted by name, which the grid sort in OnImportCXF sets.
		/// </summary>
		bool InsertCxFColor(EvdeVik.CxFColors.CxFColorObject color, int nColorMode, Dictionary<int, string> deviceChannels)
		{
			var b = new CxFColorValues
			{
				deviceChannels = deviceChannels,
				bSuccess = false
			};

			DataView dataView = (DataView)DataGridView3.DataSource;

			//	find and update or add
			int index = dataView.Find(color.ColorName);
			DataRowView dataRowView = index != -1 ? dataView[index] : null;
			b.dataRowView = dataRowView == null ? dataView.AddNew() : dataRowView;
			// Columns 0–2 are the key (name, printer short name, model), so an added row fits the
			// current filter.
			b.dataRowView[0] = color.ColorName;
			b.dataRowView[1] = myshorty[this.PrinterComboBox.SelectedIndex];
			b.dataRowView[2] = ColorsComboBox.Text;

			switch (nColorMode)
			{
				case 3:
					{
						//	rgb
						int i = 0;
						var listClrNames = new List<string>() { "cyan", "magenta", "yellow" };
						var listClrVals = new List<Tuple<string, decimal>>();
						// RGB values are inverted into CMY percentages by 100 - v/255*100: 255
						// gives 0, 51 gives 80, and 0 gives 100.
						color.ColorValuesRGB.ForEach(clr => listClrVals.Add(Tuple.Create(listClrNames.ElementAt(i++), (100 - (clr.Item2 / 255) * 100))));
						HelpMeNow(ref listClrVals, ref b);
					}
					break;

				case 4:
					//	cmyk
					HelpMeNow(ref color.ColorValuesCMYK, ref b);
					break;

				default:
					//	ncolor
					HelpMeNow(ref color.ColorValuesCMYKN, ref b);
					break;
			}

			//	end edit
			//	crucial step for loading rows without needing to focus 
			b.dataRowView.EndEdit();
			// Reset to current rows so the committed row shows without the grid being focused.
			dataView.RowStateFilter = DataViewRowState.CurrentRows;
			DataGridView3.DataSource = dataView;

			return b.bSuccess;
		}

		/// <summary>
		/// Imports a CxF file into the current model. The color model is read only from the file's
		/// first color. The import is rejected unless every model channel name is a device channel.
		/// A file with no colors throws an IOException, which the catch turns into an error
		/// message.
		/// </summary>
		private void OnImportCXF(System.Object sender, System.EventArgs e)
		{
			OpenFileDialog opendlg = new OpenFileDialog();

			try
			{
				opendlg.Filter = "cxf files (*.cxf)|*.cxf";
				opendlg.RestoreDirectory = true;
				opendlg.DefaultExt = ".cxf";

				if (opendlg.ShowDialog() == DialogResult.OK)
				{
					//	load
					EvdeVik.CxFColors.CxFFile cxfFile = new EvdeVik.CxFColors.CxFFile(opendlg.FileName);
					cxfFile.LoadColorsFromFile();
					if (cxfFile.m_CxFColors.Count < 1)
						throw new IOException();

					var cfxModel = GetCxFColorModel(cxfFile.m_CxFColors.ElementAt(0));
					var devcChannels = GetCurrentPMChannels();
					//	cmyk and 4 channels, no problems here
					//	rgb and 3 channels... have to check
					bool bCheckRGB = cfxModel.Count() > 0 && cfxModel.All(clrName => devcChannels.Any(dv_ch => dv_ch.Value == clrName));
					if(cfxModel.Count() == 3 && bCheckRGB && m_szColor != "CMY White")
					{
						//	the color model has 3 channels, reject it
						string device_spots_names = "";
						// Names are joined with a trailing space, so a device with channels cyan,
						// magenta and yellow yields "cyan magenta yellow ".
						devcChannels.ToList().ForEach(channel => device_spots_names += channel.Value + " ");
						//	unless the device channels are the supported cmy forms
						bCheckRGB = (device_spots_names == "cyan magenta yellow white " || device_spots_names == "cyan magenta yellow ");
					}

					// Rejects an empty model, or a model whose channels the device lacks, and
					// shows an error.
					if (cfxModel.Count() < 1 | !bCheckRGB)
					{
						string szError = Utilities.Translator.Translate(Properties.Resources.error);
						MessageBox.Show(Utilities.Translator.Translate(Properties.Resources.incorrect_color_model), szError, MessageBoxButtons.OK);
					}
					else if (bCheckRGB)
					{
						// Sorting by column 0 sorts the bound view by name, which dataView.Find in
						// InsertCxFColor needs.
						DataGridView3.Sort(DataGridView3.Columns[0], ListSortDirection.Ascending);

						int importedColors = 0;
						int nColorMode = cfxModel.Count();
						foreach (var color in cxfFile.m_CxFColors)
						{
							if (InsertCxFColor(color, nColorMode, devcChannels))
								importedColors++;
						}
						DataGridView3.Update();
					}
				}
			}
			catch (IOException exception)
			{
				exception.GetType();
				string szMessage = Utilities.Translator.Translate(Properties.Resources.import_CXF);
				MessageBox.Show(Utilities.Translator.Translate(Properties.Resources.error), szMessage);
			}
		}

		private void OnSave(System.Object sender, System.EventArgs e)
		{
			try
			{
				// Writes both tables to the printer's file; PopulateSpots reads back only the SPOT
				// table from it.
				string szpathandfilename = MyRootPath + @"PDF\Resource\SpotDevice\" + this.mcurrentshort + ".xml";
				this.DriverStuff.WriteXml(szpathandfilename);
			}

			catch (IOException exception)
			{
				exception.GetType();
				string szCaption = Utilities.Translator.Translate(Properties.Resources.save_data);
				MessageBox.Show(Utilities.Translator.Translate(Properties.Resources.there_was_a_problem_saving_the_data_file), szCaption);
			}
		}

		/// <summary>
		/// Asks whether to save, writes the whole data set on Yes, and closes in either case.
		/// </summary>
		private void OnExit(System.Object sender, System.EventArgs e)
		{
			string message = Utilities.Translator.Translate(Properties.Resources.save_changes);
			if (MessageBox.Show(Utilities.Translator.Translate(Properties.Resources.do_you_want_to_save_changes_to_the_current_printer), message,
				MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				string szPathAndFileName = MyRootPath + @"PDF\Resource\SpotDevice\" + this.mcurrentshort + ".xml";
				DriverStuff.WriteXml(szPathAndFileName);
			}
			this.Close();
		}

		private void OnDataGridCellContentClicked(object sender, DataGridViewCellEventArgs e)
		{
		}

		private void OnDataGridNewRowNeeded(object sender, DataGridViewRowEventArgs e)
		{
		}

		private void OnDataGridCellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
		}

		/// <summary>
		/// Removes a row when OnDataGridCellClicked has set m_bDeleteRow and the click falls in the
		/// 15-pixel strip at the right of the row header, where the X is drawn. The new-row
		/// placeholder is never removed, and the flag is always cleared.
		/// </summary>
		private void OnDataGridCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if(m_bDeleteRow)
            {
				int nLeft = DataGridView3.RowHeadersWidth - 15;
				int nRight = DataGridView3.RowHeadersWidth;
				if(e.X >= nLeft && e.X <= nRight)
                {
                    if (!DataGridView3.Rows[e.RowIndex].IsNewRow)
                    { 
						DataGridView3.Rows.RemoveAt(e.RowIndex);
						m_nRowIndex = -1;
                    }
                }
				m_bDeleteRow = false;
			}
		}

		/// <summary>
		/// A first click on a row header marks that row; a second click on the same header sets the
		/// delete flag. The previously marked row is repainted so its X returns to white. Clicking
		/// a cell, a column header or the new row clears the mark.
		/// </summary>
		private void OnDataGridCellClicked(object sender, DataGridViewCellEventArgs e)
		{
			m_bDeleteRow = false;

			//	if clicked same for second time, mark it to delete it
			if(e.RowIndex != -1 && e.ColumnIndex == -1 && e.RowIndex == m_nPrevRowIndex && e.RowIndex == m_nRowIndex)
            {
				m_bDeleteRow = true;
				return;
            }

			//	unmark previous
			if(m_nPrevRowIndex != -1)
			{ 
				DataGridView3.InvalidateRow(m_nPrevRowIndex);
				m_nPrevRowIndex = -1;
            }

			//	mark current
			if (e.RowIndex != -1 && e.ColumnIndex == -1 && !DataGridView3.Rows[e.RowIndex].IsNewRow)
			{ 
				m_nRowIndex = e.RowIndex;
				m_nPrevRowIndex = e.RowIndex;
			}
			else
			{
				m_nRowIndex = -1;
			}
				
		}

		private void OnDataGridRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
			// The X sits 15 pixels inside the header's right edge and 5 pixels below the row top,
			// the same strip OnDataGridCellMouseClick tests.
			float fLeft = DataGridView3.RowHeadersWidth - 15;
			float fTop = e.RowBounds.Top + 5;

			Font DeleteFont = new Font(DataGridView3.Font.Name, (float)DataGridView3.Font.SizeInPoints, FontStyle.Bold);
			// Every row gets an X: black on the marked row, white elsewhere.
			if (e.RowIndex != -1 && e.RowIndex == m_nRowIndex)
            { 
				e.Graphics.DrawString("X", DeleteFont, Brushes.Black, fLeft, fTop);
            }
			else
            {
				e.Graphics.DrawString("X", DeleteFont, Brushes.White, fLeft, fTop);
			}

        }

		private void OnDataGridSelectionChanged(object sender, EventArgs e)
		{
		}

		#region _Measure Dialog Methods_

		/// <summary>
		/// MoveToContent skips leading whitespace and comments, so only the first element of the
		/// fragment is checked against COLORLAB.
		/// </summary>
		private bool LAB_FromString(string data)
		{
			var culture = new NumberFormatInfo();
			culture.NumberDecimalSeparator = ".";
			try
			{
				using (var reader = new StringReader(data))
				{
					using (var xmlTextReader = XmlReader.Create(reader, new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment }))
					{
						xmlTextReader.MoveToContent();

						if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == COLORLAB)
						{
							// A '.' decimal separator is used whatever the current culture. A
							// missing attribute converts to 0. Without a COLORLAB element, or on
							// XML errors, the previous L, A and B values are kept and false is
							// returned.
							dL = Convert.ToDouble(xmlTextReader.GetAttribute("L"), culture);
							dA = Convert.ToDouble(xmlTextReader.GetAttribute("A"), culture);
							dB = Convert.ToDouble(xmlTextReader.GetAttribute("B"), culture);
							return true;
						}
					}
				}
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is XmlException)
			{
			}
			return false;
		}

		/// <summary>
		/// Makes two calls through the native callback. "MeasureSingleColor" plus the window handle
		/// returns a COLORLAB reply. A "ConvertSingleColor" request with rounded L, A, B and
		/// nPlanes then returns comma-separated values, which fill f1..fn of a new row. Nothing
		/// happens if OpenWindow never set the callback.
		/// </summary>
		private void OnMeasureButtonClick(object sender, EventArgs e)
		{
			if (QueryMeasureDialog == null)
				return;

			string Query = "MeasureSingleColor";
			Query += this.Handle.ToString();
			// Capacity is twice MAX_BUFFER_SIZE characters, and the same number is passed as the
			// limit the callback may write.
			StringBuilder sbResult = new StringBuilder(MAX_BUFFER_SIZE * 2);
			QueryMeasureDialog(Query, sbResult, MAX_BUFFER_SIZE * 2, theQueue);
			if (sbResult.Length > 0 && LAB_FromString(sbResult.ToString()))
			{
				Query = "ConvertSingleColor";
				StringBuilder converted = new StringBuilder(MAX_BUFFER_SIZE * 2);

				// convert
				using (var writer = new StringWriter())
				{
					var settings = new XmlWriterSettings();
					settings.OmitXmlDeclaration = true;
					settings.Encoding = Encoding.UTF8;
					settings.ConformanceLevel = ConformanceLevel.Fragment;
					settings.Indent = true;
					settings.IndentChars = "\t";
					settings.NewLineChars = "\n";
					using (XmlWriter xmlWriter = XmlWriter.Create(writer, settings))
					{
						xmlWriter.WriteStartElement(CONVERTLAB);
						// Convert.ToInt32 rounds to the nearest integer, with halves going to the
						// even neighbour: 52.5 gives 52 and 53.5 gives 54.
						xmlWriter.WriteElementString("L", Convert.ToInt32(dL).ToString());
						xmlWriter.WriteElementString("A", Convert.ToInt32(dA).ToString());
						xmlWriter.WriteElementString("B", Convert.ToInt32(dB).ToString());
						xmlWriter.WriteElementString("OutChannels", nPlanes.ToString());
						xmlWriter.WriteEndElement();
					}
					// The XML fragment is appended directly after the command word in a single
					// query string.
					Query += writer.ToString();
				}
				QueryMeasureDialog(Query, converted, MAX_BUFFER_SIZE * 2, theQueue);

				if (converted.Length > 0)
				{
					var ret = converted.ToString().Split(',');

					DataView dataView = (DataView)DataGridView3.DataSource;

					//	add the name
					DataRow dataRow = dataView.Table.NewRow();
					// The counter advances before the key check, so a skipped row still uses up a
					// number.
					nNameCount++;
					string szName = Utilities.Translator.Translate(Properties.Resources.name_request);
					szName += nNameCount.ToString();
					dataRow["name"] = szName;
					dataRow["SHORTNAME"] = mcurrentshort;
					dataRow["nColor"] = ColorsComboBox.Text;

					for (int i = 0; i < ret.Length; i++)
					{
						string szFx = "f" + (i + 1).ToString().Trim();
						dataRow[szFx] = ret[i];
					}

					object[] PrimaryKeys =
					{
						dataRow.ItemArray[0],
						dataRow.ItemArray[1],
						dataRow.ItemArray[2]
					};

					// The row is added to the full SPOT table, so it shows only if its printer and
					// model match the view filter.
					if (!dataView.Table.Rows.Contains(PrimaryKeys))
					{
						dataView.Table.Rows.Add(dataRow);
					}
				}
			}
		}
		#endregion _Measure Dialog Methods_

		#region Implementierung_
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls and wires their events: printer and color combo changes drive table
		/// loading, and the grid's cell, paint and error events drive validation and the row delete
		/// mark. The grid starts disabled and edits on F2.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			this.SpotColor = new System.Data.DataSet();
			this.ExportButton = new System.Windows.Forms.Button();
			this.ImportButton = new System.Windows.Forms.Button();
			this.DataRangeLabel = new System.Windows.Forms.Label();
			this.ExitButton = new System.Windows.Forms.Button();
			this.ColorsLabel = new System.Windows.Forms.Label();
			this.PrinterLabel = new System.Windows.Forms.Label();
			this.ColorsComboBox = new System.Windows.Forms.ComboBox();
			this.PrinterComboBox = new System.Windows.Forms.ComboBox();
			this.DataGridView3 = new System.Windows.Forms.DataGridView();
			this.ImportCxFButton = new System.Windows.Forms.Button();
			this.SaveButton = new System.Windows.Forms.Button();
			this.SaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.SaveFileDialog2 = new System.Windows.Forms.SaveFileDialog();
			this.CreateSwatchButton = new System.Windows.Forms.Button();
			this.TextBox1 = new System.Windows.Forms.TextBox();
			this.ColorVariatiobnButton = new System.Windows.Forms.Button();
			this.MeasureButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.SpotColor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.DataGridView3)).BeginInit();
			this.SuspendLayout();
			// 
			// SpotColor
			// 
			this.SpotColor.DataSetName = "SpotColor";
			// 
			// ExportButton
			// 
			this.ExportButton.Location = new System.Drawing.Point(760, 34);
			this.ExportButton.Name = "ExportButton";
			this.ExportButton.Size = new System.Drawing.Size(87, 32);
			this.ExportButton.TabIndex = 43;
			this.ExportButton.Text = Utilities.Translator.Translate(Properties.Resources.export);
			this.ExportButton.UseVisualStyleBackColor = true;
			this.ExportButton.Click += new System.EventHandler(this.OnExport);
			GenericHelpers.HelpManager.RegisterForHelp(this.ExportButton, GenericHelpers.HelpElementID.ManageDeviceSpots_Export);
			// 
			// ImportButton
			// 
			this.ImportButton.Location = new System.Drawing.Point(664, 34);
			this.ImportButton.Name = "ImportButton";
			this.ImportButton.Size = new System.Drawing.Size(87, 32);
			this.ImportButton.TabIndex = 42;
			this.ImportButton.Text = Utilities.Translator.Translate(Properties.Resources.import);
			this.ImportButton.UseVisualStyleBackColor = true;
			this.ImportButton.Click += new System.EventHandler(this.OnImport);
			GenericHelpers.HelpManager.RegisterForHelp(this.ImportButton, GenericHelpers.HelpElementID.ManageDeviceSpots_Import);
			// 
			// DataRangeLabel
			// 
			this.DataRangeLabel.AutoSize = true;
			this.DataRangeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DataRangeLabel.Location = new System.Drawing.Point(370, 133);
			this.DataRangeLabel.Name = "DataRangeLabel";
			this.DataRangeLabel.Size = new System.Drawing.Size(64, 20);
			this.DataRangeLabel.TabIndex = 41;
			this.DataRangeLabel.Text = Utilities.Translator.Translate(Properties.Resources.data_range_label);
			// 
			// ExitButton
			// 
			this.ExitButton.Location = new System.Drawing.Point(728, 490);
			this.ExitButton.Name = "ExitButton";
			this.ExitButton.Size = new System.Drawing.Size(119, 33);
			this.ExitButton.TabIndex = 55;
			this.ExitButton.Text = Utilities.Translator.Translate(Properties.Resources.exit);
			this.ExitButton.UseVisualStyleBackColor = true;
			this.ExitButton.Click += new System.EventHandler(this.OnExit);
			// 
			// ColorsLabel
			// 
			this.ColorsLabel.AutoSize = true;
			this.ColorsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ColorsLabel.Location = new System.Drawing.Point(53, 78);
			this.ColorsLabel.Name = "ColorsLabel";
			this.ColorsLabel.Size = new System.Drawing.Size(60, 20);
			this.ColorsLabel.TabIndex = 39;
			this.ColorsLabel.Text = Utilities.Translator.Translate(Properties.Resources.colors);
			// 
			// PrinterLabel
			// 
			this.PrinterLabel.AutoSize = true;
			this.PrinterLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.PrinterLabel.Location = new System.Drawing.Point(53, 20);
			this.PrinterLabel.Name = "PrinterLabel";
			this.PrinterLabel.Size = new System.Drawing.Size(62, 20);
			this.PrinterLabel.TabIndex = 38;
			this.PrinterLabel.Text = Utilities.Translator.Translate(Properties.Resources.printer);
			// 
			// ColorsComboBox
			// 
			this.ColorsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ColorsComboBox.FormattingEnabled = true;
			this.ColorsComboBox.Location = new System.Drawing.Point(57, 103);
			this.ColorsComboBox.Name = "ColorsComboBox";
			this.ColorsComboBox.Size = new System.Drawing.Size(331, 21);
			this.ColorsComboBox.TabIndex = 37;
			this.ColorsComboBox.SelectedIndexChanged += new System.EventHandler(this.OnColorSelctionChanged);
			// 
			// PrinterComboBox
			// 
			this.PrinterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.PrinterComboBox.FormattingEnabled = true;
			this.PrinterComboBox.Location = new System.Drawing.Point(57, 45);
			this.PrinterComboBox.Name = "PrinterComboBox";
			this.PrinterComboBox.Size = new System.Drawing.Size(533, 21);
			this.PrinterComboBox.TabIndex = 36;
			this.PrinterComboBox.SelectedIndexChanged += new System.EventHandler(this.OnPrinterSelctionChanged);
			// 
			// DataGridView3
			// 
			this.DataGridView3.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.DataGridView3.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.DataGridView3.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnF2;
			this.DataGridView3.Enabled = false;
			this.DataGridView3.Location = new System.Drawing.Point(6, 160);
			this.DataGridView3.Name = "DataGridView3";
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.DataGridView3.RowsDefaultCellStyle = dataGridViewCellStyle1;
			this.DataGridView3.RowTemplate.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.DataGridView3.Size = new System.Drawing.Size(861, 314);
			this.DataGridView3.TabIndex = 35;
			this.DataGridView3.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnDataGridCellContentClicked);
			this.DataGridView3.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnDataGridCellEndEdit);
			this.DataGridView3.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.OnDataGridCellValidating);
			this.DataGridView3.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnDataGridCellClicked);
			this.DataGridView3.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.OnDataGridRowPostPaint);
			this.DataGridView3.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.OnDataGridCellMouseClick);
			this.DataGridView3.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.OnDataGridDataError);
			this.DataGridView3.NewRowNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.OnDataGridNewRowNeeded);
			this.DataGridView3.SelectionChanged += new System.EventHandler(this.OnDataGridSelectionChanged);
			// 
			// ImportCxFButton
			// 
			this.ImportCxFButton.Location = new System.Drawing.Point(57, 490);
			this.ImportCxFButton.Name = "ImportCxFButton";
			this.ImportCxFButton.Size = new System.Drawing.Size(150, 33);
			this.ImportCxFButton.TabIndex = 51;
			this.ImportCxFButton.Text = Utilities.Translator.Translate(Properties.Resources.import_CXF);
			this.ImportCxFButton.UseVisualStyleBackColor = true;
			this.ImportCxFButton.Click += new System.EventHandler(this.OnImportCXF);
			// 
			// SaveButton
			// 
			this.SaveButton.Location = new System.Drawing.Point(600, 490);
			this.SaveButton.Name = "SaveButton";
			this.SaveButton.Size = new System.Drawing.Size(119, 33);
			this.SaveButton.TabIndex = 54;
			this.SaveButton.Text = Utilities.Translator.Translate(Properties.Resources.save);
			this.SaveButton.UseVisualStyleBackColor = true;
			this.SaveButton.Click += new System.EventHandler(this.OnSave);
			// 
			// CreateSwatchButton
			// 
			this.CreateSwatchButton.Location = new System.Drawing.Point(745, 88);
			this.CreateSwatchButton.Name = "CreateSwatchButton";
			this.CreateSwatchButton.Size = new System.Drawing.Size(102, 36);
			this.CreateSwatchButton.TabIndex = 45;
			this.CreateSwatchButton.Text = Utilities.Translator.Translate(Properties.Resources.create_swatch);
			this.CreateSwatchButton.UseVisualStyleBackColor = true;
			this.CreateSwatchButton.Click += new System.EventHandler(this.OnCreateSwatch);
			GenericHelpers.HelpManager.RegisterForHelp(this.CreateSwatchButton, GenericHelpers.HelpElementID.ManageDeviceSpots_CreateSwatch);
			// 
			// TextBox1
			// 
			this.TextBox1.Location = new System.Drawing.Point(75, 561);
			this.TextBox1.Multiline = true;
			this.TextBox1.Name = "TextBox1";
			this.TextBox1.Size = new System.Drawing.Size(682, 185);
			this.TextBox1.TabIndex = 44;
			this.TextBox1.Visible = false;
			// 
			// ColorVariatiobnButton
			// 
			this.ColorVariatiobnButton.Location = new System.Drawing.Point(627, 88);
			this.ColorVariatiobnButton.Name = "ColorVariatiobnButton";
			this.ColorVariatiobnButton.Size = new System.Drawing.Size(102, 36);
			this.ColorVariatiobnButton.TabIndex = 45;
			this.ColorVariatiobnButton.Text = Utilities.Translator.Translate(Properties.Resources.color_variation);
			this.ColorVariatiobnButton.UseVisualStyleBackColor = true;
			this.ColorVariatiobnButton.Click += new System.EventHandler(OnCreateVariableSwatch);
			GenericHelpers.HelpManager.RegisterForHelp(this.ColorVariatiobnButton, GenericHelpers.HelpElementID.ManageDeviceSpots_ColorVariatiobn);
			// 
			// MeasureButton
			// 
			this.MeasureButton.Location = new System.Drawing.Point(509, 88);
			this.MeasureButton.Name = "MeasureButton";
			this.MeasureButton.Size = new System.Drawing.Size(102, 36);
			this.MeasureButton.TabIndex = 56;
			this.MeasureButton.Text = Utilities.Translator.Translate(Properties.Resources.measure);
			this.MeasureButton.UseVisualStyleBackColor = true;
			this.MeasureButton.Click += new System.EventHandler(this.OnMeasureButtonClick);
			// 
			// DeviceSpot
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(873, 536);
			this.Controls.Add(this.MeasureButton);
			this.Controls.Add(this.ExportButton);
			this.Controls.Add(this.ImportButton);
			this.Controls.Add(this.DataRangeLabel);
			this.Controls.Add(this.ExitButton);
			this.Controls.Add(this.ColorsLabel);
			this.Controls.Add(this.PrinterLabel);
			this.Controls.Add(this.ColorsComboBox);
			this.Controls.Add(this.PrinterComboBox);
			this.Controls.Add(this.DataGridView3);
			this.Controls.Add(this.ImportCxFButton);
			this.Controls.Add(this.SaveButton);
			this.Controls.Add(this.ColorVariatiobnButton);
			this.Controls.Add(this.CreateSwatchButton);
			this.Controls.Add(this.TextBox1);
			this.Name = "DeviceSpot";
			this.Text = Utilities.Translator.Translate(Properties.Resources.device_spot);
			this.Load += new System.EventHandler(this.OnLoadForm);
			((System.ComponentModel.ISupportInitialize)(this.SpotColor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DataGridView3)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components;
		internal System.Data.DataSet SpotColor;
		internal System.Windows.Forms.Button ExportButton;
		internal System.Windows.Forms.Button ImportButton;
		internal System.Windows.Forms.Label DataRangeLabel;
		internal System.Windows.Forms.Button ExitButton;
		internal System.Windows.Forms.Label ColorsLabel;
		internal System.Windows.Forms.Label PrinterLabel;
		internal System.Windows.Forms.ComboBox ColorsComboBox;
		internal System.Windows.Forms.ComboBox PrinterComboBox;
		internal System.Windows.Forms.DataGridView DataGridView3;
		internal System.Windows.Forms.Button ImportCxFButton;
		internal System.Windows.Forms.Button SaveButton;
		internal System.Windows.Forms.SaveFileDialog SaveFileDialog1;
		internal System.Windows.Forms.SaveFileDialog SaveFileDialog2;
		internal System.Windows.Forms.Button CreateSwatchButton;
		internal System.Windows.Forms.TextBox TextBox1;
		internal System.Windows.Forms.Button ColorVariatiobnButton;
		internal System.Windows.Forms.Button MeasureButton;

		#endregion Implementierung_
	}
}
