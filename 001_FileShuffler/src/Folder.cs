/*
 * Stores and checks the watched-folder entries kept in the SQLite table hotFolders, where each row
 * belongs to a rule and holds a local path or an FTP/SFTP URL with its credentials. The static
 * methods each open their own connection through DbManager, run one statement, and log or print
 * errors instead of throwing. Validate tests a single entry: FTP paths go to FTPQuery and SFTP
 * paths to SFTPQuery. When SFTPQuery finds no stored host-key fingerprint, it first calls
 * GenerateSftpFingerPrint. That method may convert an RSA key file to PuTTY format and writes the
 * new key path and fingerprint back to the row, via UpdateKeyFilename and UpdateFingerprint.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Net;
using NETCrypto;
using System.Security.Cryptography.X509Certificates;
using WinSCP;

namespace FileShuffler
{
    /// <summary>
    /// One hotFolders row in memory. An Id of -1 means the entry has not been stored yet, and
    /// AddUpdate uses that to choose between INSERT and UPDATE.
    /// </summary>
    public class Folder
    {
        // Parameterized Constructor
        public Folder(int rule_id)
        {
            // -1 is the "not yet stored" marker; GetByRuleID and GetFolder overwrite it only when
            // the row's id column is not null.
            Id = -1;
            Rule_id = rule_id;
            Path = "";
            IncudeSubFolders = false;
            Username = "";
            Password = "";
            // An empty fingerprint makes SFTPQuery scan the server and store a fresh one before
            // connecting.
            SshHostKeyFingerprint = "";
            PrivateKeyFile = "";
            IsValid = false;
        }

        public int Id { get; set; }
        public int Rule_id { get; set; }
        public string Path { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Holds the stored, encrypted form; Validate and GenerateSftpFingerPrint pass it through
        /// DbManager.Decrypt before handing it to a connection.
        /// </summary>
        public string Password { get; set; }
        public string SshHostKeyFingerprint { get; set; }
        public string PrivateKeyFile { get; set; }
        /// <summary>
        /// Kept in the include_subfolders column as the integer 1 for true and 0 for false.
        /// </summary>
        public bool IncudeSubFolders { get; set; }
        /// <summary>
        /// In the code shown, only a successful fingerprint scan in GenerateSftpFingerPrint sets
        /// this to true.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Returns every stored entry of one rule, sorted by the folder column. Rows with a null id
        /// are skipped. If any error occurs, such as a null folder or include_subfolders value,
        /// reading stops and the message is written to the console. The entries read up to that
        /// point are returned, so an error can give a short list instead of an exception.
        /// </summary>
        public static List<Folder> GetByRuleID(int rule_id)
        {
            List<Folder> list = new List<Folder>();
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText = "SELECT * FROM hotFolders WHERE rule_id = @rule_id order by folder";
                        comm.Parameters.Add(new SQLiteParameter("@rule_id", rule_id));
                        using (SQLiteDataReader sqlite_datareader = comm.ExecuteReader())
                        {
                            while (sqlite_datareader.Read())
                            {
                                Folder folder = new Folder(rule_id);
                                // The id column decides whether the row is used at all. The folder
                                // and include_subfolders columns are then read without a null
                                // check, unlike the four optional text columns below, which keep
                                // their constructor default of "" when null.
                                if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("id")))
                                {
                                    folder.Id = sqlite_datareader.GetInt32(sqlite_datareader.GetOrdinal("id"));
                                    folder.Path = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("folder"));
                                    // Any value other than 1, including 0 or 2, reads as false.
                                    if (sqlite_datareader.GetInt32(sqlite_datareader.GetOrdinal("include_subfolders")) == 1)
                                    {
                                        folder.IncudeSubFolders = true;
                                    }
                                    else
                                    {
                                        folder.IncudeSubFolders = false;
                                    }
                                    if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("username")))
                                    {
                                        folder.Username = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("username"));
                                    }
                                    if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("passwd")))
                                    {
                                        folder.Password = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("passwd"));
                                    }
                                    if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("ftp_fingerprint")))
                                    {
                                        folder.SshHostKeyFingerprint = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("ftp_fingerprint"));
                                    }
                                    if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("private_key_file")))
                                    {
                                        folder.PrivateKeyFile = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("private_key_file"));
                                    }
                                    list.Add(folder);
                                }
                            }
                        }
                        comm.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }
            return list;
        }

        /// <summary>
        /// Loads one entry by primary key. If no row matches, or an error is caught, the result is
        /// the placeholder built with rule 0 and Id -1, so callers can test Id == -1 for "not
        /// found". If several rows matched, the last one read would win.
        /// </summary>
        public static Folder GetFolder(int folder_id)
        {
            Folder folder = new Folder(0);
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText = "SELECT * FROM hotFolders WHERE id = @folder_id order by folder";
                        comm.Parameters.Add(new SQLiteParameter("@folder_id", folder_id));
                        using (SQLiteDataReader sqlite_datareader = comm.ExecuteReader())
                        {
                            while (sqlite_datareader.Read())
                            {
                                // Rule_id comes from the row here because only the folder id is
                                // known. A null rule_id throws, and the catch then returns
                                // whatever object was assigned last.
                                folder = new Folder(sqlite_datareader.GetInt32(sqlite_datareader.GetOrdinal("rule_id")));
                                if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("id")))
                                {
                                    folder.Id = sqlite_datareader.GetInt32(sqlite_datareader.GetOrdinal("id"));
                                    folder.Path = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("folder"));
                                    if (sqlite_datareader.GetInt32(sqlite_datareader.GetOrdinal("include_subfolders")) == 1)
                                    { 
                                        folder.IncudeSubFolders = true;
                                    }
                                    else
                                    {
                                        folder.IncudeSubFolders = false;
                                    }
                                    if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("username")))
                                    {
                                        folder.Username = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("username"));
                                    }
                                    if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("passwd")))
                                    {
                                        folder.Password = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("passwd"));
                                    }
                                    if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("ftp_fingerprint")))
                                    {
                                        folder.SshHostKeyFingerprint = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("ftp_fingerprint"));
                                    }
                                    if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("private_key_file")))
                                    {
                                        folder.PrivateKeyFile = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("private_key_file"));
                                    }
                                }
                            }
                        }
                        comm.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }

            return folder;
        }

        /// <summary>
        /// Inserts the entry when Id is -1 and otherwise updates the row with that Id, all in one
        /// transaction. On success the same object is returned. After an insert, its Id has been
        /// filled from the table. On any error, the message goes to the console (only while the
        /// connection is still open) and to Log under -2. The transaction is disposed without a
        /// commit and the folder comes back with its old Id, so -1 still signals a failed insert.
        /// </summary>
        public static Folder AddUpdate(Folder folder, bool update_fingerprint)
        {
            SQLiteTransaction trans = null;
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    trans = conn.BeginTransaction();
                    // The -1 set by the constructor is what routes a new entry to INSERT; any
                    // other Id is taken to be an existing row.
                    if (folder.Id == -1)
                    {
                        // insert
                        using (SQLiteCommand comm = new SQLiteCommand())
                        {
                            comm.Transaction = trans;
                            comm.CommandText =
                            "INSERT INTO hotFolders ( rule_id, folder, username, passwd, Include_subfolders, ftp_fingerprint, private_key_file ) " +
                            " values ( @rule_id, @folder, @user, @pswd, @include_subfolders, @ftp_fingerprint, @private_key_file ) ";
                            comm.Parameters.Add(new SQLiteParameter("@rule_id", folder.Rule_id));
                            comm.Parameters.Add(new SQLiteParameter("@folder", folder.Path));
                            comm.Parameters.Add(new SQLiteParameter("@user", folder.Username));
                            comm.Parameters.Add(new SQLiteParameter("@pswd", folder.Password));
                            if (folder.IncudeSubFolders)
                            {
                                // The boolean is stored as an explicit 1 or 0 integer, matching
                                // the == 1 test that the readers apply.
                                comm.Parameters.Add(new SQLiteParameter("@include_subfolders", 1));
                            }
                            else
                            {
                                comm.Parameters.Add(new SQLiteParameter("@include_subfolders", Convert.ToInt32(0)));
                            }
                            comm.Parameters.Add(new SQLiteParameter("@ftp_fingerprint", folder.SshHostKeyFingerprint));
                            comm.Parameters.Add(new SQLiteParameter("@private_key_file", folder.PrivateKeyFile));
                            comm.ExecuteNonQuery();
                            comm.Dispose();
                        }
                        // The new id is found again by rule_id plus folder path. If the rule
                        // already had a row with the same path, the loop runs once per match and
                        // keeps the last id read. For example, existing id 7 and new id 12 for the
                        // same path give Id 12 only if 12 is returned last.
                        using (SQLiteCommand comm = new SQLiteCommand("SELECT id FROM hotFolders WHERE rule_id = @rule_id AND folder = @folder", conn))
                        {
                            comm.Parameters.Add(new SQLiteParameter("@rule_id", folder.Rule_id));
                            comm.Parameters.Add(new SQLiteParameter("@folder", folder.Path));
                            using (SQLiteDataReader sqlite_datareader = comm.ExecuteReader())
                            {
                                while (sqlite_datareader.Read())
                                {
                                    if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("id")))
                                    {
                                        folder.Id = sqlite_datareader.GetInt32(sqlite_datareader.GetOrdinal("id"));
                                    }
                                }
                            }
                            comm.Dispose();
                        }
                    }
                    else 
                    { 
                        // update
                        using (SQLiteCommand comm = new SQLiteCommand())
                        {
                            comm.Transaction = trans;
                            // With update_fingerprint false, the ftp_fingerprint column is left
                            // out of the SET list, so a fingerprint already scanned and stored by
                            // UpdateFingerprint survives an edit made with a stale or empty value
                            // in memory.
                            if (update_fingerprint)
                            {
                                comm.CommandText = "UPDATE hotfolders SET folder = @folder, Include_subfolders = @include_subfolders, username = @user, passwd = @pswd, ftp_fingerprint = @ftp_fingerprint " +
                                    " ,private_key_file = @private_key_file WHERE id = @id ";
                            }
                            else 
                            {
                                comm.CommandText = "UPDATE hotfolders SET folder = @folder, Include_subfolders = @include_subfolders, username = @user, passwd = @pswd " +
                                    " ,private_key_file = @private_key_file WHERE id = @id ";
                            }
                            
                            comm.Parameters.Add(new SQLiteParameter("@folder", folder.Path));
                            if (folder.IncudeSubFolders)
                            {
                                comm.Parameters.Add(new SQLiteParameter("@include_subfolders", 1));
                            }
                            else
                            {
                                comm.Parameters.Add(new SQLiteParameter("@include_subfolders", Convert.ToInt32(0)));
                            }
                            comm.Parameters.Add(new SQLiteParameter("@user", folder.Username));
                            comm.Parameters.Add(new SQLiteParameter("@pswd", folder.Password));
                            if (update_fingerprint)
                            {
                                comm.Parameters.Add(new SQLiteParameter("@ftp_fingerprint", folder.SshHostKeyFingerprint));
                            }
                            // On update the key path is trimmed before storing; the insert branch
                            // stores PrivateKeyFile as given.
                            comm.Parameters.Add(new SQLiteParameter("@private_key_file", folder.PrivateKeyFile.Trim()));
                            comm.Parameters.Add(new SQLiteParameter("@id", folder.Id));
                            comm.ExecuteNonQuery();
                            comm.Dispose();
                        }
                    }
                    // The commit is the last step of the try block, so an exception in either
                    // branch leaves nothing committed; the finally block then only disposes the
                    // transaction and the connection.
                    trans.Commit();
                    trans.Dispose();
                }
                catch (Exception ex)
                {
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                    FileShuffler.Log.Add(new FileShuffler.Log(-2) { Note = "ERROR IN AddUpdate: " + ex.Message });
                }
                finally
                {
                    if (trans != null)
                    {
                        trans.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
            return folder;
        }

        /// <summary>
        /// Stores a new private-key path for the row and blanks its fingerprint in the same
        /// statement. A blank fingerprint makes the next SFTPQuery rescan the host with the new
        /// key. The method returns true in every case: errors are only written to the console.
        /// </summary>
        public static bool UpdateKeyFilename(int id, string filename)
        {
            List<Folder> list = new List<Folder>();
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText =
                        "UPDATE hotfolders SET private_key_file = @filename, ftp_fingerprint = '' WHERE id = @id ";
                        comm.Parameters.Add(new SQLiteParameter("@filename", filename));
                        comm.Parameters.Add(new SQLiteParameter("@id", id));
                        comm.ExecuteReader();
                        comm.Dispose();
                    }
                    
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }

            return true;
        }


        /// <summary>
        /// Writes a scanned host-key fingerprint to the row with the given id.
        /// GenerateSftpFingerPrint calls it right after a scan. Like the other single-statement
        /// helpers here, it reports failure only on the console and still returns true.
        /// </summary>
        public static bool UpdateFingerprint(int id, string fingerPrint)
        {
            List<Folder> list = new List<Folder>();
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText =
                        "UPDATE hotfolders SET ftp_fingerprint = @ftp_fingerprint WHERE id = @id ";
                        comm.Parameters.Add(new SQLiteParameter("@ftp_fingerprint", fingerPrint));
                        comm.Parameters.Add(new SQLiteParameter("@id", id));
                        comm.ExecuteReader();
                        comm.Dispose();
                    }

                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Removes one entry by id. The return value is true whether or not a row existed or the
        /// statement succeeded, so callers cannot use it to detect failure.
        /// </summary>
        public static bool Delete(int id)
        {
            List<Folder> list = new List<Folder>();
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText = "DELETE FROM hotFolders WHERE id = @id";
                        comm.Parameters.Add(new SQLiteParameter("@id", id));
                        comm.ExecuteReader();
                        comm.Dispose();
                    }

                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }


            return true;
        }

        /// <summary>
        /// Removes all entries that belong to a rule. The result is true even when nothing matched
        /// or an error was printed.
        /// </summary>
        public static bool DeleteByRuleID(int rule_id)
        {
            List<Folder> list = new List<Folder>();
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText = "DELETE FROM hotFolders WHERE rule_id = @id";
                        comm.Parameters.Add(new SQLiteParameter("@id", rule_id));
                        comm.ExecuteReader();
                        comm.Dispose();
                    }

                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }


            return true;
        }

        /// <summary>
        /// Collects the entries of every rule that the rules table marks as active (isActive = 1)
        /// with processType 'automated', ordered by rule_id. Rows are skipped when id or folder is
        /// null or when folder is an empty string, so every returned entry has a non-empty Path.
        /// Errors end the read, are printed, and the entries gathered so far are returned.
        /// </summary>
        public static List<Folder> GetAutomatedActiveFolders()
        {
            List<Folder> list = new List<Folder>();
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText = "SELECT * FROM hotFolders WHERE rule_id in (select id FROM rules WHERE isActive = 1 AND processType = 'automated') order by rule_id";
                        using (SQLiteDataReader sqlite_datareader = comm.ExecuteReader())
                        {
                            while (sqlite_datareader.Read())
                            {
                                if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("id")) && !sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("folder")))
                                {
                                    if (sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("folder")) != "")
                                    {
                                        Folder folder = new Folder(sqlite_datareader.GetInt32(sqlite_datareader.GetOrdinal("rule_id")));
                                        folder.Id = sqlite_datareader.GetInt32(sqlite_datareader.GetOrdinal("id"));
                                        folder.Path = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("folder"));
                                        if (sqlite_datareader.GetInt32(sqlite_datareader.GetOrdinal("include_subfolders")) == 1)
                                        {
                                            folder.IncudeSubFolders = true;
                                        }
                                        else
                                        {
                                            folder.IncudeSubFolders = false;
                                        }
                                        if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("username")))
                                        {
                                            folder.Username = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("username"));
                                        }
                                        if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("passwd")))
                                        {
                                            folder.Password = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("passwd"));
                                        }
                                        if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("ftp_fingerprint")))
                                        {
                                            folder.SshHostKeyFingerprint = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("ftp_fingerprint"));
                                        }
                                        if (!sqlite_datareader.IsDBNull(sqlite_datareader.GetOrdinal("private_key_file")))
                                        {
                                            folder.PrivateKeyFile = sqlite_datareader.GetString(sqlite_datareader.GetOrdinal("private_key_file"));
                                        }
                                        list.Add(folder);
                                    }
                                }
                            }
                        }
                        comm.Dispose();
                    }

                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }
            return list;
        }

        /// <summary>
        /// Checks the entry and returns "" when it is usable, or else a localized message or the
        /// text of the connection error. The path is trimmed and lower-cased only to test its
        /// prefix; the original Path is what goes to FTPQuery and SFTPQuery. Anything that is not
        /// empty, http(s), ftp or sftp is treated as a local directory.
        /// </summary>
        public string Validate()
        {
            string ret = Path.Trim().ToLower();
            
            if (ret == "")
            {
                return Brarenix.Localize.LocalizationManager.Localize("(*v*)No path entered");
            }
            else if (ret.StartsWith("http") || ret.StartsWith("https"))
            {
                return Brarenix.Localize.LocalizationManager.Localize("(*v*)Currently we do not support http/https");
            }
            else if (ret.StartsWith("ftp")) // test ftp
            {
                
                string pass = "";
                // The stored password is decrypted only when both the user name and the password
                // are non-empty; otherwise the connection is tried with an empty password.
                if (Username != "" && Password != "")
                {
                    pass = DbManager.Decrypt(Password);
                }
                try
                {
                    FTPQuery(Path, pass);
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
                return "";
            }
            else if (ret.StartsWith("sftp")) // test sftp
            {
                string pass = "";
                if (Username != "" && Password != "")
                {
                    pass = DbManager.Decrypt(Password);
                }
                try
                {
                    SFTPQuery(Path, pass);
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
                return "";
            }
            else
            {
                // Local paths are checked on the trimmed value, so surrounding spaces in the
                // stored path do not cause a "does not exist" result.
                if (!Directory.Exists(Path.Trim()))
                {
                    return Brarenix.Localize.LocalizationManager.Localize("(*v*)Folder does not exist");
                }
            }
            return "";

        }

        public List<string> FTPQuery(string path, string password)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(path);

                // Without a user name no credentials are set, and the request goes out with
                // whatever defaults FtpWebRequest applies.
                if (Username != "")
                {
                    request.Credentials = new NetworkCredential(Username, password);
                }

                request.Method = WebRequestMethods.Ftp.ListDirectory;

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                StreamReader reader = new StreamReader(response.GetResponseStream());

                string line = reader.ReadLine();
                List<string> ret = new List<string>();

                while (!string.IsNullOrEmpty(line))
                {
                    ret.Add(path + line);
                    line = reader.ReadLine();
                }

                response.Dispose();
                reader.Close();
                reader.Dispose();

                return ret;
            }
            catch (Exception)
            {
                throw new Exception(Brarenix.Localize.LocalizationManager.Localize("(*v*)Unable to create connection. Please review connection information"));
            }

        }


        

        /// <summary>
        /// Tests an SFTP connection through WinSCP. The URL is split into host and path, a
        /// fingerprint is obtained first if none is stored, a session is opened, and the directory
        /// is listed. ListDirectory only proves the path can be read: its result is not added to
        /// ret, so the returned list is empty. The password parameter is used for the session,
        /// while GenerateSftpFingerPrint decrypts the stored Password on its own.
        /// </summary>
        public List<string> SFTPQuery(string path_in, string password)
        {
            try
            {
                
                List<string> ret = new List<string>();

                Uri myUri = new Uri(path_in);
                string host = myUri.Host;
                string path = myUri.AbsolutePath;

                if (!path.EndsWith("/") && !path.EndsWith(@"\"))
                {
                    path += "/";
                }

                // WinSCP needs the expected host-key fingerprint before it will open a session.
                // GenerateSftpFingerPrint fills SshHostKeyFingerprint and may also replace
                // PrivateKeyFile, so it has to run before the options below read those properties.
                if (SshHostKeyFingerprint == null || SshHostKeyFingerprint == "" )
                {
                    try
                    {
                        GenerateSftpFingerPrint();
                    }
                    catch (Exception ex2)
                    {
                        throw new Exception(ex2.Message);
                    }
                    
                }

                SessionOptions sessionOptions = new SessionOptions();
                
                try 
                { 
                    // The key path is set only when one is stored; without it, the session relies
                    // on the user name and password alone.
                    if (PrivateKeyFile != null && PrivateKeyFile != "" )
                    {
                        sessionOptions = new SessionOptions
                        {
                            Protocol = Protocol.Sftp,
                            HostName = host,
                            UserName = Username,
                            Password = password,
                            SshPrivateKeyPath = PrivateKeyFile,
                            SshHostKeyFingerprint = SshHostKeyFingerprint
                        };
                    }
                    else 
                    {
                        sessionOptions = new SessionOptions
                        {
                            Protocol = Protocol.Sftp,
                            HostName = host,
                            UserName = Username,
                            Password = password,
                            SshHostKeyFingerprint = SshHostKeyFingerprint
                        };
                    }
                    
                }
                catch (Exception ex)
                {
                    throw new Exception(Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + ex.Message);
                }

                using (Session session = new Session())
                {
                    // Connect
                    try
                    {
                        // Open failures are wrapped with a localized prefix, so the caller sees
                        // "Error creating connection. " followed by the WinSCP message.
                        session.Open(sessionOptions);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + ex.Message);
                    }
                    session.ListDirectory(path);
                }
                return ret;

                
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Finds the server's SSH host-key fingerprint, stores it on this object and in the table,
        /// and sets IsValid. If a private key file is set, the method first looks at the key's
        /// format. An RSA PEM key is converted to a PuTTY .ppk file, which then becomes the key in
        /// use. An OpenSSH key is rejected. A missing file throws with its path. Every exception is
        /// re-thrown as a new Exception carrying only the message.
        /// </summary>
        public void GenerateSftpFingerPrint()
        {
            string private_key = PrivateKeyFile;

            try
            {
                bool Create_Fingerprint = false;
                // When true, the fingerprint is scanned as SHA-256; otherwise as MD5. It is set
                // for RSA PEM keys and for PuTTY v2 key files. The no-key case and unrecognized
                // key files leave it false.
                bool check_for_a = false;
                bool is_rsa = false;
                bool is_openSSH = false;

                Uri myUri = new Uri(Path);
                string host = myUri.Host;
                SessionOptions sessionOptions = new WinSCP.SessionOptions();
                string pass = "";

                if (Username != "" && Password != "")
                {
                    pass = DbManager.Decrypt(Password);
                }


                if (PrivateKeyFile == "" || PrivateKeyFile == null)
                {
                    sessionOptions = new SessionOptions
                    {
                        Protocol = Protocol.Sftp,
                        HostName = host,
                        UserName = Username,
                        Password = pass
                    };
                    // With no key file, the session options use only the user name and password,
                    // and a scan is always attempted.
                    Create_Fingerprint = true;
                }
                else
                {
                    if (File.Exists(PrivateKeyFile))
                    {
                        // Convert file
                        // Open the file to read from.
                        string content = "";
                        string putty_filename = "";


                        using (StreamReader sr = new StreamReader(PrivateKeyFile))
                        {
                            // Only the first line of the key file is inspected: every path through
                            // the loop body ends in break. A header further down the file is
                            // therefore not recognized, and such a file is used as it is, with an
                            // MD5 scan.
                            while ((content = sr.ReadLine()) != null)
                            {
                                if (content.IndexOf("BEGIN OPENSSH PRIVATE KEY") > -1)
                                {
                                    is_openSSH = true;
                                    break;
                                }
                                else if (content.IndexOf("BEGIN RSA") > -1)
                                {
                                    check_for_a = true;
                                    is_rsa = true;
                                    break;
                                }
                                else if (content.IndexOf("PuTTY-User-Key-File-2") > -1)
                                {
                                    check_for_a = true;
                                    break;
                                }
                                
                                break;
                            }
                
                            sr.Close();

                            
                            if (is_rsa)
                            {
                                // The converted key is placed next to the running executable,
                                // named after the original key without its extension. For example,
                                // the key C:\keys\id_rsa.pem gives <exe folder>\id_rsa.ppk, or
                                // id_rsa1.ppk, id_rsa2.ppk and so on if those names are already
                                // taken.
                                putty_filename = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + System.IO.Path.GetFileNameWithoutExtension(PrivateKeyFile);
                                int i = 1;
                                string alternative = putty_filename;

                                while (File.Exists(alternative + ".ppk"))
                                {
                                    alternative = putty_filename + i.ToString();
                                    i++;
                                }
                                putty_filename = alternative + ".ppk";

                                // The row and this object switch to the .ppk file only when
                                // conversion succeeds. UpdateKeyFilename also blanks the stored
                                // fingerprint, which is then written again by UpdateFingerprint
                                // further down. If conversion fails, the original PEM file stays
                                // in use.
                                if (ConvertRSAFileToPuttyFormat(PrivateKeyFile, putty_filename))
                                {
                                    UpdateKeyFilename(Id, putty_filename);
                                    PrivateKeyFile = putty_filename;
                                    private_key = putty_filename;
                                }
                            }
                            else if (is_openSSH)
                            {
                                throw new Exception(Brarenix.Localize.LocalizationManager.Localize("(*v*)This key type is not currently supported"));
                            }

                            try
                            {
                                sessionOptions = new SessionOptions
                                {
                                    Protocol = Protocol.Sftp,
                                    HostName = host,
                                    SshPrivateKeyPath = private_key,
                                    Password = pass,
                                    UserName = Username
                                };
                                Create_Fingerprint = true;
                            }
                            catch (Exception ex2)
                            {
                                throw new Exception(ex2.Message);
                            }

                        }
                    }
                    else
                    {
                        throw new Exception(Brarenix.Localize.LocalizationManager.Localize("(*v*)Missing private key file") + ": " + PrivateKeyFile);
                    }
                }
                


                // Create_Fingerprint is set on both paths that build session options, so in
                // practice the else branch is reached only if neither of them ran.
                if (Create_Fingerprint)
                {
                    using (Session session = new Session())
                    {
                        // Get connection information
                        if (check_for_a)
                        {
                            // ScanFingerprint connects only far enough to read the host key, with
                            // no login or known fingerprint needed. The chosen algorithm
                            // ("SHA-256" or "MD5") decides the format of the text that is stored.
                            SshHostKeyFingerprint = session.ScanFingerprint(sessionOptions, "SHA-256");
                        }
                        else
                        {
                            SshHostKeyFingerprint = session.ScanFingerprint(sessionOptions, "MD5");
                        }
                            

                        // The fingerprint is stored under this object's Id. For an entry that has
                        // not been saved yet (Id -1), the UPDATE matches no row, and the value
                        // lives only in memory until AddUpdate writes it.
                        UpdateFingerprint(Id, SshHostKeyFingerprint);
                        IsValid = true;
                    }
                }
                else
                {
                    throw new Exception(Brarenix.Localize.LocalizationManager.Localize("(*v*)Unable to create connection. Please review connection information"));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Turns a PEM RSA private key into PuTTY format with NETCrypto's RSAConverter and writes
        /// the result to new_filename, overwriting any file already there. It returns true on
        /// success and false for an empty file or any error; errors are also written to Log, with
        /// the source file in From.
        /// </summary>
        public static bool ConvertRSAFileToPuttyFormat(string filename, string new_filename)
        {
            try
            {
                var content_in_array = System.IO.File.ReadAllLines(filename);
                
                if (content_in_array.Length == 0)
                {
                    return false;
                }

                
                var key = RSAConverter.FromDERPrivateKey(Convert.FromBase64String(string.Join("",content_in_array.Skip(1).Take(content_in_array.Length - 2)))).ToPuttyPrivateKey();
                
                System.IO.File.WriteAllText(new_filename, key);

                return true;
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.From = filename;
                log.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ", " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Unable to convert rsa private key file into putty file format") + ". " + filename;
                Log.Add(log);
                return false;
            }
        }


        public static bool ConvertOpenSSHFileToPuttyFormat(string filename, string new_filename)
        {
            try
            {
                
                return true;
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.From = filename;
                log.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ", " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Unable to convert openSSH private key file into putty file format") + ". " + filename;
                Log.Add(log);
                return false;
            }
        }


    }
}
