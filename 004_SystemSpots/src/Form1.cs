/*
 * Lets the user edit a two-column table of spot names, loaded from an XML file and saved back to
 * the same file. On load, the file is read into SpotColor, and its SPOT rows are merged into a
 * freshly built SPOT table in NewSpots. That table is bound to the grid through a DataView, so
 * grid edits change it directly. Closing the form writes NewSpots back over the file and ends the
 * application. Button2 saves by closing the form, and Button3 ends the application directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace System_Spots {
	[Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public partial class Form1 : System.Windows.Forms.Form {

		/// <summary>
		/// Holds only the SPOT table built in Form1_Load, and is the only data written on close.
		/// </summary>
		public System.Data.DataSet NewSpots = new System.Data.DataSet("SPOT_LOOKUP");

		[System.Diagnostics.DebuggerNonUserCode()]
		public Form1()
		{
			this.FormClosed += Form1_FormClosed;
			this.Load += Form1_Load;
			InitializeComponent();
		}

		private DataGridView _DataGridView1;

		/// <summary>
		/// The setter moves the CellEndEdit handler from the old grid to the new one, so the
		/// assignment in InitializeComponent is what wires the event.
		/// </summary>
		internal virtual DataGridView DataGridView1 {
			get { return _DataGridView1; }
			set {
				DataGridViewCellEventHandler cellEndEdit = dataGridView1_CellEndEdit;
				if (_DataGridView1 != null) {
					_DataGridView1.CellEndEdit -= cellEndEdit;
				}
				_DataGridView1 = value;
				if (_DataGridView1 != null) {
					_DataGridView1.CellEndEdit += cellEndEdit;
				}
			}
		}
		private System.Data.DataSet _SpotColor;

		internal virtual System.Data.DataSet SpotColor {
			get { return _SpotColor; }
			set { _SpotColor = value; }
		}
		private Button _Button2;

		/// <summary>
		/// Same detach-then-attach pattern as DataGridView1, here for the Click handler.
		/// </summary>
		internal virtual Button Button2 {
			get { return _Button2; }
			set {
				EventHandler value_Click = Button2_Click;
				if (_Button2 != null) {
					_Button2.Click -= value_Click;
				}
				_Button2 = value;
				if (_Button2 != null) {
					_Button2.Click += value_Click;
				}
			}
		}
		private Button _Button3;

		internal virtual Button Button3 {
			get { return _Button3; }
			set {
				EventHandler value_Click = Button3_Click;
				if (_Button3 != null) {
					_Button3.Click -= value_Click;
				}
				_Button3 = value;
				if (_Button3 != null) {
					_Button3.Click += value_Click;
				}
			}
		}
		private void dataGridView1_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
            // Clears any error shown on the edited row once editing of a cell finishes.
            DataGridView1.Rows[e.RowIndex].ErrorText = string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
		private void Form1_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			string xmlPath;
			try {

				xmlPath = "PDF\\Resource\\Spotmap.xml";
				// Overwrites the file at the relative path. Because both columns are
				// attribute-mapped, each row is written as a SPOT element carrying Inputname and
				// Outputname attributes.
				NewSpots.WriteXml(xmlPath);
				ProjectData.EndApp();
			} catch (Exception Exep) {
				Interaction.Beep();
				Interaction.MsgBox("There was a problem saving the data file ");
				ProjectData.EndApp();
				return;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
		private void Form1_Load(object sender, System.EventArgs e)
		{
			System.Data.DataColumn[] PrimaryColumn = new System.Data.DataColumn[2];
			string xmlPath;
			xmlPath = "PDF\\Resource\\Spotmap.xml";
			try {

				// ReadXml takes its schema from the file. A missing or malformed file throws, and
				// the catch below ends the application.
				SpotColor.ReadXml(xmlPath);
				System.Data.DataTable spotTable = NewSpots.Tables.Add("SPOT");
				spotTable.Columns.Add("Inputname", typeof(string));
				// Attribute mapping makes the saved XML match the attribute form of the file being
				// read.
				spotTable.Columns["Inputname"].ColumnMapping = MappingType.Attribute;
				spotTable.Columns.Add("Outputname", typeof(string));
				spotTable.Columns["Outputname"].ColumnMapping = MappingType.Attribute;
				PrimaryColumn[0] = spotTable.Columns[0];
				// Keying on Inputname means merged rows with the same Inputname become one row,
				// with later values replacing earlier ones.
				spotTable.PrimaryKey = PrimaryColumn;
				System.Collections.IEnumerator DataTableCollectionenum = SpotColor.Tables.GetEnumerator();
				while (DataTableCollectionenum.MoveNext()) {
					System.Data.DataTable TableX = (System.Data.DataTable)DataTableCollectionenum.Current;
					// Only a table named SPOT is copied. MissingSchemaAction.Add brings along any
					// extra columns found in the file.
					if (TableX.TableName == "SPOT") {
						System.Data.DataTable mergeTable = SpotColor.Tables["SPOT"];
						spotTable.Merge(mergeTable, false, MissingSchemaAction.Add);
					}
				}

				// Add, edit and delete are all allowed, so every grid change lands in spotTable
				// and is saved on close.
				DataView spotDataView = new DataView();
				{
					spotDataView.Table = spotTable;
					spotDataView.AllowDelete = true;
					spotDataView.AllowEdit = true;
					spotDataView.AllowNew = true;
				}
				// and we assign the dataview to the datagridview - now it takes care of everything for us
				DataGridView1.DataSource = spotDataView;
				DataGridViewColumn myproperty = DataGridView1.Columns["Inputname"];
				myproperty.HeaderText = "Print mode Spot Name";
				myproperty.HeaderCell.Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
				myproperty.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
				myproperty.MinimumWidth = 200;
				myproperty = null;
				DataGridViewColumn Valueproperty = DataGridView1.Columns["Outputname"];
				Valueproperty.HeaderText = "Spot Name used in File";
				Valueproperty.HeaderCell.Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
				Valueproperty.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
				Valueproperty.MinimumWidth = 60;
				Valueproperty = null;

			} catch (Exception Exep) {
				Interaction.Beep();
				Interaction.MsgBox("There was a problem opening the data file ");
				ProjectData.EndApp();
				return;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
		private void Button3_Click(object sender, System.EventArgs e)
		{
			// not saving
			ProjectData.EndApp();
		}

		private void Button2_Click(object sender, System.EventArgs e)
		{
			// Closing raises FormClosed, which performs the save.
			Close();
		}
	}

}
