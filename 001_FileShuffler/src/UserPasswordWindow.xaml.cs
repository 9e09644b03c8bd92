/*
 * Edits the username, password and private key file for one folder and then revalidates that
 * folder. The constructor loads the folder by id, decrypts a stored password into both password
 * boxes, and keeps the loaded values as originals. CloseClick checks the input, hands any change
 * to the owning FolderSelectorControl by row index, and, when something changed, re-reads and
 * validates the folder, deactivating its rule and staying open on error. CancelClick asks for
 * confirmation only when the fields differ from the originals.
 */
using Brarenix.Localize;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Win32;

namespace FileShuffler
{
    /// <summary>
    /// Interaction logic for UserPasswordWindow.xaml
    /// </summary>
    public partial class UserPasswordWindow : Window
    {
        private MainWindow mainWin;
        private FolderSelectorControl folderWin;
        /// <summary>
        /// Position of the folder row in the owning FolderSelectorControl, passed back with
        /// UpdateUserInfo; folder_id is used separately to load the folder from the database.
        /// </summary>
        private int index;
        private int folder_id;
        /// <summary>
        /// Values as last loaded or saved; comparing against them decides whether Close saves and
        /// whether Cancel warns.
        /// </summary>
        string original_username = "";
        string original_pass = "";
        string original_private_key_file = "";
            
        /// <summary>
        /// The folder's stored host key fingerprint, passed back unchanged unless the username or
        /// key file changes.
        /// </summary>
        string finger_print = "";

        public UserPasswordWindow(FolderSelectorControl folderWin_in, MainWindow mainWin_in, int index_in, int folder_id_in)
        {
            InitializeComponent();
            mainWin = mainWin_in;
            folderWin = folderWin_in;
            index = index_in;
            folder_id = folder_id_in;
            Folder folder = Folder.GetFolder(folder_id);
            this.Username.Text = folder.Username;
            string password = "";
            // An empty stored password is shown as empty without calling DbManager.Decrypt.
            if(folder.Password != "")
            {
                password = DbManager.Decrypt(folder.Password);
            }
            this.Password.Password = password;
            this.RePassword.Password = password;
            this.PrivateKeyFile.Text = folder.PrivateKeyFile;
            this.finger_print = folder.SshHostKeyFingerprint;

            original_private_key_file = folder.PrivateKeyFile;
            original_username = folder.Username;
            original_pass = password;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            string user_name = this.Username.Text;
            string pass = this.Password.Password;
            string repass = this.RePassword.Password;
            string private_key_file = this.PrivateKeyFile.Text.Trim();
            string local_finger_print = this.finger_print;
            string error_msg = "";
            bool update_password = false;
            // Three empty fields clear the credentials and skip revalidation, since
            // update_password stays false; the key file path and fingerprint are still passed on.
            if(user_name == "" && pass == "" && repass == "")
            {
                folderWin.UpdateUserInfo(index, user_name, pass, local_finger_print, private_key_file);
            }
            else
            {
                // A username is required only when a password is typed; a username with both
                // password boxes empty passes these checks, since "" equals "".
                if (user_name == "")
                {
                    if (pass != "" || repass != "")
                    {
                        MessageBox.Show(LocalizationManager.Localize("(*v*)Invalid Username"));
                        return;
                    }
                }
                if (pass != repass)
                {
                    MessageBox.Show(LocalizationManager.Localize("(*v*)Password mismatch"));
                    return;
                }
                // Saves only when the key file, username or password differs from the originals,
                // and a password-only change keeps the fingerprint. Example: changing just the
                // password from "x" to "y" passes the stored fingerprint on. The originals are
                // then reset, so a later Cancel does not warn about values already handed on.
                if (original_private_key_file != private_key_file || original_username != user_name || original_pass != pass)
                {
                    if(original_private_key_file != private_key_file || original_username != user_name)
                    {// since this has changed we can no longer trust the fingerprint   
                        local_finger_print = "";
                    }
                    folderWin.UpdateUserInfo(index, user_name, pass, local_finger_print, private_key_file);
                    original_private_key_file = private_key_file;
                    original_username = user_name;
                    original_pass = pass;
                    update_password = true;
                }
            }
            if(update_password)
            {// we have to revalidate
                // The folder is re-read by id rather than built from the fields, so Validate
                // checks what GetFolder returns after UpdateUserInfo; an empty message means it
                // passed.
                Folder folder = Folder.GetFolder(folder_id);
                error_msg = folder.Validate();
                if(error_msg != "")
                {
                    // On failure the rule is deactivated, the error is logged and the rule list is
                    // reloaded before the window returns and stays open.
                    Rule.Deactivate(folder.Rule_id);
                    // write to the log
                    Log log = new Log();
                    log.From = folder.Path;
                    log.Note = LocalizationManager.Localize("(*v*)Error") + ": " + error_msg;
                    Log.Add(log);
                    // refresh the rules
                    Application.Current.Dispatcher.Invoke(new Action(() => { mainWin.ReloadRules(); }));
                    // inform the user
                    MessageBox.Show(LocalizationManager.Localize("(*v*)Data saved, however a problem occurred") + ". " + error_msg);
                    return;
                }
            }
            this.Close();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            string user_name = this.Username.Text;
            string pass = this.Password.Password;
            string private_key_file = this.PrivateKeyFile.Text.Trim();
            // RePassword is not compared, so a change typed only in the confirmation box closes
            // without a prompt; any answer other than Yes keeps the window open.
            if(original_private_key_file != private_key_file || original_username != user_name || original_pass != pass)
            {
                if (MessageBox.Show(LocalizationManager.Instance.LocalizeString("(*v*)Close without saving changes?"), "Warning",
                        System.Windows.MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            this.Close();
        }

        private void FolderPrivateKeyFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            var dialog = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool that is true only when a file was chosen, so
            // cancelling keeps the current path.
            if(dialog == true)
            {
                PrivateKeyFile.Text = openFileDialog.FileName;
            }            
        }
    }
}
