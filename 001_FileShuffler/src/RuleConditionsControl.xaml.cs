/*
 * Builds and edits the list of RuleCondition objects for one rule as a stack of WPF grid rows,
 * saving each edit through RuleCondition.AddUpdate and each removal through RuleCondition.Delete.
 * Add_RuleConditionRow chooses a row's controls from the condition's type and date type and
 * records each created control in per-slot lists keyed by row position. Controls carry that
 * position in their Name after an underscore, and every event handler parses it to find the
 * matching entry in ruleConditions. Changes that alter which controls a row needs (a removal, a
 * new rule type, or a switch to or from the date-equals date type) clear the whole grid and
 * rebuild each row with isRecreate set, which renumbers the names. After a rebuild, row 12 of the
 * owning window's grid is set to rowHeight times the row count. After a removal or a rule type
 * change, the window's manual/automated flag is refreshed.
 */
using Brarenix.Localize;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Data;

namespace FileShuffler
{
    public partial class RuleConditionsControl : UserControl
    {
        /// <summary>
        /// Owning window; this control resizes row 12 of its TheGrid and writes
        /// currentRuleConditionsWindowHeight and the rule process type back to it.
        /// </summary>
        public RulesWindowControl mainWin; 
        // Store some lists for convenience
        private List<RuleType> allRuleTypes;
        /// <summary>
        /// Names of allRuleTypes in the same order, used as combo box items, so a combo box
        /// SelectedIndex is also a position in allRuleTypes.
        /// </summary>
        private List<string> allRuleTypes_str;
        /// <summary>
        /// Condition choices; Condition_SelectionChanged maps the chosen display name back to an
        /// entry here.
        /// </summary>
        private List<Condition> allConditions;
        /// <summary>
        /// Condition names in allConditions order, the items of each Condition_ selector.
        /// </summary>
        private List<string> allConditions_str;
        /// <summary>
        /// Older/newer directions; GetComboBoxOld and IsOlder_SelectionChanged treat position 0 as
        /// older-than and any other position as newer-than.
        /// </summary>
        private List<DateDirection> allOldNews;
        private List<string> allOldNews_str;
        /// <summary>
        /// Date types; Id 6 is the date-equals case, which shows a DatePicker instead of an age
        /// box.
        /// </summary>
        private List<DateType> allDateTypes;
        private List<string> allDateTypes_str;
        /// <summary>
        /// The same list object the constructor received, so additions and removals made here are
        /// seen by the caller; position n is row n of the grid and slot n of the control lists
        /// below.
        /// </summary>
        public List<RuleCondition> ruleConditions;
        // For the wpf grid. So we can remove them later
        public List<ComboBox> comboboxRuleTypes = new List<ComboBox>();
        /// <summary>
        /// Condition selectors per row (Name Condition_n), or unattached placeholders for rows that
        /// do not show one.
        /// </summary>
        public List<ComboBox> comboboxConditions = new List<ComboBox>();
        /// <summary>
        /// Main value box per row; its Count is used throughout as the number of rows, for the
        /// one-row minimum on removal, for rebuild loops and for the height.
        /// </summary>
        public List<TextBox> textBoxes = new List<TextBox>();
        public List<Button> buttons = new List<Button>();
        public List<ComboBox> comboboxOldNew = new List<ComboBox>();
        public List<ComboBox> comboboxDateTypes = new List<ComboBox>();
        /// <summary>
        /// Age-number boxes for older/newer rows (Name TextAge_n).
        /// </summary>
        public List<TextBox> textBoxes2 = new List<TextBox>();
        /// <summary>
        /// DatePickers for date-equals rows (Name TextDate_n).
        /// </summary>
        public List<DatePicker> textBoxeDates = new List<DatePicker>();
        public List<TextBlock> textBlocks = new List<TextBlock>();
        /// <summary>
        /// Split page count labels for PDF-split rows.
        /// </summary>
        public List<TextBlock> textBlockPDFs = new List<TextBlock>();
        /// <summary>
        /// Rule that new conditions belong to; taken from the first condition passed in and left at
        /// 0 when that list is empty.
        /// </summary>
        public int rule_id;
        /// <summary>
        /// Matches one condition's two grid rows: 24 px of controls plus 4 px of spacing.
        /// </summary>
        private int rowHeight = 28; // Px size of row.
        /// <summary>
        /// Label placed after the age value of a non-equals older/newer row.
        /// </summary>
        private string txt_Ago = LocalizationManager.Localize("(*v*)ago");

