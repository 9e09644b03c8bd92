/*
 * Builds and maintains a grid of editable folder rows for one rule, and writes each edit straight
 * to the Folder store. Each row's controls are named with a "_N" suffix, where N is the row's
 * position in the folders list. Every event handler parses N back out of the sender's name to find
 * its Folder, so names, list positions and folders must stay in step. Adding appends a row and
 * grows the host grid's row 4. Removing deletes the folder, then clears and rebuilds every row so
 * the suffixes are renumbered from zero.
 */
using Brarenix.Localize;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace FileShuffler
{
    public partial class FolderSelectorControl : UserControl
    {
        public MainWindow mainWin;
        public RulesWindowControl ruleWin;
        /// <summary>
        /// Folders shown by this control, one per row; a row's position here equals the numeric
        /// suffix of its controls' names.
        /// </summary>
        public List<Folder> folders;
        public int rule_id;
        /// <summary>
        /// Five parallel lists of row controls, all indexed like folders; removal and rebuild
        /// update them at the same index.
        /// </summary>
        public List<TextBox> textboxes = new List<TextBox>();
        public List<CheckBox> checkboxes = new List<CheckBox>();
        public List<TextBlock> textBlocks = new List<TextBlock>();
        public List<Button> browseButtons = new List<Button>();
        public List<Button> removeButtons = new List<Button>();
        public List<Button> loginButtons = new List<Button>();
        /// <summary>
        /// Height given to one folder row in the host window's row 4 (two 24-pixel rows plus a
        /// 2-pixel spacer, rounded up).
        /// </summary>
        public double rowHeight = 50;

        /// <summary>
        /// Label texts are localized once, when the control is created, and reused for every row.
        /// </summary>
        private string txt_folder = LocalizationManager.Localize("(*v*)Folder");
        private string txt_includeSubFolder = LocalizationManager.Localize("(*v*)Include sub-folders");

        public FolderSelectorControl(RulesWindowControl ruleWin_in, MainWindow mainWin_in, List<Folder> folders_in)
        {
            InitializeComponent();

            ruleWin = ruleWin_in;
            mainWin = mainWin_in;
            folders = folders_in;
            // count is both the folders index and the name suffix given to each row's controls.
            int count = 0;
            bool first = true;
            foreach (Folder f in folders)
            {
                // The rule id is taken from the first folder only; with an empty list it stays at
                // its default 0, and later added folders get that value.
                if (first)
                {
                    rule_id = f.Rule_id;
                }

                // isRecreate is false here, so each row's controls are appended to the control
                // lists rather than replacing entries.
                Add_FolderRow(count, false);
                count++;
                first = false;
            }

            // The outer grid's row 4 holds this panel; its height is set to rowHeight per row,
            // e.g. 3 rows give 150.
            ruleWin.TheGrid.RowDefinitions[4].Height = new System.Windows.GridLength(rowHeight * textboxes.Count);
        }

        void Browse_Folder(object sender, RoutedEventArgs e)
        {
            // For a name like "FolderButtonAdd_2", splitting on '_' gives ["FolderButtonAdd",
            // "2"], so parts[1] is the row index.
            string[] parts = ((System.Windows.Controls.Button)sender).Name.Split('_');
            OpenFolderDialog(Convert.ToInt32(parts[1]));
        }

        /// <summary>
        /// Creates and stores a new Folder for the current rule, then shows it as the last row.
        /// folderIndex is read before the Add, so with 3 folders the new one gets index 2... then
        /// 3; e.g. 3 existing folders give index 3.
        /// </summary>
        public void Add_FolderRow()
        {
            Folder folder = new Folder(rule_id);
            int folderIndex = folders.Count;
            // The object returned by AddUpdate is the one kept in the list, not the local folder.
            folders.Add(Folder.AddUpdate(folder, false));

            Add_FolderRow(folderIndex, false);
        }

        /// <summary>
        /// Lays out one folder on three new grid rows. With isRecreate the control lists already
        /// have an entry at index, which is overwritten; otherwise new controls are appended. index
        /// must be a valid folders position.
        /// </summary>
        public void Add_FolderRow(int index, bool isRecreate)
        {
            // Each row takes three row definitions, so the first grid row for the row at position
            // n is 3n; e.g. the third row starts at grid row 6.
            int rowIndex = FolderGrid.RowDefinitions.Count;
            if (rowIndex < 0)
            {
                rowIndex = 0;
            }

            System.Windows.Controls.RowDefinition rd_first = new System.Windows.Controls.RowDefinition();
            rd_first.Height = new System.Windows.GridLength(24);

            System.Windows.Controls.RowDefinition rd_second = new System.Windows.Controls.RowDefinition();
            rd_second.Height = new System.Windows.GridLength(24);

            System.Windows.Controls.RowDefinition rd_second_space = new System.Windows.Controls.RowDefinition();
            rd_second_space.Height = new System.Windows.GridLength(2);

            FolderGrid.RowDefinitions.Add(rd_first);
            FolderGrid.RowDefinitions.Add(rd_second);
            FolderGrid.RowDefinitions.Add(rd_second_space);

            TextBlock textBlock = GetTextBlock(index);
            if (isRecreate)
            {
                textBlocks[index] = textBlock;
            }
            else
            {
                textBlocks.Add(textBlock);
            }

            TextBox textbox = GetTextBox(index, folders[index].Path);
            if (isRecreate)
            {
                textboxes[index] = textbox;
            }
            else
            {
                textboxes.Add(textbox);
            }

            Button buttonAdd = GetButtonAdd(index);
            if (isRecreate)
            {
                browseButtons[index] = buttonAdd;
            }
            else
            {
                browseButtons.Add(buttonAdd);
            }

            Button userinfoButton = GetButtonLoginInfo(index);
            if (isRecreate)
            {
                loginButtons[index] = userinfoButton;
            }
            else
            {
                loginButtons.Add(userinfoButton);
            }

            Button buttonRemove = GetButtonRemove(index);
            if (isRecreate)
            {
                removeButtons[index] = buttonRemove;
            } else
            {
                removeButtons.Add(buttonRemove);
            }

            // Row layout: column 0 label, 1 path box, 2 browse, 3 login info, 4 remove; the
            // checkbox goes one grid row below, under the path box.
            FolderGrid.Children.Add(textBlock);
            Grid.SetRow(textBlock, rowIndex);
            Grid.SetColumn(textBlock, 0);

            FolderGrid.Children.Add(textbox);
            Grid.SetRow(textbox, rowIndex);
            Grid.SetColumn(textbox, 1);

            FolderGrid.Children.Add(buttonAdd);
            Grid.SetRow(buttonAdd, rowIndex);
            Grid.SetColumn(buttonAdd, 2);

            FolderGrid.Children.Add(userinfoButton);
            Grid.SetRow(userinfoButton, rowIndex);
            Grid.SetColumn(userinfoButton, 3);

            FolderGrid.Children.Add(buttonRemove);
            Grid.SetRow(buttonRemove, rowIndex);
            Grid.SetColumn(buttonRemove, 4);

            TextBlock textBlockEmptySpace = new TextBlock();

            FolderGrid.Children.Add(textBlockEmptySpace);
            Grid.SetRow(textBlockEmptySpace, rowIndex + 1);
            Grid.SetColumn(textBlockEmptySpace, 1);

            CheckBox cb = GetCheckBox(index, folders[index].IncudeSubFolders);
            if (isRecreate)
            {
                checkboxes[index] = cb;
            } else
            {
                checkboxes.Add(cb);
            }

            FolderGrid.Children.Add(cb);
            Grid.SetRow(cb, (rowIndex + 1));
            Grid.SetColumn(cb, 1);

            // Grows the host's row 4 by one rowHeight from its current actual height.
            double h = ruleWin.TheGrid.RowDefinitions[4].ActualHeight;
            ruleWin.TheGrid.RowDefinitions[4].Height = new System.Windows.GridLength(h + rowHeight);
        }

        void Remove_Folder(object sender, RoutedEventArgs e)
        {

            // At least one row is always kept; removing the last one is ignored.
            if (textboxes.Count == 1)
            {
                return;
            }

            string[] parts = ((System.Windows.Controls.Button)sender).Name.Split('_');
            // The folder is deleted from storage by Id before it leaves the list, because the list
            // position is needed to find it.
            Folder.Delete(folders[Convert.ToInt32(parts[1])].Id);
            folders.RemoveAt(Convert.ToInt32(parts[1]));

            // The path box of the clicked row has the same suffix as the remove button, so its
            // name locates the matching entry in all six lists.
            string b_name = "Folder_" + parts[1];
            int a = 0;
            foreach (TextBox tb in this.textboxes)
            {
                if (tb.Name == b_name)
                {
                    FolderGrid.Children.Remove(textboxes[a]);
                    FolderGrid.Children.Remove(checkboxes[a]);
                    FolderGrid.Children.Remove(textBlocks[a]);
                    FolderGrid.Children.Remove(browseButtons[a]);
                    FolderGrid.Children.Remove(loginButtons[a]);
                    FolderGrid.Children.Remove(removeButtons[a]);

                    textboxes.RemoveAt(a);
                    checkboxes.RemoveAt(a);
                    textBlocks.RemoveAt(a);
                    browseButtons.RemoveAt(a);
                    loginButtons.RemoveAt(a);
                    removeButtons.RemoveAt(a);
                    break;
                }
                a++;
            }

            a = 0;
            foreach (TextBox tb in this.textboxes)
            {
                FolderGrid.Children.Remove(textboxes[a]);
                FolderGrid.Children.Remove(checkboxes[a]);
                FolderGrid.Children.Remove(textBlocks[a]);
                FolderGrid.Children.Remove(browseButtons[a]);
                FolderGrid.Children.Remove(loginButtons[a]);
                FolderGrid.Children.Remove(removeButtons[a]);
                a++;
            }

            // All rows are rebuilt from scratch so that names are renumbered to match the
            // shortened lists. E.g. removing row 1 of 3 turns the old row 2 into Folder_1, so its
            // handlers then reach folders[1].
            FolderGrid.Children.Clear();
            FolderGrid.RowDefinitions.Clear();
            for (int i = 0; i < this.textboxes.Count; i++)
            {
                // isRecreate is true because the lists already hold one entry per remaining folder
                // and only need the new controls.
                Add_FolderRow(i, true);
            }

            // Resets row 4 to rowHeight per remaining row, instead of subtracting from the current
            // height.
            ruleWin.TheGrid.RowDefinitions[4].Height = new System.Windows.GridLength(rowHeight * textboxes.Count);
        }

        private void OpenUserPasswordWindow(object sender, RoutedEventArgs e)
        {
            int index = Convert.ToInt32(((System.Windows.Controls.Button)sender).Name.Split('_')[1]);
            // The dialog gets this control and the row index so it can report back through
            // UpdateUserInfo.
            UserPasswordWindow userPasswordWindow = new UserPasswordWindow(this, mainWin, index, folders[index].Id);
            userPasswordWindow.ShowDialog();
        }

        /// <summary>
        /// Stores login details for the folder at index and saves them. An empty password is stored
        /// as an empty string rather than passed to Encrypt; any other value is saved encrypted.
        /// </summary>
        public void UpdateUserInfo(int index, string username, string password, string finger_print, string private_key_file)
        {
            folders[index].Username = username;
            if (password != "")
            {
                folders[index].Password = DbManager.Encrypt(password);
            } else
            {
                folders[index].Password = "";
            }
            folders[index].PrivateKeyFile = private_key_file;
            folders[index].SshHostKeyFingerprint = finger_print;

            Folder.AddUpdate(folders[index], true);
        }

        void OpenFolderDialog(int folderNumber)
        {
            // Finds the path box by name. folderText starts as a new unattached box, so it is
            // never null even when no name matches.
            string folderName = "Folder_" + folderNumber;
            System.Windows.Controls.TextBox folderText = new System.Windows.Controls.TextBox();

            foreach (System.Windows.Controls.TextBox tb in textboxes)
            {
                if (tb.Name == folderName)
                {
                    folderText = tb;
                    break;
                }
            }

            // The default start folder is the root of the drive holding the system folder, e.g.
            // "C:\".
            string selectedPath = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
            // An existing directory typed in the box is used as the start folder instead.
            if (Directory.Exists(folderText.Text))
            {
                selectedPath = folderText.Text;
            }

            using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                fbd.SelectedPath = selectedPath;
                System.Windows.Forms.DialogResult result = fbd.ShowDialog();

                // Only a confirmed, non-blank choice replaces the box text. Setting Text raises
                // FolderName_Changed, which saves the path.
                if (result == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                {
                    folderText.Text = fbd.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Runs on every text change, so each keystroke saves the trimmed path to the folder at the
        /// box's index.
        /// </summary>
        void FolderName_Changed(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            int folderNumber = Convert.ToInt32(tb.Name.Split('_')[1]);

            string txt = tb.Text;
            folders[folderNumber].Path = txt.Trim();
            Folder.AddUpdate(folders[folderNumber], false);
        }

        /// <summary>
        /// Handles both Checked and Unchecked; IsChecked is nullable, and anything other than true
        /// is saved as false.
        /// </summary>
        private void IncludeSubfolder_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            int folderNumber = Convert.ToInt32(cb.Name.Split('_')[1]);
            bool isChecked = false;
            if (cb.IsChecked == true)
            {
                isChecked = true;
            }
            folders[folderNumber].IncudeSubFolders = isChecked;
            Folder.AddUpdate(folders[folderNumber], false);
        }

        public TextBlock GetTextBlock(int index)
        {
            TextBlock tb = new TextBlock
            {
                Text = txt_folder,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 5, 5, 0),
                Name = "TextFolder_" + (index),
        };
            return tb;
        }

        public TextBox GetTextBox(int index, string text)
        {
            // Text is set in the initializer before TextChanged is attached, so building or
            // rebuilding a row does not trigger a save.
            TextBox t = new TextBox
            {
                Name = "Folder_" + (index),
                Margin = new Thickness(5, 1, 0, 1),
                Padding = new Thickness(4, 0, 4, 4),
                Text = text,
            };
            t.TextChanged += FolderName_Changed;
            t.KeyDown += Key_Down;
            return t;
        }

        void Key_Down(object sender, KeyEventArgs e)
        {
        }

        public Button GetButtonAdd(int index)
        {
            Button b = new Button
            {
                Name = "FolderButtonAdd_" + (index),
                Content = "...",
                Margin = new Thickness(0, 1, 3, 1),
            };
            b.Click += Browse_Folder;
            return b;
        }

        public Button GetButtonLoginInfo(int index)
        {
            Button b = new Button
            {
                Name = "FolderButtonUserInfo_" + (index),
            };

            Image image = new Image();
            // The icon is loaded from a relative resource path and shown at width 19.
            image.Source = new BitmapImage(new Uri("/Images/login_icon.png", UriKind.Relative));
            image.Width = 19;
            b.Content = image;

            b.ToolTip = LocalizationManager.Localize("(*v*)Login Information");
            b.Click += OpenUserPasswordWindow;
            b.Margin = new Thickness(1, 1, 2, 1);
            b.Padding = new Thickness(0, 0, 0, 0);
            b.FontSize = 20;
            return b;
        }

        public Button GetButtonRemove(int index)
        {
            Button b = new Button
            {
                Name = "FolderButtonRemove_" + (index),
                Content = "x",
            };
            b.Click += Remove_Folder;
            b.Margin = new Thickness(1);
            b.Padding = new Thickness(0, -6, 0, 0);
            b.FontSize = 20;
            return b;
        }

        public CheckBox GetCheckBox(int index, bool IsChecked)
        {
            // IsChecked is set before the Checked/Unchecked handlers are attached, so creating the
            // box does not write to storage.
            CheckBox cb = new CheckBox
            {
                Name = "IncludeSubFolders_" + (index),
                Content = txt_includeSubFolder,
                Margin = new Thickness(5, 2, 0, 0),
                Padding = new Thickness(5, 0, 0, 1),
                IsChecked = IsChecked,
            };
            cb.Checked += IncludeSubfolder_Checked;
            cb.Unchecked += IncludeSubfolder_Checked;
            return cb;
        }
    }
}
