/*
 * Lets the user pick a printer and one of its colour modes, then edit a grid of named spot colours
 * holding a 0 to 100 value for each ink, and save them per printer as XML. Form1_Load scans the
 * Printers folder for .pdx files, filling ComboBox1 with long names while myshorty keeps the
 * matching short names at the same indexes. Choosing a printer rebuilds DriverStuff: an xColors
 * table with one row per colour mode and its ink names read from the .pdx, and a SPOT table seeded
 * from that printer's saved XML through FileStuff. Choosing a mode binds DataGridView3 to a
 * filtered view of SPOT with one column per ink. Saving, exiting, importing and exporting all work
 * on DriverStuff, and the swatch button hands the mode's ink names to Dialog1.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace DeviceSpots
{
    public partial class Form1
    {
        /// <summary>
        /// The datasets and myshorty are created here so every handler can treat them as non-null;
        /// InitializeComponent's property setters attach the control event handlers as each control
        /// is assigned.
        /// </summary>
        public Form1()
        {
            Load += new EventHandler(Form1_Load);

            // Form1_Load can record at most 2001 printers; slot k holds the short name of
            // ComboBox1 item k.
            myshorty = new string[2001];
            DriverStuff = new DataSet("SPOT_LOOKUP");
            FirstRun = 0;
            FileStuff = new DataSet("SPOT_LOOKUP");
            InitializeComponent();
        }

        public string[] myshorty;
        /// <summary>
        /// Rebuilt on each printer change with two tables, xColors (one row per colour mode) and
        /// SPOT (the editable spot colours); every save and export writes from it.
        /// </summary>
        public DataSet DriverStuff;
        /// <summary>
        /// Ink count of the mode currently bound to the grid; MyGrid3Validate reads it before
        /// ComboBox2_SelectedIndexChanged replaces it.
        /// </summary>
        public int Numfs;
        /// <summary>
        /// Stays 0 until the first printer is loaded, so the initial selection made by Form1_Load
        /// does not ask to save.
        /// </summary>
        public int FirstRun;
        /// <summary>
        /// Only stages XML read from disk before its SPOT table is merged into DriverStuff; it is
        /// cleared before each read.
        /// </summary>
        public DataSet FileStuff;
        /// <summary>
        /// Names the printer whose data DriverStuff holds, and so the file it is saved to; it
        /// changes only after the save prompt in ComboBox1_SelectedIndexChanged.
        /// </summary>
        public string mcurrentshort;

        /// <summary>
        /// Prefixed to every path the form reads or writes; Form1_Load sets it before scanning.
        /// </summary>
        public string MyRootPath;

        // This routine saves the data to the XML file
        // 
        private void Button1_Click(object sender, EventArgs e)
        {
            Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();

            try
            {
                // Path form is root, PDF\Resource\SpotDevice\, short name, .xml: the same file
                // ComboBox1_SelectedIndexChanged reads back when this printer is chosen again.
                var spotFile = MyRootPath + "PDF\\Resource\\SpotDevice\\" + mcurrentshort + ".xml";
                // Writes both tables, xColors and SPOT, into one XML document.
                DriverStuff.WriteXml(spotFile);
            }
            catch (Exception _tmpex)
            {
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(_tmpex);
                Microsoft.VisualBasic.Interaction.Beep();
                // Any failure, such as a missing folder, ends here with a beep and a message; the
                // data stays in memory.
                Microsoft.VisualBasic.Interaction.MsgBox("There was a problem saving the data file ", Microsoft.VisualBasic.MsgBoxStyle.OkOnly);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }
        }

        private void ComboBox1_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // On the first call, made from Form1_Load, nothing is loaded yet, so there is nothing
            // to save.
            if (FirstRun > 0)
            {
                var answer = Microsoft.VisualBasic.Interaction.MsgBox("Do you want to save changes to the current printer", Microsoft.VisualBasic.MsgBoxStyle.YesNo);
                if (answer == MsgBoxResult.Yes)
                {
                    // mcurrentshort still names the previous printer here, so the old data is
                    // saved before it is replaced below.
                    var nfile = MyRootPath + "PDF\\Resource\\SpotDevice\\" + mcurrentshort + ".xml";
                    DriverStuff.WriteXml(nfile);
                }
            }
            FirstRun = 1;

            // SelectedIndex maps straight into myshorty because Form1_Load added combo items and
            // short names in the same order.
            mcurrentshort = myshorty[ComboBox1.SelectedIndex];
            ComboBox2.Items.Clear();
            var fn = MyRootPath + "PDF/Resource/SpotDevice/" + mcurrentshort + ".xml";
            // Clearing first means a printer without a saved file starts with no SPOT rows instead
            // of the previous printer's.
            FileStuff.Tables.Clear();
            if (DeviceSpots.My.MyProject.Computer.FileSystem.FileExists(fn))
            {
                FileStuff.ReadXml(fn);
            }

            // The schema is rebuilt each time with fixed positions: SHORTNAME 0, nColor 1,
            // NumColors 2, f1 to f64 at 3 to 66; later code reads ro[0][2] and ro[0][i + 2] by
            // these positions.
            DriverStuff.Tables.Clear();
            var tbl = DriverStuff.Tables.Add("xColors");
            tbl.Columns.Add("SHORTNAME", typeof(string));
            tbl.Columns.Add("nColor", typeof(string));
            tbl.Columns.Add("NumColors", typeof(int));
            int i;
            {

                // Conversion.Str puts a leading space before a positive number and Trim removes
                // it, giving names f1 to f64.
                for (i = 1; i <= 64; i++)
                    tbl.Columns.Add("f" + Strings.Trim(Conversion.Str(i)), typeof(string));
                tbl.Columns.Add("DevColor", typeof(string));
                tbl.Columns.Add("ClinksComp", typeof(string));
            }

            {
                // One row per spot colour per printer and mode; f1 to fN hold that colour's value
                // for each ink of the mode.
                var spotTable = DriverStuff.Tables.Add("SPOT");
                spotTable.Columns.Add("name", typeof(string));
                // Attribute mapping makes WriteXml emit each SPOT row as one element carrying its
                // values as attributes.
                spotTable.Columns["name"].ColumnMapping = MappingType.Attribute;
                spotTable.Columns.Add("SHORTNAME", typeof(string));
                spotTable.Columns["SHORTNAME"].ColumnMapping = MappingType.Attribute;
                spotTable.Columns.Add("nColor", typeof(string));
                spotTable.Columns["nColor"].ColumnMapping = MappingType.Attribute;
                for (i = 1; i <= 64; i++)
                {
                    spotTable.Columns.Add("f" + Strings.Trim(Conversion.Str(i)), typeof(string));
                    spotTable.Columns["f" + Strings.Trim(Conversion.Str(i))].ColumnMapping = MappingType.Attribute;
                }
                // Only the first three slots are filled, so the key is name, SHORTNAME and nColor:
                // a spot name may repeat across modes but not within one.
                var Cols = new DataColumn[4];
                Cols[0] = spotTable.Columns[0];
                Cols[1] = spotTable.Columns[1];
                Cols[2] = spotTable.Columns[2];
                spotTable.PrimaryKey = Cols;
                // Copy matching color if existent
                // ********************************

                foreach (DataTable tbl2 in FileStuff.Tables)
                {
                    // The saved file may also hold xColors, but only its SPOT table is merged;
                    // xColors always comes from the .pdx.
                    if (Operators.CompareString(tbl2.TableName, "SPOT", false) == 0)
                    {
                        var fileSpotTable = FileStuff.Tables["SPOT"];
                        // With preserveChanges false, a file row whose key matches an existing row
                        // replaces its values, and columns the schema lacks are added.
                        spotTable.Merge(fileSpotTable, false, MissingSchemaAction.Add);
                    }
                }
            }

            var pdxFile = MyRootPath + "Printers\\" + myshorty[ComboBox1.SelectedIndex] + ".pdx";
            var Reader = new XmlTextReader(pdxFile);
            // A null resolver stops the reader from fetching external DTDs or entities referenced
            // by the file.
            Reader.XmlResolver = null;

            var doc = new XmlDocument();
            doc.Load(Reader);
            var docel = doc.DocumentElement;
            var shortNameNode = docel.SelectSingleNode("descendant::SHORTNAME");
            // Each NCOLOR2 element is one colour mode; its name attribute becomes nColor.
            var modeNodes = docel.SelectNodes("//NCOLOR2");
            // 1-based, slot 0 unused. It is reused across modes, but each mode restarts iS at 1
            // and reads only slots 1 to iS - 1, so names left from an earlier mode are ignored.
            var inkNames = new string[128 + 1];


            foreach (XmlNode modeNode in modeNodes)
            {
                // iS is the next free slot, so iS - 1 is the count of inks collected so far.
                var iS = 1;
                var planeOrderNode = modeNode.SelectSingleNode("PLANEORDER");
                var clinksCompositeNode = modeNode.SelectSingleNode("CLINKSCOMPOSITE");

                string strComp;
                if (clinksCompositeNode != null)
                {
                    strComp = clinksCompositeNode.InnerText;
                }
                else
                {
                    strComp = "";
                }

                // A mode whose plane order mentions none of these colour spaces gets no xColors
                // row.
                var strs = planeOrderNode.InnerText;
                // "DeviceCMY " has a trailing space so it does not match inside "DeviceCMYK". A
                // match at position 0 of the text is counted.
                if ((strs.IndexOf("DeviceCMYK") >= 0) | (strs.IndexOf("SpotColor") >= 0) | (strs.IndexOf("DeviceX") >= 0) | (strs.IndexOf("DeviceRGB") >= 0) | (strs.IndexOf("DeviceCMY ") >= 0))
                {
                    // Each later match overwrites strtype, so SPOT and XCOLR win over the base
                    // spaces; for "DeviceCMYK SpotColor" the four base inks are still added but
                    // DevColor becomes SPOT.
                    string strtype = null;
                    // If you have found one, determine which type of colour space is used
                    if (strs.IndexOf("DeviceCMYK") >= 0)
                    {
                        // DeviceCMYKX contains DeviceCMYK, so it is tested inside this branch and
                        // shares the four CMYK base inks.
                        if (strs.IndexOf("DeviceCMYKX") >= 0)
                            strtype = "CMYKX";
                        else
                            strtype = "CMYK";
                        // Set the base colours
                        inkNames[iS] = "Cyan";
                        inkNames[iS + 1] = "Magenta";
                        inkNames[iS + 2] = "Yellow";
                        inkNames[iS + 3] = "Black";
                        iS = iS + 4;
                    }

                    // An order naming both CMYK and RGB gets seven base inks, the RGB ones after
                    // CMYK.
                    if (strs.IndexOf("DeviceRGB") >= 0)
                    {
                        strtype = "RGB";
                        inkNames[iS] = "Red";
                        inkNames[iS + 1] = "Green";
                        inkNames[iS + 2] = "Blue";
                        iS = iS + 3;
                    }
                    if (strs.IndexOf("DeviceCMY ") >= 0)
                    {
                        strtype = "CMY";
                        inkNames[iS] = "Cyan";
                        inkNames[iS + 1] = "Magenta";
                        inkNames[iS + 2] = "Yellow";
                        iS = iS + 3;
                    }
                    if (strs.IndexOf("SpotColor") >= 0)
                    {
                        strtype = "SPOT";
                    }
                    if (strs.IndexOf("DeviceX") >= 0)
                    {
                        strtype = "XCOLR";
                    }

                    // This section deals with the Seperation Colours

                    var planeNodes = modeNode.SelectNodes("SEPARATION/PLANE");
                    foreach (XmlNode planeNode in planeNodes)
                    {
                        // The comparison is case sensitive. The four CMYK names and inks already
                        // in the list (such as the RGB base inks) are skipped.
                        var cname = planeNode.Attributes.GetNamedItem("name").Value;
                        // Check if the given value is one of the default ones
                        if ((Array.IndexOf(inkNames, cname, 1, iS - 1) < 0) && (Operators.CompareString(cname, "Cyan", false) != 0) && (Operators.CompareString(cname, "Magenta", false) != 0) && (Operators.CompareString(cname, "Yellow", false) != 0) && (Operators.CompareString(cname, "Black", false) != 0))
                        {
                            // Example: CMYK base inks plus planes Cyan and Orange give Cyan,
                            // Magenta, Yellow, Black, Orange, and iS ends at 6.
                            inkNames[iS] = cname;
                            iS = iS + 1;
                        }
                    }
                    // Set up a row for the table
                    // 
                    var modeRow = tbl.NewRow();
                    // Form1_Load took myshorty from this same .pdx element, so the Select below
                    // finds these rows.
                    modeRow["SHORTNAME"] = shortNameNode.InnerXml;
                    modeRow["DevColor"] = strtype;
                    modeRow["ClinksComp"] = strComp;
                    modeRow["nColor"] = modeNode.Attributes.GetNamedItem("name").Value;
                    // Read back as ro[0][2] to know how many f columns hold ink names; only f1 to
                    // f64 exist, so at most 64 inks fit.
                    modeRow["NumColors"] = iS - 1;
                    {
                        // Ink k lands in column fk; for the example above f1 to f5 are Cyan to
                        // Orange and f6 to f64 stay empty.
                        for (i = 1; i <= iS - 1; i++)
                            modeRow["f" + Strings.Trim(Conversion.Str(i))] = inkNames[i];
                    }
                    tbl.Rows.Add(modeRow);
                }
            }


            // Export colour names to the colours drop  down list box
            // *****************************************************


            var row = tbl.Select("SHORTNAME = '" + myshorty[ComboBox1.SelectedIndex].Replace("'", "''") + "'");
            int L;
            // Column 1 is nColor, so ComboBox2 lists the mode names in .pdx order; single quotes
            // in the short name were doubled for the filter syntax.
            for (L = 0; L <= row.GetUpperBound(0); L++)
                ComboBox2.Items.Add(row[L][1]);

            // Setting the index raises ComboBox2_SelectedIndexChanged, which binds the grid; a
            // printer with no matching mode leaves ComboBox2 empty and this assignment throws.
            ComboBox2.SelectedIndex = 0;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Set up variables

            var doc = new XmlDocument();

            MyRootPath = "";


            XmlNode node, shortNameNode;
            string fname, tStr;
            var Dir = MyRootPath + "Printers/";
            // With FileAttribute.Directory, Dir returns plain files as well as subfolders; each
            // later Dir() call with no arguments returns the next entry, and "" when the listing
            // ends.
            tStr = FileSystem.Dir(Dir, FileAttribute.Directory);

            XmlTextReader Reader;
            var I = 0;
            while ((!(Operators.CompareString(tStr, "", false) == 0)))
            {
                if ((!(Operators.CompareString(tStr, ".", false) == 0) & !(Operators.CompareString(tStr, "..", false) == 0)))
                {
                    // Subfolders are skipped, so only files directly in Printers are read.
                    if ((FileSystem.GetAttr(Dir + tStr) & FileAttribute.Directory) != FileAttribute.Directory)
                    {
                        fname = (Dir + tStr);
                        // fname includes the folder prefix, so it always has at least four
                        // characters; the uppercase compare accepts .pdx in any case.
                        var ext = Strings.UCase(fname.Substring(fname.Length - 4));
                        if ((Operators.CompareString(ext, ".PDX", false) == 0))
                        {
                            Reader = new XmlTextReader(fname);
                            Reader.XmlResolver = null;
                            // The same XmlDocument is reused; Load replaces its previous contents.
                            doc.Load(Reader);
                            var docel = doc.DocumentElement;
                            node = docel.SelectSingleNode("descendant::LONGNAME");
                            shortNameNode = docel.SelectSingleNode("descendant::SHORTNAME");
                            if (!(Operators.CompareString(shortNameNode.InnerXml, "BMP", false) == 0) & !(Operators.CompareString(shortNameNode.InnerXml, "NULLPIE", false) == 0))
                            {
                                // Item and short name go in at the same index I, the link
                                // ComboBox1_SelectedIndexChanged depends on.
                                ComboBox1.Items.Add(node.InnerXml);
                                myshorty[I] = shortNameNode.InnerXml;
                                I = I + 1;
                            }
                        }
                    }
                }
                tStr = FileSystem.Dir();
            }
            // Raises ComboBox1_SelectedIndexChanged with FirstRun 0, loading the first printer
            // without a save prompt; with no usable .pdx files there is no item and this throws.
            ComboBox1.SelectedIndex = 0;
        }

        // event handler for cell end edit event occuring in the second datagrid 
        private void dataGridView3_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Clear the row error in case the user presses ESC.   
            DataGridView3.Rows[e.RowIndex].ErrorText = string.Empty;
        }

        // Event handler for cell validating event occuring in the second datagrid 
        private void dataGridView3_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {

            // Get the column header
            var H = DataGridView3.Columns[e.ColumnIndex].HeaderText;

            // Check the bits which might be blank
            if (DBNull.Value.Equals(DataGridView3.Rows[e.RowIndex].Cells[1].Value))
            {
                // Cells 1 and 2 are the bound SHORTNAME and nColor columns, hidden from the user;
                // filling them gives a new row the current printer and mode so it stays inside the
                // view's RowFilter and key.
                DataGridView3.Rows[e.RowIndex].Cells[1].Value = myshorty[ComboBox1.SelectedIndex];
            }
            if (DBNull.Value.Equals(DataGridView3.Rows[e.RowIndex].Cells[2].Value))
            {
                DataGridView3.Rows[e.RowIndex].Cells[2].Value = ComboBox2.Text;
            }

            int percent;
            // ComboBox2_SelectedIndexChanged gives the name column this header, which is how the
            // branch recognises it. An empty name only marks the row; the edit is not cancelled.
            if (H.Equals("Spot Color Name"))
            {
                if (string.IsNullOrEmpty(e.FormattedValue.ToString()))
                {
                    DataGridView3.Rows[e.RowIndex].ErrorText = "Spot Color Name must not be empty";
                }
            }
            else if (!int.TryParse(e.FormattedValue.ToString(), out percent) || percent < 0 || percent > 100)
            {
                // The range check applies only once the grid is bound, which is when nColor is
                // hidden. It marks the row and cancels an edit in progress.
                if (!DataGridView3.Columns["nColor"].Visible)
                {
                    // Example: "150" parses but exceeds 100 and "abc" fails to parse, so both mark
                    // the row, while "50" passes. dataGridView3_CellEndEdit clears the text again.
                    DataGridView3.Rows[e.RowIndex].ErrorText = "Value must be between 0 and 100";
                    // Cancel is set only while the cell is being edited, which holds focus in the
                    // cell until a valid value is entered.
                    e.Cancel = DataGridView3.IsCurrentCellInEditMode;
                }
            }
        }

        private void ComboBox2_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // A change in the colour - this might be encountered when you are 
            // setting up the program 

            if (DataGridView3.Enabled)
            {
                // The row being left is checked against the previous mode's Numfs, which is why
                // this runs before Numfs is reassigned below.
                MyGrid3Validate();
            }
            else
            {
                // The grid starts disabled in the designer; the first mode selection enables it
                // instead of validating, since nothing is bound yet.
                DataGridView3.Enabled = true;
            }

            var pK = DriverStuff.Tables["xColors"];

            // Quotes are doubled so names with an apostrophe still form a valid expression; only
            // the first match is used.
            var ro = pK.Select("SHORTNAME = '" + myshorty[ComboBox1.SelectedIndex].Replace("'", "''") + "'and nColor = '" + ComboBox2.Text.Replace("'", "''") + "'");
            var npg = Conversions.ToInteger(ro[0][2]);
            Numfs = npg;

            // A fresh view per selection; its RowFilter matches the same printer and mode, so the
            // grid shows and adds only this mode's SPOT rows while DriverStuff keeps all of them.
            var w = new DataView();
            w.Table = DriverStuff.Tables["SPOT"];
            w.AllowDelete = true;
            w.AllowEdit = true;
            w.AllowNew = true;
            w.RowFilter = "SHORTNAME = '" + myshorty[ComboBox1.SelectedIndex].Replace("'", "''") + "'and nColor = '" + ComboBox2.Text.Replace("'", "''") + "'";
            DataGridView3.DataSource = w;
            // Hiding nColor also turns on the range check in dataGridView3_CellValidating.
            DataGridView3.Columns["SHORTNAME"].Visible = false;
            DataGridView3.Columns["nColor"].Visible = false;

            int i;
            // Headers take the ink names from f1 to fN of the xColors row (columns 3 to N + 2).
            // Example: N = 5 shows f1 to f5 headed Cyan to Orange and hides f6 to f64.
            for (i = 1; i <= npg; i++)
                DataGridView3.Columns["f" + Strings.Trim(Conversion.Str(i))].HeaderText = Conversions.ToString(ro[0][i + 2]);
            for (i = 1; i <= npg; i++)
                DataGridView3.Columns["f" + Strings.Trim(Conversion.Str(i))].Visible = true;
            for (i = npg + 1; i <= 64; i++)
                DataGridView3.Columns["f" + Strings.Trim(Conversion.Str(i))].Visible = false;
            var nameColumn = DataGridView3.Columns["name"];
            nameColumn.HeaderText = "Spot Color Name";
            nameColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            nameColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            nameColumn.MinimumWidth = 200;
        }

        private void Button2_Click(object sender, EventArgs e)
        {
            // Exit asks even when nothing was edited, and saves to the same path as Button1_Click
            // before closing.
            var answer = Microsoft.VisualBasic.Interaction.MsgBox("Do you want to save changes to the current printer", Microsoft.VisualBasic.MsgBoxStyle.YesNo);
            if (answer == MsgBoxResult.Yes)
            {
                var nfile = MyRootPath + "PDF\\Resource\\SpotDevice\\" + mcurrentshort + ".xml";
                DriverStuff.WriteXml(nfile);
            }
            Close();
        }

        private void MyGrid3Validate()
        {
            if (DataGridView3.CurrentRow != null)
            {
                int cR;
                var dflg = true;
                // Cell 0 is the spot name; a row missing it or any shown ink value is removed
                // instead of kept half-filled.
                cR = DataGridView3.CurrentRow.Index;

                // Make sure that all entries dealing with colours are filled
                if (DBNull.Value.Equals(DataGridView3.Rows[cR].Cells[0].Value))
                {
                    dflg = false;
                }
                int I;
                // Cells 3 to Numfs + 2 are f1 to fNumfs, the shown ink columns; hidden columns
                // beyond Numfs are not required.
                for (I = 3; I <= Numfs + 2; I++)
                {
                    if (DBNull.Value.Equals(DataGridView3.Rows[cR].Cells[I].Value))
                    {
                        dflg = false;
                    }
                }
                if (!dflg)
                {
                    Microsoft.VisualBasic.Interaction.MsgBox("Current row is incomplete and will be deleted", Microsoft.VisualBasic.MsgBoxStyle.OkOnly);
                    DataGridView3.Rows.RemoveAt(cR);
                }
            }
        }

        private void Button4_Click(object sender, EventArgs e)
        {
            // This local dialog is used instead of the designer's SaveFileDialog1 field.
            var SaveFileDialog1 = new SaveFileDialog();
            var tabl = DriverStuff.Tables["SPOT"];
            SaveFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
            SaveFileDialog1.FilterIndex = 1;
            SaveFileDialog1.RestoreDirectory = true;
            SaveFileDialog1.DefaultExt = ".xlt";
            if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                var f = SaveFileDialog1.FileName;
                // Writes the whole SPOT table, including rows of every mode, not only the rows the
                // grid shows; xColors is not exported.
                tabl.WriteXml(f);
            }
        }
        private void Button3_Click(object sender, EventArgs e)
        {
            Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();

            try
            {
                var OpenFileDialog1 = new OpenFileDialog();
                var tabl = DriverStuff.Tables["SPOT"];
                OpenFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                OpenFileDialog1.FilterIndex = 1;
                OpenFileDialog1.RestoreDirectory = true;
                OpenFileDialog1.DefaultExt = ".xlt";
                if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    var f = OpenFileDialog1.FileName;
                    // FileStuff is cleared here, so only the imported file's tables are merged.
                    FileStuff.Tables.Clear();
                    FileStuff.ReadXml(f);
                    foreach (DataTable TestTable in FileStuff.Tables)
                    {
                        if (Operators.CompareString(TestTable.TableName, "SPOT", false) == 0)
                        {
                            var fileSpotTable = FileStuff.Tables["SPOT"];
                            // Rows whose name, printer and mode match existing ones overwrite
                            // them; the grid's DataView follows the table, so imported rows for
                            // the current mode appear at once.
                            tabl.Merge(fileSpotTable, false, MissingSchemaAction.Add);
                        }
                    }
                }
            }
            catch (Exception _tmpex)
            {
                // Do nothing
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(_tmpex);
                // Any failure, including an unreadable file, is dropped without a message.
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }
        }

        private void DataGridView3_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // This message appears for every data error, before the context is examined.
            Microsoft.VisualBasic.Interaction.MsgBox("Current row is incomplete and will be deleted", Microsoft.VisualBasic.MsgBoxStyle.OkOnly);
            // e.Context returns the context by which the 
            // exception was thrown. 
            if (e.Context == DataGridViewDataErrorContexts.Commit)
            {
                // Commit error
            }
            else if (e.Context == DataGridViewDataErrorContexts.CurrentCellChange)
            {
                // Cell change 
                MessageBox.Show("Cell change");
            }
            else if (e.Context == DataGridViewDataErrorContexts.Parsing)
            {
                // Parsing error 
            }
            else if (e.Context == DataGridViewDataErrorContexts.LeaveControl)
            {
                // Leave control error 
            }
            else if (e.Exception is ConstraintException)
            {
                // If the user is trying to push a duplicate primary key
                // into the database via a DataRow, display an error message.
                var view = (DataGridView)sender;
                // Context is compared as a whole value, so a combined context skips the four tests
                // above; only then is a ConstraintException, such as a duplicate name within one
                // mode, marked on the row and cell and kept from being rethrown.
                view.Rows[e.RowIndex].ErrorText = "an error";
                view.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "an error";
                e.ThrowException = false;
            }
        }

        private void Button5_Click(object sender, EventArgs e)
        {
            // Defines the color swatach for this page
            var pK = DriverStuff.Tables["xColors"];

            // Same lookup as in ComboBox2_SelectedIndexChanged: the xColors row of the selected
            // printer and mode.
            var row = pK.Select("SHORTNAME = '" + myshorty[ComboBox1.SelectedIndex].Replace("'", "''") + "'and nColor = '" + ComboBox2.Text.Replace("'", "''") + "'");
            var npg = Conversions.ToInteger(row[0][2]);

            int L;
            for (L = 1; L <= npg; L++)
            {
                // All four lists receive the same ink names in column order f1 to fN, appended to
                // whatever they already hold.
                DeviceSpots.My.MyProject.Forms.Dialog1.ComboBox1.Items.Add(row[0][L + 2]);
                DeviceSpots.My.MyProject.Forms.Dialog1.ComboBox2.Items.Add(row[0][L + 2]);
                DeviceSpots.My.MyProject.Forms.Dialog1.ComboBox3.Items.Add(row[0][L + 2]);
                DeviceSpots.My.MyProject.Forms.Dialog1.ComboBox4.Items.Add(row[0][L + 2]);
            }

            // A mode with no inks leaves the lists empty, and setting index 0 then throws.
            DeviceSpots.My.MyProject.Forms.Dialog1.ComboBox1.SelectedIndex = 0;
            DeviceSpots.My.MyProject.Forms.Dialog1.ComboBox2.SelectedIndex = 0;
            DeviceSpots.My.MyProject.Forms.Dialog1.ComboBox3.SelectedIndex = 0;
            DeviceSpots.My.MyProject.Forms.Dialog1.ComboBox4.SelectedIndex = 0;
            // Setting Visible shows the form modelessly, so Form1 stays usable while it is open.
            DeviceSpots.My.MyProject.Forms.Dialog1.Visible = true;
        }
    }
}