        /// <summary>
        /// Fills the lookup lists first, because Add_RuleConditionRow reads them while building
        /// each row.
        /// </summary>
        public RuleConditionsControl(RulesWindowControl mWin, List<RuleCondition> ruleConditions_in, bool allowPDFSplitting)
        {
            InitializeComponent();
            // Main window (used to change grid height)
            this.mainWin = mWin;
            // Get all RuleType
            this.allRuleTypes = RuleType.GetAll(allowPDFSplitting);
            // Each _str list is filled in the same order as its source, so positions in the two
            // lists line up.
            this.allRuleTypes_str = new List<string>();
            foreach (RuleType rt in this.allRuleTypes)
            {
                this.allRuleTypes_str.Add(rt.Name);
            }

            // Get all Condition
            this.allConditions = Condition.GetAll();
            this.allConditions_str = new List<string>();
            foreach (Condition c in this.allConditions)
            {
                this.allConditions_str.Add(c.Name);
            }

            // Get all datetypes
            this.allDateTypes = DateType.GetAll();
            this.allDateTypes_str = new List<string>();
            foreach (DateType dt in this.allDateTypes)
            {
                this.allDateTypes_str.Add(dt.Name);
            }

            // Get all older/younger than types
            this.allOldNews = DateDirection.GetAll();
            this.allOldNews_str = new List<string>();
            foreach (DateDirection o in this.allOldNews)
            {
                this.allOldNews_str.Add(o.Name);
            }

            // Must be set before the loop below, since Add_RuleConditionRow reads
            // ruleConditions[index].
            this.ruleConditions = ruleConditions_in;

            // For each entry, create a row
            int index = 0;
            // Only the first condition's Rule_id is read; later conditions are not checked against
            // it.
            bool setRuleID = true; 
            foreach (RuleCondition rc in ruleConditions)
            {
                if (setRuleID)
                {
                    this.rule_id = rc.Rule_id;
                }
                // isRecreate false appends to the control lists. ignoreSizeChange false grows row
                // 12 on each call, but the height is set outright right after the loop.
                this.Add_RuleConditionRow(index, false, false);
                index++;
                setRuleID = false; 
            }

            // Modify the height of the grid
            mainWin.TheGrid.RowDefinitions[12].Height = new GridLength(this.rowHeight * this.textBoxes.Count);
            mainWin.currentRuleConditionsWindowHeight = mainWin.TheGrid.RowDefinitions[12].ActualHeight;
        }

        // Add rule condition to RuleConditions array and layout control
        public void Add_RuleConditionRow()
        {
            // Creates an empty condition for the current rule and saves it first, keeping the
            // object AddUpdate returns as the one stored.
            RuleCondition newRC = new RuleCondition(this.rule_id);
            // Read before the Add below, so it is the position the new condition will take; with 2
            // existing conditions the new row is index 2.
            int index = ruleConditions.Count;
            newRC = RuleCondition.AddUpdate(newRC);

            this.ruleConditions.Add(newRC);
            // Appends new controls; the grid grows by one rowHeight because ignoreSizeChange is
            // false.
            this.Add_RuleConditionRow(index, false, false);
        }

        // Add rule condition to RuleConditions array and layout control (isRecreate is set to true for updates/deletion, false when 
        // creating from scratch. index is the row's index, used for unique work names and other tasks
        
