/*
 * Describes one file the program handles: its path or URL, login details for remote access, and
 * per-file flags for PDF splitting, zip origin and job order. The two main constructors work out
 * IsRemote from the name's prefix. Equality, as used by Merge and Intersect, compares only
 * Filename, Username and Password. ShufflerFileForProcessing groups a list of these files with an
 * action file name.
 */
using System;
using System.Collections.Generic;

namespace FileShuffler
{
    public class ShufflerFile
    {
        public string Filename { get; set; }
        public string RenameToFilename { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string SshHostKeyFingerprint { get; set; }
        public string PrivateKeyFile { get; set; }
        public Boolean IsRemote { get; set; }
        public bool IsPDFSplit { get; set; }
        public List<string> pdfSpltFiles { get; set; }
        public int pdfPageCount { get; set; }
        public bool isZipFile { get; set; }
        public bool hasJobOrder { get; set; }
        public int jobOrder { get; set; }

        /// <summary>
        /// Only Filename is set; the other strings and pdfSpltFiles stay null.
        /// </summary>
        public ShufflerFile()
        {
            Filename = null;
        }
        public ShufflerFile(string filename, string user, string pass, string private_key_file, bool isZip = false)
        {
            this.Filename = filename;
            this.RenameToFilename = "";
            this.Username = user;
            this.Password = pass;
            if (Filename.ToLower().StartsWith("ftp") || Filename.ToLower().StartsWith("sftp") || Filename.ToLower().StartsWith("http") || Filename.ToLower().StartsWith("https"))
            {
                this.IsRemote = true;
            }
            else
            {
                this.IsRemote = false;
            }
            this.pdfSpltFiles = new List<string>();
            this.IsPDFSplit = false;
            this.pdfPageCount = 0;
            this.SshHostKeyFingerprint = "";
            this.PrivateKeyFile = private_key_file;
            // new DateTime() is DateTime.MinValue, meaning no modification date is known.
            this.ModifiedDate = new DateTime();
            this.isZipFile = isZip;
            this.hasJobOrder = false;
            this.jobOrder = 0;
        }
        /// <summary>
        /// Unlike the other constructor, this one takes the host key fingerprint and modified date,
        /// and isZipFile is always false.
        /// </summary>
        public ShufflerFile(string filename, string user, string pass, string sshHostKeyFingerprint, string private_key_file, DateTime modDate)
        {
            this.Filename = filename;
            this.RenameToFilename = "";
            this.Username = user;
            this.Password = pass;
            if (Filename.ToLower().StartsWith("ftp") || Filename.ToLower().StartsWith("sftp") || Filename.ToLower().StartsWith("http") || Filename.ToLower().StartsWith("https"))
            {
                this.IsRemote = true;
            }
            else
            {
                this.IsRemote = false;
            }
            this.pdfSpltFiles = new List<string>();
            this.IsPDFSplit = false;
            this.pdfPageCount = 0;
            this.SshHostKeyFingerprint = sshHostKeyFingerprint;
            this.PrivateKeyFile = private_key_file;
            this.ModifiedDate = modDate;
            this.isZipFile = false;
            this.hasJobOrder = false;
            this.jobOrder = 0;
        }

        /// <summary>
        /// This is an overload taking ShufflerFile, not an override of object.Equals. sf must be
        /// non-null.
        /// </summary>
        public bool Equals(ShufflerFile sf)
        {
            if(Filename != sf.Filename)
            {
                return false;
            }
            else if (Username != sf.Username)
            {
                return false;
            }
            else if(Password != sf.Password)
            {
                return false;
            }


            return true;
        }
        /// <summary>
        /// If either list is empty, the other list is returned as it is. Otherwise shufflerFiles1
        /// itself is extended and returned. Example: [a,b] merged with [b,c] makes list1 [a,b,c].
        /// Because the growing list is searched, a file repeated in list2 is added only once.
        /// </summary>
        public static List<ShufflerFile> Merge(List<ShufflerFile> shufflerFiles1, List<ShufflerFile> shufflerFiles2)
        {
            if(shufflerFiles1.Count == 0)
            {
                return shufflerFiles2;
            }
            else if(shufflerFiles2.Count == 0)
            {
                return shufflerFiles1;
            }

            List<ShufflerFile> shufflerFiles = shufflerFiles1;
            foreach(ShufflerFile sf2 in shufflerFiles2)
            {
                bool found = false;
                foreach (ShufflerFile sf in shufflerFiles)
                {
                    if (sf.Equals(sf2))
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    shufflerFiles.Add(sf2);
                }
            }
            return shufflerFiles;
        }
        /// <summary>
        /// Keeps the items of list1 that equal some item of list2, in list1's order, and any
        /// duplicates in list1 are kept. Returns a new list.
        /// </summary>
        public static List<ShufflerFile> Intersect(List<ShufflerFile> shufflerFiles1, List<ShufflerFile> shufflerFiles2)
        {
            List<ShufflerFile> shufflerFiles = new List<ShufflerFile>();

            foreach (ShufflerFile sf2 in shufflerFiles1)
            {
                bool found = false;
                foreach (ShufflerFile sf in shufflerFiles2)
                {
                    if (sf.Equals(sf2))
                    {
                        found = true;
                    }
                }
                if (found)
                {
                    shufflerFiles.Add(sf2);
                }
            }

            return shufflerFiles;
        }

        /// <summary>
        /// Credentials and key file are empty strings, and IsRemote still comes from each path's
        /// prefix.
        /// </summary>
        public static List<ShufflerFile> ToRemoteFiles(string[] files)
        {
            List<ShufflerFile> shufflerFiles = new List<ShufflerFile>();
            for (int i = 0; i < files.Length; i++)
            {
                shufflerFiles.Add(new ShufflerFile(files[i], "", "", "", false));
            }
            return shufflerFiles;
        }
    }

    public class ShufflerFileForProcessing
    {
        public List<ShufflerFile> fileList { get; set; }
        public string actionFile { get; set; }

        /// <summary>
        /// Starts with an empty list and an empty action file name, never null.
        /// </summary>
        public ShufflerFileForProcessing()
        {
            fileList = new List<ShufflerFile>();
            actionFile = "";
        }
    }
}
