/*
 * Carries a file's hash, name, timestamps, processing flag and message, and can delete the file it
 * names.
 */
using System;
using System.IO;

namespace FileShuffler
{
    /// <summary>
    /// Holds the checksum details of a file
    /// </summary>
    public class Checksum
    {
        public Checksum()
        {
            this.Hash = "";
            this.Filename = "";            
            this.IsProcessed = false;
            this.Message = "";
        }
        public string Hash { get; set; }
        public string Filename { get; set; }        
        public bool IsProcessed { get; set; }
        public DateTime FileCreated { get; set; }
        public DateTime FileModified { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Returns true when the file was deleted or there was nothing to delete (an empty name or
        /// no file at that path). Returns false when File.Delete throws, for example when the file
        /// is in use or access is denied.
        /// </summary>
        public bool Cleanup()
        {
            try
            {
                if (this.Filename != "" && System.IO.File.Exists(this.Filename))
                {
                    System.IO.File.Delete(this.Filename);
                }                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