        // NOTE: RuleConditions and whatever is added/removed in respective lists MUST BE IN SYNC! 
        // When removing row/something, ensure appropriate list is also changed to match delete object.
        public void Add_RuleConditionRow(int index, bool isRecreate, bool ignoreSizeChange)
        {
            // How many Grid conditions are there currently? Used in case an ID is skipped. So we can continue using a status number.
            int rowCount = RuleConditionGrid.RowDefinitions.Count;
            if (rowCount < 0)
                rowCount = 0;

            // Create two Row definitions.  One for button (row) and one blank for spacing.
            RowDefinition rowDef = new RowDefinition();
            // Each condition takes two grid rows, and rowCount is read before they are added, so
            // condition n lands on grid row 2n. For example, with 2 rows already drawn there are 4
            // definitions, and index 2 goes on grid row 4 with its spacer on row 5.
            rowDef.Height = new GridLength(24);
            RowDefinition rowDef2 = new RowDefinition();
            rowDef2.Height = new GridLength(4);

            // Add the row definition to the grid.  We don't need to keep reference.
            RuleConditionGrid.RowDefinitions.Add(rowDef);
            RuleConditionGrid.RowDefinitions.Add(rowDef2);

            // What should the number be selected at for RuleTypes?
            int i = 0;
            // Finds the position of this condition's type Id in allRuleTypes, which is also its
            // position among the combo box items; a match on the third entry leaves i at 2.
            foreach (RuleType o in allRuleTypes)
            {
                if (o.Id == ruleConditions[index].Type.Id)
                    break;
                i++;
            }
            ComboBox cb = GetComboboxRuleType(index, i);
            // With isRecreate the slot at index is overwritten, so the list must already hold at
            // least index + 1 entries from an earlier build. Otherwise the control is appended,
            // which keeps the slot at the right position only when index equals the list's current
            // count.
            if (isRecreate)
                this.comboboxRuleTypes[index] = cb; 
            else
                this.comboboxRuleTypes.Add(cb);

            // Create the remove button
            Button b = this.GetButtonRemove(index);
            // The button is created here but placed in the grid only at the end, after the
            // type-specific controls.
            if (isRecreate)
                this.buttons[index] = b; 
            else 
                this.buttons.Add(b);

            // Column 1 holds the rule type selector in every branch; the branches fill columns 2
            // to 6, and the remove button goes in column 7.
            this.RuleConditionGrid.Children.Add(cb);
            Grid.SetRow(cb, rowCount);
            Grid.SetColumn(cb, 1);

            

            // Type 6 shows a label and a page-count box. The page count is kept in the condition's
            // Text and is edited through the same Text_ handler as ordinary text conditions.
            if (ruleConditions[index].Type.Id == 6)      // spliting pdf
            {
                TextBlock tbSplit = GetTextBlockPDFSplitNum(index, LocalizationManager.Localize("(*v*)Split Page Count"));

                if (isRecreate)
                    this.textBlockPDFs[index] = tbSplit;
                else
                    this.textBlockPDFs.Add(tbSplit);

                this.RuleConditionGrid.Children.Add(tbSplit);
                Grid.SetRow(tbSplit, rowCount);
                Grid.SetColumn(tbSplit, 2);
                Grid.SetColumnSpan(tbSplit, 2);

                TextBox tb_SplitValue = this.GetTextBox(index, ruleConditions[index].Text);
                
                if (isRecreate)
                    this.textBoxes[index] = tb_SplitValue;
                else
                    this.textBoxes.Add(tb_SplitValue);

                this.RuleConditionGrid.Children.Add(tb_SplitValue);
                Grid.SetRow(tb_SplitValue, rowCount);
                Grid.SetColumn(tb_SplitValue, 4);
                Grid.SetColumnSpan(tb_SplitValue, 2);

                // Slots this branch does not display get new controls that are never put in the
                // grid, so each per-slot list still gets an entry for this row.
                if (isRecreate)
                    this.textBlocks[index] = new TextBlock(); 
                else
                    this.textBlocks.Add(new TextBlock());

                if (isRecreate)
                    this.comboboxConditions[index] = new ComboBox();
                else
                    this.comboboxConditions.Add(new ComboBox());
                if (isRecreate)
                    this.comboboxDateTypes[index] = new ComboBox();
                else
                    this.comboboxDateTypes.Add(new ComboBox());
                if (isRecreate)
                    this.textBoxes2[index] = new TextBox();
                else
                    this.textBoxes2.Add(new TextBox());
                if (isRecreate)
                    this.textBlocks[index] = new TextBlock();
                else
                    this.textBlocks.Add(new TextBlock());
                if (isRecreate)
                    this.comboboxOldNew[index] = new ComboBox();
                else
                    this.comboboxOldNew.Add(new ComboBox());
                if (isRecreate)
                    this.textBoxeDates[index] = new DatePicker();
                else
                    this.textBoxeDates.Add(new DatePicker());
            }
            else if (ruleConditions[index].Type.Id == 5)        // If it's a job rule type
            {
                // Find the index of the Condition type for the ComboBox
                int conditionSelectIndex = 0;
                // Same position lookup as for rule types, this time against allConditions.
                foreach (Condition o in allConditions)
                {
                    if (o.Id == ruleConditions[index].ConditionType.Id)
                        break;
                    conditionSelectIndex++;
                }

                // Get ComboBox of Condition
                ComboBox cb2 = GetComboboxCondition(index, conditionSelectIndex);
                if (isRecreate)
                    this.comboboxConditions[index] = cb2;
                else
                    this.comboboxConditions.Add(cb2);
              
                this.RuleConditionGrid.Children.Add(cb2);
                Grid.SetRow(cb2, rowCount);
                Grid.SetColumn(cb2, 2);

                // Add some static text 
                TextBlock tb = GetTextBlockForDate(index, LocalizationManager.Localize("(*v*)(in file name when scanned)"));
                // Job rows show a fixed note in columns 3 to 5 instead of a text value.
                if (isRecreate)
                    this.textBlocks[index] = tb;
                else
                    this.textBlocks.Add(tb);

                this.RuleConditionGrid.Children.Add(tb);
                Grid.SetRow(tb, rowCount);
                Grid.SetColumn(tb, 3);
                Grid.SetColumnSpan(tb, 3);

                // textBoxes still needs an entry for this row, because its Count serves as the row
                // count elsewhere.
                if (isRecreate)
                    this.textBoxes[index] = new TextBox();
                else
                    this.textBoxes.Add(new TextBox());
                if (isRecreate)
                    this.comboboxDateTypes[index] = new ComboBox();
                else
                    this.comboboxDateTypes.Add(new ComboBox());
                if (isRecreate)
                    this.textBoxes2[index] = new TextBox();
                else
                    this.textBoxes2.Add(new TextBox());
                if (isRecreate)
                    this.textBlocks[index] = new TextBlock();
                else
                    this.textBlocks.Add(new TextBlock());
                if (isRecreate)
                    this.textBlockPDFs[index] = new TextBlock();
                else
                    this.textBlockPDFs.Add(new TextBlock());
                if (isRecreate)
                    this.comboboxOldNew[index] = new ComboBox();
                else
                    this.comboboxOldNew.Add(new ComboBox());
                if (isRecreate)
                    this.textBoxeDates[index] = new DatePicker();
                else
                    this.textBoxeDates.Add(new DatePicker());

            }
            else if (ruleConditions[index].Type.Id != 3 && ruleConditions[index].Type.Id != 4)      // Any other type (but not OlderThan/NewerThan which is 3 & 4)
            {
                // What should the number be selected at for conditiontypes? 
                int j = 0;
                // Other types (not 3, 4, 5 or 6) get a condition selector and a free-text value; j
                // is the condition's position in allConditions.
                foreach (Condition o in allConditions)
                {
                    if (o.Id == ruleConditions[index].ConditionType.Id)
                        break;
                    j++;
                }

                // Add ConditionType to grid
                ComboBox cb2 = GetComboboxCondition(index, j);
                if (isRecreate)
                    this.comboboxConditions[index] = cb2;
                else
                    this.comboboxConditions.Add(cb2);
                this.RuleConditionGrid.Children.Add(cb2);
                Grid.SetRow(cb2, rowCount);
                Grid.SetColumn(cb2, 2);

                // Add text value
                TextBox tb2 = this.GetTextBox(index, ruleConditions[index].Text);
                if (isRecreate)
                    this.textBoxes[index] = tb2;
                else
                    this.textBoxes.Add(tb2);
                this.RuleConditionGrid.Children.Add(tb2);
                Grid.SetRow(tb2, rowCount);
                Grid.SetColumn(tb2, 3);
                // Spans columns 3 to 6, since this branch has no date controls.
                Grid.SetColumnSpan(tb2, 4);

                if (isRecreate)
                    this.textBlocks[index] = new TextBlock();
                else
                    this.textBlocks.Add(new TextBlock());
                if (isRecreate)
                    this.comboboxDateTypes[index] = new ComboBox();
                else
                    this.comboboxDateTypes.Add(new ComboBox());
                if (isRecreate)
                    this.textBoxes2[index] = new TextBox();
                else
                    this.textBoxes2.Add(new TextBox());
                if (isRecreate)
                    this.textBlocks[index] = new TextBlock();
                else
                    this.textBlocks.Add(new TextBlock());
                if (isRecreate)
                    this.textBlockPDFs[index] = new TextBlock();
                else
                    this.textBlockPDFs.Add(new TextBlock());
                if (isRecreate)
                    this.comboboxOldNew[index] = new ComboBox();
                else
                    this.comboboxOldNew.Add(new ComboBox());
                if (isRecreate)
                    this.textBoxeDates[index] = new DatePicker();
                else
                    this.textBoxeDates.Add(new DatePicker());
            }
            else        // OlderThan or NewerThan (3,4) types!!  Need to create form accordingly
            {
                // Default to Older = true
                int isOlder = 0;
                // Position 0 of the direction list stands for older-than and 1 for newer-than,
                // matching how IsOlder_SelectionChanged reads the choice back.
                if (!ruleConditions[index].OlderThan)
                    isOlder = 1;        // It's newer

                ComboBox cb3 = this.GetComboBoxOld(index, isOlder);

                if (isRecreate)
                    this.comboboxOldNew[index] = cb3;
                else
                    this.comboboxOldNew.Add(cb3);

                this.RuleConditionGrid.Children.Add(cb3);
                Grid.SetRow(cb3, rowCount);
                Grid.SetColumn(cb3, 2);


                // If no date type matches, dt stays the freshly built DateType and dtIndex ends
                // equal to the number of date types.
                int dtIndex = 0;
                DateType dt = new DateType();

                // Get the DateType for this RuleCondition, and keep track of the index in allDateTypes
                foreach (DateType o in allDateTypes)
                {
                    if (o.Id == ruleConditions[index].DateType.Id)
                    {
                        dt = o;
                        break;
                    }
                    dtIndex++;
                }
                // Add date or text box depending on DateType
                if (dt.Id == 6)             // Date is equals
                {
                    // The stored value is shown only if it parses as yyyy-MM-dd in the invariant
                    // culture, the format datePick_SelectionChanged writes. Anything else, such as
                    // an age number like 30 saved before the date type changed, shows an empty
                    // picker. Only the display is blanked; the stored DateValue stays until a date
                    // is picked.
                    string dt2 = ruleConditions[index].DateValue;
                    try
                    {
                        DateTime.ParseExact(dt2, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        dt2 = "";
                    }

                    // Date Picker
                    DatePicker datep = new DatePicker();
                    // The TextDate_ prefix is what datePick_SelectionChanged splits to find the
                    // row.
                    datep.Name = "TextDate_" + index;
                    datep.Margin = new Thickness(5, 1, 5, 1);
                    datep.Padding = new Thickness(4, 1, 4, 2);
                    datep.Text = dt2;
                    // The handler is attached after Text is set, so filling in the saved value
                    // does not trigger a save.
                    datep.SelectedDateChanged += datePick_SelectionChanged;

                    if (isRecreate)
                        this.textBoxeDates[index] = datep;
                    else
                        this.textBoxeDates.Add(datep);

                    this.RuleConditionGrid.Children.Add(datep);
                    Grid.SetRow(datep, rowCount);
                    Grid.SetColumn(datep, 3);
                    Grid.SetColumnSpan(datep, 2);

                    // Date Type
                    ComboBox cb4 = new ComboBox();
                    // Uses the same ConditionDt_ name as the age branch, so
                    // DateType_SelectionChanged handles both alike. SelectedIndex is set before
                    // the handler is attached, so the initial selection is not saved back.
                    cb4.Name = "ConditionDt_" + index;
                    cb4.Margin = new Thickness(1, 1, 1, 1);
                    cb4.Padding = new Thickness(4, 3, 0, 0);
                    cb4.ItemsSource = allDateTypes_str;
                    cb4.SelectedIndex = dtIndex;
                    cb4.SelectionChanged += DateType_SelectionChanged;

                    if (isRecreate)
                        this.comboboxDateTypes[index] = cb4;
                    else
                        this.comboboxDateTypes.Add(cb4);

                    this.RuleConditionGrid.Children.Add(cb4);
                    Grid.SetRow(cb4, rowCount);
                    Grid.SetColumn(cb4, 5);

                    // Empty label in column 6, where the age branch shows its ago text.
                    TextBlock tb5 = this.GetTextBlockForDate(index, "");
                    if (isRecreate)
                        this.textBlocks[index] = tb5;
                    else
                        this.textBlocks.Add(tb5);
                    this.RuleConditionGrid.Children.Add(tb5);
                    Grid.SetRow(tb5, rowCount);
                    Grid.SetColumn(tb5, 6);

                    if (isRecreate)
                        this.textBlocks[index] = new TextBlock();
                    else
                        this.textBlocks.Add(new TextBlock());
                    if (isRecreate)
                        this.textBoxes2[index] = new TextBox();
                    else
                        this.textBoxes2.Add(new TextBox());
                }
                else
                {
                    // Text Box
                    string dt2 = ruleConditions[index].DateValue;
                    // Age values must convert to an integer: 30 is kept, while a yyyy-MM-dd string
                    // left over from the equals type fails and is shown blank. The stored
                    // DateValue itself is not changed here.
                    try
                    {
                        Convert.ToInt32(dt2);
                    }
                    catch (Exception)
                    {
                        dt2 = "";
                    }
                    TextBox tb7 = new TextBox();
                    tb7.Name = "TextAge_" + index;
                    tb7.Margin = new Thickness(5, 2, 5, 1);
                    tb7.Padding = new Thickness(4, 0, 4, 4);
                    tb7.Text = dt2;
                    // Attached after Text is set, so the initial value does not fire
                    // DateValue_Changed.
                    tb7.TextChanged += DateValue_Changed;

                    if (isRecreate)
                        this.textBoxes2[index] = tb7;
                    else
                        this.textBoxes2.Add(tb7);

                    this.RuleConditionGrid.Children.Add(tb7);
                    Grid.SetRow(tb7, rowCount);
                    Grid.SetColumn(tb7, 3);
                    Grid.SetColumnSpan(tb7, 2);

                    // Date Type
                    ComboBox cb6 = new ComboBox();
                    cb6.Name = "ConditionDt_" + index;
                    cb6.Margin = new Thickness(1, 1, 1, 1);
                    cb6.Padding = new Thickness(4, 3, 0, 0);
                    cb6.ItemsSource = allDateTypes_str;
                    cb6.SelectedIndex = dtIndex;
                    cb6.SelectionChanged += DateType_SelectionChanged;

                    if (isRecreate)
                        this.comboboxDateTypes[index] = cb6;
                    else
                        this.comboboxDateTypes.Add(cb6);

                    this.RuleConditionGrid.Children.Add(cb6);
                    Grid.SetRow(cb6, rowCount);
                    Grid.SetColumn(cb6, 5);

                    // Puts the localized ago text in column 6, after the unit selector in column
                    // 5.
                    TextBlock tb8 = this.GetTextBlockForDate(index, this.txt_Ago);
                    if (isRecreate)
                        this.textBlocks[index] = tb8;
                    else
                        this.textBlocks.Add(tb8);
                    this.RuleConditionGrid.Children.Add(tb8);
                    Grid.SetRow(tb8, rowCount);
                    Grid.SetColumn(tb8, 6);

                    if (isRecreate)
                        this.textBlocks[index] = new TextBlock();
                    else
                        this.textBlocks.Add(new TextBlock());
                    if (isRecreate)
                        this.textBoxeDates[index] = new DatePicker();
                    else
                        this.textBoxeDates.Add(new DatePicker());
                }

                // Older/newer rows use neither the condition selector, the main text box nor the
                // PDF label, so those slots get placeholders.
                if (isRecreate)
                    this.comboboxConditions[index] = new ComboBox();
                else
                    this.comboboxConditions.Add(new ComboBox());
                if (isRecreate)
                    this.textBoxes[index] = new TextBox();
                else
                    this.textBoxes.Add(new TextBox());
                if (isRecreate)
                    this.textBlockPDFs[index] = new TextBlock();
                else
                    this.textBlockPDFs.Add(new TextBlock());
            }

            // And finally the button
            this.RuleConditionGrid.Children.Add(b);
            // The remove button goes last, into column 7 of the row's first grid row.
            Grid.SetRow(b, rowCount);
            Grid.SetColumn(b, 7);


            // Add the height of one row to the grid
            if (!ignoreSizeChange)
            {
                // Grows row 12 of the main window by one rowHeight from its current ActualHeight,
                // then records the resulting height on the window.
                double height = mainWin.TheGrid.RowDefinitions[12].ActualHeight;
                mainWin.TheGrid.RowDefinitions[12].Height = new GridLength(height + this.rowHeight);
                mainWin.currentRuleConditionsWindowHeight = mainWin.TheGrid.RowDefinitions[12].ActualHeight;
            }
        }


        // Remove wpf row
        private void RemoveFromGrid(int index)
        {
            // Takes out the controls recorded at slot index of each list; the list entries
            // themselves are left for the caller to remove.
            this.RuleConditionGrid.Children.Remove(textBoxes[index]);
            this.RuleConditionGrid.Children.Remove(comboboxRuleTypes[index]);
            this.RuleConditionGrid.Children.Remove(comboboxConditions[index]);
            this.RuleConditionGrid.Children.Remove(buttons[index]);

            this.RuleConditionGrid.Children.Remove(this.comboboxDateTypes[index]);
            this.RuleConditionGrid.Children.Remove(this.textBoxes2[index]);
            this.RuleConditionGrid.Children.Remove(this.textBlocks[index]);
            this.RuleConditionGrid.Children.Remove(this.comboboxOldNew[index]);
            this.RuleConditionGrid.Children.Remove(this.textBoxeDates[index]);
            this.RuleConditionGrid.Children.Remove(this.textBlockPDFs[index]);
        }


        // An event has been updated potentilly changing the rule from automated to manual or vice versa.
        // This function will update the flag on the window display
        private void UpdateAutomatedManualFlag()
        {
            // Any condition of type 5 makes the rule manual. With none, including an empty list,
            // the rule is reported as automated.
            bool automated = true;
            foreach (RuleCondition rc in this.ruleConditions)
            {
                if (rc.Type.Id == 5)
                {
                    mainWin.UpdateRuleProcessType("manual");
                    automated = false;
                    break;
                }
            }
            if (automated)
            {
                mainWin.UpdateRuleProcessType("automated");
            }
        }



        // Events
        private void Remove_RuleCondition(object sender, RoutedEventArgs e)
        {
            // Cannot remove the only RuleCondition
            if (this.textBoxes.Count == 1)
                return;

            // Determine the index for removing the control later
            Button historyButton = (Button)sender;
            // The button's Name is ButtonRemove_n, so ButtonRemove_2 yields 2, the condition's
            // current position in ruleConditions.
            string index = historyButton.Name.Split('_')[1];

            // Remove from object and database.
            int remIndex = Convert.ToInt32(index);
            // The database row is deleted before the in-memory entry is removed, while the
            // position still points at the right Id.
            RuleCondition.Delete(this.ruleConditions[remIndex].Id);


            // Remove from rule list from this.ruleConditions
            this.ruleConditions.RemoveAt(remIndex);

            // Automation status of rule could have changed and need to display flag to user
            this.UpdateAutomatedManualFlag();

            // Remove from grid
            int i;
            // Names are rebuilt from slot positions, so the matching selector is found at slot
            // remIndex, and each per-slot list drops that entry.
            string rowNum = "RuleType_" + index;
            i = 0;
            foreach(ComboBox tb in this.comboboxRuleTypes)
            {
                if(tb.Name == rowNum)
                {
                    this.RemoveFromGrid(i);
                    this.textBoxes.RemoveAt(i);
                    this.comboboxRuleTypes.RemoveAt(i);
                    this.comboboxConditions.RemoveAt(i);
                    this.buttons.RemoveAt(i);
                    // remove from other lists
                    this.comboboxDateTypes.RemoveAt(i);
                    this.textBoxes2.RemoveAt(i);
                    this.textBlocks.RemoveAt(i);
                    this.comboboxOldNew.RemoveAt(i);
                    this.textBoxeDates.RemoveAt(i);
                    this.textBlockPDFs.RemoveAt(i);
                    break;
                }
                i++;
            }
            // Detaches the remaining rows' controls before the whole grid is cleared below.
            i = 0;
            foreach (TextBox tb in this.textBoxes)
            {
                RemoveFromGrid(i);
                i++;
            }
            // Reset the grid
            this.RuleConditionGrid.Children.Clear();
            // Row definitions are cleared too, so the rebuild starts from grid row 0 and each row
            // is laid out again at 2n.
            this.RuleConditionGrid.RowDefinitions.Clear();

            

            // Re-add the records to the grid
            for (int row = 0; row < this.textBoxes.Count; row++)
            {
                // isRecreate overwrites slots 0 to count - 1 and renames their controls. After
                // removing row 1 of 3, the former row 2 becomes row 1, with names ending in _1.
                this.Add_RuleConditionRow(row, true, false);
            }
            // Modify the height of the grid
            mainWin.TheGrid.RowDefinitions[12].Height = new GridLength(this.rowHeight * this.textBoxes.Count);
            // Records the new height on the window after the explicit resize above.
            mainWin.currentRuleConditionsWindowHeight = mainWin.TheGrid.RowDefinitions[12].ActualHeight;
        }

        // Change to the RuleConditions Type, selecting another option (job, pdf, etc)
        // Update this.ruleConditions with new value and database.
        private void RuleType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Determine the index in the object
            ComboBox combobox = (ComboBox)sender;
            // The row number comes from the RuleType_n name set in GetComboboxRuleType.
            string index = combobox.Name.Split('_')[1];
            int indexOf = Convert.ToInt32(index);

            int currentType_Id = this.ruleConditions[indexOf].Type.Id;

            // The choice is mapped back to a RuleType by its display name, not by its position.
            RuleType newType = this.allRuleTypes.Where(item => item.Name == (string)combobox.SelectedValue).FirstOrDefault();

            // Type is set before the redraw because Add_RuleConditionRow picks the row's controls
            // from it.
            this.ruleConditions[indexOf].Type = newType;
            RuleCondition.AddUpdate(this.ruleConditions[indexOf]);

            // update on the front end 
            this.RuleConditionGrid.Children.Clear();
            // Every row is redrawn, since the new type may need a different set of controls in
            // this row.
            this.RuleConditionGrid.RowDefinitions.Clear();
            for (int row = 0; row < this.textBoxes.Count; row++)
            {
                this.Add_RuleConditionRow(row, true, false);
            }
            // Modify the height of the grid
            mainWin.TheGrid.RowDefinitions[12].Height = new GridLength(this.rowHeight * this.textBoxes.Count);
            mainWin.currentRuleConditionsWindowHeight = mainWin.TheGrid.RowDefinitions[12].ActualHeight;

            // Runs after the redraw; choosing or leaving type 5 switches the window between manual
            // and automated.
            this.UpdateAutomatedManualFlag();

        }

