using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.IO;

namespace FileShuffler
{
    /// <summary>
    /// Extracts the whole archive on construction. Finish rebuilds the archive if any file was
    /// removed and every entry was extracted, then deletes the extraction folder.
    /// </summary>
    public class ZipFileHandler
    {
        private bool isModified = false;
        private bool hasSkippedEntry = false;
        private string source = "";
        private string unzipFolder = "";

        public List<string> files = new List<string>();

        public ZipFileHandler(string zipFile, string to)
        {
            source = zipFile;
            unzipFolder = to;
            string splitChar = "/";

            using (ZipArchive archieve = ZipFile.OpenRead(source))
            {
                foreach (ZipArchiveEntry zip in archieve.Entries)
                {
                    // Switches to backslash once an entry holds a backslash but no slash. That
                    // choice then applies to every later entry.
                    if (!zip.FullName.Contains(splitChar) && zip.FullName.Contains("\\"))
                    {
                        splitChar = "\\";
                    }

                    // A ".." segment under either separator rejects the archive. Entries read
                    // before it are already extracted.
                    if (!StaysInFolder(zip.FullName))
                    {
                        throw new InvalidDataException("Zip entry points outside of the extraction folder: " + zip.FullName);
                    }

                    //extract file into to the target folder and update the filepath so the user knows where it extracted to
                    string filePath = unzipFolder;

                    //if the zip file is stored in folders, create those folders in the unzip folder location
                    if (zip.FullName.IndexOf(splitChar) > -1)
                    {
                        bool hasFile = false;
                        string onlyFile = "";

                        string[] folders = zip.FullName.Split(splitChar[0]);
                        if(!zip.FullName.EndsWith(splitChar))
                        {
                            //was a file being zipped up
                            hasFile = true;
                            // The last segment is the file name, not a folder. A folder segment
                            // with the same name is skipped too, so "a/x/x" lands in "a\".
                            onlyFile = Path.GetFileName(zip.FullName); //so we know what the last folder is suppose to be (its a file instead)
                        }
                        foreach(string folder in folders)
                        {
                            if(folder != "")
                            {
                                if(!hasFile || folder != onlyFile)
                                {
                                    if (!filePath.EndsWith("\\")) { filePath += "\\"; }

                                    filePath += folder + "\\";

                                    if (!Directory.Exists(filePath))
                                    {
                                        Directory.CreateDirectory(filePath);
                                    }
                                }
                            }
                        }
                    }

                    //extract the file into the location of the unzip folder
                    string file = Path.GetFileName(zip.FullName);
                    // An existing file is neither overwritten nor recorded, and the archive is then
                    // not rebuilt, so the entry stays in it. Directory entries have an empty name
                    // and are skipped.
                    if(!File.Exists(Path.Combine(filePath, file)) && file != "")
                    { 
                        zip.ExtractToFile(Path.Combine(filePath, file), true);
                        files.Add(Path.Combine(filePath, file));
                    }
                    else if (file != "")
                    {
                        hasSkippedEntry = true;
                    }
                }
            }
        }

        private static bool StaysInFolder(string entryName)
        {
            foreach (string part in entryName.Split('/', '\\'))
            {
                if (part.Trim() == "..")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only paths recorded at extraction count. A hit deletes the extracted copy and marks the
        /// archive for rebuild.
        /// </summary>
        public bool RemoveFile(string file)
        {
            if (files.Remove(file))
            {
                isModified = true;
                File.Delete(file);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Exact, case-sensitive match against the archive path.
        /// </summary>
        public bool Exists(string zipFile)
        {
            if (this.source == zipFile)
            {
                return true;
            }
            return false;
        }
        public bool ContainsFile(string filename)
        {
            foreach(string file in files)
            {
                if(file == filename)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// The rebuilt archive holds exactly the paths still in files. The new archive is written
        /// to a temporary file before the old one is replaced.
        /// </summary>
        public bool Finish()
        {
            if (isModified && !hasSkippedEntry)
            {
                //overwrite the zip file
                string tempZip = Path.GetTempFileName();
                File.Delete(tempZip);

                using (ZipArchive archieve = ZipFile.Open(tempZip, ZipArchiveMode.Create))
                {
                    foreach (string file in files)
                    {
                        //write the file to a location in the zip (take unzip root folder off)
                        int index = file.IndexOf(unzipFolder);

                        string outputFile = (index < 0) ? file : file.Remove(index, unzipFolder.Length);
                        Console.Write(outputFile);
                        archieve.CreateEntryFromFile(file, outputFile);
                    }
                }

                File.Delete(source);
                File.Move(tempZip, source);
            }

            //delete all the old temp and final files
            if (Directory.Exists(unzipFolder))
            {
                DirectoryInfo di = new DirectoryInfo(unzipFolder);
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    dir.Delete(true);
                }
                Directory.Delete(unzipFolder);
            }

            return true;
        }
    }
}
