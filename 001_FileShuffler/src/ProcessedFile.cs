/*
 * Records which files each rule has already handled, keyed by an MD5 hash, and computes that hash
 * for local paths and for ftp, sftp or http names. HasFileBeenProcessed first calls
 * GetFileChecksum. That method hashes a local file in place or, when that throws, copies or
 * downloads it into tmpPath under a random name and hashes the copy. HasFileBeenProcessed then
 * looks for a processedFiles row with the same hash, rule and file name. Add writes a row after
 * processing, and the two delete methods prune rows by age or by rule. Each database method opens
 * its own connection from DbManager, prints errors to the console instead of throwing, and shares
 * no state with the others.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using System.Data.SQLite;
using System.Windows;
using System.Net;
using WinSCP;
using System.Security.AccessControl;

namespace FileShuffler
{
    /// <summary>
    /// In-memory form of one processedFiles row; Id and Created are filled by the database side,
    /// and Log_Id starts at 0 in the field constructor.
    /// </summary>
    public class ProcessedFile
    {
        /// <summary>
        /// Leaves every property at its default; the static wrappers below create instances with it
        /// to reach the protected instance helpers.
        /// </summary>
        public ProcessedFile()
        {

        }

        /// <summary>
        /// For a remote file the supplied mod time fills both FileCreated and FileModified; for a
        /// local one both are read from the file system. An exception in either lookup is swallowed
        /// and leaves that property at DateTime's default value.
        /// </summary>
        public ProcessedFile (int rule_id, String filename, bool isRemote, String checksum, DateTime mod )
        {
            Rule_Id = rule_id;
            Log_Id = 0;
            Filename = filename;
            IsRemoteFile = isRemote;
            Checksum = checksum;

            try
            {
                if ( isRemote )
                {
                    FileCreated = mod;
                }
                else
                {
                    FileCreated = File.GetCreationTime(filename);
                }
            }
            catch (Exception )
            { 
            }

            try
            {
                if ( isRemote )
                {
                    FileModified = mod;
                }
                else
                {
                    FileModified = File.GetLastWriteTime(filename);
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Add does not write this column, so the database decides it.
        /// </summary>
        public int Id { get; set; }
        public int Rule_Id { get; set; }
        public int Log_Id { get; set; }
        public String Filename { get; set; }
        public String Checksum { get; set; }
        /// <summary>
        /// Only steers the constructor's date lookup; Add does not store it.
        /// </summary>
        public bool IsRemoteFile { get; set; }
        public DateTime FileCreated { get; set; }
        public DateTime FileModified { get; set; }

        /// <summary>
        /// Add does not write this value; the INSERT stores CURRENT_TIMESTAMP in the created column
        /// instead.
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// Adds the specified PFile to the database
        /// </summary>
        /// <param name="pFile">PFile object to add to the database</param>
        public static void Add(ProcessedFile pFile)
        {
            SQLiteTransaction trans = null;
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    // Each write runs in its own transaction on a fresh connection.
                    trans = conn.BeginTransaction();

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        String dt1 = "";
                        String dt2 = "";

                        // Dates are stored as text in the zero-padded yyyy-MM-dd HH:mm:ss pattern,
                        // so they sort the same as text and as dates.
                        dt1=pFile.FileCreated.ToString("yyyy-MM-dd HH:mm:ss");
                        dt2 = pFile.FileModified.ToString("yyyy-MM-dd HH:mm:ss");

                        cmd.Transaction = trans;
                        // created comes from SQLite's CURRENT_TIMESTAMP in UTC as yyyy-MM-dd
                        // HH:mm:ss, the layout DeleteEntriesOlderThan later slices by character
                        // position.
                        cmd.CommandText = "INSERT INTO processedFiles ( rule_id, log_id, filename, checksum, FileCreated, FileModified, created ) " +
                                            " values ( @rule_id, @log_id, @filename, @checksum, @fileCreated, @fileMod, CURRENT_TIMESTAMP ) ";
                        cmd.Parameters.Add(new SQLiteParameter("@rule_id", pFile.Rule_Id));
                        cmd.Parameters.Add(new SQLiteParameter("@log_id", pFile.Log_Id));
                        cmd.Parameters.Add(new SQLiteParameter("@filename", pFile.Filename));
                        cmd.Parameters.Add(new SQLiteParameter("@checksum", pFile.Checksum));
                        cmd.Parameters.Add(new SQLiteParameter("@fileCreated", dt1));
                        cmd.Parameters.Add(new SQLiteParameter("@fileMod", dt2));
                        cmd.ExecuteNonQuery();
                    }

                    trans.Commit();
                }
                catch ( Exception ex )
                {
                    // Errors are printed only while the connection is still open, so a failure in
                    // Open is swallowed with no output; either way nothing is committed and the
                    // caller is not told.
                    if (conn.State == ConnectionState.Open)
                    {

                        System.Console.WriteLine(ex.Message);
                    }
                }
                finally
                {
                    // trans stays null if Open or BeginTransaction failed, so it is disposed only
                    // when it exists; disposing an uncommitted transaction rolls it back.
                    if (trans != null)
                    {
                        trans.Dispose();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Expects date as eight digits in yyyyMMdd form. Rows whose created date, reduced to the
        /// same form, sorts lower are removed, so entries from that day itself are kept.
        /// </summary>
        public static void DeleteEntriesOlderThan(String date)
        {
            SQLiteTransaction trans = null;
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    trans = conn.BeginTransaction();

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = trans;
                        // In SQLite, substr with a start of 0 returns one character fewer than the
                        // length, so substr(created,0,5) is the four-digit year. Together with the
                        // month and day slices, a yyyy-MM-dd HH:mm:ss value becomes yyyyMMdd, and
                        // the text comparison orders by date because every part is zero-padded.
                        cmd.CommandText = "DELETE FROM processedFiles" +
                                            " WHERE substr(created,0,5)||substr(created,6,2)||substr(created,9,2) < @date";
                        cmd.Parameters.Add(new SQLiteParameter("@date", date));
                        cmd.ExecuteNonQuery();
                    }

                    trans.Commit();
                }
                catch ( Exception ex )
                {
                    if ( conn.State == ConnectionState.Open )
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
                finally
                {
                    if (trans != null)
                    {
                        trans.Dispose();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Removes every processed-file record of one rule, so all of its files count as
        /// unprocessed afterwards; errors are printed, not thrown.
        /// </summary>
        public static void DeleteEntriesForRule(int rule_id)
        {
            SQLiteTransaction trans = null;
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    trans = conn.BeginTransaction();

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Transaction = trans;
                        cmd.CommandText = "DELETE FROM processedFiles" +
                                            " WHERE rule_id = @id";
                        cmd.Parameters.Add(new SQLiteParameter("@id", rule_id));
                        cmd.ExecuteNonQuery();
                    }

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
                finally
                {
                    if (trans != null)
                    {
                        trans.Dispose();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns the Checksum from GetFileChecksum with IsProcessed set. IsProcessed is true only
        /// when a row matches the hash, rule_id and file name; hashing errors and database errors
        /// both leave it false.
        /// </summary>
        public static Checksum HasFileBeenProcessed(string tmpPath, int rule_id, String filename, String username,
                                                    String password, string sshHostKeyFingerprint, string private_key_file,
                                                    DateTime modDate)
        {
            bool fileProcessed = false;
            Checksum ck = new Checksum();
            try
            {
                ck = GetFileChecksum(tmpPath, filename,username,password,sshHostKeyFingerprint,private_key_file,modDate);
                // Any Message other than the empty string, which GetFileChecksum sets when an sftp
                // download fails, returns at once with IsProcessed false and no database lookup.
                if ( ck.Message != "")
                {
                    return ck;
                }
                if (!filename.ToLower().StartsWith("http") && !filename.ToLower().StartsWith("https"))
                {
                    if ( filename.ToLower().StartsWith("ftp") || filename.ToLower().StartsWith("sftp"))
                    {
                        DateTime FileCreated = ck.FileCreated;
                        DateTime FileModified = ck.FileModified;
                    }
                    else
                    {
                        DateTime FileCreated = File.GetCreationTime(filename);
                        DateTime FileModified = File.GetLastWriteTime(filename);
                    }

                }
            }
            catch ( Exception ex )
            {
                System.Console.WriteLine("Error " + ex.Message);
            }

            // Runs even after an exception above, with ck still the empty Checksum created at the
            // start.
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();

                    // The leading % makes LIKE match any stored filename that ends with this
                    // file's name, whatever its folder or host. For example, a local path and an
                    // ftp name both ending in a.csv match when hash and rule agree. A % or _
                    // inside the name also acts as a LIKE wildcard.
                    String fname = "%" + Path.GetFileName(filename);
                    StringBuilder sb = new StringBuilder("SELECT rule_id FROM processedFiles WHERE checksum = @checksum AND rule_id = @rule_id ");

                    sb.Append(" AND filename LIKE @filename ");

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = sb.ToString();
                        cmd.Parameters.Add(new SQLiteParameter("@checksum", ck.Hash));
                        cmd.Parameters.Add(new SQLiteParameter("@rule_id", rule_id));
                        cmd.Parameters.Add(new SQLiteParameter("@filename", fname));

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // HasRows is enough; the selected rule_id is never read.
                            if (reader.HasRows)
                            {
                                fileProcessed = true;
                            }
                        }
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
            }

            ck.IsProcessed = fileProcessed;
            return ck;
        }

        /// <summary>
        /// Static entry point that creates a throwaway instance to call the protected
        /// GetFileChecksum_.
        /// </summary>
        public static Checksum GetFileChecksum(string tmpPath, string fileName, string username, string password,
                                               string sshHostKeyFingerprint, string private_key_file,
                                               DateTime modDate)
        {
            ProcessedFile pf = new ProcessedFile();

            return pf.GetFileChecksum_(tmpPath, fileName,username,password,sshHostKeyFingerprint,private_key_file,modDate);
        }

        /// <summary>
        /// Hashes the file in place when ReadChecksum succeeds. Remote names always make
        /// ReadChecksum throw, and so does a local file it cannot open, such as a read-only one;
        /// those are copied or downloaded into tmpPath and hashed there. The result holds the
        /// lower-case hex MD5 in Hash, the temp path in Filename for remote names, and Message only
        /// after an sftp failure. Other download or copy failures leave Hash unset.
        /// </summary>
        protected Checksum GetFileChecksum_(string tmpPath, string fileName, string username,
                                            string password,
                                            string sshHostKeyFingerprint, string private_key_file,
                                            DateTime modDate)
        {
            Checksum checksum = new Checksum();

            try
            {
                checksum.Hash = ReadChecksum(fileName);
            }
            catch (Exception)
            {
                // Try to download the file and read...
                try
                {
                    // The name is two six-letter random parts around an underscore, followed by
                    // the original file name, for example abcdef_ghijklreport.csv. tmpPath is
                    // joined by plain concatenation, so it must end with a directory separator.
                    string filename = RandomStringInternal(6, true) + "_" + RandomStringInternal(6, true) + Path.GetFileName(fileName);
                    string newFileName = tmpPath + filename;

                    // minimise the chance a file with the same name exists!
                    while (File.Exists(newFileName) )
                    {
                        filename = RandomStringInternal(6, true) + "_" + RandomStringInternal(6, true) + Path.GetFileName(fileName);
                        newFileName = tmpPath + filename;
                    }

                    // http and https names match none of the branches below, so no file is fetched
                    // for them and Hash stays unset.
                    if (!fileName.ToLower().StartsWith("http") && !fileName.ToLower().StartsWith("https"))
                    {
                        if (fileName.ToLower().StartsWith("ftp"))
                        {
                            try
                            {
                                // The name is unescaped before the request, and UseBinary keeps
                                // the bytes unchanged, so the hash matches the server's file.
                                FtpWebRequest ftpReq = (FtpWebRequest)WebRequest.Create(Uri.UnescapeDataString(fileName));
                                ftpReq.Method = WebRequestMethods.Ftp.DownloadFile;
                                ftpReq.UseBinary = true;

                                if (username != "")
                                {
                                    ftpReq.Credentials = new NetworkCredential(username, password);
                                }

                                using (FtpWebResponse response = (FtpWebResponse)ftpReq.GetResponse())
                                {
                                    using (Stream reader = response.GetResponseStream())
                                    {
                                        using (FileStream writer = new FileStream(newFileName, FileMode.Create))
                                        {
                                            // Copies in 102400-byte chunks until Read returns 0;
                                            // the last pass writes zero bytes, which changes
                                            // nothing.
                                            byte[] buff = new byte[102400];
                                            int bw = 0;

                                            do
                                            {
                                                bw = reader.Read(buff, 0, buff.Length);

                                                writer.Write(buff, 0, bw);
                                                writer.Flush();
                                            }
                                            while (bw != 0);

                                            writer.Flush();
                                            writer.Dispose();
                                            writer.Close();
                                        }
                                    }
                                }

                                FileInfo fileInfo = new FileInfo(newFileName);
                                // Cleared so the temp copy can be deleted later, because
                                // File.Delete refuses read-only files.
                                fileInfo.IsReadOnly = false;

                                checksum.Hash = ReadChecksum(newFileName);

                                // Get the date modified!
                                ftpReq = (FtpWebRequest)WebRequest.Create(fileName);
                                // A second request asks the server for its last-modified time,
                                // which fills both FileCreated and FileModified.
                                ftpReq.Method = WebRequestMethods.Ftp.GetDateTimestamp;

                                if (username != "")
                                {
                                    ftpReq.Credentials = new NetworkCredential(username, password);
                                }

                                FtpWebResponse ftpDateResponse = (FtpWebResponse)ftpReq.GetResponse();
                                DateTime modDate2 = ftpDateResponse.LastModified;
                                checksum.FileCreated = modDate2;
                                checksum.FileModified = modDate2;
                                ftpDateResponse.Close();
                                ftpDateResponse.Dispose();
                            }
                            catch (Exception)
                            {
                                // Do nothing...
                            }
                        }
                        else if (fileName.ToLower().StartsWith("sftp"))
                        {
                            // Unlike the ftp branch, a failure here is reported. The message goes
                            // into checksum.Message, and the method returns before the temp-file
                            // handling below.
                            try
                            {
                                // The url is split up like this... protocol://host/path/file/.
                                // So we need to remove the host, file and adjust the path...
                                Uri uri = new Uri(fileName);
                                string host = uri.Host;
                                // AbsolutePath includes the file name. Any trailing / is removed,
                                // since WinSCP would treat it as a directory, unlike the local path
                                // given for newFileName.
                                string path = uri.AbsolutePath;

                                if (path.EndsWith("/") || path.EndsWith("\\"))
                                {
                                    path = path.TrimEnd('/', '\\');
                                }

                                // Set up session options
                                SessionOptions sessionOptions;
                                // The key file is passed only when the path is non-null and
                                // non-empty; otherwise only the password is given. The host key
                                // fingerprint is set in both cases.
                                if ( private_key_file != "" && private_key_file != null )
                                {
                                    sessionOptions = new SessionOptions
                                    {
                                        Protocol = Protocol.Sftp,
                                        HostName = host,
                                        UserName = username,
                                        Password = password,
                                        SshPrivateKeyPath = private_key_file,
                                        SshHostKeyFingerprint = sshHostKeyFingerprint
                                    };
                                }
                                else
                                {
                                    sessionOptions = new SessionOptions
                                    {
                                        Protocol = Protocol.Sftp,
                                        HostName = host,
                                        UserName = username,
                                        Password = password,
                                        SshHostKeyFingerprint = sshHostKeyFingerprint
                                    };
                                }

                                using (Session session = new Session())
                                {
                                    // Connect
                                    session.Open(sessionOptions);

                                    TransferOptions transferOptions = new TransferOptions();
                                    transferOptions.TransferMode = TransferMode.Automatic;

                                    TransferOperationResult transferResult;
                                    // remove is false, so the remote file stays on the server.
                                    // Check throws if any transfer failed, which lands in the
                                    // catch that sets Message.
                                    transferResult = session.GetFiles(Uri.UnescapeDataString(path), newFileName, false, transferOptions);

                                    transferResult.Check();
                                    // Print results
                                    foreach (TransferEventArgs transfer in transferResult.Transfers)
                                    {
                                        Console.WriteLine("Download of {0} succeeded", transfer.FileName);
                                    }

                                    checksum.Hash = ReadChecksum(newFileName);

                                    // These dates come from the caller's modDate, not from the
                                    // server.
                                    checksum.FileCreated = modDate;
                                    checksum.FileModified = modDate;
                                }
                            }
                            catch (Exception ex2)
                            {
                                checksum.Message = ex2.Message;

                                return checksum;
                            }
                        }

                        else
                        {
                            // Reached for local paths that ReadChecksum could not open directly;
                            // the copy is hashed here and deleted further down.
                            File.Copy(fileName, newFileName);
                            FileInfo fileInfo = new FileInfo(newFileName);
                            fileInfo.IsReadOnly = false;

                            checksum.Hash = ReadChecksum(newFileName);
                        }
                    }

                    // A URL can't be read, so we have to download it, read it, and then delete it...
                    // Also remote files...
                    if (fileName.ToLower().StartsWith("https") || fileName.ToLower().StartsWith("http") || fileName.ToLower().StartsWith("ftp") || fileName.ToLower().StartsWith("sftp"))
                    {
                        // For remote names the downloaded copy is kept and its path returned in
                        // Filename; nothing here deletes it. Local copies are removed at once.
                        checksum.Filename = newFileName;
                    }
                    else
                    {
                        File.Delete(newFileName);
                    }
                }
                catch (Exception ex2)
                {
                    // Copy, delete or temp-name failures end up here and are only printed; the
                    // Checksum is still returned with whatever was set before the failure.
                    Console.WriteLine(ex2.Message);
                }
            }

            return checksum;
        }

        /// <summary>
        /// Throws FileNotFoundException for any name starting with http, https, ftp or sftp in any
        /// letter case, which is how GetFileChecksum_ routes remote names to its download path.
        /// Otherwise it returns the 16-byte MD5 as lower-case hex, two digits per byte, so 32
        /// characters.
        /// </summary>
        protected String ReadChecksum(String fileName)
        {
            if (fileName.ToLower().StartsWith("https") || fileName.ToLower().StartsWith("http") || fileName.ToLower().StartsWith("ftp") || fileName.ToLower().StartsWith("sftp") )
            {
                throw new FileNotFoundException("Remote file");
            }

            // A FileStream opened with only a FileMode asks for read and write access. A read-only
            // or locked file therefore throws here, and the caller falls back to hashing a copy.
            FileStream fileStream = new FileStream(fileName, FileMode.Open);
            MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
            byte[] hash = md5CryptoServiceProvider.ComputeHash(fileStream);

            fileStream.Close();
            fileStream.Dispose();

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds size upper-case letters and lower-cases them when asked; a size of 0 gives an
        /// empty string.
        /// </summary>
        protected String RandomStringInternal(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            Random random = new Random();

            char ch;

            for (int i = 0; i < size; i++)
            {
                // 26 * NextDouble() + 65 lies in [65, 91), so the floor is a code from 65 to 90,
                // the letters A to Z; for example, 0.5 gives 78, which is N.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }

            if (lowerCase)
                return builder.ToString().ToLower();

            return builder.ToString();
        }

        /// <summary>
        /// Static wrapper that creates an instance to call the protected helper.
        /// </summary>
        public static String RandomString(int size, bool lowerCase)
        {
            ProcessedFile pf = new ProcessedFile();

            return pf.RandomStringInternal(size, lowerCase);
        }
    }
}