        // Change the combobox condition and update database
        private void Condition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Determine the index in the object
            ComboBox combobox = (ComboBox)sender;
            // The row's controls do not depend on the condition, so the change is only saved and
            // nothing is redrawn.
            string index = combobox.Name.Split('_')[1];
            int indexOf = Convert.ToInt32(index);

            // Get Condition Type
            Condition newType = this.allConditions.Where(item => item.Name == (string)combobox.SelectedValue).FirstOrDefault();
            // Looked up by display name in allConditions, as with rule types.
            this.ruleConditions[indexOf].ConditionType = newType;
            RuleCondition.AddUpdate(this.ruleConditions[indexOf]);

            // Don't need to update front end
        }
        // Change the text value and update database
        private void Text_Changed(object sender, TextChangedEventArgs e)
        {
            // Determine the index in the object
            TextBox combobox = (TextBox)sender;
            // Handles Text_n boxes, which hold either a text value or a PDF split page count.
            string index = combobox.Name.Split('_')[1];
            int indexOf = Convert.ToInt32(index);

            // Get new value
            string newVal = combobox.Text;
            // Fires on every keystroke, so each edit is saved at once; the stored value is
            // trimmed, but the box keeps what was typed.
            this.ruleConditions[indexOf].Text = newVal.Trim();
            RuleCondition.AddUpdate(this.ruleConditions[indexOf]);

            // Don't need to update front end
        }
 
