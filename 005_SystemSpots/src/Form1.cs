/*
 * Edits a list of named spot colors stored as SPOT rows in PDF\Resource\SpotAppend.xml, a path
 * resolved against the working directory. On Load the file is read into SpotColor, and its SPOT
 * table is merged into a new SPOT table in NewSpots that is keyed on name. Three DataViews over
 * that one table, filtered by the type attribute, feed the Lab, RGB and CMYK grids. Each grid's
 * CellValidating handler stamps type on new rows and range-checks the channel columns, and
 * CellEndEdit clears the row error. Closing the form writes NewSpots back to the same file, while
 * Button3 ends the application through EndApp.
 */
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Data;

namespace System_Spots
{
    /// <summary>
    /// Each grid and button field is wrapped in a property whose setter moves the event handlers to
    /// whatever control is assigned, so handlers are wired by assignment rather than in the
    /// constructor.
    /// </summary>
    [DesignerGenerated()]
    public class Form1 : global::System.Windows.Forms.Form
    {

        // Form overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call (disposing true), not
            // from finalization, and the finally makes sure the base Form cleanup runs even if
            // that call throws.
            try
            {
                if (disposing)
                {
                    components?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.
        // Do not modify it using the code editor.
        private IContainer components;

        /// <summary>
        /// Creates the three grids, the SpotColor DataSet, the labels and the buttons, and stacks
        /// them. The CMYK grid is at the top (y 27), RGB in the middle (y 258) and Lab at the
        /// bottom (y 494), each 660 by 200, with both buttons at y 712. Every grid and button
        /// assignment runs its property setter, which attaches that control's handlers.
        /// BeginInit/EndInit and SuspendLayout/ResumeLayout defer initialization and layout until
        /// all properties are set.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            DataGridView1 = new System.Windows.Forms.DataGridView();
            SpotColor = new global::System.Data.DataSet();
            DataGridView2 = new System.Windows.Forms.DataGridView();
            DataGridView3 = new System.Windows.Forms.DataGridView();
            Label1 = new System.Windows.Forms.Label();
            Label2 = new System.Windows.Forms.Label();
            Label3 = new System.Windows.Forms.Label();
            Button2 = new System.Windows.Forms.Button();
            Button3 = new System.Windows.Forms.Button();

            ((System.ComponentModel.ISupportInitialize)DataGridView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)SpotColor).BeginInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView3).BeginInit();
            SuspendLayout();

            // DataGridView1
            DataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            DataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridView1.Location = new System.Drawing.Point(5, 494);
            DataGridView1.Name = "DataGridView1";
            DataGridView1.Size = new System.Drawing.Size(660, 200);
            DataGridView1.TabIndex = 0;

            // SpotColor
            SpotColor.DataSetName = "SpotColor";

            // DataGridView2
            DataGridView2.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            DataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridView2.Location = new System.Drawing.Point(5, 258);
            DataGridView2.Name = "DataGridView2";
            DataGridView2.Size = new System.Drawing.Size(660, 200);
            DataGridView2.TabIndex = 5;

            // DataGridView3
            DataGridView3.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            DataGridView3.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridView3.Location = new System.Drawing.Point(5, 27);
            DataGridView3.Name = "DataGridView3";
            DataGridView3.Size = new System.Drawing.Size(660, 200);
            DataGridView3.TabIndex = 6;

            // Label1
            Label1.AutoSize = true;
            Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            Label1.Location = new System.Drawing.Point(165, 471);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(282, 20);
            Label1.TabIndex = 7;
            Label1.Text = "Lab (0..100)(-128..127)(-128..127)";

            // Label2
            Label2.AutoSize = true;
            Label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            Label2.Location = new System.Drawing.Point(250, 4);
            Label2.Name = "Label2";
            Label2.Size = new System.Drawing.Size(125, 20);
            Label2.TabIndex = 8;
            Label2.Text = "CMYK (0..100)";

            // Label3
            Label3.AutoSize = true;
            Label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            Label3.Location = new System.Drawing.Point(260, 235);
            Label3.Name = "Label3";
            Label3.Size = new System.Drawing.Size(115, 20);
            Label3.TabIndex = 9;
            Label3.Text = "RGB (0..255)";

            // Button2
            Button2.Location = new System.Drawing.Point(196, 712);
            Button2.Name = "Button2";
            Button2.Size = new System.Drawing.Size(108, 34);
            Button2.TabIndex = 10;
            Button2.Text = "Save and Exit";
            Button2.UseVisualStyleBackColor = true;

