/*
 * Builds and edits, in a WPF grid, the list of actions attached to one rule, and saves every
 * change through ActionType.AddUpdate or ActionType.Delete as soon as it happens. Each action gets
 * three grid rows: a move-type combo box, a "To" label, a folder box and two buttons, then a row
 * of if-file-exists radio buttons, then a spacer. Controls are named "Prefix_N", and every event
 * handler parses N back out of the sender's name to find its entry in actionTypes. Seven parallel
 * control lists are kept in step with actionTypes by position. When a row is removed, the whole
 * grid is rebuilt so that the names again match the new positions.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Shapes;
using Brarenix.Localize;
using System.Reflection;
using System.IO;
using Point = System.Drawing.Point;
using System.Text;
using System.Xml.Linq;

namespace FileShuffler
{
    /// <summary>
    /// Interaction logic for ActionTypesControl.xaml
    /// </summary>
    public partial class ActionTypesControl : UserControl
    {
        /// <summary>
        /// These seven lists are parallel: entry i in each list belongs to actionTypes[i]. Their
        /// counts must match for the removal and rebuild code to stay correct.
        /// </summary>
        public List<ComboBox> comboboxMoveTypes = new List<ComboBox>();
        public List<TextBlock> textBlocks = new List<TextBlock>();
        public List<TextBox> textBoxes = new List<TextBox>();
        public List<Button> buttonAdds = new List<Button>();
        public List<Button> buttonRemoves = new List<Button>();
        public List<TextBlock> textBlocks2 = new List<TextBlock>();
        public List<StackPanel> stackPanels = new List<StackPanel>();
        /// <summary>
        /// Height of one action in the outer grid: 24 + 24 + 4 pixels, the three row definitions
        /// added per action.
        /// </summary>
        private int rowHeight = 52;
        public RulesWindowControl mainWin;
        private string txt_To = LocalizationManager.Localize("(*v*)To");
        private string txt_IfCondition = LocalizationManager.Localize("(*v*)If File Exists");
        private string txt_Overwrite = LocalizationManager.Localize("(*v*)Overwrite");
        private string txt_Rename = LocalizationManager.Localize("(*v*)Rename");
        private string txt_Skip = LocalizationManager.Localize("(*v*)Skip");
        /// <summary>
        /// Loaded move types, with their names and ids in two lists aligned by position. The name
        /// list is the ItemsSource of every combo box.
        /// </summary>
        List<MoveType> allMoveTypes;
        List<string> allMoveTypes_str;
        List<int> allMoveTypes_ids;
        StringBuilder actiosnPath = new StringBuilder();
        public List<ActionType> actionTypes;
        public int rule_id;
        /// <summary>
        /// Takes the action list by reference, so adding and removing rows also changes the
        /// caller's list.
        /// </summary>
        public ActionTypesControl(RulesWindowControl mWin, List<ActionType> actionTypes_in)
        {
            actionTypes = actionTypes_in;
            this.InitializeComponent();
            mainWin = mWin;
            // Move types are read from an "Actions" folder beside the running assembly.
            string programPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            actiosnPath = new StringBuilder(programPath);
            actiosnPath.Append("\\Actions");
            allMoveTypes = MoveType.GetAll(actiosnPath.ToString());
            allMoveTypes_str = new List<string>();
            allMoveTypes_ids = new List<int>();
            foreach (MoveType i in allMoveTypes)
            {
                allMoveTypes_str.Add(i.Name);
                allMoveTypes_ids.Add(i.Id);
            }
            int inDex = 0;
            bool first = true;
            // The rule id is taken from the first action. If the list is empty, rule_id stays 0,
            // and new rows added later use 0.
            foreach (ActionType act in actionTypes)
            {
                if (first)
                {
                    rule_id = act.Rule_id;
                    first = false;
                }
                Add_ActionTypeRow(inDex);
                inDex++;
            }
            // Row 16 of the parent window's grid holds this control. For 3 actions it is set to 52
            // * 3 = 156, which replaces the running total built up by each Add_ActionTypeRow call.
            mainWin.TheGrid.RowDefinitions[16].Height = new GridLength(rowHeight * textBoxes.Count);
        }
        /// <summary>
        /// Adds a blank action for the current rule. The object returned by AddUpdate is stored,
        /// and its row is built at the index it was appended at.
        /// </summary>
        public void Add_ActionTypeRow()
        {
            ActionType newType = new ActionType(rule_id);
            int index = actionTypes.Count;
            actionTypes.Add(ActionType.AddUpdate(newType));
            Add_ActionTypeRow(index);
        }
        /// <summary>
        /// Builds the controls for actionTypes[index] below the existing grid rows. With isRecreate
        /// set, the new controls replace the list entries at index instead of being appended, which
        /// is how Remove_ActionType renumbers rows.
        /// </summary>
        public void Add_ActionTypeRow(int index, bool isRecreate = false)
        {
            // New rows start after the existing ones. On a fresh build, action n starts at grid
            // row 3n, so action 2 uses rows 6, 7 and 8.
            int rowIndex = ActionTypeGrid.RowDefinitions.Count;
            if (rowIndex < 0)
            {
                rowIndex = 0;
            }
            RowDefinition newRowDefinition1 = new RowDefinition();
            newRowDefinition1.Height = new GridLength(24);
            RowDefinition newRowDefinition2 = new RowDefinition();
            newRowDefinition2.Height = new GridLength(4);
            RowDefinition newRowDefinition3 = new RowDefinition();
            newRowDefinition3.Height = new GridLength(24);
            // The two 24-pixel rows are added before the 4-pixel spacer, so rowIndex and
            // rowIndex+1 are the content rows.
            ActionTypeGrid.RowDefinitions.Add(newRowDefinition1);
            ActionTypeGrid.RowDefinitions.Add(newRowDefinition3);
            ActionTypeGrid.RowDefinitions.Add(newRowDefinition2);
            // row 1
            int index1 = 0;
            int acttypeid = 0;
            // Finds the combo box position of this action's type. Several move types can share id
            // 0, so for id 0 the name must also equal Action_filename. MoveType_SelectionChanged
            // is what stores that name. If nothing matches, index1 ends equal to the number of
            // move types.
            foreach (MoveType n in allMoveTypes)
            {
                if (n.Id == actionTypes[index].Type.Id)
                {
                    if (n.Id == 0)
                    {
                        if (n.Name != actionTypes[index].Action_filename )
                        {
                            index1++;
                            continue;
                        }
                        else
                        {
                            acttypeid = actionTypes[index].Type.Id;
                            break;
                        }
                    }
                    else
                    {
                        acttypeid = actionTypes[index].Type.Id;
                        break;
                    }
                }
                index1++;
            }
            ComboBox aComboboxMoveType = GetComboboxMoveType(index, index1);
            if (isRecreate)
                comboboxMoveTypes[index] = aComboboxMoveType;
            else
                comboboxMoveTypes.Add(aComboboxMoveType);

            TextBlock aTextBlock = GetTextBlock(index);
            if (isRecreate)
                textBlocks[index] = aTextBlock;
            else
                textBlocks.Add(aTextBlock);

            TextBox aTextBox = GetTextBox(index, actionTypes[index].Folder);
            if (isRecreate)
                textBoxes[index] = aTextBox;
            else
                textBoxes.Add(aTextBox);

            Button aButtonAdd = GetButtonAdd(index);
            if (isRecreate)
                buttonAdds[index] = aButtonAdd;
            else
                buttonAdds.Add(aButtonAdd);

            Button aButtonRemove = GetButtonRemove(index);
            if (isRecreate)
                buttonRemoves[index] = aButtonRemove;
            else
                buttonRemoves.Add(aButtonRemove);

            // row 2
            TextBlock textBlockIfCondition = GetTextBlock(index);
            textBlockIfCondition.HorizontalAlignment = HorizontalAlignment.Right;
            textBlockIfCondition.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            textBlockIfCondition.Margin = new Thickness(0);
            textBlockIfCondition.Padding = new Thickness(0,2,5,0);
            textBlockIfCondition.Name = "ifcondition" + index;
            textBlockIfCondition.Text = txt_IfCondition;
            // Header-file types hide the if-exists label and radio buttons. Hidden keeps their
            // layout space, so the row height does not change.
            if (MoveType.IsHeaderFile(acttypeid))
            {
                textBlockIfCondition.Visibility = Visibility.Hidden;
            }
            if (isRecreate)
                textBlocks2[index] = aTextBlock;
            else
                textBlocks2.Add(aTextBlock);

            StackPanel aStackPanel = new StackPanel();

            aStackPanel.Orientation = Orientation.Horizontal;
            aStackPanel.HorizontalAlignment = HorizontalAlignment.Left;
            aStackPanel.Height = 24;
            aStackPanel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            RadioButton aRadioButtonOverwrite = new RadioButton();
            // The group name includes the index, so each action's three radio buttons form their
            // own exclusive group.
            aRadioButtonOverwrite.GroupName = "FileExistsActionGroup_" + index;
            aRadioButtonOverwrite.Name = "Overwrite_" + index;
            aRadioButtonOverwrite.Content = txt_Overwrite;
            if (MoveType.IsHeaderFile(acttypeid))
            {
                aRadioButtonOverwrite.Visibility = Visibility.Hidden;
            }
            // Overwrite has two click handlers, RadioButton_Checked and IfExistsOption_Checked.
            // Both write "overwrite" and save.
            aRadioButtonOverwrite.Click += RadioButton_Checked;
            // Only one radio button is checked when FileExistsAction is exactly "overwrite",
            // "rename" or "skip". Any other value leaves all three unchecked.
            if (actionTypes[index].FileExistsAction == "overwrite")
            {
                aRadioButtonOverwrite.IsChecked = true;
            }
            else
            {
                aRadioButtonOverwrite.IsChecked = false;
            }
            aRadioButtonOverwrite.Margin = new Thickness(5,3,0,3);
            aRadioButtonOverwrite.Padding = new Thickness(3,0,3,0);

            aRadioButtonOverwrite.Click += new RoutedEventHandler(IfExistsOption_Checked);

            RadioButton aRadioButtonRename = new RadioButton();
            aRadioButtonRename.GroupName = "FileExistsActionGroup_" + index;
            aRadioButtonRename.Name = "Rename_" + index;
            aRadioButtonRename.Content = txt_Rename;
            if (MoveType.IsHeaderFile(acttypeid))
            {
                aRadioButtonRename.Visibility = Visibility.Hidden;
            }
            aRadioButtonRename.Click += RadioButton_Checked;
            if (actionTypes[index].FileExistsAction == "rename")
            {
                aRadioButtonRename.IsChecked = true;
            }
            else
            {
                aRadioButtonRename.IsChecked = false;
            }
            aRadioButtonRename.Margin = new Thickness(2,3,0,3);
            aRadioButtonRename.Padding = new Thickness(3,0,3,0);

            RadioButton aRadioButtonSkip = new RadioButton();
            aRadioButtonSkip.GroupName = "FileExistsActionGroup_" + index;
            aRadioButtonSkip.Name = "Skip_" + index;
            aRadioButtonSkip.Content = txt_Skip;
            if (MoveType.IsHeaderFile(acttypeid))
            {
                aRadioButtonSkip.Visibility = Visibility.Hidden;
            }
            aRadioButtonSkip.Click += RadioButton_Checked;
            if (actionTypes[index].FileExistsAction == "skip")
            {
                aRadioButtonSkip.IsChecked = true;
            }
            else
            {
                aRadioButtonSkip.IsChecked = false;
            }
            aRadioButtonSkip.Margin = new Thickness(2,3,0,3);
            aRadioButtonSkip.Padding = new Thickness(3,0,3,0);

            aStackPanel.Children.Add(aRadioButtonOverwrite);
            aStackPanel.Children.Add(aRadioButtonRename);
            aStackPanel.Children.Add(aRadioButtonSkip);
            if (isRecreate)
                stackPanels[index] = aStackPanel;
            else
                stackPanels.Add(aStackPanel);

            // The first content row uses columns 0 to 4 for combo, label, folder box, browse and
            // remove buttons. The second spans the label over columns 0 and 1, and the radio panel
            // over columns 2 and 3.
            ActionTypeGrid.Children.Add(aComboboxMoveType);
            Grid.SetRow(aComboboxMoveType, rowIndex);
            Grid.SetColumn(aComboboxMoveType, 0);

            ActionTypeGrid.Children.Add(aTextBlock);
            Grid.SetRow(aTextBlock, rowIndex);
            Grid.SetColumn(aTextBlock, 1);

            ActionTypeGrid.Children.Add(aTextBox);
            Grid.SetRow(aTextBox, rowIndex);
            Grid.SetColumn(aTextBox, 2);

            ActionTypeGrid.Children.Add(aButtonAdd);
            Grid.SetRow(aButtonAdd, rowIndex);
            Grid.SetColumn(aButtonAdd, 3);

            ActionTypeGrid.Children.Add(aButtonRemove);
            Grid.SetRow(aButtonRemove, rowIndex);
            Grid.SetColumn(aButtonRemove, 4);

            ActionTypeGrid.Children.Add(textBlockIfCondition);
            Grid.SetRow(textBlockIfCondition, rowIndex+1);
            Grid.SetColumn(textBlockIfCondition, 0);
            Grid.SetColumnSpan(textBlockIfCondition, 2);
            ActionTypeGrid.Children.Add(aStackPanel);
            Grid.SetRow(aStackPanel, rowIndex+1);
            Grid.SetColumn(aStackPanel, 2);
            Grid.SetColumnSpan(aStackPanel, 2);

            // Grows the parent row by one action's height. ActualHeight comes from the last layout
            // pass, so repeated calls before layout each add to the same old value.
            double temp = mainWin.TheGrid.RowDefinitions[16].ActualHeight;
            mainWin.TheGrid.RowDefinitions[16].Height = new GridLength(temp + rowHeight);
        }

        /// <summary>
        /// Deletes the action whose remove button was clicked, both from storage and from
        /// actionTypes. The last remaining action cannot be removed.
        /// </summary>
        private void Remove_ActionType(object sender, RoutedEventArgs e)
        {
            if (textBoxes.Count == 1)
            {
                return;
            }
            // "ButtonRemove_1" splits into "ButtonRemove" and "1", so action 1 is deleted.
            string[] split_str = ((Button)sender).Name.Split('_');
            string theNumberStr = split_str[1];
            ActionType.Delete(actionTypes[Convert.ToInt32(theNumberStr)].Id);
            actionTypes.RemoveAt(Convert.ToInt32(theNumberStr));
            // The matching row is found through its folder box name, "Folder_1" in the example,
            // and its controls are dropped from the grid and from every parallel list.
            string comp = "Folder_" + theNumberStr;
            int index = 0;
            foreach (TextBox co in textBoxes)
            {
                if (co.Name == comp)
                {
                    ActionTypeGrid.Children.Remove(comboboxMoveTypes[index]);
                    ActionTypeGrid.Children.Remove(textBlocks[index]);
                    ActionTypeGrid.Children.Remove(textBoxes[index]);
                    ActionTypeGrid.Children.Remove(buttonAdds[index]);
                    ActionTypeGrid.Children.Remove(buttonRemoves[index]);
                    ActionTypeGrid.Children.Remove(textBlocks2[index]);
                    ActionTypeGrid.Children.Remove(stackPanels[index]);
                    comboboxMoveTypes.RemoveAt(index);
                    textBlocks.RemoveAt(index);
                    textBoxes.RemoveAt(index);
                    buttonAdds.RemoveAt(index);
                    buttonRemoves.RemoveAt(index);
                    textBlocks2.RemoveAt(index);
                    stackPanels.RemoveAt(index);
                    break;
                }
                index++;
            }

            // Control names still carry their old indices after the removal. So every remaining
            // row is cleared from the grid along with the row definitions, and rebuilt in place
            // with isRecreate.
            index = 0;
            foreach (TextBox co in textBoxes)
            {
                ActionTypeGrid.Children.Remove(comboboxMoveTypes[index]);
                ActionTypeGrid.Children.Remove(textBlocks[index]);
                ActionTypeGrid.Children.Remove(textBoxes[index]);
                ActionTypeGrid.Children.Remove(buttonAdds[index]);
                ActionTypeGrid.Children.Remove(buttonRemoves[index]);
                ActionTypeGrid.Children.Remove(textBlocks2[index]);
                ActionTypeGrid.Children.Remove(stackPanels[index]);
                index++;
            }

            ActionTypeGrid.Children.Clear();
            ActionTypeGrid.RowDefinitions.Clear();
            for (int i = 0; i < textBoxes.Count; i++)
            {
                // For example, removing action 1 of 0, 1, 2 rebuilds the old action 2 as index 1,
                // renamed to "Folder_1", "MoveType_1" and so on.
                Add_ActionTypeRow(i, true);
            }
            // Sets the parent row to the final total. The per-row increments added during the
            // rebuild are replaced.
            mainWin.TheGrid.RowDefinitions[16].Height = new GridLength(rowHeight * textBoxes.Count);
        }

        /// <summary>
        /// Applies a new move type to the action named by the combo box. A second header-file type
        /// within the same rule is refused.
        /// </summary>
        private void MoveType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = (ComboBox)sender;
            string[] split_str = combobox.Name.Split('_');
            string number = split_str[1];
            int typesWithAction = Convert.ToInt32(number);
            // Ends as the index of the last action whose current type is a header file, or -1 if
            // there is none.
            int headerFileAction = -1;
            int index6 = 0;
            foreach (ActionType act in actionTypes)
            {
                if (act.Type.IsHeaderFile())
                {
                    headerFileAction = index6;
                }
                index6++;
            }
            int index62 = 0;
            int selectionChangedValue = -1;
            int selectionBoxValue = -1;
            // Maps the new selection to its move-type id, and the SelectionBoxItem text to its
            // list position, which is used as the index to revert to.
            foreach (string i in allMoveTypes_str)
            {
                if (combobox.SelectedValue.ToString() == i)
                {
                    selectionChangedValue = allMoveTypes_ids[index62];
                }
                if (combobox.SelectionBoxItem.ToString() == i)
                {
                    selectionBoxValue = index62;
                }
                index62++;
            }
            // Reverts only when another action already holds a header type. For example, with
            // action 0 as the header and action 1 changed to a header type, 0 != 1 and the choice
            // is undone. Changing action 0 itself is allowed. The handler is detached during the
            // revert, so setting SelectedIndex does not run this method again.
            if (MoveType.IsHeaderFile(selectionChangedValue) && headerFileAction != typesWithAction && headerFileAction != -1)
            {
                combobox.SelectionChanged -= MoveType_SelectionChanged;
                combobox.SelectedIndex = selectionBoxValue;
                combobox.SelectionChanged += MoveType_SelectionChanged;
                MessageBox.Show(LocalizationManager.Localize("(*v*)Only one header file type per rule"));
                return;
            }
            combobox.ToolTip = combobox.SelectedValue;
            // Finds the type by name rather than id, because file-based types share id 0.
            MoveType theSelected = allMoveTypes.Where(item => item.Name == (string)combobox.SelectedValue).FirstOrDefault<MoveType>();
            actionTypes[typesWithAction].Type = theSelected;
            // Id-0 types store their name in Action_filename, which is what Add_ActionTypeRow
            // matches on when rebuilding. Other types clear it.
            if (actionTypes[typesWithAction].Type.Id == 0)
            {
                actionTypes[typesWithAction].Action_filename = actionTypes[typesWithAction].Type.Name;
            }
            else
            {
                actionTypes[typesWithAction].Action_filename = "";
            }
            ActionType.AddUpdate(actionTypes[typesWithAction]);
            // Every child of the row's stack panel is one of its three radio buttons, so each cast
            // holds.
            foreach (var co in stackPanels[typesWithAction].Children)
            {
                RadioButton radiobutton = (RadioButton)co;
                radiobutton.Visibility = theSelected.IsHeaderFile() ? Visibility.Hidden : Visibility.Visible;
            }
            // ifexists
            foreach (var item in ActionTypeGrid.Children)
            {
                string temp = null;
                //if item is a frameworkElement OR derivative, then get the name
                if (item is FrameworkElement)
                {
                    temp = (item as FrameworkElement).Name;
                }
                var specificName = "ifcondition" + typesWithAction;
                if (temp == specificName)
                {
                    ((TextBlock)item).Visibility = theSelected.IsHeaderFile() ? Visibility.Hidden : Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Reloads move types from the Actions folder each time a list opens, so newly added action
        /// files appear. The shared name and id lists are replaced, but other combo boxes keep the
        /// old list until they are opened.
        /// </summary>
        private void OnDropDownOpened(object sender, System.EventArgs e)
        {
            var comboBox = (ComboBox)sender;
            allMoveTypes = MoveType.GetAll(actiosnPath.ToString());
            allMoveTypes_str = new List<string>();
            allMoveTypes_ids = new List<int>();
            int index = 0;
            int ind = 0;
            string selectedItem = (string)comboBox.SelectedItem;
            // Reselects the previous choice by name. If that name is no longer present, index
            // stays 0 and the first type is selected.
            foreach (MoveType i in allMoveTypes)
            {
                if (i.Name == selectedItem)
                {
                    index = ind;
                }
                allMoveTypes_str.Add(i.Name);
                allMoveTypes_ids.Add(i.Id);
                ind++;
            }
            // Replacing ItemsSource and SelectedIndex can raise SelectionChanged, which runs
            // MoveType_SelectionChanged and saves.
            comboBox.ItemsSource = allMoveTypes_str;
            comboBox.SelectedIndex = index;
            comboBox.ToolTip = comboBox.SelectedValue;
        }

        /// <summary>
        /// Saves the trimmed folder on every text change. This also fires when OpenFolderDialog
        /// writes a chosen path into the box.
        /// </summary>
        private void Text_Changed(object sender, TextChangedEventArgs e)
        {
            TextBox textfield = (TextBox)sender;
            string[] split_str = textfield.Name.Split('_');
            string number = split_str[1];
            int actTypeIndex = Convert.ToInt32(number);
            string folderbox = textfield.Text;
            actionTypes[actTypeIndex].Folder = folderbox.Trim();
            ActionType.AddUpdate(actionTypes[actTypeIndex]);
        }
        /// <summary>
        /// Turns a radio button name such as "Rename_2" into FileExistsAction "rename" for action
        /// 2, and saves.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (sender == null)
            {
                rb = null;
                return;
            }
            string[] split_str = rb.Name.Split('_');
            int actTypeIndex = Convert.ToInt32(split_str[1]);
            switch (split_str[0])
            {
                case "Overwrite":
                    actionTypes[actTypeIndex].FileExistsAction = "overwrite";
                    break;
                case "Rename":
                    actionTypes[actTypeIndex].FileExistsAction = "rename";
                    break;
                case "Skip":
                    actionTypes[actTypeIndex].FileExistsAction = "skip";
                    break;
                default:
                    actionTypes[actTypeIndex].FileExistsAction = "";
                    break;
            }
            ActionType.AddUpdate(actionTypes[actTypeIndex]);
        }

        /// <summary>
        /// "ButtonAdd_2" names the browse button of action 2.
        /// </summary>
        private void Browse_Folder(object sender, RoutedEventArgs e)
        {
            string[] split_str = ((Button)sender).Name.Split('_');
            int folderCount = Convert.ToInt32(split_str[1]);
            OpenFolderDialog(folderCount);
        }

        /// <summary>
        /// Finds the folder box named "Folder_N". If there is none, the fallback TextBox is not in
        /// the grid, so the chosen path is neither shown nor saved.
        /// </summary>
        private void OpenFolderDialog(int folderNumber)
        {
            string theNumber = "Folder_" + folderNumber;
            TextBox theTextBox = new TextBox();
            foreach (TextBox i in textBoxes)
            {
                if (i.Name == theNumber)
                {
                    theTextBox = i;
                    break;
                }
            }
            // Starts at the root of the system drive, for example "C:\", unless the box already
            // holds an existing directory.
            string startPath = System.IO.Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
            if (System.IO.Directory.Exists(theTextBox.Text))
            {
                startPath = theTextBox.Text;
            }
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = startPath;
                // Writes back only on OK with a non-blank path. Cancelling leaves the box and the
                // stored folder unchanged.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    theTextBox.Text = dialog.SelectedPath;
                }
            }
        }
        /// <summary>
        /// Lowercases the name prefix directly, so "Overwrite_0" stores "overwrite", the same value
        /// RadioButton_Checked writes.
        /// </summary>
        private void IfExistsOption_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            RadioButton chheckBox = sender as RadioButton;
            string[] split_str = chheckBox.Name.Split('_');
            int actTypeIndex = Convert.ToInt32(split_str[1]);
            actionTypes[actTypeIndex].FileExistsAction = split_str[0].ToLower();
            ActionType.AddUpdate(actionTypes[actTypeIndex]);
        }

        /// <summary>
        /// The selection is set in the initializer before SelectionChanged is hooked, so building a
        /// row does not trigger a save. All combo boxes share the allMoveTypes_str list as their
        /// source.
        /// </summary>
        public ComboBox GetComboboxMoveType(int index, int selected)
        {
            ComboBox ComboboxMoveType = new ComboBox()
            {
                Height = 22,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Name = "MoveType_" + index,
                Margin = new Thickness(1, 1, 4, 1),
                Padding = new Thickness(4, 2, 0, 0),
                ItemsSource = allMoveTypes_str,
                SelectedIndex = selected
            };
            ComboboxMoveType.ToolTip = ComboboxMoveType.SelectedValue;
            ComboboxMoveType.SelectionChanged += new SelectionChangedEventHandler(MoveType_SelectionChanged);
            ComboboxMoveType.DropDownOpened += new EventHandler(OnDropDownOpened);
            return ComboboxMoveType;
        }
        /// <summary>
        /// Also used for the if-exists label, which the caller restyles and renames to
        /// "ifcondition" + index.
        /// </summary>
        public TextBlock GetTextBlock(int index)
        {
            return new TextBlock()
            {
                Height = 24,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Name = "TextTo_" + index,
                Text = txt_To,
                Margin = new Thickness(0),
                Padding = new Thickness(0,5,5,0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };
        }

        /// <summary>
        /// Text is set before TextChanged is hooked, so loading a stored folder does not call
        /// AddUpdate.
        /// </summary>
        public TextBox GetTextBox(int index, string text)
        {
            TextBox aTextBox = new TextBox()
            {
                Height = 22,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Name = "Folder_" + index,
                Margin = new Thickness(5,1,0,1),
                Padding = new Thickness(4,0,4,4),
                Text = text
            };
            aTextBox.TextChanged += new TextChangedEventHandler(Text_Changed);
            return aTextBox;
        }
        /// <summary>
        /// The "..." browse button. Its "ButtonAdd_" name is what Browse_Folder parses.
        /// </summary>
        public Button GetButtonAdd(int index)
        {
            Button aButton = new Button()
            {
                Height = 22,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Name = "ButtonAdd_" + index,
                Content = "...",
                Margin = new Thickness(0,1,2,1)
            };
            aButton.Click += new RoutedEventHandler(Browse_Folder);
            return aButton;
        }
        /// <summary>
        /// The "x" remove button. Its "ButtonRemove_" name is what Remove_ActionType parses.
        /// </summary>
        public Button GetButtonRemove(int index)
        {
            Button aButton = new Button()
            {
                Height = 22,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Name = "ButtonRemove_" + index,
                Content = "x"
            };
            aButton.Click += new RoutedEventHandler(Remove_ActionType);
            aButton.Margin = new Thickness(1,1,1,1);
            aButton.Padding = new Thickness(0,-6,0,0);
            aButton.FontSize = 20;
            return aButton;
        }
    }
}