        // Change older/newer
        private void IsOlder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The row comes from the ConditionOld_n name.
            ComboBox combobox = (ComboBox)sender;
            string index = combobox.Name.Split('_')[1];
            int indexOf = Convert.ToInt32(index);

            // Index 0 is "Older Than"
            if (combobox.SelectedIndex == 0)
                this.ruleConditions[indexOf].OlderThan = true;
            else
                this.ruleConditions[indexOf].OlderThan = false; 

            // Don't need to update front end
            RuleCondition.AddUpdate(this.ruleConditions[indexOf]);
        }

        //Date Picker
        public void datePick_SelectionChanged(object sender, EventArgs e)
        {
            // Determine the index in the object
            DatePicker combobox = (DatePicker)sender;
            // The row comes from the TextDate_n name.
            string index = combobox.Name.Split('_')[1];
            int indexOf = Convert.ToInt32(index);

            // Get new value
            string newVal = combobox.SelectedDate.HasValue ? combobox.SelectedDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : combobox.Text;
            // With a selected date, the value is written as yyyy-MM-dd in the invariant culture,
            // the same format the row builder accepts when redrawing. Without one, the picker's
            // raw text is stored.
            this.ruleConditions[indexOf].DateValue = newVal.Trim();
            RuleCondition.AddUpdate(this.ruleConditions[indexOf]);

            // Don't need to update front end
        }

        /// <summary>
        /// Saves the age value of a non-equals older/newer row, trimmed, on each change. The value
        /// is not checked here; the row builder shows non-integer values as blank when it next
        /// draws the row.
        /// </summary>
        private void DateValue_Changed(object sender, TextChangedEventArgs e)
        {
            // Determine the index in the object
            TextBox combobox = (TextBox)sender;
            string index = combobox.Name.Split('_')[1];
            int indexOf = Convert.ToInt32(index);

            // Get new value
            string newVal = combobox.Text;
            this.ruleConditions[indexOf].DateValue = newVal.Trim();
            RuleCondition.AddUpdate(this.ruleConditions[indexOf]);

            // Don't need to update front end
        }

        // Change DateType. If it's newly selected to/from an equals sign, need to reset whole grid
        private void DateType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Determine the index in the object
            ComboBox combobox = (ComboBox)sender;
            // The row comes from the ConditionDt_n name, shared by both date branches.
            string index = combobox.Name.Split('_')[1];
            int indexOf = Convert.ToInt32(index);

            // The previous date type is read before it is overwritten, to tell whether the row
            // must switch between age box and date picker.
            int currentType_Id = this.ruleConditions[indexOf].DateType.Id;

            DateType newType = this.allDateTypes.Where(item => item.Name == (string)combobox.SelectedValue).FirstOrDefault();

            this.ruleConditions[indexOf].DateType = newType;
            RuleCondition.AddUpdate(this.ruleConditions[indexOf]);

            // Only crossing to or from Id 6 changes the controls. Going from 6 to another type
            // swaps the DatePicker for an age box and redraws every row, while moving between two
            // non-6 types keeps the age box and skips the redraw.
            if ((newType.Id == 6 && currentType_Id != 6) || (currentType_Id == 6 && newType.Id != 6))
            {
                // update on the front end. (have to entire re-draw the row, since it's an equals sign it will change the text field
                this.RuleConditionGrid.Children.Clear();
                this.RuleConditionGrid.RowDefinitions.Clear();
                for (int row = 0; row < this.textBoxes.Count; row++)
                {
                    this.Add_RuleConditionRow(row, true, false);
                }
                // Modify the height of the grid
                mainWin.TheGrid.RowDefinitions[12].Height = new GridLength(this.rowHeight * this.textBoxes.Count);
                mainWin.currentRuleConditionsWindowHeight = mainWin.TheGrid.RowDefinitions[12].ActualHeight;
            }
        }


        // Helpers 
        public ComboBox GetComboboxRuleType(int index, int selected)
        {
            // The RuleType_n name is what RuleType_SelectionChanged and Remove_RuleCondition
            // parse. SelectedIndex is set before SelectionChanged is attached, so the initial
            // selection is not saved back.
            ComboBox combobox = new ComboBox();
            combobox.Name = "RuleType_" + index;
            combobox.Margin = new Thickness(1, 1, 4, 1);
            combobox.Padding = new Thickness(4, 2, 0, 0);
            combobox.ItemsSource = allRuleTypes_str;
            combobox.SelectedIndex = selected;
            combobox.SelectionChanged += RuleType_SelectionChanged;
            return combobox;
        }
        public ComboBox GetComboboxCondition(int index, int selected)
        {
            // Builds the Condition_n selector; as above, the initial selection is set before the
            // handler is attached.
            ComboBox combobox = new ComboBox();
            combobox.Name = "Condition_" + index;
            combobox.Margin = new Thickness(1, 1, 1, 1);
            combobox.Padding = new Thickness(4, 2, 0, 0);
            combobox.ItemsSource = allConditions_str;
            combobox.SelectedIndex = selected;
            combobox.SelectionChanged += Condition_SelectionChanged;
            return combobox;
        }
        public TextBlock GetTextBlockForDate(int index, string txt)
        {
            // Label used for fixed notes and the ago text; no handler here reads its TextBlock_
            // name.
            TextBlock textBlock = new TextBlock();
            textBlock.Text = txt;
            textBlock.HorizontalAlignment = HorizontalAlignment.Left;
            textBlock.Margin = new Thickness(3, 5, 5, 0);
            textBlock.Name = "TextBlock_" +index;

            return textBlock;
        }
        public TextBlock GetTextBlockPDFSplitNum(int index, string txt)
        {
            // Right-aligned, so it sits against the page-count box in column 4.
            TextBlock textBlock = new TextBlock();
            textBlock.Text = txt;
            textBlock.HorizontalAlignment = HorizontalAlignment.Right;
            textBlock.Margin = new Thickness(3,5,5,0);
            textBlock.Name = "TextBlockPDF_" + index;
            return textBlock;
        }
        public TextBox GetTextBox(int index, string text)
        {
            // Text_n box saved through Text_Changed; the initial text is set before the handler is
            // attached, so loading it does not save.
            TextBox textbox = new TextBox();
            textbox.Name = "Text_" + index;
            textbox.Margin = new Thickness(5, 1, 5, 1);
            textbox.Padding = new Thickness(4, 0, 4, 4);
            textbox.Text = text;
            textbox.TextChanged += Text_Changed;
            return textbox;
        }
        public Button GetButtonRemove(int index)
        {
            // The ButtonRemove_n name is how Remove_RuleCondition learns which row to delete.
            Button button = new Button();
            button.Name = "ButtonRemove_" + index;
            button.Content = "x";
            button.Click += Remove_RuleCondition;
            button.Margin = new Thickness(0, 1, 1, 1);
            button.Padding = new Thickness(0, -6, 0, 0);
            button.FontSize = 20;
            return button;
        }

        public ComboBox GetComboBoxOld(int index, int selectedIndex)
        {
            // isOlder == 0 "OLDER THAN", isOlder == 1 "NEWER THAN"
            ComboBox combobox = new ComboBox();
            // Items come from allOldNews_str, so the 0/1 meaning depends on that list's order; the
            // ConditionOld_n name is parsed by IsOlder_SelectionChanged.
            combobox.Name = "ConditionOld_" + index;
            combobox.Margin = new Thickness(1, 1, 1, 1);
            combobox.Padding = new Thickness(4, 2, 0, 0);
            combobox.ItemsSource = this.allOldNews_str;
            combobox.SelectedIndex = selectedIndex;
            combobox.SelectionChanged += IsOlder_SelectionChanged;
            return combobox;
        }
    }
}