            // Button3
            Button3.Location = new System.Drawing.Point(349, 712);
            Button3.Name = "Button3";
            Button3.Size = new System.Drawing.Size(108, 34);
            Button3.TabIndex = 11;
            Button3.Text = "Exit (No save)";
            Button3.UseVisualStyleBackColor = true;

            // Form1
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(667, 759);
            Controls.Add(Button3);
            Controls.Add(Button2);
            Controls.Add(Label3);
            Controls.Add(Label2);
            Controls.Add(Label1);
            Controls.Add(DataGridView3);
            Controls.Add(DataGridView2);
            Controls.Add(DataGridView1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            Name = "Form1";
            Text = "System Spots";
            ((System.ComponentModel.ISupportInitialize)DataGridView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)SpotColor).EndInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView2).EndInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView3).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Backing field for the Lab grid; assign it through DataGridView1 so the validation,
        /// end-edit and data-error handlers move with the instance.
        /// </summary>
        private System.Windows.Forms.DataGridView _DataGridView1;
        internal virtual System.Windows.Forms.DataGridView DataGridView1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _DataGridView1;
            }

            // The setter detaches the three handlers from the old grid before storing the new one,
            // then attaches them to the new grid, so a replaced grid stops calling into this form
            // and reassigning the same grid does not double the handlers. Synchronized locks on
            // the form instance for the duration.
            [DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Fresh delegates can still remove the ones added earlier, because delegate
                // equality compares target and method.
                DataGridViewCellValidatingEventHandler handler = dataGridView1_CellValidating;
                DataGridViewCellEventHandler handler1 = dataGridView1_CellEndEdit;
                DataGridViewDataErrorEventHandler handler2 = DataGridView1_DataError;
                if (_DataGridView1 != null)
                {
                    _DataGridView1.CellValidating -= handler;
                    _DataGridView1.CellEndEdit -= handler1;
                    _DataGridView1.DataError -= handler2;
                }
                _DataGridView1 = value;
                if (_DataGridView1 != null)
                {
                    _DataGridView1.CellValidating += handler;
                    _DataGridView1.CellEndEdit += handler1;
                    _DataGridView1.DataError += handler2;
                }
            }
        }

        /// <summary>
        /// Holds the file exactly as read; Form1_Load uses it only as the source for the merge, and
        /// it raises no handled events, so the setter just stores it.
        /// </summary>
        private System.Data.DataSet _SpotColor;
        internal virtual System.Data.DataSet SpotColor
        {
            [DebuggerNonUserCode()]
            get
            {
                return _SpotColor;
            }

            [DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _SpotColor = value;
            }
        }

        /// <summary>
        /// RGB grid, wired the same way as DataGridView1 with its own three handlers.
        /// </summary>
        private System.Windows.Forms.DataGridView _DataGridView2;
        internal virtual System.Windows.Forms.DataGridView DataGridView2
        {
            [DebuggerNonUserCode()]
            get
            {
                return _DataGridView2;
            }

            [DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                DataGridViewCellEventHandler handler = dataGridView2_CellEndEdit;
                DataGridViewDataErrorEventHandler handler2 = DataGridView2_DataError;
                DataGridViewCellValidatingEventHandler handler1 = dataGridView2_CellValidating;
                if (_DataGridView2 != null)
                {
                    _DataGridView2.CellEndEdit -= handler;
                    _DataGridView2.DataError -= handler2;
                    _DataGridView2.CellValidating -= handler1;
                }
                _DataGridView2 = value;
                if (_DataGridView2 != null)
                {
                    _DataGridView2.CellEndEdit += handler;
                    _DataGridView2.DataError += handler2;
                    _DataGridView2.CellValidating += handler1;
                }
            }
        }

        /// <summary>
        /// CMYK grid, wired the same way with its own three handlers.
        /// </summary>
        private System.Windows.Forms.DataGridView _DataGridView3;
        internal virtual System.Windows.Forms.DataGridView DataGridView3
        {
            [DebuggerNonUserCode()]
            get
            {
                return _DataGridView3;
            }

            [DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                DataGridViewCellValidatingEventHandler handler = dataGridView3_CellValidating;
                DataGridViewDataErrorEventHandler handler1 = DataGridView3_DataError;
                DataGridViewCellEventHandler handler2 = dataGridView3_CellEndEdit;
                if (_DataGridView3 != null)
                {
                    _DataGridView3.CellValidating -= handler;
                    _DataGridView3.DataError -= handler1;
                    _DataGridView3.CellEndEdit -= handler2;
                }
                _DataGridView3 = value;
                if (_DataGridView3 != null)
                {
                    _DataGridView3.CellValidating += handler;
                    _DataGridView3.DataError += handler1;
                    _DataGridView3.CellEndEdit += handler2;
                }
            }
        }

        /// <summary>
        /// Labels carry no handled events, so their setters only store the value.
        /// </summary>
        private System.Windows.Forms.Label _Label1;
        internal virtual System.Windows.Forms.Label Label1
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label1;
            }

            [DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }

        private System.Windows.Forms.Label _Label2;
        internal virtual System.Windows.Forms.Label Label2
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label2;
            }

            [DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label2 = value;
            }
        }

        private System.Windows.Forms.Label _Label3;
        internal virtual System.Windows.Forms.Label Label3
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Label3;
            }

            [DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label3 = value;
            }
        }

        /// <summary>
        /// "Save and Exit" button; assignment attaches Button2_Click.
        /// </summary>
        private System.Windows.Forms.Button _Button2;
        internal virtual System.Windows.Forms.Button Button2
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Button2;
            }

            [DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = Button2_Click;
                if (_Button2 != null)
                {
                    _Button2.Click -= handler;
                }
                _Button2 = value;
                if (_Button2 != null)
                {
                    _Button2.Click += handler;
                }
            }
        }

        /// <summary>
        /// "Exit (No save)" button; assignment attaches Button3_Click.
        /// </summary>
        private System.Windows.Forms.Button _Button3;
        internal virtual System.Windows.Forms.Button Button3
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Button3;
            }

            [DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = Button3_Click;
                if (_Button3 != null)
                {
                    _Button3.Click -= handler;
                }
                _Button3 = value;
                if (_Button3 != null)
                {
                    _Button3.Click += handler;
                }
            }
        }

        /// <summary>
        /// The DataSet the grids actually edit and that FormClosed writes out; its name SPOT_LOOKUP
        /// becomes the root element of the written XML.
        /// </summary>
        public global::System.Data.DataSet NewSpots;
        public Form1()
        {
            // Load fires only when the form is shown, so NewSpots and the controls created below
            // exist before Form1_Load runs.
            FormClosed += new FormClosedEventHandler(Form1_FormClosed);
            Load += new EventHandler(Form1_Load);
            NewSpots = new DataSet("SPOT_LOOKUP");
            InitializeComponent();
        }

        /// <summary>
        /// Columns are generated from hSPOT in the order name, f1, f2, f3, f4, type, so Cells[4] is
        /// f4 and Cells[5] is type. Any extra columns merged in from the file are appended after
        /// type and leave these indexes unchanged.
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            string hTextBox = DataGridView1.Columns[e.ColumnIndex].HeaderText;
            // A DBNull type marks a row newly typed into this grid. Setting type "2" keeps the
            // committed row inside this view's RowFilter "type = '2'", and f4 gets "0" because it
            // is hidden here and cannot be typed.
            if (Convert.IsDBNull(DataGridView1.Rows[e.RowIndex].Cells[5].Value))
            {
                DataGridView1.Rows[e.RowIndex].Cells[4].Value = "0";
                DataGridView1.Rows[e.RowIndex].Cells[5].Value = "2";
            }
            // The checks match on header text, so they depend on the HeaderText values set in
            // Form1_Load. If a header is renamed there, its check stops running and no error is
            // shown. Each channel check sets the row's ErrorText and, while the cell is edited,
            // e.Cancel, so a typed bad value is not committed. The name check only sets ErrorText.
            if (hTextBox.Equals("Spot Color Name"))
            {
                if (string.IsNullOrEmpty(e.FormattedValue.ToString()))
                    DataGridView1.Rows[e.RowIndex].ErrorText = "Spot Color Name must not be empty";
            }
            {
                if (hTextBox.Equals("Lightness"))
                {
                    // Lightness is parsed as a decimal, so fractions pass. For example, "55.5" is
                    // accepted, "100.5" fails Compare(…, 100) > 0, "-1" fails the < 0 test, and
                    // non-numeric text fails TryParse.
                    if (!decimal.TryParse(e.FormattedValue.ToString(), out var number) || Convert.ToDouble(number) < 0d || decimal.Compare(number, 100L) > 0)
                    {
                        DataGridView1.Rows[e.RowIndex].ErrorText = "Lightness must be between 0 and 100";
                        e.Cancel = DataGridView1.IsCurrentCellInEditMode;
                    }
                }
            }
            {
                if (hTextBox.Equals("a Color"))
                {
                    // Same pattern with an inclusive range of -128 to 127: "-128" and "127" pass,
                    // and "127.1" is rejected.
                    if (!decimal.TryParse(e.FormattedValue.ToString(), out var number) || Convert.ToDouble(number) < -128d || decimal.Compare(number, 127L) > 0)
                    {
                        DataGridView1.Rows[e.RowIndex].ErrorText = "a Color must be between -128 and 127";
                        e.Cancel = DataGridView1.IsCurrentCellInEditMode;
                    }
                }
            }
            if (hTextBox.Equals("b Color"))
            {
                if (!decimal.TryParse(e.FormattedValue.ToString(), out var number) || Convert.ToDouble(number) < -128d || decimal.Compare(number, 127L) > 0)
                {
                    DataGridView1.Rows[e.RowIndex].ErrorText = "b Color must be between -128 and 127";
                    e.Cancel = DataGridView1.IsCurrentCellInEditMode;
                }
            }
        }

        /// <summary>
        /// For the CMYK grid only type is defaulted, to "1", matching its RowFilter "type = '1'".
        /// f4 is left alone because it is the visible Black column.
        /// </summary>
        private void dataGridView3_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            string hTextBox = DataGridView3.Columns[e.ColumnIndex].HeaderText;
            if (Convert.IsDBNull(DataGridView3.Rows[e.RowIndex].Cells[5].Value))
                DataGridView3.Rows[e.RowIndex].Cells[5].Value = "1";
            if (hTextBox.Equals("Spot Color Name"))
            {
                if (string.IsNullOrEmpty(e.FormattedValue.ToString()))
                    DataGridView3.Rows[e.RowIndex].ErrorText = "Spot Color Name must not be empty";
            }
            {
                if (hTextBox.Equals("Cyan"))
                {
                    // int.TryParse accepts whole numbers only, so "50" passes while "50.5" is
                    // rejected as unparsable and "101" as out of range. Black, Magenta and Yellow
                    // below use the same rule.
                    if (!int.TryParse(e.FormattedValue.ToString(), out var number) || number < 0 || number > 100)
                    {
                        DataGridView3.Rows[e.RowIndex].ErrorText = "Cyan must be between 0 and 100";
                        e.Cancel = DataGridView3.IsCurrentCellInEditMode;
                    }
                }
            }
            {
                if (hTextBox.Equals("Black"))
                {
                    if (!int.TryParse(e.FormattedValue.ToString(), out var number) || number < 0 || number > 100)
                    {
                        DataGridView3.Rows[e.RowIndex].ErrorText = "Black must be between 0 and 100";
                        e.Cancel = DataGridView3.IsCurrentCellInEditMode;
                    }
                }
            }
            {
                if (hTextBox.Equals("Magenta"))
                {
                    if (!int.TryParse(e.FormattedValue.ToString(), out var number) || number < 0 || number > 100)
                    {
                        DataGridView3.Rows[e.RowIndex].ErrorText = "Magenta must be between 0 and 100";
                        e.Cancel = DataGridView3.IsCurrentCellInEditMode;
                    }
                }
            }
            if (hTextBox.Equals("Yellow"))
            {
                if (!int.TryParse(e.FormattedValue.ToString(), out var number) || number < 0 || number > 100)
                {
                    DataGridView3.Rows[e.RowIndex].ErrorText = "Yellow must be between 0 and 100";
                    e.Cancel = DataGridView3.IsCurrentCellInEditMode;
                }
            }
        }

        /// <summary>
        /// For the RGB grid a new row gets type "0", matching the filter "type = '0'", and "0" in
        /// its hidden f4 column.
        /// </summary>
        private void dataGridView2_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            string hTextBox = DataGridView2.Columns[e.ColumnIndex].HeaderText;
            if (Convert.IsDBNull(DataGridView2.Rows[e.RowIndex].Cells[5].Value))
            {
                DataGridView2.Rows[e.RowIndex].Cells[4].Value = "0";
                DataGridView2.Rows[e.RowIndex].Cells[5].Value = "0";
            }
            if (hTextBox.Equals("Spot Color Name"))
            {
                if (string.IsNullOrEmpty(e.FormattedValue.ToString()))
                    DataGridView2.Rows[e.RowIndex].ErrorText = "Spot Color Name must not be empty";
            }
            {
                if (hTextBox.Equals("Red"))
                {
                    // Whole numbers from 0 to 255 inclusive: "255" passes, "256" fails number >
                    // 255, and "-1" fails number < 0. Green and Blue use the same test.
                    if (!int.TryParse(e.FormattedValue.ToString(), out var number) || number < 0 || number > 255)
                    {
                        DataGridView2.Rows[e.RowIndex].ErrorText = "Red must be between 0 and 255";
                        e.Cancel = DataGridView2.IsCurrentCellInEditMode;
                    }
                }
            }
            {
                if (hTextBox.Equals("Green"))
                {
                    if (!int.TryParse(e.FormattedValue.ToString(), out var number) || number < 0 || number > 255)
                    {
                        DataGridView2.Rows[e.RowIndex].ErrorText = "Green must be between 0 and 255";
                        e.Cancel = DataGridView2.IsCurrentCellInEditMode;
                    }
                }
            }
            if (hTextBox.Equals("Blue"))
            {
                if (!int.TryParse(e.FormattedValue.ToString(), out var number) || number < 0 || number > 255)
                {
                    DataGridView2.Rows[e.RowIndex].ErrorText = "Blue must be between 0 and 255";
                    e.Cancel = DataGridView2.IsCurrentCellInEditMode;
                }
            }
        }

        /// <summary>
        /// CellEndEdit follows validation that did not cancel, so an error set by a rejected value
        /// stays visible until an accepted value ends the edit.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView1.Rows[e.RowIndex].ErrorText = string.Empty;
        }

        private void dataGridView2_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView2.Rows[e.RowIndex].ErrorText = string.Empty;
        }

        private void dataGridView3_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView3.Rows[e.RowIndex].ErrorText = string.Empty;
        }

        /// <summary>
        /// Runs for any close of the form, whether from Button2's Close or the title-bar close box,
        /// and overwrites the file with every row of NewSpots. That includes rows whose type
        /// matches no grid.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // ClearProjectError and SetProjectError keep the Visual Basic Err object in step with
            // this try/catch.
            ProjectData.ClearProjectError();
            try
            {
                string fileName = @"PDF\Resource\SpotAppend.xml";
                // Each row is written as a SPOT element under SPOT_LOOKUP, with the six defined
                // columns as attributes because of the ColumnMapping set in Form1_Load.
                NewSpots.WriteXml(fileName);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Interaction.Beep();
                // On a failed write the user is told, and the application is ended through EndApp.
                Interaction.MsgBox("There was a problem saving the data file ", MsgBoxStyle.OkOnly);
                ProjectData.EndApp();
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Builds the editing model: it reads the file, copies its SPOT rows into a keyed table,
        /// binds three filtered views, and relabels the generated columns.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            ProjectData.ClearProjectError();
            try
            {
                var parentColumn = new DataColumn[2];
                string fileName = @"PDF\Resource\SpotAppend.xml";
                // ReadXml infers the schema from the file. A missing or malformed file throws
                // here, so the catch ends the application before any grid is bound.
                SpotColor.ReadXml(fileName);
                // The table lives in NewSpots, not SpotColor, so edits and the later WriteXml both
                // go through this table. All six columns are strings mapped as XML attributes.
                var hSPOT = NewSpots.Tables.Add("SPOT");
                hSPOT.Columns.Add("name", typeof(string));
                hSPOT.Columns["name"].ColumnMapping = MappingType.Attribute;
                hSPOT.Columns.Add("f1", typeof(string));
                hSPOT.Columns["f1"].ColumnMapping = MappingType.Attribute;
                hSPOT.Columns.Add("f2", typeof(string));
                hSPOT.Columns["f2"].ColumnMapping = MappingType.Attribute;
                hSPOT.Columns.Add("f3", typeof(string));
                hSPOT.Columns["f3"].ColumnMapping = MappingType.Attribute;
                hSPOT.Columns.Add("f4", typeof(string));
                hSPOT.Columns["f4"].ColumnMapping = MappingType.Attribute;
                hSPOT.Columns.Add("type", typeof(string));
                hSPOT.Columns["type"].ColumnMapping = MappingType.Attribute;
                // name becomes the primary key, so two rows cannot share a name. A duplicate
                // entered in a grid raises ConstraintException, which reaches the DataError
                // handlers. Setting the key before Merge lets incoming rows be matched by name.
                parentColumn[0] = hSPOT.Columns[0];
                hSPOT.PrimaryKey = parentColumn;
                // Tables are checked by a late-bound TableName, and only one named SPOT is merged.
                // MissingSchemaAction.Add appends any extra file columns after type, and
                // preserveChanges false lets incoming values replace existing ones.
                var hEnum = SpotColor.Tables.GetEnumerator();
                while (hEnum.MoveNext())
                {
                    var hNext = hEnum.Current;
                    if (Operators.ConditionalCompareObjectEqual(NewLateBinding.LateGet(hNext, null, "TableName", new object[0], null, null, null), "SPOT", false))
                    {
                        var spotTable = SpotColor.Tables["SPOT"];
                        hSPOT.Merge(spotTable, preserveChanges: false, MissingSchemaAction.Add);
                    }
                }
                // Disposes the enumerator when it implements IDisposable, as a For Each loop
                // would.
                switch ((hEnum as IDisposable))
                {
                    case var disposable when disposable is not null:
                        {
                            disposable.Dispose();
                            break;
                        }
                }


                // All three views share hSPOT, so an edit in any grid changes the same rows that
                // are saved. Type '2' goes to the Lab grid, '0' to RGB and '1' to CMYK; rows with
                // any other type appear in no grid.
                var hDataView = new DataView();
                hDataView.Table = hSPOT;
                hDataView.AllowDelete = true;
                hDataView.AllowEdit = true;
                hDataView.AllowNew = true;
                hDataView.RowFilter = "type = '2'";
                // Binding generates one column per table column, named after it, so the
                // Columns["…"] lookups below work only after each DataSource is set.
                DataGridView1.DataSource = hDataView;
                var hDataView1 = new DataView();
                hDataView1.Table = hSPOT;
                hDataView1.AllowDelete = true;
                hDataView1.AllowEdit = true;
                hDataView1.AllowNew = true;
                hDataView1.RowFilter = "type = '0'";
                DataGridView2.DataSource = hDataView1;
                var hDataView2 = new DataView();
                hDataView2.Table = hSPOT;
                hDataView2.AllowDelete = true;
                hDataView2.AllowEdit = true;
                hDataView2.AllowNew = true;
                hDataView2.RowFilter = "type = '1'";
                DataGridView3.DataSource = hDataView2;
                var column = DataGridView1.Columns["name"];
                column.HeaderText = "Spot Color Name";
                column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column.MinimumWidth = 200;

                var column1 = DataGridView1.Columns["f1"];
                column1.HeaderText = "Lightness";
                column1.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column1.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column1.MinimumWidth = 60;

                var column2 = DataGridView1.Columns["f2"];
                column2.HeaderText = "a Color";
                column2.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column2.MinimumWidth = 60;

                var column3 = DataGridView1.Columns["f3"];
                column3.HeaderText = "b Color";
                column3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column3.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column3.MinimumWidth = 60;
                // The Lab grid hides f4 and type, which its validator fills with "0" and "2".
                DataGridView1.Columns["f4"].Visible = false;
                DataGridView1.Columns["type"].Visible = false;
                var column4 = DataGridView2.Columns["name"];
                column4.HeaderText = "Spot Color Name";
                column4.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column4.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column4.MinimumWidth = 200;
                var column5 = DataGridView2.Columns["f1"];
                column5.HeaderText = "Red";
                column5.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column5.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column5.MinimumWidth = 60;
                var column6 = DataGridView2.Columns["f2"];
                column6.HeaderText = "Green";
                column6.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column6.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column6.MinimumWidth = 60;
                var column7 = DataGridView2.Columns["f3"];
                column7.HeaderText = "Blue";
                column7.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column7.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column7.MinimumWidth = 60;
                // The RGB grid also hides f4 and type, while the CMYK grid shows f4 as Black and
                // hides only type.
                DataGridView2.Columns["f4"].Visible = false;
                DataGridView2.Columns["type"].Visible = false;
                var column8 = DataGridView3.Columns["name"];
                column8.HeaderText = "Spot Color Name";
                column8.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column8.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column8.MinimumWidth = 200;
                var column9 = DataGridView3.Columns["f1"];
                column9.HeaderText = "Cyan";
                column9.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column9.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column9.MinimumWidth = 60;
                var column10 = DataGridView3.Columns["f2"];
                column10.HeaderText = "Magenta";
                column10.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column10.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column10.MinimumWidth = 60;
                var column11 = DataGridView3.Columns["f3"];
                column11.HeaderText = "Yellow";
                column11.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column11.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column11.MinimumWidth = 60;
                var column12 = DataGridView3.Columns["f4"];
                column12.HeaderText = "Black";
                column12.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column12.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column12.MinimumWidth = 60;
                DataGridView3.Columns["type"].Visible = false;
            }
            catch (Exception ex)
            {
                // Any failure while loading or setting up columns shows one generic message and
                // ends the application, so the form never runs half-bound.
                ProjectData.SetProjectError(ex);
                Interaction.Beep();
                Interaction.MsgBox("There was a problem opening the data file ", MsgBoxStyle.OkOnly);
                ProjectData.EndApp();
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Ends the application through EndApp instead of Close, unlike Button2.
        /// </summary>
        private void Button3_Click(object sender, EventArgs e)
        {
            ProjectData.EndApp();
        }

        private void Button2_Click(object sender, EventArgs e)
        {
            // Close raises FormClosed, and Form1_FormClosed is where the file is written.
            Close();
        }

        /// <summary>
        /// The message is shown first, for every context. Context is compared with ==, so a value
        /// carrying more than one flag matches none of the single-flag branches and reaches the
        /// ConstraintException test. Commit, Parsing and LeaveControl return and leave
        /// ThrowException as received.
        /// </summary>
        private void DataGridView3_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Interaction.MsgBox("Current row is incomplete and will be deleted", MsgBoxStyle.OkOnly);
            if (e.Context == DataGridViewDataErrorContexts.Commit)
                return;
            if (e.Context == DataGridViewDataErrorContexts.CurrentCellChange)
                MessageBox.Show("Cell change");
            else if (e.Context == DataGridViewDataErrorContexts.Parsing)
                return;
            else if (e.Context == DataGridViewDataErrorContexts.LeaveControl)
                return;
            else if (e.Exception is ConstraintException)
            {
                // sender is the grid that raised the event, so the same body works for whichever
                // grid it is attached to.
                var gridView = (DataGridView)sender;
                gridView.Rows[e.RowIndex].ErrorText = "an error";
                gridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "an error";
                // A constraint violation such as a duplicate name marks both the row and the cell,
                // and the exception is not rethrown.
                e.ThrowException = false;
            }
        }

        /// <summary>
        /// Identical to DataGridView3_DataError but attached to the Lab grid.
        /// </summary>
        private void DataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Interaction.MsgBox("Current row is incomplete and will be deleted", MsgBoxStyle.OkOnly);
            if (e.Context == DataGridViewDataErrorContexts.Commit)
                return;
            if (e.Context == DataGridViewDataErrorContexts.CurrentCellChange)
                MessageBox.Show("Cell change");
            else if (e.Context == DataGridViewDataErrorContexts.Parsing)
                return;
            else if (e.Context == DataGridViewDataErrorContexts.LeaveControl)
                return;
            else if (e.Exception is ConstraintException)
            {
                var gridView = (DataGridView)sender;
                gridView.Rows[e.RowIndex].ErrorText = "an error";
                gridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "an error";
                e.ThrowException = false;
            }
        }

        /// <summary>
        /// Identical to DataGridView3_DataError but attached to the RGB grid.
        /// </summary>
        private void DataGridView2_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            Interaction.MsgBox("Current row is incomplete and will be deleted", MsgBoxStyle.OkOnly);
            if (e.Context == DataGridViewDataErrorContexts.Commit)
                return;
            if (e.Context == DataGridViewDataErrorContexts.CurrentCellChange)
                MessageBox.Show("Cell change");
            else if (e.Context == DataGridViewDataErrorContexts.Parsing)
                return;
            else if (e.Context == DataGridViewDataErrorContexts.LeaveControl)
                return;
            else if (e.Exception is ConstraintException)
            {
                var gridView = (DataGridView)sender;
                gridView.Rows[e.RowIndex].ErrorText = "an error";
                gridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "an error";
                e.ThrowException = false;
            }
        }
    }
}
