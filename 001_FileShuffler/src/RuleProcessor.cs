/*
 * Runs file-moving rules. It lists candidate files from local folders or from FTP and SFTP
 * locations, filters them by each rule's conditions, and then copies or moves them into each
 * action's folder. Along the way it can write a header file beside each file or split PDFs through
 * an external program. ProcessAutomatedTasks checks the folders returned by
 * Folder.GetAutomatedActiveFolders and calls ProcessRule(int) when a folder holds any file, while
 * RunManual runs the manual rules against a trimmed barcode scan. Both paths end in
 * ProcessRule(Rule, string), which a static mutex serializes and which records processed files,
 * deletes moved sources and finishes any zip archives opened through the shared zipFileHandlers
 * list. Pause inserts the configured delay between steps, and the static helpers copy action
 * files, read the PDF splitter's result list and purge old records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.IO.Compression;
using System.Reflection;
using System.Xml;
using WinSCP;
namespace FileShuffler
{
    //This is the core of the file shuffling code. It performs searching sorting and moving of the files and generates the headers
    public class RuleProcessor
    {
        /// <summary>
        /// Window that supplies localPathTempPath, the scratch folder for unzipped archives and PDF
        /// result lists. It also supplies ReloadRules, which is called through the UI dispatcher
        /// after a connection failure deactivates a rule.
        /// </summary>
        public MainWindow mainWin;

        /// <summary>
        /// When true, local files skip the processed-file check in ProcessRule and are handled on
        /// every run. Remote files are still checked, because their copy step reads
        /// checksumData.Filename, which that check fills in.
        /// </summary>
        public bool CopyDuplicates;

        /// <summary>
        /// Static, so every RuleProcessor in the process shares it. ProcessRule(Rule, string) waits
        /// on it at entry and releases it on each return, so only one rule run handles files at a
        /// time. A Mutex belongs to the thread that acquired it, so the release has to happen on
        /// the thread that waited.
        /// </summary>
        private static Mutex mutexProcess = new Mutex();

        /// <summary>
        /// Seconds slept by Pause after each copy or header. The PDF splitter receives this value
        /// capped at 60. The constructor falls back to 10 if its setup throws.
        /// </summary>
        public int file_copy_delay_seconds = 10;
        /// <summary>
        /// Only the value "result" is tested. It makes ProcessRule log a summary line after an
        /// automated run that found files; barcode runs always log the summary.
        /// </summary>
        public string barcode_result_display_type = "none";
        /// <summary>
        /// "modified_date" lists local and action files newest LastWriteTime first; any other value
        /// lists them oldest CreationTime first. The order decides which file is handled first and
        /// which action header file wins in a type 7 condition.
        /// </summary>
        public string CopyOrder = "modified_date";
        /// <summary>
        /// Folder named Actions beside the running assembly, with a trailing backslash so file
        /// names can be appended directly. Custom header templates and the .jhdr files searched by
        /// type 7 conditions are read from here.
        /// </summary>
        public string ActionPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Actions\\";
        /// <summary>
        /// Path of the external executable that is started with the split_pdf command for files
        /// flagged IsPDFSplit.
        /// </summary>
        public string ownPDFLocation = "";
        /// <summary>
        /// Counts of characters that RunManual drops from the start and from the end of a scanned
        /// barcode before matching it.
        /// </summary>
        public int barcodescannerIgnoreStart, barcodescannerIgnoreEnd;
        /// <summary>
        /// When false, any type 6 condition logs that the splitter cannot be located and ends the
        /// rule run early.
        /// </summary>
        public bool allowPDFSplitting;
        /// <summary>
        /// Archives opened during the current ProcessRule run. The list is replaced at the start of
        /// each run and searched by searchZipFileContents, so an archive is opened once per run. It
        /// is also consulted when moved files are deleted, and each handler is finished before the
        /// run returns.
        /// </summary>
        public List<ZipFileHandler> zipFileHandlers = new List<ZipFileHandler>();
        /// <summary>
        /// Copies the settings and makes sure the temp folder exists. An exception is not passed
        /// on: fields assigned before it keep their values.
        /// </summary>
        public RuleProcessor(MainWindow mainWin_in, int file_copy_delay_seconds_in, string barcode_result_display_type_in, bool allowPDFSplitting_, string ownPDFLocation_, string copyOrder, int barcodescannerIgnoreStart_in, int barcodescannerIgnoreEnd_in)
        {
            try
            {
                mainWin = mainWin_in;
                file_copy_delay_seconds = file_copy_delay_seconds_in;
                barcode_result_display_type = barcode_result_display_type_in;
                allowPDFSplitting = allowPDFSplitting_;
                ownPDFLocation = ownPDFLocation_;
                CopyOrder = copyOrder;
                barcodescannerIgnoreStart = barcodescannerIgnoreStart_in;
                barcodescannerIgnoreEnd = barcodescannerIgnoreEnd_in;

                // Created up front because the PDF splitter writes its result list straight into
                // this folder without creating it.
                if (!Directory.Exists(mainWin.localPathTempPath))
                {
                    Directory.CreateDirectory(mainWin.localPathTempPath);
                }
            }
            catch (Exception e)
            {
                // Reached, for example, when the window is null and its temp path is read; only
                // the delay is reset, to its default of 10.
                file_copy_delay_seconds = 10;
            }
        }
        // Process the automated rules
        public void ProcessAutomatedTasks()
        {
            // Checks each folder for at least one file and, if one is found, runs the folder's
            // rule through ProcessRule(int). That call re-reads every folder of the rule and
            // applies its conditions, so this pass only decides whether to run it.
            List<Folder> folders = Folder.GetAutomatedActiveFolders();
            // Remembers the rule last run so that consecutive folders of the same rule trigger it
            // only once. It starts at 0, so a folder whose Rule_id is 0 never triggers a run.
            int last_rule_Id = 0;
            foreach (Folder folder in folders)
            {
                // Starts empty, so a folder that throws while being listed, or whose path is not
                // listed here, counts as holding no files.
                string[] files = new string[] { };

                try
                {
                    // Paths starting with http or https are not listed in this pass, so such
                    // folders never trigger their rule from here.
                    if (!folder.Path.ToLower().StartsWith("http") && !folder.Path.ToLower().StartsWith("https"))
                    {
                        if (folder.Path.ToLower().StartsWith("httpXX"))
                        {
                            string remoteAddress = folder.Path;
                            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(remoteAddress);
                            using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                            {
                                string str = reader.ReadToEnd();
                                Regex regex = new Regex("<a href=\".*\">(?<name>.*)</a>");
                                MatchCollection matches = regex.Matches(str);

                                if (matches.Count > 0)
                                {
                                    List<string> filenames = new List<string>();
                                    foreach (Match match in matches)
                                    {
                                        if (match.Success)
                                        {
                                            string filename = match.Groups["name"].ToString();
                                            if (filename.IndexOf("/") == -1 && filename.IndexOf("\\") == -1 && filename.IndexOf(".") == -1)
                                            {
                                                Console.WriteLine(filename);
                                                filenames.Add(remoteAddress + filename);
                                            }
                                        }
                                    }
                                    files = filenames.ToArray();
                                }
                            }
                        }
                        else if (folder.Path.ToLower().StartsWith("ftp"))
                        {
                            // FTP folders are listed by Folder.FTPQuery, given the folder's path
                            // and the decrypted password.
                            string remotePath = folder.Path;
                            if (!remotePath.EndsWith("/") && !remotePath.EndsWith("\\"))
                            {
                                remotePath = remotePath += "/";
                            }

                            string password = "";
                            // The stored password is decrypted only when both a user name and a
                            // password are set; otherwise an empty password is used.
                            if (folder.Username != "" && folder.Password != "")
                            {
                                password = DbManager.Decrypt(folder.Password);
                            }

                            try
                            {
                                // A failed listing is dropped by the empty catch, leaving files
                                // empty so the rule is not started.
                                files = folder.FTPQuery(folder.Path, password).ToArray();
                            }
                            catch (Exception e)
                            {

                            }
                        }
                        else if (folder.Path.ToLower().StartsWith("sftp"))
                        {
                            Uri urlData = new Uri(folder.Path);
                            string host = urlData.Host;
                            string remotePath = urlData.AbsolutePath;
                            if (!remotePath.EndsWith("/") && !remotePath.EndsWith("\\"))
                            {
                                remotePath = remotePath += "/";
                            }

                            string password = "";
                            if (folder.Username != "" && folder.Password != "")
                            {
                                password = DbManager.Decrypt(folder.Password);
                            }

                            // Carries a failure from one setup step to the next, so the later
                            // steps and the listing are skipped.
                            bool hadError = false;

                            // With no stored host key fingerprint, generating one is attempted
                            // before connecting, because the WinSCP session options carry the
                            // fingerprint the server must match.
                            if (folder.SshHostKeyFingerprint == null || folder.SshHostKeyFingerprint == "")
                            {
                                try
                                {
                                    folder.GenerateSftpFingerPrint();
                                }
                                catch (Exception e)
                                {
                                    // A failure disables the rule, logs the reason and clears the
                                    // stored fingerprint, so the empty check above tries
                                    // generating a new one next time. It then asks the window to
                                    // reload its rule list.
                                    Rule.Deactivate(folder.Rule_id);
                                    Log.Add(new Log() { From = folder.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + e.Message });
                                    Folder.UpdateFingerprint(folder.Id, "");
                                    // Dispatcher.Invoke runs ReloadRules on the application's UI
                                    // thread and blocks this thread until it returns.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        mainWin.ReloadRules();
                                    }));
                                    hadError = true;
                                }
                            }
                            // A default instance keeps the variable assigned when an earlier step
                            // failed; it is not opened in that case.
                            SessionOptions sessionOptions = new SessionOptions();
                            if (!hadError)
                            {
                                try
                                {
                                    // The private key path is passed only when one is configured.
                                    // Both variants send the user name, the password and the
                                    // stored fingerprint.
                                    if (folder.PrivateKeyFile != null && folder.PrivateKeyFile != "")
                                    {
                                        sessionOptions = new SessionOptions
                                        {
                                            Protocol = Protocol.Sftp,
                                            HostName = host,
                                            UserName = folder.Username,
                                            Password = password,
                                            SshPrivateKeyPath = folder.PrivateKeyFile,
                                            SshHostKeyFingerprint = folder.SshHostKeyFingerprint
                                        };
                                    }
                                    else
                                    {
                                        sessionOptions = new SessionOptions
                                        {
                                            Protocol = Protocol.Sftp,
                                            HostName = host,
                                            UserName = folder.Username,
                                            Password = password,
                                            SshHostKeyFingerprint = folder.SshHostKeyFingerprint
                                        };
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Handled like a fingerprint failure: the rule is disabled,
                                    // the reason logged, the fingerprint cleared and the rule list
                                    // reloaded.
                                    Rule.Deactivate(folder.Rule_id);
                                    Log.Add(new Log() { From = folder.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + e.Message });
                                    Folder.UpdateFingerprint(folder.Id, "");
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        mainWin.ReloadRules();
                                    }));
                                    hadError = true;
                                }
                            }
                            if (!hadError)
                            {
                                List<string> filenames = new List<string>();
                                List<string> directories = new List<string>();
                                // The WinSCP session is disposed, closing the connection, as soon
                                // as the listing has been read.
                                using (Session session = new Session())
                                {
                                    // Connect
                                    try
                                    {
                                        session.Open(sessionOptions);
                                    }
                                    catch (Exception e)
                                    {
                                        // Unlike the setup failures, this one keeps the stored
                                        // fingerprint. The return ends the whole pass, so folders
                                        // after this one are not checked until the next call.
                                        Rule.Deactivate(folder.Rule_id);
                                        Log.Add(new Log() { From = folder.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error accessing sftp") + ". " + e.Message });
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            mainWin.ReloadRules();
                                        }));
                                        hadError = true;
                                        return;
                                    }

                                    if (!hadError)
                                    {
                                        // Only the top level of the remote path is listed. The .
                                        // and .. entries and any directories are kept out of the
                                        // file list, so IncudeSubFolders has no effect for SFTP.
                                        RemoteDirectoryInfo directory = session.ListDirectory(remotePath);
                                        foreach (RemoteFileInfo fileInfo in directory.Files)
                                        {
                                            if (fileInfo.Name != "." && fileInfo.Name != "..")
                                            {
                                                if (!fileInfo.IsDirectory)
                                                {
                                                    filenames.Add("sftp://" + host + remotePath + fileInfo.Name);
                                                }
                                                else
                                                {
                                                    directories.Add(fileInfo.Name);
                                                }
                                            }
                                        }
                                    }
                                }
                                files = filenames.ToArray();
                            }
                        }
                        else
                        {
                            // Local folders are listed with every file name; IncudeSubFolders
                            // widens the search to all subfolders.
                            if (folder.IncudeSubFolders)
                            {
                                files = Directory.GetFiles(folder.Path, "*", SearchOption.AllDirectories);
                            }
                            else
                            {
                                files = Directory.GetFiles(folder.Path, "*", SearchOption.TopDirectoryOnly);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A listing error is logged against the folder path and the loop moves on;
                    // files stays empty, so the rule is not run for this folder.
                    Log l = new Log();
                    l.From = folder.Path;
                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error reading from folder") + ". " + e.Message;
                    Log.Add(l);
                }
                // Take folders A and B of rule 7 followed by folder C of rule 9. If A has files,
                // rule 7 runs, B is skipped because its rule equals last_rule_Id, and C runs rule
                // 9. If A were empty and B had files, rule 7 would run once, from B.
                if (files.Length > 0)
                {
                    if (last_rule_Id != folder.Rule_id)
                    {
                        last_rule_Id = folder.Rule_id;
                        ProcessRule(folder.Rule_id);
                    }
                }
            }
        }
        // Process the manual rules
        public ProcessResult RunManual(string barcode_in)
        {
            // Runs the manual rules against one scanned barcode. It returns the ids of the rules
            // tried and of the log transactions they produced; an empty result also comes back
            // when the barcode could not be trimmed.
            string barcode = barcode_in;
            ProcessResult processResult = new ProcessResult();

            //try run barcode through manial truncation process. If the result is a negative length, then it is an error
            try
            {
                // Trims the configured counts from each end. With ignore start 2 and end 1,
                // "XX12345Y" becomes "12345Y" and then "12345". A start count past the string's
                // length, an end count past what remains, or a null scan throws and lands in the
                // catch below.
                barcode = barcode_in.Substring(barcodescannerIgnoreStart);
                barcode = barcode.Substring(0, barcode.Length - barcodescannerIgnoreEnd);
            }
            catch (Exception e)
            {
                // The failure is logged with the raw scan, and no rule is run.
                Log l = new Log(0);
                l.Transaction_Id = 0;
                l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode scan event failed. The settings for ignoring characters reduced the string to less than zero characters") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode") + ": " + barcode_in;
                l = Log.Add(l);
                return processResult;
            }

            // get the list of rules that have a manual process type
            List<Rule> rules = Rule.GetAllForProcessing("manual", 0);

            // There is a 1 second cool down for each rule since it was last processed before
            // another file will be processed by that rule again.
            int cool_down_seconds = 1;
            // Set when any rule returns a non-zero transaction id; if none does, a single log line
            // records that the scan found nothing.
            bool files_found = false;

            foreach (Rule rule in rules)
            {
                // Rules processed within the last second are skipped and do not appear in the
                // result. LastProcessedDate is compared with UtcNow, so it must hold a UTC time
                // for the one-second window to hold.
                DateTime now = DateTime.UtcNow;
                if (rule.LastProcessedDate.AddSeconds(cool_down_seconds) < now)
                {
                    // The rule id is recorded before processing, so a rule that finds nothing
                    // still appears in Rule_Ids.
                    processResult.Rule_Ids.Add(rule.Id);
                    // ProcessRule returns 0 unless it stored the transaction id of a log entry
                    // during the run. This happens for copies, headers and errors logged while
                    // handling a file, so a non-zero id does not by itself show that a file was
                    // copied.
                    int transaction_id = ProcessRule(rule, barcode);
                    if (transaction_id != 0)
                    {
                        processResult.Transaction_Ids.Add(transaction_id);
                        files_found = true;
                        // The configured delay follows each rule that produced a transaction,
                        // before the next rule is tried.
                        Pause();
                    }
                }
            }

            // if the barcode scanner event didn't successfully match a rule
            // Log a 0 file found event
            if (!files_found)
            {
                // Logged with the trimmed barcode, unlike the trimming failure, which logs the raw
                // scan.
                Log l2 = new Log(0);
                l2.Transaction_Id = 0;
                l2.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode scan event found 0 files") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode") + ": " + barcode;
                l2 = Log.Add(l2);
            }

            return processResult;
        }
        // Process a single rule
        public void ProcessRule(int rule_id)
        {
            // Loads the rule in its processing form and runs it without a barcode, so files it has
            // already processed are skipped; the delay follows the run. An id that loads no rule
            // does nothing.
            List<Rule> rules = Rule.GetAllForProcessing("single", rule_id);
            if (rules.Count > 0)
            {
                ProcessRule(rules[0]);
                Pause();
            }
        }
        /// <summary>
        /// Runs one rule. It collects matching files from each of the rule's folders, picks rename
        /// targets and orders files by header job number. It then applies each action to each file,
        /// writing header files and splitting PDFs, and finally records processed files and deletes
        /// moved sources. A non-null barcode supplies the text for barcode conditions and lets
        /// already-processed files be handled again. Returns the last transaction id stored from a
        /// log entry, or 0.
        /// </summary>
        public int ProcessRule(Rule rule, string barcode = null)
        {
            // Blocks until no other rule run holds the shared mutex; each return below finishes
            // the zip handlers and releases the mutex first.
            mutexProcess.WaitOne();
            List<ShufflerFile> files = new List<ShufflerFile>();
            List<ShufflerFile> processedFiles = new List<ShufflerFile>();

            // Set by a type 7 condition to the matching action header file, which header action
            // type 4 then copies beside each file.
            string actionFile = "";
            // files_found counts file-and-action steps attempted, not distinct files: two actions
            // over three files give 6. transaction_Id chains the run's log entries, each Log.Add
            // result feeding the next entry.
            int files_found = 0, transaction_Id = 0;
            // A fresh list for each run, so archives opened by an earlier run are not reused.
            zipFileHandlers = new List<ZipFileHandler>();

            //check if folder is ftp and process ftp stuff
            //get files for pdf splitting if required
            try
            {
                // Each folder contributes its own matches, which are merged into processedFiles
                // once that folder is done. A listing or filtering error in any folder logs the
                // problem and ends the whole run.
                foreach (Folder folder in rule.Folders)
                {
                    List<ShufflerFile> searchFiles = new List<ShufflerFile>();

                    if (folder.Path.ToLower().StartsWith("httpX") || folder.Path.ToLower().StartsWith("httpsX"))
                    {
                        string username = folder.Username;
                        string password = "";
                        if (folder.Password != "")
                        {
                            password = DbManager.Decrypt(folder.Password);
                        }
                    }
                    else if (folder.Path.ToLower().StartsWith("httpXX"))
                    {
                        try
                        {
                            string remoteAddress = folder.Path;
                            string username = folder.Username;
                            string password = "";
                            string private_key_file = folder.PrivateKeyFile;

                            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(remoteAddress);
                            if (folder.Username != "")
                            {
                                if (folder.Password != "")
                                {
                                    password = DbManager.Decrypt(folder.Password);
                                }
                                req.Credentials = new NetworkCredential(username, password);
                            }

                            using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                            {
                                string str = reader.ReadToEnd();
                                Regex regex = new Regex("<a href=\".*\">(?<name>.*)</a>");
                                MatchCollection matches = regex.Matches(str);

                                if (matches.Count > 0)
                                {
                                    foreach (Match match in matches)
                                    {
                                        if (match.Success)
                                        {
                                            string filename = match.Groups["name"].ToString();
                                            if (filename.IndexOf("/") == -1 && filename.IndexOf("\\") == -1 && filename.IndexOf(".") == -1 && rule.Type.Id == 1)
                                            {
                                                searchFiles.Add(new ShufflerFile(remoteAddress + filename, username, password, private_key_file, false));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Log l = new Log(rule.Id);
                            l.From = folder.Path;
                            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error reading from http path") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message;
                            Log.Add(l);
                            foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
                            {
                                zipFileHandler.Finish();
                            }
                            mutexProcess.ReleaseMutex();
                            return transaction_Id;
                        }
                    }
                    else if (folder.Path.ToLower().StartsWith("ftp") || folder.Path.ToLower().StartsWith("sftp"))
                    {
                        try
                        {
                            // FTP and SFTP folders are first listed into filenames, with a
                            // parallel list of modification times, and then filtered by name in
                            // memory.
                            string remotePath = folder.Path;
                            // The trailing slash lets each listed name be appended to form the
                            // file's full path.
                            if (!remotePath.EndsWith("/") && !remotePath.EndsWith("\\"))
                            {
                                remotePath = remotePath += "/";
                            }

                            string username = folder.Username;
                            string password = "";
                            // Unlike the automated pass, the password is decrypted whenever one is
                            // stored, with or without a user name.
                            if (folder.Password != "")
                            {
                                password = DbManager.Decrypt(folder.Password);
                            }
                            string private_key_file = folder.PrivateKeyFile;

                            List<string> filenames = new List<string>();
                            // Kept index-aligned with filenames. The FTP listing carries no times,
                            // so it adds DateTime's default value there, and date conditions query
                            // each FTP file separately.
                            List<DateTime> filenames_modified_time = new List<DateTime>();
                            int i;

                            if (folder.Path.ToLower().StartsWith("ftp"))
                            {
                                // The FTP listing returns bare names, one per line. Reading stops
                                // at the first empty line or at the end of the stream, and
                                // credentials are sent only when a user name is set.
                                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(remotePath);
                                if (folder.Username != "")
                                {
                                    request.Credentials = new NetworkCredential(username, password);
                                }
                                request.Method = WebRequestMethods.Ftp.ListDirectory;
                                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                                StreamReader ftpStream = new StreamReader(response.GetResponseStream());
                                string ftpline = ftpStream.ReadLine();
                                while (!String.IsNullOrEmpty(ftpline))
                                {
                                    filenames.Add(ftpline);
                                    filenames_modified_time.Add(new DateTime());
                                    ftpline = ftpStream.ReadLine();
                                }
                                ftpStream.Close();
                                ftpStream.Dispose();
                                response.Dispose();
                            }
                            else
                            {
                                Uri urlData = new Uri(folder.Path);

                                string host = urlData.Host;
                                string remotepath = urlData.AbsolutePath;
                                bool hadError = false;

                                // Fingerprint, option and connection failures are handled as in
                                // ProcessAutomatedTasks: the rule is disabled, the reason logged
                                // and the window asked to reload. The two setup failures also
                                // clear the stored fingerprint.
                                if (folder.SshHostKeyFingerprint == null || folder.SshHostKeyFingerprint == "")
                                {
                                    try
                                    {
                                        folder.GenerateSftpFingerPrint();
                                    }
                                    catch (Exception e)
                                    {
                                        Rule.Deactivate(folder.Rule_id);
                                        Log.Add(new Log() { From = folder.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + e.Message });
                                        Folder.UpdateFingerprint(folder.Id, "");
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            mainWin.ReloadRules();
                                        }));
                                        hadError = true;
                                    }
                                }
                                SessionOptions sessionOptions = new SessionOptions();
                                if (!hadError)
                                {
                                    try
                                    {
                                        if (folder.PrivateKeyFile != null && folder.PrivateKeyFile != "")
                                        {
                                            sessionOptions = new SessionOptions
                                            {
                                                Protocol = Protocol.Sftp,
                                                HostName = host,
                                                UserName = folder.Username,
                                                Password = password,
                                                SshPrivateKeyPath = folder.PrivateKeyFile,
                                                SshHostKeyFingerprint = folder.SshHostKeyFingerprint
                                            };
                                        }
                                        else
                                        {
                                            sessionOptions = new SessionOptions
                                            {
                                                Protocol = Protocol.Sftp,
                                                HostName = host,
                                                UserName = folder.Username,
                                                Password = password,
                                                SshHostKeyFingerprint = folder.SshHostKeyFingerprint
                                            };
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Rule.Deactivate(folder.Rule_id);
                                        Log.Add(new Log() { From = folder.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + e.Message });
                                        Folder.UpdateFingerprint(folder.Id, "");
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            mainWin.ReloadRules();
                                        }));
                                        hadError = true;
                                    }
                                }
                                if (!hadError)
                                {
                                    List<string> directories = new List<string>();
                                    // The session stays open for one listing only. Each file's
                                    // LastWriteTime from that listing is kept for date conditions.
                                    using (Session session = new Session())
                                    {
                                        // Connect
                                        try
                                        {
                                            session.Open(sessionOptions);
                                        }
                                        catch (Exception e)
                                        {
                                            Rule.Deactivate(folder.Rule_id);
                                            Log.Add(new Log() { From = folder.Path, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error creating connection") + ". " + e.Message });
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                mainWin.ReloadRules();
                                            }));
                                            hadError = true;
                                            break;
                                        }
                                        // Only the top level is listed, and entries that are
                                        // directories are kept out of filenames.
                                        RemoteDirectoryInfo directory = session.ListDirectory(remotepath);
                                        foreach (RemoteFileInfo fileInfo in directory.Files)
                                        {
                                            if (fileInfo.Name != "." && fileInfo.Name != "..")
                                            {
                                                if (!fileInfo.IsDirectory)
                                                {
                                                    filenames.Add(fileInfo.Name);
                                                    filenames_modified_time.Add(fileInfo.LastWriteTime);
                                                }
                                                else
                                                {
                                                    directories.Add(fileInfo.Name);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            i = 0;
                            // Rule type 1 takes every listed file without looking at conditions; i
                            // walks the times list in step with filenames.
                            if (rule.Type.Id == 1)
                            {
                                foreach (string filename in filenames)
                                {
                                    searchFiles.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[i]));
                                    i++;
                                }
                            }
                            else
                            {
                                // Each condition builds its own match list _files_, which is then
                                // combined with searchFiles. c counts the conditions seen, so the
                                // first one seeds searchFiles.
                                int c = 0;
                                foreach (RuleCondition ruleCondition in rule.Conditions)
                                {
                                    List<ShufflerFile> _files_ = new List<ShufflerFile>();
                                    switch (ruleCondition.Type.Id)
                                    {
                                        // Name condition, ignoring case. Contains (1) and starts
                                        // with (3) test the full name with its extension. Equals
                                        // (2), ends with (4) and does not contain (5) test the
                                        // name without its extension. For example text "inv" with
                                        // type 3 matches inv_01.pdf.
                                        case 1:
                                            foreach (string filename in filenames)
                                            {
                                                string file = Path.GetFileNameWithoutExtension(filename);
                                                switch (ruleCondition.ConditionType.Id)
                                                {
                                                    case 1:
                                                        if (filename.ToLower().IndexOf(ruleCondition.Text.ToLower()) > -1)
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                    case 2:
                                                        if (file.ToLower() == ruleCondition.Text.ToLower())
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                    case 3:
                                                        if (filename.ToLower().StartsWith(ruleCondition.Text.ToLower()))
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                    case 4:
                                                        if (file.ToLower().EndsWith(ruleCondition.Text.ToLower()))
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                    case 5:
                                                        if (file.ToLower().IndexOf(ruleCondition.Text.ToLower()) == -1)
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                }
                                            }
                                            break;
                                        // Extension condition. The file's extension loses its dot,
                                        // and the condition text loses one trailing and one
                                        // leading dot, before an exact, case-insensitive
                                        // comparison. For example text ".PDF" becomes pdf and
                                        // matches report.Pdf; files without an extension never
                                        // match.
                                        case 2:
                                            foreach (string filename in filenames)
                                            {
                                                string extension = Path.GetExtension(filename);

                                                if (extension != null && extension != "")
                                                {
                                                    extension = extension.Substring(1, extension.Length - 1);
                                                    string search = ruleCondition.Text.ToLower();

                                                    if (search.EndsWith("."))
                                                    {
                                                        search = search.Substring(0, search.Length - 1);
                                                    }

                                                    if (search.StartsWith("."))
                                                    {
                                                        search = search.Substring(1, search.Length - 1);
                                                    }

                                                    if (extension.ToLower() == search)
                                                    {
                                                        _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                        i++;
                                                    }
                                                }
                                            }
                                            break;
                                        // Creation (3) and modified (4) date conditions are
                                        // handled alike for remote files, both using the
                                        // modification time.
                                        case 3:
                                        case 4:
                                            DateTime from_date;
                                            try
                                            {
                                                switch (ruleCondition.DateType.Id)
                                                {
                                                    case 1:
                                                        from_date = DateTime.Now.AddMinutes(-Convert.ToInt32(ruleCondition.DateValue)); break;
                                                    case 2:
                                                        from_date = DateTime.Now.AddHours(-Convert.ToInt32(ruleCondition.DateValue)); break;
                                                    case 3:
                                                        from_date = DateTime.Now.AddDays(-Convert.ToInt32(ruleCondition.DateValue)); break;
                                                    case 4:
                                                        from_date = DateTime.Now.AddDays(-(Convert.ToInt32(ruleCondition.DateValue) * 7)); break;
                                                    case 5:
                                                        from_date = DateTime.Now.AddMonths(-Convert.ToInt32(ruleCondition.DateValue)); break;
                                                    default:
                                                        from_date = DateTime.Parse(ruleCondition.DateValue); break;
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                Log l = new Log(rule.Id);
                                                l.From = folder.Path;
                                                l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed create date condition") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Rule") + ": " + rule.Name + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message;
                                                Log.Add(l);
                                                foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
                                                {
                                                    zipFileHandler.Finish();
                                                }
                                                mutexProcess.ReleaseMutex();
                                                return transaction_Id;
                                            }
                                            // to_date is now, so files stamped in the future match
                                            // in neither direction.
                                            DateTime to_date = DateTime.Now;

                                            foreach (string filename in filenames)
                                            {
                                                // Each FTP file gets a separate timestamp request
                                                // for the date comparison. The SFTP listing already
                                                // holds the dates.
                                                DateTime lastModified = filenames_modified_time[filenames.IndexOf(filename)];
                                                FtpWebResponse response = null;
                                                // For FTP the server is asked for this file's
                                                // timestamp, with credentials sent only when a user
                                                // name is set; the response is closed at the end of
                                                // each iteration.
                                                if (folder.Path.ToLower().StartsWith("ftp"))
                                                {
                                                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(remotePath + filename);
                                                    if (folder.Username != "")
                                                    {
                                                        request.Credentials = new NetworkCredential(username, password);
                                                    }
                                                    request.Method = WebRequestMethods.Ftp.GetDateTimestamp;
                                                    response = (FtpWebResponse)request.GetResponse();
                                                    lastModified = response.LastModified;
                                                }

                                                // OlderThan keeps files modified before from_date;
                                                // otherwise it keeps files modified after from_date
                                                // and up to now. With from_date 7 days back, a file
                                                // changed 3 days ago passes only when OlderThan is
                                                // false.
                                                if (ruleCondition.OlderThan)
                                                {
                                                    if (lastModified < from_date && lastModified <= to_date)
                                                    {
                                                        _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                        i++;
                                                    }
                                                }
                                                else
                                                {
                                                    if (lastModified > from_date && lastModified <= to_date)
                                                    {
                                                        _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                        i++;
                                                    }
                                                }
                                                response?.Close();
                                                response?.Dispose();
                                            }
                                            break;
                                        // Barcode condition: the same comparisons as the name
                                        // condition, but against the barcode passed in. With a
                                        // null barcode, as on the automated path, ToLower throws,
                                        // and the catch below logs a read error and ends the run.
                                        case 5:
                                            foreach (string filename in filenames)
                                            {
                                                string file = Path.GetFileNameWithoutExtension(filename);
                                                switch (ruleCondition.ConditionType.Id)
                                                {
                                                    case 1:
                                                        if (filename.ToLower().IndexOf(barcode.ToLower()) > -1)
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                    case 2:
                                                        if (file.ToLower() == barcode.ToLower())
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                    case 3:
                                                        if (filename.ToLower().StartsWith(barcode.ToLower()))
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                    case 4:
                                                        if (file.ToLower().EndsWith(barcode.ToLower()))
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                    case 5:
                                                        if (file.ToLower().IndexOf(barcode.ToLower()) == -1)
                                                        {
                                                            _files_.Add(new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]));
                                                            i++;
                                                        }
                                                        break;
                                                }
                                            }
                                            break;
                                        case 6:   //PDF Splitter
                                            if (!allowPDFSplitting)
                                            {
                                                Log l = new Log(rule.Id);
                                                l.Transaction_Id = transaction_Id;
                                                l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)PDF splitting exe can not be located.") + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Rule") + ": " + rule.Name;
                                                l = Log.Add(l);
                                                transaction_Id = l.Transaction_Id;
                                                foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
                                                {
                                                    zipFileHandler.Finish();
                                                }
                                                mutexProcess.ReleaseMutex();
                                                return transaction_Id;
                                            }
                                            int pdf_page_split = 0;
                                            // The condition text gives the pages per split part;
                                            // text that is not a whole number leaves 0. Every .pdf
                                            // file is taken and flagged for splitting, whatever
                                            // its name.
                                            int.TryParse(ruleCondition.Text, out pdf_page_split);
                                            foreach (string filename in filenames)
                                            {
                                                string extension = Path.GetExtension(filename);

                                                if (extension != null && extension != "")
                                                {
                                                    extension = extension.Substring(1, extension.Length - 1);

                                                    if (extension.ToLower() == "pdf")
                                                    {
                                                        ShufflerFile _file_ = new ShufflerFile(remotePath + filename, username, password, folder.SshHostKeyFingerprint, private_key_file, filenames_modified_time[filenames.IndexOf(filename)]);
                                                        _file_.pdfPageCount = pdf_page_split;
                                                        _file_.IsPDFSplit = true;
                                                        _files_.Add(_file_);
                                                    }
                                                }
                                            }
                                            break;
                                    }

                                    // Barcode conditions always narrow the result by intersection,
                                    // even in an any-type rule. For example, an any rule with a
                                    // pdf extension condition followed by a barcode condition
                                    // keeps only the PDFs whose names match the barcode.
                                    if (ruleCondition.Type.Id == 5)
                                    {
                                        // c == 0 marks the first condition, which seeds the list.
                                        // A later condition meeting an already empty searchFiles
                                        // is intersected, so the list stays empty.
                                        if (searchFiles.Count == 0 && c == 0)
                                        {
                                            searchFiles = _files_;
                                        }
                                        else
                                        {
                                            searchFiles = ShufflerFile.Intersect(searchFiles, _files_);
                                        }
                                    }
                                    else
                                    {
                                        // Rule type 2 requires every condition: the first seeds
                                        // the list and the rest intersect. Type 3 accepts any
                                        // condition by merging. Other types leave searchFiles
                                        // unchanged.
                                        switch (rule.Type.Id)
                                        {
                                            case 2: // match
                                                if (searchFiles.Count == 0 && c == 0)
                                                {
                                                    searchFiles = _files_;
                                                }
                                                else
                                                {
                                                    searchFiles = ShufflerFile.Intersect(searchFiles, _files_);
                                                }
                                                break;
                                            case 3: // any
                                                searchFiles = ShufflerFile.Merge(searchFiles, _files_);
                                                break;
                                        }
                                    }
                                    c++;
                                }   // looping through rule conditions
                            }
                        }
                        catch (Exception e)
                        {
                            // Any error while listing or filtering an FTP or SFTP folder logs the
                            // path and message and ends the whole run, after the handlers are
                            // finished and the mutex released.
                            Log l = new Log(rule.Id);
                            l.From = folder.Path;
                            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error reading from ftp path") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message;
                            Log.Add(l);
                            foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
                            {
                                zipFileHandler.Finish();
                            }
                            mutexProcess.ReleaseMutex();
                            return transaction_Id;
                        }
                    }
                    else // local folder
                    {
                        try
                        {
                            // A missing local folder is passed over silently and adds nothing.
                            if (Directory.Exists(folder.Path))
                            {
                                DirectoryInfo dirInfo = new DirectoryInfo(folder.Path);

                                // Rule type 1 takes every file in the folder, or in its subfolders
                                // too, in CopyOrder order, without looking inside zip archives.
                                if (rule.Type.Id == 1)
                                {
                                    FileInfo[] fileInfos;

                                    if (folder.IncudeSubFolders)
                                    {
                                        if (CopyOrder == "modified_date")
                                        {
                                            fileInfos = dirInfo.GetFiles("*", SearchOption.AllDirectories).OrderByDescending(p => p.LastWriteTime).ToArray();
                                        }
                                        else
                                        {
                                            fileInfos = dirInfo.GetFiles("*", SearchOption.AllDirectories).OrderBy(p => p.CreationTime).ToArray();
                                        }
                                    }
                                    else
                                    {
                                        if (CopyOrder == "modified_date")
                                        {
                                            fileInfos = dirInfo.GetFiles("*", SearchOption.TopDirectoryOnly).OrderByDescending(p => p.LastWriteTime).ToArray();
                                        }
                                        else
                                        {
                                            fileInfos = dirInfo.GetFiles("*", SearchOption.TopDirectoryOnly).OrderBy(p => p.CreationTime).ToArray();
                                        }
                                    }
                                    foreach (FileInfo file in fileInfos)
                                    {
                                        searchFiles.Add(new ShufflerFile(file.FullName, "", "", "", false));
                                    } // end folder_files FileInfo[]
                                }
                                else
                                {
                                    // Most condition types list the folder again, so CopyOrder
                                    // applies per condition. Each builds _files_ from loose files
                                    // and from entries inside zip archives.
                                    int c = 0;
                                    foreach (RuleCondition ruleCondition in rule.Conditions)
                                    { // looping through rule conditions
                                        List<ShufflerFile> _files_ = new List<ShufflerFile>();
                                        FileInfo[] fileInfos;
                                        switch (ruleCondition.Type.Id)
                                        { // start switch for rule check type
                                            case 1:
                                                if (folder.IncudeSubFolders)
                                                {
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).OrderByDescending(p => p.LastWriteTime).ToArray();
                                                    }
                                                    else
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).OrderBy(p => p.CreationTime).ToArray();
                                                    }
                                                }
                                                else
                                                {
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).OrderByDescending(p => p.LastWriteTime).ToArray();
                                                    }
                                                    else
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).OrderBy(p => p.CreationTime).ToArray();
                                                    }
                                                }

                                                foreach (FileInfo file in fileInfos)
                                                {
                                                    // Zip archives are not matched by their own name.
                                                    // Their entries are searched through
                                                    // searchZipFileContents, and any hits are merged
                                                    // into this condition's list.
                                                    if (Path.GetExtension(file.FullName).ToLower() == ".zip")
                                                    {
                                                        ShufflerFileForProcessing zipResult = searchZipFileContents(file.FullName, ruleCondition, false);
                                                        if (zipResult.fileList.Count > 0)
                                                        {
                                                            if (_files_.Count == 0)
                                                            {
                                                                _files_ = zipResult.fileList;
                                                            }
                                                            else
                                                            {
                                                                _files_ = ShufflerFile.Merge(_files_, zipResult.fileList);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // FilenameSearch returns a ShufflerFile whose
                                                        // Filename is null when the name does not match.
                                                        ShufflerFile _file_ = FilenameSearch(ruleCondition, file.FullName, ruleCondition.Text, false);
                                                        if (_file_.Filename != null)
                                                        {
                                                            _files_.Add(_file_);
                                                        }
                                                    }
                                                }
                                                break;
                                            case 2:
                                                // The condition text is lowercased and loses one
                                                // trailing and one leading dot, so ".tif." becomes
                                                // tif.
                                                string extension_condition = ruleCondition.Text.ToLower();
                                                if (extension_condition.EndsWith("."))
                                                {
                                                    extension_condition = extension_condition.Substring(0, extension_condition.Length - 1);
                                                }

                                                if (extension_condition.StartsWith("."))
                                                {
                                                    extension_condition = extension_condition.Substring(1, extension_condition.Length - 1);
                                                }

                                                if (folder.IncudeSubFolders)
                                                {
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).OrderByDescending(p => p.LastWriteTime).ToArray();
                                                    }
                                                    else
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).OrderBy(p => p.CreationTime).ToArray();
                                                    }
                                                }
                                                else
                                                {
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).OrderByDescending(p => p.LastWriteTime).ToArray();
                                                    }
                                                    else
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).OrderBy(p => p.CreationTime).ToArray();
                                                    }
                                                }

                                                foreach (FileInfo file in fileInfos)
                                                {
                                                    if (Path.GetExtension(file.FullName).ToLower() == ".zip")
                                                    {
                                                        // Entries inside zips go through FilenameSearch's
                                                        // extension case, which compares for equality
                                                        // whatever ConditionType says.
                                                        ShufflerFileForProcessing zipResult = searchZipFileContents(file.FullName, ruleCondition, false);
                                                        if (zipResult.fileList.Count > 0)
                                                        {
                                                            if (_files_.Count == 0)
                                                            {
                                                                _files_ = zipResult.fileList;
                                                            }
                                                            else
                                                            {
                                                                _files_ = ShufflerFile.Merge(_files_, zipResult.fileList);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The file's extension, lowercased and without its
                                                        // dot, is tested by ConditionType: 1 contains, 2
                                                        // equals, 3 starts with, 4 ends with, 5 does not
                                                        // contain. An empty condition text is found at index
                                                        // 0 of any extension, so it matches types 1, 3 and 4
                                                        // and never type 5.
                                                        String extension = file.Extension.ToLower();
                                                        if (extension.StartsWith("."))
                                                        {
                                                            extension = extension.Substring(1, extension.Length - 1);
                                                        }
                                                        switch (ruleCondition.ConditionType.Id)
                                                        {
                                                            case 1:
                                                                if (extension.IndexOf(extension_condition) > -1)
                                                                {
                                                                    _files_.Add(new ShufflerFile(file.FullName, "", "", "", false));
                                                                }
                                                                break;
                                                            case 2:
                                                                if (extension_condition == extension)
                                                                {
                                                                    _files_.Add(new ShufflerFile(file.FullName, "", "", "", false));
                                                                }
                                                                break;
                                                            case 3:
                                                                if (extension.IndexOf(extension_condition) == 0)
                                                                {
                                                                    _files_.Add(new ShufflerFile(file.FullName, "", "", "", false));
                                                                }
                                                                break;
                                                            case 4:
                                                                // Ends-with is tested by reversing both strings and
                                                                // requiring a match at index 0: extension tiff and
                                                                // condition ff become ffit and ff, a match at 0.
                                                                String extensionReverse = new String(extension.Reverse().ToArray());
                                                                String extensionConditionReverse = new String(extension_condition.Reverse().ToArray());

                                                                int isEndWith = extensionReverse.IndexOf(extensionConditionReverse);
                                                                if (isEndWith == 0)
                                                                {
                                                                    _files_.Add(new ShufflerFile(file.FullName, "", "", "", false));
                                                                }
                                                                break;
                                                            case 5:
                                                                if (extension.IndexOf(extension_condition) == -1)
                                                                {
                                                                    _files_.Add(new ShufflerFile(file.FullName, "", "", "", false));
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                                break;
                                            case 3:
                                            case 4:
                                                // Date conditions list only the folder's top level,
                                                // whatever IncudeSubFolders says, in the order
                                                // GetFiles returns.
                                                DirectoryInfo info = new DirectoryInfo(folder.Path);
                                                DateTime from_date;
                                                try
                                                {
                                                    // Uses the same unit table as the remote date
                                                    // conditions; a conversion failure logs the rule
                                                    // name and ends the run.
                                                    switch (ruleCondition.DateType.Id)
                                                    {
                                                        case 1:
                                                            from_date = DateTime.Now.AddMinutes(-Convert.ToInt32(ruleCondition.DateValue)); break;
                                                        case 2:
                                                            from_date = DateTime.Now.AddHours(-Convert.ToInt32(ruleCondition.DateValue)); break;
                                                        case 3:
                                                            from_date = DateTime.Now.AddDays(-Convert.ToInt32(ruleCondition.DateValue)); break;
                                                        case 4:
                                                            from_date = DateTime.Now.AddDays(-(Convert.ToInt32(ruleCondition.DateValue) * 7)); break;
                                                        case 5:
                                                            from_date = DateTime.Now.AddMonths(-Convert.ToInt32(ruleCondition.DateValue)); break;
                                                        default:
                                                            from_date = DateTime.Parse(ruleCondition.DateValue); break;
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    Log l = new Log(rule.Id);
                                                    l.From = folder.Path;
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed create date condition") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Rule") + ": " + rule.Name + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message;
                                                    Log.Add(l);
                                                    foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
                                                    {
                                                        zipFileHandler.Finish();
                                                    }
                                                    mutexProcess.ReleaseMutex();
                                                    return transaction_Id;
                                                }

                                                DateTime to_date = DateTime.Now;

                                                IEnumerable<FileInfo> list = null;

                                                // Type 3 compares creation time and type 4 last
                                                // write time. OlderThan keeps files before
                                                // from_date; otherwise it keeps files after it and
                                                // not later than now. Where is lazy, so the times
                                                // are read when the loop below runs.
                                                if (ruleCondition.OlderThan)
                                                {
                                                    switch (ruleCondition.Type.Id)
                                                    {
                                                        case 3: // creation
                                                            list = info.GetFiles().Where(file_ => file_.CreationTime < from_date && file_.CreationTime <= to_date); break;
                                                        case 4: // modified
                                                        default:
                                                            list = info.GetFiles().Where(file_ => file_.LastWriteTime < from_date && file_.LastWriteTime <= to_date); break;
                                                    }
                                                }
                                                else
                                                {
                                                    switch (ruleCondition.Type.Id)
                                                    {
                                                        case 3: // creation
                                                            list = info.GetFiles().Where(file_ => file_.CreationTime > from_date && file_.CreationTime <= to_date); break;
                                                        case 4: // modified
                                                        default:
                                                            list = info.GetFiles().Where(file_ => file_.LastWriteTime > from_date && file_.LastWriteTime <= to_date); break;
                                                    }
                                                }
                                                foreach (FileInfo file in list)
                                                {
                                                    // A zip that passes the date test is searched with
                                                    // FilenameSearch's date case, which accepts every
                                                    // entry, so all of its entries are taken.
                                                    if (Path.GetExtension(file.FullName).ToLower() == ".zip")
                                                    {
                                                        ShufflerFileForProcessing zipResult = searchZipFileContents(file.FullName, ruleCondition, false);
                                                        if (zipResult.fileList.Count > 0)
                                                        {
                                                            if (_files_.Count == 0)
                                                            {
                                                                _files_ = zipResult.fileList;
                                                            }
                                                            else
                                                            {
                                                                _files_ = ShufflerFile.Merge(_files_, zipResult.fileList);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        _files_.Add(new ShufflerFile(file.FullName, "", "", "", false));
                                                    }
                                                }
                                                break;
                                            case 5:

                                                // Barcode condition: the folder is listed as for the
                                                // name condition, but names are matched against the
                                                // barcode.
                                                if (folder.IncudeSubFolders)
                                                {
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).OrderByDescending(p => p.LastWriteTime).ToArray();
                                                    }
                                                    else
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).OrderBy(p => p.CreationTime).ToArray();
                                                    }
                                                }
                                                else
                                                {
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).OrderByDescending(p => p.LastWriteTime).ToArray();
                                                    }
                                                    else
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).OrderBy(p => p.CreationTime).ToArray();
                                                    }
                                                }
                                                foreach (FileInfo file in fileInfos)
                                                {
                                                    if (Path.GetExtension(file.FullName).ToLower() == ".zip")
                                                    {
                                                        // For zip entries, a null barcode falls back to the
                                                        // condition text inside searchZipFileContents. For
                                                        // loose files, FilenameSearch lowercases the
                                                        // barcode, which throws when it is null and ends the
                                                        // run through the catch below.
                                                        ShufflerFileForProcessing zipResult = searchZipFileContents(file.FullName, ruleCondition, false, 0, barcode);
                                                        if (zipResult.fileList.Count > 0)
                                                        {
                                                            if (_files_.Count == 0)
                                                            {
                                                                _files_ = zipResult.fileList;
                                                            }
                                                            else
                                                            {
                                                                _files_ = ShufflerFile.Merge(_files_, zipResult.fileList);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ShufflerFile _file_ = FilenameSearch(ruleCondition, file.FullName, barcode, false);
                                                        if (_file_.Filename != null)
                                                        {
                                                            _files_.Add(_file_);
                                                        }
                                                    }
                                                }
                                                break;

                                            case 6: //pdf 
                                                if (!allowPDFSplitting)
                                                {
                                                    Log l = new Log(rule.Id);
                                                    l.Transaction_Id = transaction_Id;
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)PDF splitting exe can not be located.") + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Rule") + ": " + rule.Name;
                                                    l = Log.Add(l);
                                                    transaction_Id = l.Transaction_Id;
                                                    foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
                                                    {
                                                        zipFileHandler.Finish();
                                                    }
                                                    mutexProcess.ReleaseMutex();
                                                    return transaction_Id;
                                                }
                                                // Pages per part come from the condition text, 0
                                                // when it does not parse.
                                                int pdf_page_split = 0;
                                                int.TryParse(ruleCondition.Text, out pdf_page_split);

                                                if (folder.IncudeSubFolders)
                                                {
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).OrderByDescending(p => p.LastWriteTime).ToArray();
                                                    }
                                                    else
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).OrderBy(p => p.CreationTime).ToArray();
                                                    }
                                                }
                                                else
                                                {
                                                    if (CopyOrder == "modified_date")
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).OrderByDescending(p => p.LastWriteTime).ToArray();
                                                    }
                                                    else
                                                    {
                                                        fileInfos = dirInfo.GetFiles("*.*", SearchOption.TopDirectoryOnly).OrderBy(p => p.CreationTime).ToArray();
                                                    }
                                                }
                                                foreach (FileInfo file in fileInfos)
                                                {
                                                    string extension = Path.GetExtension(file.FullName).ToLower();
                                                    if (extension == ".zip")
                                                    {
                                                        // The page count is passed so that matching PDF
                                                        // entries can be flagged for splitting.
                                                        ShufflerFileForProcessing zipResult = searchZipFileContents(file.FullName, ruleCondition, false, pdf_page_split);
                                                        if (zipResult.fileList.Count > 0)
                                                        {
                                                            if (_files_.Count == 0)
                                                            {
                                                                _files_ = zipResult.fileList;
                                                            }
                                                            else
                                                            {
                                                                _files_ = ShufflerFile.Merge(_files_, zipResult.fileList);
                                                            }
                                                        }
                                                    }
                                                    else if (extension == ".pdf")
                                                    {
                                                        // Loose PDFs are taken whatever their name and
                                                        // flagged for splitting; other extensions are
                                                        // ignored.
                                                        ShufflerFile _file_ = new ShufflerFile(file.FullName, "", "", "", false);
                                                        _file_.pdfPageCount = pdf_page_split;
                                                        _file_.IsPDFSplit = true;
                                                        _files_.Add(_file_);
                                                    }
                                                }
                                                break;
                                            // Header lookup: searches the .jhdr files in
                                            // ActionPath by name, using the condition text, and
                                            // stops at the first match in CopyOrder order. That
                                            // file's path becomes actionFile for header action
                                            // type 4.
                                            case 7:
                                                DirectoryInfo _info = new DirectoryInfo(ActionPath);
                                                if (CopyOrder == "modified_date")
                                                {
                                                    fileInfos = _info.GetFiles("*.jhdr", SearchOption.TopDirectoryOnly).OrderByDescending(p => p.LastWriteTime).ToArray();
                                                }
                                                else
                                                {
                                                    fileInfos = _info.GetFiles("*.jhdr", SearchOption.TopDirectoryOnly).OrderBy(p => p.CreationTime).ToArray();
                                                }
                                                foreach (FileInfo file in fileInfos)
                                                {
                                                    if (Path.GetExtension(file.FullName).ToLower() == ".zip")
                                                    {
                                                        ShufflerFileForProcessing zipResult = searchZipFileContents(file.FullName, ruleCondition, true);
                                                        if (zipResult.fileList.Count > 0)
                                                        {
                                                            if (_files_.Count == 0)
                                                            {
                                                                _files_ = zipResult.fileList;
                                                            }
                                                            else
                                                            {
                                                                _files_ = ShufflerFile.Merge(_files_, zipResult.fileList);
                                                            }

                                                            if (zipResult.actionFile != "")
                                                            {
                                                                actionFile = zipResult.actionFile;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ShufflerFile _file_= FilenameSearch(ruleCondition, file.FullName, ruleCondition.Text, false);
                                                        if (_file_.Filename != null)
                                                        {
                                                            _files_.Add(_file_);
                                                            actionFile = file.FullName;
                                                        }
                                                    }
                                                    if (actionFile != "")
                                                    {
                                                        break;
                                                    }
                                                }
                                                // Cancels the c++ below, so a header lookup does not
                                                // count as a condition when deciding whether the
                                                // next one seeds searchFiles.
                                                c--;
                                                break;
                                        }// end of switch

                                        if (ruleCondition.Type.Id == 5)
                                        {
                                            if (searchFiles.Count == 0 && c == 0)
                                            {
                                                searchFiles = _files_;
                                            }
                                            else
                                            {
                                                searchFiles = ShufflerFile.Intersect(searchFiles, _files_);
                                            }
                                        }
                                        else
                                        {
                                            switch (rule.Type.Id)
                                            {
                                                case 2: // match
                                                    if (searchFiles.Count == 0 && c == 0)
                                                    {
                                                        searchFiles = _files_;
                                                    }
                                                    else
                                                    {
                                                        searchFiles = ShufflerFile.Intersect(searchFiles, _files_);
                                                    }
                                                    break;
                                                case 3: // any
                                                    searchFiles = ShufflerFile.Merge(searchFiles, _files_);
                                                    break;
                                            }
                                        }
                                        c++;
                                    }   // looping through rule conditions
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Any error in a local folder logs the path and ends the whole run,
                            // after the zip handlers are finished and the mutex released.
                            Log l = new Log(rule.Id);
                            l.From = folder.Path;
                            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error reading from folder") + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message;
                            Log.Add(l);
                            foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
                            {
                                zipFileHandler.Finish();
                            }
                            mutexProcess.ReleaseMutex();
                            return transaction_Id;
                        }
                    }
                    // This folder's matches are merged with those of earlier folders.
                    processedFiles = ShufflerFile.Merge(searchFiles, processedFiles);
                } // Looping through rule folders

                //check action type and change name of the duplicate files so they dont get overwritten if the FileExistsAction setting is set to
                //rename
                files = processedFiles;
                // Pre-pass. For each non-header action whose target already holds a file of the
                // same name, FileExistsAction "rename" picks a free " - Copy" name before anything
                // is copied. skip, overwrite and unknown values change nothing here. The name is
                // chosen against the files present now, and copying happens later.
                foreach (ActionType actionType in rule.Actions)
                {
                    foreach (ShufflerFile file in files)
                    {
                        string folder = actionType.Folder;
                        // Forward slashes become backslashes and a trailing backslash is added. An
                        // empty Folder throws here, and the outer catch logs the error and ends
                        // file handling.
                        folder = folder.Replace("/", "\\");
                        if (folder[folder.Length - 1] != '\\')
                        {
                            folder += "\\";
                        }
                        string filename = Path.GetFileName(file.Filename);
                        string extension = Path.GetExtension(file.Filename);
                        string fullPath_Filename = folder + filename;
                        if (File.Exists(fullPath_Filename) && actionType.Type.IsHeaderFile() == false)
                        {
                            switch (actionType.FileExistsAction)
                            {
                                default:
                                case "skip":
                                case "overwrite": break;
                                case "rename":
                                    // The new name joins the dot-separated parts of the name at
                                    // even positions, then adds " - Copy" and the extension, then
                                    // adds 1, 2 and so on until no file has that name. For
                                    // report.pdf in C:\out this tries C:\out\report - Copy.pdf,
                                    // then C:\out\report - Copy1.pdf.
                                    FileInfo f = new FileInfo(fullPath_Filename);
                                    StringBuilder new_filename = new StringBuilder(f.DirectoryName + "\\");
                                    string[] parts = f.Name.Split('.');
                                    for (int i = 0; i < parts.Length; i += 2)
                                    {
                                        if (i > 0)
                                        {
                                            new_filename.Append(".");
                                        }
                                        new_filename.Append(parts[i]);
                                    }
                                    new_filename.Append(" - Copy");
                                    int number = 1;
                                    string tmp_new_filename = new_filename.ToString() + f.Extension;
                                    while (true)
                                    {
                                        if (!File.Exists(tmp_new_filename)) break;
                                        tmp_new_filename = new_filename.ToString() + number + f.Extension;
                                        number++;
                                    }
                                    // The renamed path is stored on the file. Its name is later
                                    // used in the folder of every action of the rule.
                                    file.RenameToFilename = tmp_new_filename;
                                    break;
                            }
                        }
                    }
                }

                //sort files by the job order given in the filename
                Dictionary<int, ShufflerFile> custom_headerFile_filenames=new Dictionary<int, ShufflerFile>();
                // Ordering pass: files are keyed by the job order that header type 5 reads from
                // their names. _actionTypeForFileNameSearch holds the latest header action met in
                // rule.Actions, so a header action listed after every non-header action has no
                // effect here.
                ActionType _actionTypeForFileNameSearch = new ActionType();
                // Files without an order number get keys counting up from 999900, which keeps them
                // after numbered files and in their original order.
                int filenameForProcessingId = 999900;
                // Becomes true only when at least one file carries an order number; otherwise the
                // original order is kept.
                bool escape = false;
                foreach (ActionType actionType in rule.Actions)
                {
                    if (actionType.Type.IsHeaderFile())
                    {
                        _actionTypeForFileNameSearch = actionType;
                    }
                    else
                    {
                        foreach (ShufflerFile file in files)
                        {
                            // Files are keyed only while the recorded header action's Id is not
                            // -1.
                            if (_actionTypeForFileNameSearch.Id != -1)
                            {

                                switch (_actionTypeForFileNameSearch.Type.Id)
                                {
                                    case 5: //Brarenix Organizer

                                        // A rename target, if set, supplies the name that is
                                        // parsed.
                                        string filename_ = Path.GetFileNameWithoutExtension(file.Filename);
                                        if (file.RenameToFilename != "")
                                        {
                                            filename_ = Path.GetFileNameWithoutExtension(file.RenameToFilename);
                                        }

                                        Dictionary<string, string> values = HeaderFileGenerator.GenerateBrarenixHeaderFile(HeaderFileGenerator.ParseBrarenixFilename(filename_));
                                        // The order value is parsed as an integer, 0 when it is
                                        // not numeric. A second file with the same number throws,
                                        // and the outer catch logs the error and ends the run
                                        // before any file is copied.
                                        string _order_ = values["order"];
                                        if (_order_ != "")
                                        {
                                            int order = 0;
                                            int.TryParse(_order_, out order);
                                            if (custom_headerFile_filenames.ContainsKey(order))
                                            {
                                                throw new Exception(Brarenix.Localize.LocalizationManager.Localize("(*v*)Duplicate job order in filename."));
                                            }
                                            custom_headerFile_filenames[order] = file;
                                            escape = true;
                                        }
                                        else //generate order auto
                                        {
                                            custom_headerFile_filenames[filenameForProcessingId] = file;
                                            filenameForProcessingId++;
                                        }
                                        break;

                                    // Other header types number the files in their current order,
                                    // which leaves that order unchanged.
                                    default:
                                        custom_headerFile_filenames[filenameForProcessingId] = file;
                                        filenameForProcessingId++;
                                        break;
                                }

                            }
                        }
                        // Stops after the first non-header action that keyed files. Keying the
                        // same files again for a later action would repeat their order numbers and
                        // throw.
                        if (custom_headerFile_filenames.Count > 0)
                        {
                            break;
                        }
                    }
                }
                if (escape)
                {
                    // Sorts by key. With orders 2 and 1 and one unnumbered file, the result is the
                    // file numbered 1, then 2, then the unnumbered one keyed 999900.
                    files = custom_headerFile_filenames.OrderBy(key => key.Key).ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value).Values.ToList<ShufflerFile>();
                }

                // Processed-file records are gathered here and written only after every action has
                // run.
                List<ProcessedFile> processedFiles_ = new List<ProcessedFile>();
                // Sources of moves. Files are copied during the actions and deleted only at the
                // end, so later actions in the same rule still find them.
                List<string> skip_delete_files = new List<string>();
                // Result of the processed-file check for the current file, including the local
                // path used as copy source for a remote file. Cleanup is called once the file has
                // been handled.
                Checksum checksumData = new Checksum();

                if (files.Count > 0)
                {
                    // Most recent header action seen in rule.Actions; it applies to each
                    // non-header action listed after it.
                    ActionType action1 = new ActionType();
                    // Total file-and-action steps, used to leave out the pause after the final
                    // step; header actions count in this total too.
                    int with_job_header_progress_count = ((rule.Actions.Count) * files.Count);
                    int progress_count = 0;
                    foreach (ActionType action in rule.Actions)
                    {
                        // Header actions write nothing themselves; they are remembered and applied
                        // to the actions after them.
                        if (action.Type.IsHeaderFile())
                        {
                            action1 = action; // header file action
                        }
                        else
                        {
                            // One log entry per action. As each file is handled, the entry is
                            // updated and passed to Log.Add, and the returned entry carries the
                            // transaction id forward.
                            Log l = new Log(rule.Id);
                            l.Transaction_Id = transaction_Id;

                            foreach (ShufflerFile file in files)
                            {
                                // Local files are checked only when duplicates are not wanted;
                                // remote files are always checked, because that check supplies
                                // their local copy source. A non-empty Message means the file
                                // could not be read, and the file is skipped for this action.
                                if (!CopyDuplicates || file.IsRemote)
                                {
                                    checksumData = ProcessedFile.HasFileBeenProcessed(mainWin.localPathTempPath, rule.Id, file.Filename, file.Username, file.Password, file.SshHostKeyFingerprint, file.PrivateKeyFile, file.ModifiedDate);
                                    if (checksumData.Message != "")
                                    {
                                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + Brarenix.Localize.LocalizationManager.Localize("(*v*)While attempting to read file.") + " " + checksumData.Message;
                                        l = Log.Add(l);
                                        continue;
                                    }
                                }
                                // Automated runs skip files this rule has already processed. A
                                // barcode run handles them again, and CopyDuplicates handles
                                // everything again.
                                if (barcode == null && checksumData.IsProcessed == true && !CopyDuplicates)
                                {
                                    progress_count++;
                                    checksumData.Cleanup();
                                }
                                else
                                {
                                    try
                                    {
                                        // Counted before any work, so files that later fail still
                                        // count toward the summary.
                                        files_found++;
                                        // variables for copying files
                                        string destination_folder = action.Folder;
                                        destination_folder = destination_folder.Replace("/", "\\");
                                        if (destination_folder[destination_folder.Length - 1] != '\\')
                                        {
                                            destination_folder += "\\";
                                        }
                                        bool temp_remote_file = false;
                                        // An http, https, ftp or sftp URL is copied from the local
                                        // copy in checksumData, and moving one never deletes its
                                        // source.
                                        if (file.Filename.ToLower().StartsWith("https") ||
                                            file.Filename.ToLower().StartsWith("http")
                                            || file.Filename.ToLower().StartsWith("ftp") || file.Filename.ToLower().StartsWith("sftp"))
                                        {
                                            temp_remote_file = true;
                                        }
                                        string filename = Path.GetFileName(file.Filename);
                                        string extension = Path.GetExtension(file.Filename);

                                        // The destination folder is created if missing.
                                        if (!Directory.Exists(destination_folder))
                                        {
                                            Directory.CreateDirectory(destination_folder);
                                        }
                                        // variables for header file
                                        l.From = file.Filename;
                                        // Header files are named after the rename target when one
                                        // was chosen, so the header and the copy share a name.
                                        string original_filename = Path.GetFileNameWithoutExtension(file.Filename);
                                        if (file.RenameToFilename != "")
                                        {
                                            original_filename = Path.GetFileNameWithoutExtension(file.RenameToFilename);
                                        }
                                        string _header_ = "";
                                        // create header file
                                        if (action1.Id != -1)
                                        {//create header file;
                                            string header_file = "";
                                            string[] filename_parts = { };
                                            string _order_ = "";

                                            // The header action type picks the header. Type 0
                                            // copies a fixed template from ActionPath, types 3 and
                                            // 5 generate text from the file name, and type 4
                                            // copies the file found by a type 7 condition. Each
                                            // header is named after the file with .jhdr, replaces
                                            // any older header of that name, and is followed by
                                            // the delay.
                                            switch (action1.Type.Id) {
                                                case -1:
                                                        //this should be handled above, but just here as a failsafe
                                                        break;
                                                case 0:    // custom header file
                                                    _header_ = NormalizeDirectory(action1.Folder);
                                                    // For example Action_filename job and file
                                                    // order_12.pdf copy ActionPath\job.jhdr into the
                                                    // header folder as order_12.jhdr.
                                                    header_file = _header_ + original_filename + ".jhdr";
                                                    l = new Log(rule.Id);
                                                    l.From = ActionPath + action1.Action_filename + ".jhdr";
                                                    l.Transaction_Id = transaction_Id;
                                                    l.To = header_file;
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Copied Header File from") + ": " + l.From;
                                                    if (File.Exists(l.To))
                                                    {
                                                        File.Delete(l.To);
                                                    }
                                                    File.Copy(l.From, l.To);
                                                    l = Log.Add(l);
                                                    transaction_Id = l.Transaction_Id;
                                                    Pause();
                                                    break;
                                                case 3:
                                                    // kornit header file
                                                    filename_parts = HeaderFileGenerator.ParseKornitFilename(original_filename);
                                                    _order_ = "";
                                                    try
                                                    {
                                                        // If the name does not yield a header, the failure
                                                        // is logged and continue skips this file for this
                                                        // action, so it is not copied either.
                                                        _order_ = HeaderFileGenerator.GenerateKornitHeaderFile(filename_parts);
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        l = new Log(rule.Id);
                                                        l.From = file.Filename;
                                                        l.Transaction_Id = transaction_Id;
                                                        l.To = "";
                                                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to create Kornit Header File for") + ": " + l.From;
                                                        l = Log.Add(l);
                                                        transaction_Id = l.Transaction_Id;
                                                        continue;
                                                    }
                                                    _header_ = NormalizeDirectory(action1.Folder);
                                                    header_file = _header_ + original_filename + ".jhdr";
                                                    if (File.Exists(header_file))
                                                    {
                                                        File.Delete(header_file);
                                                    }
                                                    File.WriteAllText(header_file, _order_);

                                                    l = new Log(rule.Id);
                                                    l.From = file.Filename;
                                                    l.Transaction_Id = transaction_Id;
                                                    l.To = header_file;
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Created Kornit Header File for") + ": " + l.From;
                                                    l = Log.Add(l);
                                                    transaction_Id = l.Transaction_Id;

                                                    Pause();
                                                    break;
                                                case 4:
                                                    // Without an action file from a type 7 condition,
                                                    // the file is skipped for this action after logging.
                                                    if (actionFile == "")
                                                    {
                                                        transaction_Id = Log.Add(new Log(rule.Id) { Transaction_Id = transaction_Id, To = "", From = ActionPath, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to find matching action header file") + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)based on rule conditions") }).Transaction_Id;
                                                        continue;
                                                    }
                                                    string filename_only = original_filename + ".jhdr";
                                                    _header_ = NormalizeDirectory(action1.Folder);
                                                    header_file = _header_ + original_filename + ".jhdr";
                                                    transaction_Id = CopyActionFile(rule.Id, transaction_Id, actionFile, _header_ + filename_only);
                                                    Pause();
                                                    break;
                                                case 5:
                                                    //Brarenix Organizer
                                                    filename_parts = HeaderFileGenerator.ParseBrarenixFilename(original_filename);
                                                    _order_ = "";
                                                    try
                                                    {
                                                        // Only the "header" entry of the generated values is
                                                        // written; a failure skips the file for this action,
                                                        // as with type 3.
                                                        _order_ = HeaderFileGenerator.GenerateBrarenixHeaderFile(filename_parts)["header"];
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        l = new Log(rule.Id);
                                                        l.From = file.Filename;
                                                        l.Transaction_Id = transaction_Id;
                                                        l.To = "";
                                                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to create AJS Header file for") + ": " + l.From + " . " + e.Message;
                                                        l = Log.Add(l);
                                                        transaction_Id = l.Transaction_Id;
                                                        continue;
                                                    }
                                                    _header_ = NormalizeDirectory(action1.Folder);
                                                    header_file = _header_ + original_filename + ".jhdr";
                                                    if (File.Exists(header_file))
                                                    {
                                                        File.Delete(header_file);
                                                    }
                                                    File.WriteAllText(header_file, _order_);

                                                    l = new Log(rule.Id);
                                                    l.From = file.Filename;
                                                    l.Transaction_Id = transaction_Id;
                                                    l.To = header_file;
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Created AJS Header File for") + ": " + l.From;
                                                    l = Log.Add(l);
                                                    transaction_Id = l.Transaction_Id;

                                                    Pause();
                                                    break;
                                            }
                                        }

                                        // create header file and return processed directory to normal value
                                        l.From = file.Filename;
                                        original_filename = Path.GetFileNameWithoutExtension(file.Filename);
                                        if (file.RenameToFilename != "")
                                        {
                                            original_filename = Path.GetFileNameWithoutExtension(file.RenameToFilename);
                                        }

                                        //we are going to copy/move file here
                                        // split here 
                                        if (file.IsPDFSplit)
                                        {
                                            try
                                            {
                                                // The splitter writes the list of files it produced
                                                // to a uniquely named XML file in the temp folder,
                                                // which GetPDFSplitFiles reads back before it is
                                                // deleted.
                                                string tmp_result_file = mainWin.localPathTempPath + "tmpPDF-" + ProcessedFile.RandomString(10, false) + ".xml";
                                                Process cmd = new Process();
                                                ProcessStartInfo cmd_start = new ProcessStartInfo();
                                                cmd_start.WindowStyle = ProcessWindowStyle.Hidden;
                                                cmd_start.FileName = ownPDFLocation;
                                                // The delay passed to the splitter is capped at 60
                                                // seconds: with a delay of 90 it receives 60.
                                                int file_copy_delay_seconds_tmp = file_copy_delay_seconds;
                                                if (file_copy_delay_seconds > 60)
                                                {
                                                    file_copy_delay_seconds_tmp = 60;
                                                }
                                                string pdf_filename = file.Filename;
                                                // A remote PDF is split from its local copy.
                                                if (temp_remote_file == true)
                                                {
                                                    pdf_filename = checksumData.Filename;
                                                }
                                                // destination_folder already ends in a backslash,
                                                // and one more is added before the closing quote.
                                                // Under the usual Windows argument rules, an even
                                                // run of backslashes before a quote halves and the
                                                // quote still closes the argument, while a single
                                                // one would escape the quote. For example C:\out\ is
                                                // written as "C:\out\\" and arrives as C:\out\.
                                                cmd_start.Arguments = "split_pdf " + file.pdfPageCount + " \"" + pdf_filename + "\" \"" + tmp_result_file + "\" \"" + destination_folder + "\\\" " + file_copy_delay_seconds_tmp;
                                                cmd.StartInfo = cmd_start;
                                                cmd.Start();
                                                // Blocks until the splitter exits; no timeout is
                                                // set.
                                                cmd.WaitForExit();

                                                List<string> files_split = GetPDFSplitFiles(tmp_result_file);
                                                ProcessedFile _processedFile_ = new ProcessedFile(rule.Id, l.From, temp_remote_file, checksumData.Hash, checksumData.FileModified);
                                                // One log entry is written per produced file,
                                                // pointing at its place in the destination.
                                                foreach (string _file_ in files_split)
                                                {
                                                    string filename_split = Path.GetFileName(_file_);

                                                    l = new Log(rule.Id);
                                                    l.From = file.Filename;
                                                    l.Transaction_Id = transaction_Id;
                                                    l.To = destination_folder + filename_split;
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Create PDF file(split)");
                                                    l = Log.Add(l);
                                                    transaction_Id = l.Transaction_Id;
                                                }
                                                // A move (type 1) of a local PDF queues the original
                                                // for deletion once every action has finished.
                                                if (action.Type.Id == 1 && temp_remote_file == false)
                                                {
                                                    skip_delete_files.Add(l.From);
                                                }
                                                // The processed-file record points at the last log
                                                // entry written for this file.
                                                _processedFile_.Log_Id = l.Id;
                                                processedFiles_.Add(_processedFile_);
                                                File.Delete(tmp_result_file);
                                            }
                                            catch (Exception e)
                                            {
                                                // A failure to start the splitter or to read its
                                                // output is logged on the shared entry, and the file
                                                // is not recorded as processed.
                                                l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)PDF file") + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message; ;
                                                l = Log.Add(l);
                                                transaction_Id = l.Transaction_Id;
                                            }
                                        }
                                        else
                                        {
                                            // The target keeps the rename name chosen in the
                                            // pre-pass, or else the file's own name.
                                            if (file.RenameToFilename != "")
                                            {
                                                l.To = destination_folder + Path.GetFileName(file.RenameToFilename);
                                            }
                                            else
                                            {
                                                l.To = destination_folder + filename;
                                            }
                                            bool file_already_exists = File.Exists(l.To);
                                            // Overwrite, or any file given a rename target,
                                            // replaces whatever is at the target. In this branch
                                            // every action type other than 2 counts as a move for
                                            // a local file: it is logged as moved and queued for
                                            // deletion.
                                            if (action.FileExistsAction == "overwrite" || file.RenameToFilename != "")
                                            {
                                                ProcessedFile _processedFile_ = new ProcessedFile(rule.Id, l.From, temp_remote_file, checksumData.Hash, checksumData.FileModified);
                                                if (file_already_exists)
                                                {
                                                    File.Delete(l.To);
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File replaced");
                                                }
                                                else
                                                {
                                                    if (action.Type.Id != 2 && temp_remote_file != true)
                                                    {
                                                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File moved");
                                                    }
                                                    else
                                                    {
                                                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File copied");
                                                    }
                                                }
                                                // Remote files are copied from the local copy made
                                                // during the processed-file check.
                                                if (temp_remote_file)
                                                {
                                                    File.Copy(checksumData.Filename, l.To);
                                                }
                                                else
                                                {
                                                    File.Copy(l.From, l.To);
                                                }
                                                if (action.Type.Id != 2 && temp_remote_file != true)
                                                {
                                                    skip_delete_files.Add(l.From);
                                                }
                                                l = Log.Add(l);
                                                transaction_Id = l.Transaction_Id;
                                                _processedFile_.Log_Id = l.Id;
                                                processedFiles_.Add(_processedFile_);
                                            }
                                            else if (!file_already_exists)
                                            {
                                                // Free target: the file is copied, and for a local
                                                // move (type 1) the source is queued for deletion.
                                                ProcessedFile _processedFile_ = new ProcessedFile(rule.Id, l.From, temp_remote_file, checksumData.Hash, checksumData.FileModified);
                                                if (temp_remote_file)
                                                {
                                                    File.Copy(checksumData.Filename, l.To);
                                                }
                                                else
                                                {
                                                    File.Copy(l.From, l.To);
                                                }
                                                if (action.Type.Id == 1 && temp_remote_file != true)
                                                {
                                                    skip_delete_files.Add(l.From);
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File moved");
                                                }
                                                else
                                                {
                                                    l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File copied");
                                                }
                                                l = Log.Add(l);
                                                transaction_Id = l.Transaction_Id;
                                                _processedFile_.Log_Id = l.Id;
                                                processedFiles_.Add(_processedFile_);
                                            }
                                            else
                                            {
                                                // The target exists and overwrite is not set. skip
                                                // records the file as processed without copying, so
                                                // automated runs will not pick it up again. rename
                                                // picks a free " - Copy" name as in the pre-pass and
                                                // copies there. Any other value does nothing and
                                                // logs nothing.
                                                switch (action.FileExistsAction)
                                                { // start switch for rule check type	
                                                    case "skip":
                                                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File skipped");
                                                        ProcessedFile _skippedFile_ = new ProcessedFile(rule.Id, l.From, temp_remote_file, checksumData.Hash, checksumData.FileModified);
                                                        l = Log.Add(l);
                                                        transaction_Id = l.Transaction_Id;
                                                        _skippedFile_.Log_Id = l.Id;
                                                        processedFiles_.Add(_skippedFile_);
                                                        break;
                                                    case "rename":
                                                        FileInfo f = new FileInfo(l.To);
                                                        StringBuilder new_filename = new StringBuilder(f.DirectoryName + "\\");
                                                        string[] parts = f.Name.Split('.');
                                                        for (int i = 0; i < parts.Length; i += 2)
                                                        {
                                                            if (i > 0)
                                                            {
                                                                new_filename.Append(".");
                                                            }
                                                            new_filename.Append(parts[i]);
                                                        }
                                                        new_filename.Append(" - Copy");
                                                        int number = 1;
                                                        string tmp_new_filename = new_filename.ToString() + f.Extension;
                                                        while (true)
                                                        {
                                                            if (!File.Exists(tmp_new_filename)) break;
                                                            tmp_new_filename = new_filename.ToString() + number + f.Extension;
                                                            number++;
                                                        }
                                                        l.To = tmp_new_filename;
                                                        ProcessedFile _processedFile_ = new ProcessedFile(rule.Id, l.From, temp_remote_file, checksumData.Hash, checksumData.FileModified);

                                                        if (temp_remote_file)
                                                        {
                                                            File.Copy(checksumData.Filename, l.To);
                                                        }
                                                        else
                                                        {
                                                            File.Copy(l.From, l.To);
                                                        }
                                                        if (action.Type.Id == 1 && temp_remote_file != true)
                                                        {
                                                            skip_delete_files.Add(l.From);
                                                            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File moved");
                                                        }
                                                        else
                                                        {
                                                            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)File copied");
                                                        }
                                                        l = Log.Add(l);
                                                        transaction_Id = l.Transaction_Id;

                                                        _processedFile_.Log_Id = l.Id;
                                                        processedFiles_.Add(_processedFile_);
                                                        break;
                                                }
                                            }
                                        }
                                        checksumData.Cleanup();
                                        // The delay follows each handled step except the final
                                        // one.
                                        if (progress_count + 1 < with_job_header_progress_count)
                                        {
                                            Pause();
                                        }
                                        progress_count++;
                                    }
                                    catch (Exception e)
                                    {
                                        // An error while handling one file is logged as a failed
                                        // move or copy, depending on the action type, and the loop
                                        // goes on with the next file. Other action types log
                                        // nothing here.
                                        checksumData.Cleanup();
                                        switch (action.Type.Id)
                                        {
                                            case 1:
                                                l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to move file:") + " " + l.From + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)To") + ": " + l.To + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message;
                                                l = Log.Add(l);
                                                transaction_Id = l.Transaction_Id;
                                                break;
                                            case 2:
                                                l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Failed to copy file:") + " " + l.From + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)To") + ": " + l.To + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message;
                                                l = Log.Add(l);
                                                transaction_Id = l.Transaction_Id;
                                                break;
                                        }
                                    }
                                }
                            }//end of for each files
                        }
                    }

                    // Processed-file records are stored only now, after every action has run.
                    foreach (ProcessedFile file in processedFiles_)
                    {
                        ProcessedFile.Add(file);
                    }

                    // A file moved by several actions is deleted only once.
                    HashSet<string> skip_delete_files_distinct = new HashSet<string>(skip_delete_files);
                    foreach (string skip_delete_file in skip_delete_files_distinct)
                    {
                        try
                        {
                            bool hadZip = false;
                            // A file taken from an archive opened in this run is removed through
                            // its handler instead of being deleted from disk.
                            foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
                            {
                                if (zipFileHandler.ContainsFile(skip_delete_file))
                                {
                                    zipFileHandler.RemoveFile(skip_delete_file);
                                    hadZip = true;
                                }
                            }
                            if (hadZip == false)
                            {
                                File.Delete(skip_delete_file);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failed deletion is logged, and the copy already made stays in
                            // place.
                            Log l = new Log(rule.Id);
                            l.Transaction_Id = transaction_Id;
                            l.From = skip_delete_file;
                            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Unable to delete file.") + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message;
                            l = Log.Add(l);
                            transaction_Id = l.Transaction_Id;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Any other error ends the run's file handling with one log entry; the finishing
                // steps below still run.
                transaction_Id = Log.Add(new Log(rule.Id) { Transaction_Id = transaction_Id, Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Error") + ": " + e.Message }).Transaction_Id;
            }
            // A summary line is logged after barcode runs, and after automated runs when the
            // display type is "result"; a one-second sleep comes first.
            if (files_found > 0)
            {
                if ((barcode != null && barcode != "") || barcode_result_display_type == "result")
                {
                    System.Threading.Thread.Sleep(1000);
                    Log l = new Log(rule.Id);
                    l.Transaction_Id = transaction_Id;
                    if (barcode != null && barcode != "")
                    {
                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Processed:") + rule.Name + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Barcode") + ": " + barcode + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Number of files found:") + " " + files_found;
                    }
                    else
                    {
                        l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Processed:") + rule.Name + ". " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Number of files found:") + " " + files_found;
                    }
                    l = Log.Add(l);
                    transaction_Id = l.Transaction_Id;
                }
            }
            // On the normal path the zip handlers are finished, Rule.Processed marks the rule, and
            // the mutex is released.
            foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
            {
                zipFileHandler.Finish();
            }
            Rule.Processed(rule.Id);
            mutexProcess.ReleaseMutex();
            return transaction_Id;
        }
        // Cleanup dir path var
        public string NormalizeDirectory(string folder_in)
        {
            // Adds a backslash unless the path already ends in either slash, creates the folder if
            // it is missing, and returns the path. For example C:\hdr gives C:\hdr\, while C:/hdr/
            // is returned unchanged.
            string folder = folder_in;
            if (!folder.EndsWith("/") && !folder.EndsWith("\\"))
            {
                folder += "\\";
            }
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }
        // Pause between rule processes and folder processes
        public void Pause()
        {
            // Blocks the calling thread for the configured seconds. 0 gives no delay, and a
            // negative value makes Thread.Sleep throw.
            System.Threading.Thread.Sleep(file_copy_delay_seconds * 1000);
        }
        /// <summary>
        /// Copies an action header file to a target path, deleting any existing target first, and
        /// logs the copy under the given transaction. The log entry is added only after the copy
        /// succeeds, so a failed copy throws to the caller without leaving an entry. Returns the
        /// transaction id from that entry.
        /// </summary>
        public static int CopyActionFile(int rule_id, int transaction_id, string fromFile, string toFile)
        {
            Log l = new Log(rule_id);
            l.From = fromFile;
            l.Transaction_Id = transaction_id;
            l.To = toFile;
            l.Note = Brarenix.Localize.LocalizationManager.Localize("(*v*)Copied Action File") + ": " + l.From;
            if (File.Exists(toFile))
            {
                File.Delete(toFile);
            }
            File.Copy(fromFile, toFile);
            l = Log.Add(l);
            return l.Transaction_Id;
        }
        // Cleanup function for deleting old records
        public static void Cleanup(int months)
        {
            // Deletes processed-file and log records older than the given number of months,
            // passing the cutoff as a yyyyMMdd string. AddMonths keeps the day of the month, or
            // clamps it to the last day of a shorter month; a value of 0 gives today's date.
            DateTime date_ = DateTime.Now.AddMonths(-months);
            string date = date_.ToString("yyyyMMdd");
            ProcessedFile.DeleteEntriesOlderThan(date);
            Log.DeleteEntriesOlderThan(date);
        }
        // Get the pdf split info
        public static List<string> GetPDFSplitFiles(string path_xml)
        {
            // Reads the splitter's XML result and returns the text of every File element in
            // document order. A missing file gives an empty list, and a parse error returns
            // whatever was read before it.
            List<string> files = new List<string>();
            if (!File.Exists(path_xml))
            {
                return files;
            }
            try
            {
                XmlTextReader xmlReader = new XmlTextReader(path_xml);
                // With the resolver off, no external entities or DTDs referenced by the file are
                // fetched.
                xmlReader.XmlResolver = null;
                // The first node is read and ignored before the loop starts.
                xmlReader.Read();
                string last_Element = "";
                while (xmlReader.Read())
                {
                    XmlNodeType nType = xmlReader.NodeType;

                    if (nType == XmlNodeType.Element)
                    {
                        last_Element = xmlReader.Name.ToString();
                    }

                    // last_Element keeps the name of the latest opened element, so text is taken
                    // only while the newest element seen is File.
                    if (nType == XmlNodeType.Text && last_Element == "File")
                    {
                        files.Add(xmlReader.Value.ToString());
                    }
                }

                xmlReader.Close();
                xmlReader.Dispose();
            }
            catch (Exception e)
            {

            }
            return files;
        }

        /// <summary>
        /// Tests one path against a condition and returns a ShufflerFile for it on a match; callers
        /// treat a null Filename as no match. Name, barcode and header conditions (1, 5, 7) compare
        /// the lowercased name without extension with the condition passed in, using part (1),
        /// whole (2), starts with (3), ends with (4) or not part (5). Extension conditions compare
        /// for equality, PDF conditions test for .pdf, date conditions (3, 4) accept any path, and
        /// other type ids return the empty result.
        /// </summary>
        private ShufflerFile FilenameSearch(RuleCondition ruleCondition, string filename, string condition, bool isZip)
        {
            ShufflerFile _file_= new ShufflerFile();
            switch (ruleCondition.Type.Id)
            {
                case 1: //file
                case 5: // barcode
                case 7: //header
                    string file = Path.GetFileNameWithoutExtension(filename).ToLower();
                    switch (ruleCondition.ConditionType.Id)
                    {
                        case 1:  //part
                            if (file.Contains(condition.ToLower()))
                            {
                                _file_ = new ShufflerFile(filename, "", "", "", isZip);
                            }
                            break;
                        case 2: // whole
                            if (file == condition.ToLower() || file.ToLower() == condition.ToLower())
                            {
                                _file_ = new ShufflerFile(filename, "", "", "", isZip);
                            }
                            break;
                        case 3: // start with
                            if (file.IndexOf(condition.ToLower()) == 0)
                            {
                                _file_ = new ShufflerFile(filename, "", "", "", isZip);
                            }
                            break;
                        case 4: // end with
                            if (file.EndsWith(condition.ToLower()))
                            {
                                _file_ = new ShufflerFile(filename, "", "", "", isZip);
                            }
                            break;
                        case 5: //no part
                            if (!file.Contains(condition.ToLower()))
                            {
                                _file_ = new ShufflerFile(filename, "", "", "", isZip);
                            }
                            break;
                    }
                    break;
                case 2: // extension
                    // Trim('.') strips every leading and trailing dot from the condition, so both
                    // ..pdf. and pdf match a.PDF.
                    string extension = Path.GetExtension(filename).ToLower();
                    if (extension.StartsWith("."))
                    {
                        extension = extension.Substring(1, extension.Length - 1);
                    }

                    // The extension and the condition are lowercased and stripped of their dots
                    // before the comparison.
                    if (condition.ToLower().Trim('.') == extension)
                    {
                        _file_ = new ShufflerFile(filename, "", "", "", false);
                    }
                    break;
                case 6: // pdf
                    if (Path.GetExtension(filename).ToLower() == ".pdf")
                    {
                        _file_ = new ShufflerFile(filename, "", "", "", isZip);
                    }
                    break;
                case 3:
                case 4:
                    _file_ = new ShufflerFile(filename, "", "", "", false);
                    break;
            }
            return _file_;
        }

        /// <summary>
        /// Searches the entries of one zip archive with FilenameSearch and returns the matches;
        /// when setActionFile is true, it also returns the last matching entry as actionFile. An
        /// archive already opened in this run is searched through its existing handler. Otherwise a
        /// handler is built over a new, randomly named folder in the temp path and added to
        /// zipFileHandlers, where it is reused and later finished. A null condition falls back to
        /// the condition's own text, and in the branch that opens the archive, pdfPageCount above 0
        /// flags matches for splitting.
        /// </summary>
        private ShufflerFileForProcessing searchZipFileContents(string filename, RuleCondition ruleCondition, bool setActionFile, int pdfPageCount = 0, string condition = null)
        {
            bool existsInMemory = false;
            ShufflerFileForProcessing result = new ShufflerFileForProcessing();
            // Every handler that claims the archive is searched, and existsInMemory stops a second
            // handler from being built for it.
            foreach (ZipFileHandler zipFileHandler in zipFileHandlers)
            {
                if (zipFileHandler.Exists(filename))
                {
                    existsInMemory = true;
                    foreach (string zipped_file in zipFileHandler.files)
                    {
                        ShufflerFile _file_ = FilenameSearch(ruleCondition, zipped_file, condition ?? ruleCondition.Text, true);
                        if (_file_.Filename != null)
                        {
                            result.fileList.Add(_file_);
                            if (setActionFile)
                            {
                                result.actionFile = zipped_file;
                            }
                        }
                    }
                }
            }
            if (!existsInMemory)
            {
                // The random suffix keeps archives opened in the same run from sharing a folder.
                string unzipDir = mainWin.localPathTempPath + "ajs-" + ProcessedFile.RandomString(10, false) + "\\";
                if (!Directory.Exists(unzipDir))
                {
                    Directory.CreateDirectory(unzipDir);
                }
                ZipFileHandler zipFileHandler = new ZipFileHandler(filename, unzipDir);
                zipFileHandlers.Add(zipFileHandler);


                foreach (string zipped_file in zipFileHandler.files)
                {
                    ShufflerFile _file_ = FilenameSearch(ruleCondition, zipped_file, condition ?? ruleCondition.Text, true);
                    if (_file_.Filename != null)
                    {
                        if (pdfPageCount > 0)
                        {
                            _file_.pdfPageCount = pdfPageCount;
                            _file_.IsPDFSplit = true;
                        }
                        result.fileList.Add(_file_);
                        if (setActionFile)
                        {
                            result.actionFile = zipped_file;
                        }
                    }
                }
            }
            return result;
        }
    }
}
