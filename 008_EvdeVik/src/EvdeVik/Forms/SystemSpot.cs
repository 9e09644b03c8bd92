/*
 * Lets the user edit a table of named spot colours, shown in three grids, and saves it back to the
 * SpotAppend.xml file under the application's startup folder. The DataSet SpotColor holds the
 * table, and each grid views its rows through a DataView filtered on the type column: '2' for Lab,
 * '0' for RGB and '1' for CMYK. Cell validators keep channel values in range, and clicking a row
 * header twice deletes that row. CxF files can be imported into the table or exported from it. A
 * spectrophotometer is driven by text queries sent through the host callback, and a measured Lab
 * reading can fill the selected Lab row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using EvdeVik.CxFColors;
using EvdeVik.Utilities;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml.Linq;
using EvdeVik.Properties;
using System.Xml;
using System.Globalization;

namespace EvdeVik.Forms
{
	/// <summary>
	/// Every row of the spot table has this cell layout: 0 is the name (the primary key), 1 to 3
	/// are the first three channels, 4 is f4 (black for CMYK, otherwise 0) and 5 is type. The
	/// validators and the export code read cells by these positions.
	/// </summary>
	public class SystemSpot : Form
	{
		/// <summary>
		/// Host callback: the query goes out as a wide string, and the reply is written into the
		/// StringBuilder, whose capacity is passed as the third argument (1024 at every call here).
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public delegate void CallbackDelegate([MarshalAs(UnmanagedType.LPWStr)] string query, StringBuilder result, int capcity);

		/// <summary>
		/// Every CxF file imported in this session is kept, even when the user cancels the
		/// colour-space picker, so that export can reuse those files' colour objects.
		/// </summary>
		private List<CxFFile> m_CxFFiles;

        /// <summary>
        /// Element name that LAB_FromString expects in a measurement reply.
        /// </summary>
        private const string COLORLAB = "COLORLAB";
        /// <summary>
        /// Set only by LAB_FromString, and true only when the last reply held a COLORLAB element.
        /// OnMeasureSpot checks it before writing into a grid row.
        /// </summary>
        private bool m_bLabRead = false;

		/// <summary>
		/// Receives the ConnectSpectro, DisconnectSpectro, MeasureMessage and MeasureSpot queries.
		/// </summary>
		public CallbackDelegate queueCallback;
		/// <summary>
		/// Fixed en-US culture, used when grid cells are converted to decimal for CxF export.
		/// </summary>
		private System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

        /// <summary>
        /// Armed by OnCellClicked when a marked row's header is clicked a second time.
        /// OnCellMouseClick reads and clears it. One flag serves all three grids.
        /// </summary>
        private bool m_bDeleteRow = false;
        /// <summary>
        /// Row of each grid that shows the "X" delete mark, or -1 for none. OnRowPostPaint reads
        /// these values.
        /// </summary>
        private int m_nLABRowIndex = -1;
        private int m_nRGBRowIndex = -1;
        private int m_nCMYKRowIndex = -1;

        /// <summary>
        /// Row that was last marked in each grid. OnCellClicked invalidates it so the old "X" is
        /// repainted away.
        /// </summary>
        private int m_nPrevLABRowIndex = -1;
        private int m_nPrevRGBRowIndex = -1;
        private int m_nPrevCMYKRowIndex = -1;


        /// <summary>
        /// Last Lab reading parsed by LAB_FromString. These keep their old values when a reply
        /// cannot be parsed.
        /// </summary>
        public Double L = 0.0;
        public Double A = 0.0;
        public Double B = 0.0;
        /// <summary>
        /// Set from the ConnectSpectro reply. It gates the Measure button and makes both exit paths
        /// send DisconnectSpectro.
        /// </summary>
        public bool connected = false;

        /// <summary>
        /// The callback is stored first, so it is in place before any handler wired in
        /// InitializeComponent can run. The table is loaded later, in OnLoadForm.
        /// </summary>
        public SystemSpot(CallbackDelegate callback)
		{
			queueCallback = callback;

			InitializeComponent();
			CenterToScreen();
			m_CxFFiles = new List<CxFFile>();
		}

		/// <summary>
		/// Looks the column up by its data-column name and sets its header text. The cell
		/// validators later find columns by comparing this HeaderText, so the text set here must
		/// match the strings they compare against.
		/// </summary>
		private void SetColumsName(ref DataGridView dataGridView, string szCurCol, string szNewCol, int nMinimumWidth)
		{
			DataGridViewColumn dcol = dataGridView.Columns[szCurCol];
			dcol.HeaderText = szNewCol;
			dcol.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dcol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dcol.MinimumWidth = nMinimumWidth;
		}

		/// <summary>
		/// Runs once, on Load. It reads the spot XML, then binds three filtered views of the same
		/// table to the three grids.
		/// </summary>
		private void OnLoadForm(object sender, EventArgs e)
		{
			string file = Application.StartupPath;
			file += "\\PDF\\Resource\\SpotAppend.xml";
			try {
				// If the read fails, the form is disposed and the error message is shown. Return
				// then leaves every grid unbound.
				SpotColor.ReadXml(file);
			} catch (Exception ex) {
				base.Dispose();
				MessageBox.Show(Translator.Translate(EvdeVik.Properties.Resources.there_was_a_problem_opening_the_data_file) + file, Translator.Translate(EvdeVik.Properties.Resources.data_file_Error), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ex.ToString();
				return;
			}

            // build LAB data view
            DataView LABDataView = new DataView(SpotColor.Tables[0]);
            // All three views share Tables[0], so this key is set on the same table three times.
            // AddSpotRowToDataSet needs it, because Rows.Find fails on a table with no primary
            // key.
            DataColumn[] LABkey = new DataColumn[1];
            LABkey[0] = LABDataView.Table.Columns[0];
            LABDataView.Table.PrimaryKey = LABkey;

            LABDataView.AllowDelete = true;
            LABDataView.AllowEdit = true;
            // The filter compares type with the text '2'. Rows that the validators or the import
            // stamp with type 2 show up in this grid.
            LABDataView.RowFilter = "(type = '2')";

            this.LABGridView.DataSource = LABDataView;

            SetColumsName(ref this.LABGridView, "name", Translator.Translate(EvdeVik.Properties.Resources.spot_color_name), 200);
			SetColumsName(ref this.LABGridView, "f1", "L", 60);
			SetColumsName(ref this.LABGridView, "f2", "a", 60);
			SetColumsName(ref this.LABGridView, "f3", "b", 60);
			// Lab has only three channels, so f4 stays hidden here. Type is hidden in every grid
			// because the view's filter already fixes it.
			this.LABGridView.Columns["f4"].Visible = false;
			this.LABGridView.Columns["type"].Visible = false;
			this.LABGridView.ColumnHeadersDefaultCellStyle.Font = new Font(this.LABGridView.Font, FontStyle.Bold);


            // build RGB data view
            DataView RGBDataView = new DataView(SpotColor.Tables[0]);
            DataColumn[] RGBkey = new DataColumn[1];
            RGBkey[0] = RGBDataView.Table.Columns[0];
            RGBDataView.Table.PrimaryKey = RGBkey;

            RGBDataView.AllowDelete = true;
            RGBDataView.AllowEdit = true;
            RGBDataView.RowFilter = "(type = '0')";

            this.RGBGridView.DataSource = RGBDataView;

            SetColumsName(ref this.RGBGridView, "name", Translator.Translate(EvdeVik.Properties.Resources.spot_color_name), 200);
			SetColumsName(ref this.RGBGridView, "f1", Translator.Translate(EvdeVik.Properties.Resources.red), 60);
			SetColumsName(ref this.RGBGridView, "f2", Translator.Translate(EvdeVik.Properties.Resources.green), 60);
			SetColumsName(ref this.RGBGridView, "f3", Translator.Translate(EvdeVik.Properties.Resources.blue), 60);
			this.RGBGridView.Columns["f4"].Visible = false;
			this.RGBGridView.Columns["type"].Visible = false;
			this.RGBGridView.ColumnHeadersDefaultCellStyle.Font = new Font(this.RGBGridView.Font, FontStyle.Bold);

            // build CMYK data view
            DataView CMYKDataView = new DataView(SpotColor.Tables[0]);
            DataColumn[] CMYKkey = new DataColumn[1];
            CMYKkey[0] = CMYKDataView.Table.Columns[0];
            CMYKDataView.Table.PrimaryKey = CMYKkey;

            CMYKDataView.AllowDelete = true;
            CMYKDataView.AllowEdit = true;
            CMYKDataView.RowFilter = "(type = '1')";

            this.CMYKGridView.DataSource = CMYKDataView;

            SetColumsName(ref this.CMYKGridView, "name", Translator.Translate(EvdeVik.Properties.Resources.spot_color_name), 200);
			SetColumsName(ref this.CMYKGridView, "f1", Translator.Translate(EvdeVik.Properties.Resources.cyan), 60);
			SetColumsName(ref this.CMYKGridView, "f2", Translator.Translate(EvdeVik.Properties.Resources.magenta), 60);
			SetColumsName(ref this.CMYKGridView, "f3", Translator.Translate(EvdeVik.Properties.Resources.yellow), 60);
			SetColumsName(ref this.CMYKGridView, "f4", Translator.Translate(EvdeVik.Properties.Resources.black), 60);
			this.CMYKGridView.Columns["type"].Visible = false;
			this.CMYKGridView.ColumnHeadersDefaultCellStyle.Font = new Font(this.CMYKGridView.Font, FontStyle.Bold);

						
			// Both spectro buttons stay off until OnLABGridViewSelectionChanged sees a usable Lab
			// row. Only the Lab grid has that handler.
			btnMeasure.Enabled = false;
			btnSpectroSetup.Enabled = false;
		}

		/// <summary>
		/// Clears the last measurement text and decides whether measuring is allowed for the
		/// current Lab selection. Measure is enabled only after a successful connect.
		/// </summary>
		private void OnLABGridViewSelectionChanged(object sender, EventArgs e)
		{
			MeasureText.Text = "";
			DataGridViewSelectedRowCollection selected_row = this.LABGridView.SelectedRows;
			if (selected_row.Count == 1) {
				DataGridViewRow row = selected_row[0];
				DataGridViewCellCollection cells = row.Cells;
				DataGridViewCell cell = cells[0];
				DataGridViewCell cell1 = cells[1];
				DataGridViewCell cell2 = cells[2];
				DataGridViewCell cell3 = cells[3];

				string color_value = "";
				// If any of the three channel cells is empty, all three are set to 0 and
				// color_value stays empty.
				if (cell1.Value != DBNull.Value && cell2.Value != DBNull.Value && cell3.Value != DBNull.Value) {
					color_value = "L=";
					color_value += Convert.ToDouble(cell1.Value).ToString();
					color_value += " a=";
					color_value += Convert.ToDouble(cell2.Value).ToString();
					color_value += " b=";
					color_value += Convert.ToDouble(cell3.Value).ToString();
				} else {
					row.Cells[1].Value = 0;
					row.Cells[2].Value = 0;
					row.Cells[3].Value = 0;
				}

				// A measurement needs a non-empty name that differs from the built value text. For
				// example, name "Red 1" against "L=50 a=10 b=5" enables the buttons, and an empty
				// (DBNull) name disables them.
				if (cell.Value.ToString().Length > 0 && cell.Value.ToString() != color_value) {
					if (connected) {
						btnMeasure.Enabled = true;
					}
					btnSpectroSetup.Enabled = true;
				} else {
					btnMeasure.Enabled = false;
					btnSpectroSetup.Enabled = false;
				}
			} else {
				btnMeasure.Enabled = false;
				btnSpectroSetup.Enabled = false;
			}
		}

		/// <summary>
		/// Runs before a Lab cell edit is accepted. Setting e.Cancel keeps the user in the cell
		/// until the value parses and is in range.
		/// </summary>
		private void OnLABCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Empty channel cells are filled with 0, so a row that is only partly typed still
			// holds numbers for the table's columns.
			if (DBNull.Value.Equals(LABGridView.Rows[e.RowIndex].Cells[1].Value)) {
				LABGridView.Rows[e.RowIndex].Cells[1].Value = 0;
			}

			if (DBNull.Value.Equals(LABGridView.Rows[e.RowIndex].Cells[2].Value)) {
				LABGridView.Rows[e.RowIndex].Cells[2].Value = 0;
			}

			if (DBNull.Value.Equals(LABGridView.Rows[e.RowIndex].Cells[3].Value)) {
				LABGridView.Rows[e.RowIndex].Cells[3].Value = 0;
			}

			// A row with no type yet is a new row. Stamping f4 = "0" and type = "2" keeps it
			// inside the Lab view's filter once it is committed.
			if (DBNull.Value.Equals(LABGridView.Rows[e.RowIndex].Cells[5].Value)) {
				LABGridView.Rows[e.RowIndex].Cells[4].Value = "0";
				LABGridView.Rows[e.RowIndex].Cells[5].Value = "2";
			}


			string str = this.LABGridView.Columns[e.ColumnIndex].HeaderText;
            // An empty name only sets the row's error text. Cancel is not set, so the edit is not
            // blocked.
            if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.spot_color_name)) && string.IsNullOrEmpty(e.FormattedValue.ToString()))
			{
				this.LABGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.spot_name_warning);
			}
			
			// The blank placeholder row skips the range checks.
			if (this.LABGridView.Rows[e.RowIndex].IsNewRow) {
				return;
			}

			// "L", "a" and "b" are the header texts set in OnLoadForm.
			if (str.Equals("L"))
			{
				decimal value;
				// new decimal(0, 0, 0, false, 1) is 0.0, so L must parse as a decimal from 0 to
				// 100. For example, 100.5 or "abc" is rejected.
				if (!decimal.TryParse(e.FormattedValue.ToString(), out value) || value < new decimal(0, 0, 0, false, 1) || value > 100)
				{
					this.LABGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.color_channel_value_warning);
					e.Cancel = true;
				}
			}
			if (str.Equals("a"))
			{
				decimal value;
				// new decimal(1280, 0, 0, true, 1) is -128.0, so a must lie from -128 to 127.
				if (!decimal.TryParse(e.FormattedValue.ToString(), out value) || value < new decimal(1280, 0, 0, true, 1) || value > 127)
				{
					this.LABGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.ab_value_warning);
					e.Cancel = true;
				}
			}
			if (str.Equals("b"))
			{
				decimal value;
				// b uses the same range as a, from -128 to 127.
				if (!decimal.TryParse(e.FormattedValue.ToString(), out value) || value < new decimal(1280, 0, 0, true, 1) || value > 127)
				{
					this.LABGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.ab_value_warning);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Same as the Lab validator, but for RGB: new rows are stamped with type "0", and channels
		/// must be whole numbers.
		/// </summary>
		private void OnRGBCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (DBNull.Value.Equals(RGBGridView.Rows[e.RowIndex].Cells[1].Value)) {
				RGBGridView.Rows[e.RowIndex].Cells[1].Value = 0;
			}

			if (DBNull.Value.Equals(RGBGridView.Rows[e.RowIndex].Cells[2].Value)) {
				RGBGridView.Rows[e.RowIndex].Cells[2].Value = 0;
			}

			if (DBNull.Value.Equals(RGBGridView.Rows[e.RowIndex].Cells[3].Value)) {
				RGBGridView.Rows[e.RowIndex].Cells[3].Value = 0;
			}

			if (DBNull.Value.Equals(RGBGridView.Rows[e.RowIndex].Cells[5].Value)) {
				RGBGridView.Rows[e.RowIndex].Cells[4].Value = "0";
				RGBGridView.Rows[e.RowIndex].Cells[5].Value = "0";
			}

			string str = this.RGBGridView.Columns[e.ColumnIndex].HeaderText;
            if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.spot_color_name)) && string.IsNullOrEmpty(e.FormattedValue.ToString()))
			{
				this.RGBGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.spot_name_warning);
			}

			if (this.RGBGridView.Rows[e.RowIndex].IsNewRow) {
				return;
			}

			// Channel columns are found by their translated header text, which must equal what
			// SetColumsName assigned.
			if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.red)))
			{
				int value;
				// int.TryParse rejects fractions, so "12.5" fails just as 256 does. The allowed
				// range is 0 to 255.
				if (!int.TryParse(e.FormattedValue.ToString(), out value) || value < 0 || value > 255)
				{
					this.RGBGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.rgb_value_warning);
					e.Cancel = true;
				}
			}
			if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.green)))
			{
				int value;
				if (!int.TryParse(e.FormattedValue.ToString(), out value) || value < 0 || value > 255)
				{
					this.RGBGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.rgb_value_warning);
					e.Cancel = true;
				}
			}
			if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.blue)))
			{
				int value;
				if (!int.TryParse(e.FormattedValue.ToString(), out value) || value < 0 || value > 255)
				{
					this.RGBGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.rgb_value_warning);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// CMYK validator. All four channels, f4 (black) included, default to 0, and new rows get
		/// type "1".
		/// </summary>
		private void OnCMYKCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (DBNull.Value.Equals(CMYKGridView.Rows[e.RowIndex].Cells[1].Value)) {
				CMYKGridView.Rows[e.RowIndex].Cells[1].Value = 0;
			}

			if (DBNull.Value.Equals(CMYKGridView.Rows[e.RowIndex].Cells[2].Value)) {
				CMYKGridView.Rows[e.RowIndex].Cells[2].Value = 0;
			}

			if (DBNull.Value.Equals(CMYKGridView.Rows[e.RowIndex].Cells[3].Value)) {
				CMYKGridView.Rows[e.RowIndex].Cells[3].Value = 0;
			}

			if (DBNull.Value.Equals(CMYKGridView.Rows[e.RowIndex].Cells[4].Value)) {
				CMYKGridView.Rows[e.RowIndex].Cells[4].Value = 0;
			}

			if (DBNull.Value.Equals(CMYKGridView.Rows[e.RowIndex].Cells[5].Value)) {
				CMYKGridView.Rows[e.RowIndex].Cells[5].Value = "1";
			}


			string str = CMYKGridView.Columns[e.ColumnIndex].HeaderText;
            if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.spot_color_name)) && string.IsNullOrEmpty(e.FormattedValue.ToString()))
			{
				CMYKGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.spot_name_warning);
			}

			if (CMYKGridView.Rows[e.RowIndex].IsNewRow) {
				return;
			}

			if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.cyan)))
			{
				int value;
				// Each CMYK channel must be a whole number from 0 to 100.
				if (!int.TryParse(e.FormattedValue.ToString(), out value) || value < 0 || value > 100)
				{
					CMYKGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.color_channel_value_warning);
					e.Cancel = true;
				}
			}
			if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.magenta)))
			{
				int value;
				if (!int.TryParse(e.FormattedValue.ToString(), out value) || value < 0 || value > 100)
				{
					CMYKGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.color_channel_value_warning);
					e.Cancel = true;
				}
			}
			if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.yellow)))
			{
				int value;
				if (!int.TryParse(e.FormattedValue.ToString(), out value) || value < 0 || value > 100)
				{
					CMYKGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.color_channel_value_warning);
					e.Cancel = true;
				}
			}
			if (str.Equals(Translator.Translate(EvdeVik.Properties.Resources.black)))
			{
				int value;
				if (!int.TryParse(e.FormattedValue.ToString(), out value) || value < 0 || value > 100)
				{
					CMYKGridView.Rows[e.RowIndex].ErrorText = Translator.Translate(EvdeVik.Properties.Resources.color_channel_value_warning);
					e.Cancel = true;
				}
			}
		}


		/// <summary>
		/// Shared by all three grids. The "row incomplete" box is shown first for every data error,
		/// and then the error context decides what more happens.
		/// </summary>
		private void OnDataGridDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
            string caption = Translator.Translate(EvdeVik.Properties.Resources.row_Incomplete);
			string message = Translator.Translate(EvdeVik.Properties.Resources.current_row_is_incomplete_and_will_be_deleted);

            MessageBox.Show(message, caption);
			
			// A commit error only clears the row's error text.
			if (e.Context == DataGridViewDataErrorContexts.Commit) {
				((DataGridView)sender).Rows[e.RowIndex].ErrorText = string.Empty;
				return;
			} else {
				if (e.Context == DataGridViewDataErrorContexts.CurrentCellChange) {
					message = "Cell change";
					MessageBox.Show(message);
					return;
				} else {
					// A constraint violation, such as a name that duplicates the primary key, is
					// marked on the row and cell, and ThrowException is set to false so no
					// exception is raised.
					if ((e.Context != DataGridViewDataErrorContexts.Parsing) && (e.Context != DataGridViewDataErrorContexts.LeaveControl) && (e.Exception is ConstraintException)) {
						message = "an error";
						DataGridView view = (DataGridView)sender;
						view.Rows[e.RowIndex].ErrorText = message;
						view.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = message;
						e.ThrowException = false;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Clears the warning text set during validation once the edit ends.
		/// </summary>
		private void OnDataGridCellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			((DataGridView)sender).Rows[e.RowIndex].ErrorText = string.Empty;
		}

		/// <summary>
		/// Adds one colour to the shared table, replacing any row with the same name. The name is
		/// the primary key across all types, so importing "Blue" as Lab replaces an RGB "Blue".
		/// </summary>
		private void AddSpotRowToDataSet(string colorName, List<Tuple<string, decimal>> ColorValues, int colorType)
		{
			DataRow newRow = SpotColor.Tables[0].NewRow();

			// Name
			newRow["name"] = colorName;   // f4 column
            // f4 is preset to 0, so three-channel colours leave it at 0, while a fourth CMYK value
            // overwrites it below.
            newRow[4] = Convert.ChangeType(0, newRow.Table.Columns[4].DataType);

			// Value
			int i = 1;
			foreach (Tuple<string, decimal> item in ColorValues) {
				// The values go into columns 1, 2, 3 and so on, in list order, each converted to
				// that column's type. For example, Lab (50, 10, -5) becomes f1=50, f2=10, f3=-5.
				newRow[i] = Convert.ChangeType(item.Item2, newRow.Table.Columns[i++].DataType);
			}

			// Type
			newRow["type"] = Convert.ChangeType(colorType, newRow.Table.Columns["type"].DataType);            

			// Rows.Find uses the primary key that OnLoadForm set, so this method depends on
			// OnLoadForm having run.
			DataRow Found_row = SpotColor.Tables[0].Rows.Find(colorName);
			if (Found_row != null) {
				SpotColor.Tables[0].Rows.Remove(Found_row);
			}
			SpotColor.Tables[0].Rows.Add(newRow);
		}

		private void OnImportCXF(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			try {
				openFileDialog.Filter = "cxf files (*.cxf)|*.cxf";
				openFileDialog.RestoreDirectory = true;
				openFileDialog.DefaultExt = ".cxf";
				if (openFileDialog.ShowDialog() == DialogResult.OK) {
					// The file's colours are loaded first, and the file is added to m_CxFFiles
					// before the user picks a colour space.
					CxFFile CxFFile = new CxFFile(openFileDialog.FileName);
					CxFFile.LoadColorsFromFile();

					m_CxFFiles.Add(CxFFile);

					List<string> param = new List<string> {Translator.Translate(EvdeVik.Properties.Resources.CXF_color_space),
															Translator.Translate(EvdeVik.Properties.Resources.which_CXF_color_space),
															Translator.Translate(EvdeVik.Properties.Resources.invalid_CXF_file)};

					CxFCSPicker Picker = new CxFCSPicker(CxFFile, ref param);

					// -1 means no colour space was chosen, and nothing is imported. Otherwise 0 is
					// Lab, 1 is Fogra, 2 is CMYK and 3 is RGB.
					int color_space = Picker.m_nCxF_CS;
					if (color_space != -1) {
						foreach (CxFColorObject CxFColorObject in CxFFile.m_CxFColors) {
							string CxFColorName = CxFColorObject.ColorName.Trim();
							switch (color_space) {
								case 0: // LAB
								// A colour is added only when it has the full channel count for
								// the chosen space. Others are skipped without notice.
								if (CxFColorObject.ColorValuesLAB.Count == 3) {
										AddSpotRowToDataSet(CxFColorName, CxFColorObject.ColorValuesLAB, 2);
								}
								break;

							// Fogra values are stored as type 2, so they appear in the Lab grid.
							case 1: // Fogra
								if (CxFColorObject.ColorValuesFogra.Count == 3) {
									AddSpotRowToDataSet(CxFColorName, CxFColorObject.ColorValuesFogra, 2);
								}
								break;
							   
							case 2: // CMYK
								if (CxFColorObject.ColorValuesCMYK.Count == 4) {
									AddSpotRowToDataSet(CxFColorName, CxFColorObject.ColorValuesCMYK, 1);
								}
								break;
							
							case 3: // RGB
								if (CxFColorObject.ColorValuesRGB.Count == 3)
								{
									AddSpotRowToDataSet(CxFColorName, CxFColorObject.ColorValuesRGB, 0);
								}
								break;
							}
						}
					}
					// All three grids are refreshed, because one import can replace rows shown in
					// any of them.
					this.LABGridView.Refresh();
					this.RGBGridView.Refresh();
					this.CMYKGridView.Refresh();
				}
			} catch (IOException ex) {
				ex.GetType();
			}
		}

		/// <summary>
		/// Maps each row's name to nType. When a name is already present, the first entry wins, so
		/// the call order in OnExportColorsRows (Lab, CMYK, RGB) decides its type.
		/// </summary>
		public void AppendSelectedColorsNames(ref DataGridViewRow[] ColorsRows, int nType, ref Dictionary<string, int> SelectedColors)
		{
			string CurColorName = "";
			foreach (DataGridViewRow row in ColorsRows) {
				CurColorName = row.Cells[0].Value.ToString();
				if (!SelectedColors.ContainsKey(CurColorName)) {
					SelectedColors.Add(CurColorName, nType);
				}
			}
		}

		/// <summary>
		/// Builds a CxF colour object for each given row whose name matches color.Key. color.Value
		/// picks Lab (2), CMYK (1) or RGB (0) channel names. Cells are converted with en-US rules.
		/// </summary>
		private void GenerateNewColorObject(KeyValuePair<string, int> color, DataGridViewRow[] ColorsRows, ref List<CxFColorObject> selectedColors)
		{
			foreach (DataGridViewRow row in ColorsRows) {
				if (row.Cells.Count >= 4 && row.Cells[0].Value.ToString() == color.Key) {
					CxFColorObject NewColor = new CxFColorObject();
					NewColor.ColorName = color.Key;
					switch (color.Value) {
						case 2:
							NewColor.ColorValuesLAB.Add(Tuple.Create("L", Convert.ToDecimal(row.Cells[1].Value, culture)));
							NewColor.ColorValuesLAB.Add(Tuple.Create("A", Convert.ToDecimal(row.Cells[2].Value, culture)));
							NewColor.ColorValuesLAB.Add(Tuple.Create("B", Convert.ToDecimal(row.Cells[3].Value, culture)));
							break;

						case 1:
							NewColor.ColorValuesCMYK.Add(Tuple.Create("Cyan", Convert.ToDecimal(row.Cells[1].Value, culture)));
							NewColor.ColorValuesCMYK.Add(Tuple.Create("Magenta", Convert.ToDecimal(row.Cells[2].Value, culture)));
							NewColor.ColorValuesCMYK.Add(Tuple.Create("Yellow", Convert.ToDecimal(row.Cells[3].Value, culture)));
							// Black is added only when the row has a fifth cell, so a CMYK colour
							// can come out with three channels.
							if (row.Cells.Count >= 5) {
								NewColor.ColorValuesCMYK.Add(Tuple.Create("Black", Convert.ToDecimal(row.Cells[4].Value, culture)));
							}
							break;

						case 0:
							NewColor.ColorValuesRGB.Add(Tuple.Create("R", Convert.ToDecimal(row.Cells[1].Value, culture)));
							NewColor.ColorValuesRGB.Add(Tuple.Create("G", Convert.ToDecimal(row.Cells[2].Value, culture)));
							NewColor.ColorValuesRGB.Add(Tuple.Create("B", Convert.ToDecimal(row.Cells[3].Value, culture)));
							break;
					}
					selectedColors.Add(NewColor);
				}
			}
		}

		/// <summary>
		/// Writes a new CxF file. Colours whose names appear in an imported file are copied as that
		/// file imported them, not from the grid. Only names found in no imported file are built
		/// from grid values.
		/// </summary>
		private void OnExportColorsRows(ref DataGridViewRow[] LAB_rows, ref DataGridViewRow[] RGB_rows, ref DataGridViewRow[] CMY_rows)
		{
			Dictionary<string, int> SelectedColors = new Dictionary<string, int>();

			AppendSelectedColorsNames(ref LAB_rows, 2, ref SelectedColors);
			AppendSelectedColorsNames(ref CMY_rows, 1, ref SelectedColors);
			AppendSelectedColorsNames(ref RGB_rows, 0, ref SelectedColors);

			try {
				List<CxFColorObject> selectedColors = new List<CxFColorObject>();
				foreach (var CxFFile in m_CxFFiles) {  // go through all CxF files to find the appropriate colors
					// Files are scanned in import order. When a name occurs in several files, the
					// entry from the later file replaces the earlier one.
					foreach (CxFColorObject cxf_color in CxFFile.m_CxFColors.FindAll(clr => SelectedColors.ContainsKey(clr.ColorName))) {
						IEnumerable<CxFColorObject> sameNameColors = selectedColors.Where<CxFColorObject>((CxfColor) => CxfColor.ColorName == cxf_color.ColorName);
						if (sameNameColors.Count() > 0) {
							selectedColors.Remove(sameNameColors.First<CxFColorObject>());
						}
						selectedColors.Add(cxf_color);
					}
				}

				// Check if CXF file does not contain all quired colors - and add them
				List<string> CxFColorsNames = new List<string>();
				// Collects the names already covered by imported objects, so the rest can be built
				// from grid rows.
				selectedColors.ForEach(clr => CxFColorsNames.Add(clr.ColorName));

				Dictionary<string, int> NewColors = new Dictionary<string, int>();
				foreach (var clr in SelectedColors) {
					if (!CxFColorsNames.Contains(clr.Key)) {
						NewColors.Add(clr.Key, clr.Value);
					}
				}

				var saveFileDialog = new SaveFileDialog {
					Filter = "cxf files (*.cxf)|*.cxf",
					RestoreDirectory = true,
					DefaultExt = ".cxf"
				};

				// Nothing is written unless the user confirms a file name in the save dialog.
				if (saveFileDialog.ShowDialog() == DialogResult.OK) {
					string NewFileName = saveFileDialog.FileName;

					List<CxFColorObject> newColors = new List<CxFColorObject>();
					// Create new colors color non existing
					foreach (var newColor in NewColors) {
						switch (newColor.Value) {
							case 2:
								GenerateNewColorObject(newColor, LAB_rows, ref newColors);
								break;

							case 1:
								GenerateNewColorObject(newColor, CMY_rows, ref newColors);
								break;

							case 0:
								GenerateNewColorObject(newColor, RGB_rows, ref newColors);
								break;
						}
					}

					// Both lists go into one new file, with copied imported colours first and
					// grid-built colours after.
					CxFFile Cxffile = new CxFFile(NewFileName);
					Cxffile.AddColorsToFile(ref selectedColors);
					Cxffile.AddColorsToFile(ref newColors);
					Cxffile.SaveToFile();
				}
			} catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
				MessageBox.Show(ex.Message, Translator.Translate(EvdeVik.Properties.Resources.export_CXF), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Collects the selected rows of the grid that matches nColorSpace only. The other two
		/// arrays stay empty, so one export covers a single colour space.
		/// </summary>
		private void OnExportCXF_selected(int nColorSpace)
		{
			int nRowCount = 0;
			nRowCount = this.LABGridView.SelectedRows.Count;
			// The last grid row is the blank placeholder, so it is not counted when it is
			// selected.
			if (this.LABGridView.Rows[this.LABGridView.Rows.Count - 1].Selected) {
				nRowCount--;
			}

			DataGridViewRow[] LAB_selectedRows;
			if (nColorSpace == (int)CxFColorObject.ColorSpace.LAB) {
				LAB_selectedRows = new DataGridViewRow[nRowCount];
				for (int i = 0; i < nRowCount; ) {
					// The array is filled back to front: slot i takes element nRowCount-1-i of the
					// selected rows without the placeholder. With 3 rows, slot 0 takes element 2.
					LAB_selectedRows[i] = this.LABGridView.SelectedRows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ElementAt(nRowCount - 1 - i);
					i++;
				}

			} else {
				LAB_selectedRows = new DataGridViewRow[0];
			}

			nRowCount = this.RGBGridView.SelectedRows.Count;
			if (this.RGBGridView.Rows[this.RGBGridView.Rows.Count - 1].Selected) {
				nRowCount--;
			}

			DataGridViewRow[] RGB_selectedRows;
			if (nColorSpace == (int)CxFColorObject.ColorSpace.RGB) {
				RGB_selectedRows = new DataGridViewRow[nRowCount];
				for (int i = 0; i < nRowCount; ) {
					RGB_selectedRows[i] = this.RGBGridView.SelectedRows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ElementAt(nRowCount - 1 - i);
					i++;
				}
			} else {
				RGB_selectedRows = new DataGridViewRow[0];
			}

			nRowCount = this.CMYKGridView.SelectedRows.Count;
			if (this.CMYKGridView.Rows[this.CMYKGridView.Rows.Count - 1].Selected) {
				nRowCount--;
			}
			
			DataGridViewRow[] Cmyk_selectedRows;
			if (nColorSpace == (int)CxFColorObject.ColorSpace.CMYK) {
				Cmyk_selectedRows = new DataGridViewRow[nRowCount];
				for (int i = 0; i < nRowCount; ) {
					Cmyk_selectedRows[i] = this.CMYKGridView.SelectedRows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ElementAt(nRowCount - 1 - i);
					i++;
				}
			} else {
				Cmyk_selectedRows = new DataGridViewRow[0];
			}

			// Create filtered param file of the colors
			OnExportColorsRows(ref LAB_selectedRows, ref RGB_selectedRows, ref Cmyk_selectedRows);
		}

		/// <summary>
		/// Like OnExportCXF_selected, but takes every row of the chosen grid except the trailing
		/// placeholder.
		/// </summary>
		private void OnExportCXF_all(int nColorSpace)
		{
			int nRowCount = 0;
			nRowCount = this.LABGridView.Rows.Count - 1;  // the last one is empty (fo inserting new)
			DataGridViewRow[] LAB_selectedRows;
			if (nColorSpace == (int)CxFColorObject.ColorSpace.LAB) {
				LAB_selectedRows = new DataGridViewRow[nRowCount];
				// Copies the first nRowCount rows in display order, which leaves out the
				// placeholder at the end.
				Array.Copy(this.LABGridView.Rows.Cast<DataGridViewRow>().ToArray<DataGridViewRow>(), LAB_selectedRows, nRowCount);
			} else {
				LAB_selectedRows = new DataGridViewRow[0];
			}

			nRowCount = this.RGBGridView.Rows.Count - 1;
			DataGridViewRow[] RGB_selectedRows;
			if (nColorSpace == (int)CxFColorObject.ColorSpace.RGB) {
				RGB_selectedRows = new DataGridViewRow[nRowCount];
				Array.Copy(this.RGBGridView.Rows.Cast<DataGridViewRow>().ToArray<DataGridViewRow>(), RGB_selectedRows, nRowCount);
			} else {
				RGB_selectedRows = new DataGridViewRow[0];
			}

			nRowCount = this.CMYKGridView.Rows.Count - 1;
			DataGridViewRow[] Cmyk_selectedRows;
			if (nColorSpace == (int)CxFColorObject.ColorSpace.CMYK)
			{
				Cmyk_selectedRows = new DataGridViewRow[nRowCount];
				Array.Copy(this.CMYKGridView.Rows.Cast<DataGridViewRow>().ToArray<DataGridViewRow>(), Cmyk_selectedRows, nRowCount);
			} else {
				Cmyk_selectedRows = new DataGridViewRow[0];
			}

			OnExportColorsRows(ref LAB_selectedRows, ref RGB_selectedRows, ref Cmyk_selectedRows);
		}

		private void OnExportCXF(object sender, EventArgs e)
		{
			// Export does nothing when each grid holds only its placeholder row.
			if (LABGridView.Rows.Count == 1 && RGBGridView.Rows.Count == 1 && CMYKGridView.Rows.Count == 1) {
				return;
			}

			int nCMYK_ToExportCount = CMYKGridView.Rows.Count - 1;  // one empty row
			int nCMYK_SelectedCount = CMYKGridView.SelectedRows.Count;
			int nRGB_ToExportCount = RGBGridView.Rows.Count - 1;    // one empty row
			int nRGB_SelectedCount = RGBGridView.SelectedRows.Count;
			int nLAB_ToExportCount = LABGridView.Rows.Count - 1;    // one empty row							
			int nLAB_SelectedCount = LABGridView.SelectedRows.Count;


			ExportCxFColorsDialog ExportColorsForm = new ExportCxFColorsDialog(nCMYK_ToExportCount, nCMYK_SelectedCount, nRGB_ToExportCount, nRGB_SelectedCount,
																nLAB_ToExportCount, nLAB_SelectedCount);
			bool? dialogResult = ExportColorsForm.ShowDialog();
			// Export goes ahead only when the dialog returns true, and then the chosen radio
			// button picks selected rows or all rows.
			if (dialogResult.GetValueOrDefault() == true && dialogResult != null) {
				if (ExportColorsForm.ExportSelected_rd.IsChecked == true) {
					OnExportCXF_selected(ExportColorsForm.m_nColorSpace);
				} else {
					if (ExportColorsForm.ExportAll_rd.IsChecked == true) {
						OnExportCXF_all(ExportColorsForm.m_nColorSpace);
					}
				}
			}
		}

		/// <summary>
		/// Disconnects the spectro if connected, then writes the whole table to the same XML path
		/// that OnLoadForm read, replacing the file.
		/// </summary>
		private void OnSaveNExit(object sender, EventArgs e)
		{
			if (connected) {     // calling to PS in order to disconnect
				string str = "DisconnectSpectro";
				StringBuilder result = new StringBuilder(1024);
				queueCallback(str, result, 1024);
			}

			string SavedFile = Application.StartupPath;
			SavedFile += "\\PDF\\Resource\\SpotAppend.xml";
			// The table holds rows of all three types, so all grids are saved together.
			SpotColor.WriteXml(SavedFile);
			this.Close();
		}

		/// <summary>
		/// Closes without writing, so edits exist only in memory and the next load reads the file
		/// as it was.
		/// </summary>
		private void OnExitNoSave(object sender, EventArgs e)
		{
			if (connected) {     // calling to PS in order to disconnect
				string str = "DisconnectSpectro";
				StringBuilder result = new StringBuilder(1024);
				queueCallback(str, result, 1024);
			}
			this.Close();
		}


		// Callback to setup spectro
		private void OnSetupSpectro(object sender, EventArgs e)
		{
			// Asks the host to connect. The reply is read as a boolean, so it must be text that
			// Convert.ToBoolean accepts, such as "True" or "False".
			string str = "ConnectSpectro";
			StringBuilder result = new StringBuilder(1024);
			queueCallback(str, result, 1024);

			connected = Convert.ToBoolean(result.ToString());

			// Measure is enabled here when the connect succeeds. The Lab selection handler can
			// also turn it on or off later.
			if (connected) {
				btnMeasure.Enabled = true;
			}
		}


		// callback to measure and get color
		private void OnMeasureSpot(object sender, EventArgs e)
		{
			StringBuilder b = new StringBuilder(1024);

			string str = "MeasureMessage";

			// MeasureMessage asks the host for text to show first. Refresh repaints it before the
			// next, measuring call.
			queueCallback(str, b, 1024);

			if (b.Length > 0) {
				this.MeasureText.Text = b.ToString();
				this.MeasureText.Refresh();
			}

			// The same builder b is passed again for the MeasureSpot reply.
			str = "MeasureSpot";
			queueCallback(str, b, 1024);

			if (b.Length > 0) {
				// LAB_FromString sets L, A, B and m_bLabRead, and the raw reply is shown whether
				// or not it parsed.
				LAB_FromString(b.ToString());
				this.MeasureText.Text = b.ToString();

				DataGridViewSelectedRowCollection selected_row = this.LABGridView.SelectedRows;
				// The values go into the selected Lab row only when a Lab reading was read and
				// exactly one row is selected. Otherwise they are only shown.
				if (m_bLabRead && selected_row.Count == 1) {
					DataGridViewRow row = selected_row[0];
					row.Cells[1].Value = L;
					row.Cells[2].Value = A;
					row.Cells[3].Value = B;
				}
			} else {
				this.MeasureText.Text = "";
			}
			// Forces a repaint so the text is up to date when the handler returns.
			this.MeasureText.Refresh();
		}


		// Get LAB measured from XML string
		void LAB_FromString(string data)
		{
			// Reset first, so that a failed parse never leaves the flag from an earlier reading.
			m_bLabRead = false;
			// Create an XmlReader
			try {
				using (var stringReader = new StringReader(data))
				using (var xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings() { ConformanceLevel = System.Xml.ConformanceLevel.Fragment }))
				{
					// Skips leading whitespace or a declaration to reach the first element. Any
					// other element name leaves the flag false.
					xmlReader.MoveToContent();
					if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == COLORLAB)
					{
						L = Convert.ToDouble(xmlReader.GetAttribute("L"), CultureInfo.InvariantCulture);
						A = Convert.ToDouble(xmlReader.GetAttribute("A"), CultureInfo.InvariantCulture);
						B = Convert.ToDouble(xmlReader.GetAttribute("B"), CultureInfo.InvariantCulture);
						m_bLabRead = true;
					}
				}
			} catch (Exception ex) when (ex is InvalidOperationException || ex is XmlException) {
            }
		}

		/// <summary>
		/// Routes the click to OnCellMouseClick with the row-mark field of the grid that was
		/// clicked, so each grid keeps its own state.
		/// </summary>
		private void OnGridCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if(sender == null)
				return;

			if (sender.Equals(this.LABGridView))
			{
                OnCellMouseClick(this.LABGridView,  e, ref m_nLABRowIndex);
            }
			else if (sender.Equals(this.RGBGridView))
			{
				OnCellMouseClick(this.RGBGridView, e, ref m_nRGBRowIndex); 
            }
			else  if (sender.Equals(this.CMYKGridView))
			{
                OnCellMouseClick(this.CMYKGridView, e, ref m_nCMYKRowIndex); 
            }
		}

		/// <summary>
		/// Routes the click to OnCellClicked with the current and previous mark fields of the grid
		/// that was clicked.
		/// </summary>
		private void OnGridCellClicked(object sender, DataGridViewCellEventArgs e)
		{
			if(sender == null)
				return;
			if (sender.Equals(this.LABGridView))
			{
				OnCellClicked(this.LABGridView, e, ref m_nLABRowIndex, ref m_nPrevLABRowIndex);
			}
			else if (sender.Equals(this.RGBGridView))
			{
				OnCellClicked(this.RGBGridView, e, ref m_nRGBRowIndex, ref m_nPrevRGBRowIndex);
			}
			else  if (sender.Equals(this.CMYKGridView))
			{
				OnCellClicked(this.CMYKGridView, e, ref m_nCMYKRowIndex, ref m_nPrevCMYKRowIndex);
			}
		}

		/// <summary>
		/// Routes painting to OnRowPostPaint with the grid's marked row, so the "X" appears only in
		/// the grid it belongs to.
		/// </summary>
		private void OnGridRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
		{
			if(sender == null)
				return;
			if (sender.Equals(this.LABGridView))
			{
				OnRowPostPaint(this.LABGridView, e, m_nLABRowIndex);
			}
			else if (sender.Equals(this.RGBGridView))
			{
				OnRowPostPaint(this.RGBGridView, e, m_nRGBRowIndex);
			}
			else if (sender.Equals(this.CMYKGridView))
			{
				OnRowPostPaint(this.CMYKGridView, e, m_nCMYKRowIndex);
			}
		}

		/// <summary>
		/// Second half of the two-click delete. It removes the row only while the flag is armed and
		/// the click lands on the "X" area. The flag is cleared either way.
		/// </summary>
		private void OnCellMouseClick(System.Windows.Forms.DataGridView DataGridView, DataGridViewCellMouseEventArgs e, ref int nRowIndex)
		{
			if (m_bDeleteRow) {
				// The hit area is the last 15 pixels of the row header. With RowHeadersWidth 51
				// that is x from 36 to 51, where OnRowPostPaint draws the "X".
				int nLeft = DataGridView.RowHeadersWidth - 15;
				int nRight = DataGridView.RowHeadersWidth;
				if ((e.X >= nLeft && e.X <= nRight) && (DataGridView.Rows[e.RowIndex].IsNewRow == false)) {
					// The grid is bound to a DataView that allows deletion, so removing the grid
					// row also removes the row from the spot table.
					DataGridView.Rows.RemoveAt(e.RowIndex);
					nRowIndex = -1;
				}
				m_bDeleteRow = false;
			}
		}

        /// <summary>
        /// Column -1 is the row header. A first header click marks a row. A second header click on
        /// that same marked row arms m_bDeleteRow for OnCellMouseClick.
        /// </summary>
        private void OnCellClicked(System.Windows.Forms.DataGridView DataGridView, DataGridViewCellEventArgs e, ref int nRowIndex, ref int nPrevRowIndex)
        {
			m_bDeleteRow = false;
			if (e.RowIndex != -1 && e.ColumnIndex == -1 && e.RowIndex == nPrevRowIndex && e.RowIndex == nRowIndex)
            {
                m_bDeleteRow = true;
				return;
            }
            // The old mark is repainted away before a new one is set.
            if (nPrevRowIndex != -1)
            {
                DataGridView.InvalidateRow(nPrevRowIndex);
                nPrevRowIndex = -1;
            }
            // The placeholder row cannot be marked. A click anywhere else clears the mark.
            if (e.RowIndex != -1 && e.ColumnIndex == -1 && DataGridView.Rows[e.RowIndex].IsNewRow == false)
            {
                nRowIndex = e.RowIndex;
                nPrevRowIndex = e.RowIndex;
            }
            else
            {
                nRowIndex = -1;
            }
        }

        /// <summary>
        /// Draws a bold "X" near the right edge of the row header for the marked row. For other
        /// rows the drawn string is empty, so nothing appears.
        /// </summary>
        private void OnRowPostPaint(System.Windows.Forms.DataGridView DataGridView, DataGridViewRowPostPaintEventArgs e, int nRowIndex)
        {
			// This x matches the left edge of the hit area in OnCellMouseClick.
			float x = DataGridView.RowHeadersWidth - 15;
			float y = e.RowBounds.Top + 5;
			Font RowSelection_Font = new System.Drawing.Font(DataGridView.Font.Name, DataGridView.Font.SizeInPoints, FontStyle.Bold);

			if(e.RowIndex != -1 && e.RowIndex == nRowIndex) {
				e.Graphics.DrawString("X", RowSelection_Font, Brushes.Black, x, y);
			} else {
				e.Graphics.DrawString("", RowSelection_Font, Brushes.White, x, y);
			}
		}

		/// <summary>
		/// Disposes the components container when one exists, then lets the base Form dispose its
		/// child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and wires their events. Only the Lab grid gets a SelectionChanged
		/// handler. The grids are stacked with CMYK on top, RGB in the middle and Lab at the
		/// bottom. Load is wired to OnLoadForm.
		/// </summary>
		private void InitializeComponent()
		{
			this.LABGridView = new DataGridView();
			this.SpotColor = new DataSet();
			this.RGBGridView = new DataGridView();
			this.CMYKGridView = new DataGridView();
			this.lblLAB = new Label();
			this.lblCMYK = new Label();
			this.lblRGB = new Label();

			this.ImportCXF = new Button();
			this.ExportCXF = new Button();
			this.btnSaveExit = new Button();
			this.btnExit = new Button();

			this.btnMeasure = new Button();
			this.btnSpectroSetup = new Button();
			this.MeasureText = new TextBox();

			((ISupportInitialize)this.LABGridView).BeginInit();
			((ISupportInitialize)this.SpotColor).BeginInit();
			((ISupportInitialize)this.RGBGridView).BeginInit();
			((ISupportInitialize)this.CMYKGridView).BeginInit();
			base.SuspendLayout();
			this.LABGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.LABGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.LABGridView.Location = new Point(7, 618);
			this.LABGridView.Margin = new Padding(4);
			this.LABGridView.Name = "LABGridView";
			this.LABGridView.RowHeadersWidth = 51;
			this.LABGridView.Size = new Size(880, 246);
			this.LABGridView.TabIndex = 0;
			this.LABGridView.CellEndEdit += new DataGridViewCellEventHandler(this.OnDataGridCellEndEdit);
			this.LABGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.OnLABCellValidating);
			this.LABGridView.DataError += new DataGridViewDataErrorEventHandler(this.OnDataGridDataError);
			this.LABGridView.SelectionChanged += new EventHandler(this.OnLABGridViewSelectionChanged);

			this.LABGridView.CellClick += new DataGridViewCellEventHandler(this.OnGridCellClicked);
			this.LABGridView.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.OnGridRowPostPaint);
			this.LABGridView.CellMouseClick += new DataGridViewCellMouseEventHandler(this.OnGridCellMouseClick);

			this.SpotColor.DataSetName = Translator.Translate(EvdeVik.Properties.Resources.spot_color);
			this.RGBGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.RGBGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.RGBGridView.Location = new Point(7, 302);
			this.RGBGridView.Margin = new Padding(4);
			this.RGBGridView.Name = "RGBGridView";
			this.RGBGridView.RowHeadersWidth = 51;
			this.RGBGridView.Size = new Size(880, 241);
			this.RGBGridView.TabIndex = 5;
			this.RGBGridView.CellEndEdit += new DataGridViewCellEventHandler(this.OnDataGridCellEndEdit);
			this.RGBGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.OnRGBCellValidating);
			this.RGBGridView.DataError += new DataGridViewDataErrorEventHandler(this.OnDataGridDataError);

			this.RGBGridView.CellClick += new DataGridViewCellEventHandler(this.OnGridCellClicked);
			this.RGBGridView.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.OnGridRowPostPaint);
			this.RGBGridView.CellMouseClick += new DataGridViewCellMouseEventHandler(this.OnGridCellMouseClick);

			this.CMYKGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.CMYKGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.CMYKGridView.Location = new Point(7, 38);
			this.CMYKGridView.Margin = new Padding(4);
			this.CMYKGridView.Name = "CMYKGridView";
			this.CMYKGridView.RowHeadersWidth = 51;
			this.CMYKGridView.Size = new Size(880, 226);
			this.CMYKGridView.TabIndex = 6;
			this.CMYKGridView.CellEndEdit += new DataGridViewCellEventHandler(this.OnDataGridCellEndEdit);
			this.CMYKGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.OnCMYKCellValidating);
			this.CMYKGridView.DataError += new DataGridViewDataErrorEventHandler(this.OnDataGridDataError);

			this.CMYKGridView.CellClick += new DataGridViewCellEventHandler(this.OnGridCellClicked);
			this.CMYKGridView.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.OnGridRowPostPaint);
			this.CMYKGridView.CellMouseClick += new DataGridViewCellMouseEventHandler(this.OnGridCellMouseClick);

			this.lblLAB.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.lblLAB.Location = new Point(386, 559);
			this.lblLAB.Margin = new Padding(4, 0, 4, 0);
			this.lblLAB.Name = "lblLAB";
			this.lblLAB.Size = new Size(53, 25);
			this.lblLAB.TabIndex = 7;
			this.lblLAB.Text = "Lab";
			this.lblCMYK.AutoSize = true;
			this.lblCMYK.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.lblCMYK.Location = new Point(375, 7);
			this.lblCMYK.Margin = new Padding(4, 0, 4, 0);
			this.lblCMYK.Name = "lblCMYK";
			this.lblCMYK.Size = new Size(60, 20);
			this.lblCMYK.TabIndex = 8;
			this.lblCMYK.Text = "CMYK";
			this.lblRGB.AutoSize = true;
			this.lblRGB.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.lblRGB.Location = new Point(383, 278);
			this.lblRGB.Margin = new Padding(4, 0, 4, 0);
			this.lblRGB.Name = "lblRGB";
			this.lblRGB.Size = new Size(49, 20);
			this.lblRGB.TabIndex = 9;
			this.lblRGB.Text = "RGB";

			this.ImportCXF.Location = new Point(50, 880);
			this.ImportCXF.Margin = new Padding(4);
			this.ImportCXF.Name = "ImportCXF";
			this.ImportCXF.Size = new Size(140, 40);
			this.ImportCXF.TabIndex = 10;
			this.ImportCXF.Text = Translator.Translate(EvdeVik.Properties.Resources.import_CXF);
			this.ImportCXF.UseVisualStyleBackColor = true;
			this.ImportCXF.Click += new EventHandler(this.OnImportCXF);
			this.ExportCXF.Location = new Point(200, 880);
			this.ExportCXF.Margin = new Padding(4);
			this.ExportCXF.Name = "ExportCXF";
			this.ExportCXF.Size = new Size(140, 40);
			this.ExportCXF.TabIndex = 11;
			this.ExportCXF.Text = Translator.Translate(EvdeVik.Properties.Resources.export_CXF);
			this.ExportCXF.UseVisualStyleBackColor = true;
			this.ExportCXF.Click += new EventHandler(this.OnExportCXF);

			this.btnSaveExit.Location = new Point(550, 880);
			this.btnSaveExit.Margin = new Padding(4);
			this.btnSaveExit.Name = "btnSaveExit";
			this.btnSaveExit.Size = new Size(140, 40);
			this.btnSaveExit.TabIndex = 14;
			this.btnSaveExit.Text = Translator.Translate(EvdeVik.Properties.Resources.save_and_exit);
			this.btnSaveExit.UseVisualStyleBackColor = true;
			this.btnSaveExit.Click += new EventHandler(this.OnSaveNExit);
			this.btnExit.Location = new Point(700, 880);
			this.btnExit.Margin = new Padding(4);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new Size(140, 40);
			this.btnExit.TabIndex = 15;
			this.btnExit.Text = Translator.Translate(EvdeVik.Properties.Resources.exit_without_saving);
			this.btnExit.UseVisualStyleBackColor = true;
			this.btnExit.Click += new EventHandler(this.OnExitNoSave);

			this.btnMeasure.Location = new Point(589, 555);
			this.btnMeasure.Name = "btnMeasure";
			this.btnMeasure.Size = new Size(101, 30);
			this.btnMeasure.TabIndex = 16;
			this.btnMeasure.Text = Translator.Translate(EvdeVik.Properties.Resources.measure);
			this.btnMeasure.UseVisualStyleBackColor = true;
			this.btnMeasure.Click += new EventHandler(this.OnMeasureSpot);

			this.btnSpectroSetup.Location = new Point(479, 555);
			this.btnSpectroSetup.Name = "btnSpectroSetup";
			this.btnSpectroSetup.Size = new Size(101, 30);
			this.btnSpectroSetup.TabIndex = 17;
			this.btnSpectroSetup.Text = Translator.Translate(EvdeVik.Properties.Resources._connect);
			this.btnSpectroSetup.UseVisualStyleBackColor = true;
			this.btnSpectroSetup.Click += new EventHandler(this.OnSetupSpectro);

			this.MeasureText.BackColor = SystemColors.Window;
			this.MeasureText.Location = new Point(479, 589);
			this.MeasureText.Name = "MeasureText";
			this.MeasureText.Size = new Size(407, 22);
			this.MeasureText.TabIndex = 18;


			base.AutoScaleDimensions = new SizeF(8f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(893, 934);
            this.Controls.Add(this.MeasureText);
            this.Controls.Add(this.btnSpectroSetup);
            this.Controls.Add(this.btnMeasure);
			this.Controls.Add(this.ImportCXF);
			this.Controls.Add(this.ExportCXF);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnSaveExit);
			this.Controls.Add(this.lblRGB);
			this.Controls.Add(this.lblCMYK);
			this.Controls.Add(this.lblLAB);
			this.Controls.Add(this.CMYKGridView);
			this.Controls.Add(this.RGBGridView);
			this.Controls.Add(this.LABGridView);

			base.FormBorderStyle = FormBorderStyle.Fixed3D;
			base.Margin = new Padding(4);
			base.Name = "SystemSpot";
			this.Text = Translator.Translate(EvdeVik.Properties.Resources.system_spots);
			base.Load += new EventHandler(this.OnLoadForm);
			((ISupportInitialize)this.LABGridView).EndInit();
			((ISupportInitialize)this.SpotColor).EndInit();
			((ISupportInitialize)this.RGBGridView).EndInit();
			((ISupportInitialize)this.CMYKGridView).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private IContainer components;

		internal DataGridView LABGridView;

		/// <summary>
		/// The one table that all three grids view through filtered DataViews. It is read from and
		/// written to SpotAppend.xml.
		/// </summary>
		internal DataSet SpotColor;

		internal DataGridView RGBGridView;

		internal DataGridView CMYKGridView;

		internal Label lblLAB;

		internal Label lblCMYK;

		internal Label lblRGB;

		internal Button ImportCXF;

		internal Button ExportCXF;

		internal Button btnSaveExit;

		internal Button btnExit;

		/// <summary>
		/// Enabled only after a successful connect and while a usable Lab row is selected.
		/// </summary>
		private Button btnMeasure;

		private Button btnSpectroSetup;

		/// <summary>
		/// Shows the measurement text and reply from the spectro calls. It is cleared whenever the
		/// Lab selection changes.
		/// </summary>
		private TextBox MeasureText;
	}
}
