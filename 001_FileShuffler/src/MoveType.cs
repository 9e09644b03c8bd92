/*
 * Describes what an action does with a matched file. The list holds built-in entries for moving
 * and copying, three built-in header entries, and one header entry for each .jhdr file found in a
 * given folder. Header entries are flagged through IsHeaderType in that list, and IsHeaderFile
 * recognizes them by Id alone.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FileShuffler
{
    public class MoveType
    {
        public MoveType()
        {
            this.Id = -1;
            this.Name = "";
            this.IsHeaderType = false;
        }
        /// <summary>
        /// Scans path as GetAll does and copies the first entry, Id 1. IsHeaderType is set to
        /// false.
        /// </summary>
        public MoveType(bool init, string path)
        {
            var list = GetAll_(path);
            this.Id = list[0].Id;
            this.Name = list[0].Name;
            this.IsHeaderType = false;
        }
        public static List<MoveType> GetAll(string path)
        {
            MoveType option = new MoveType();
            return option.GetAll_(path);
        }
        protected List<MoveType> GetAll_(string path)
        {
            List<MoveType> moveTypes = new List<MoveType>();
            MoveType mt = new MoveType();
            mt.Id = 1;
            mt.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Move File");
            moveTypes.Add(mt);
            mt = new MoveType();
            mt.Id = 2;
            mt.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Copy File");
            moveTypes.Add(mt);
            mt = new MoveType();
            mt.Id = 5;
            mt.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)AJS Action");
            mt.IsHeaderType = true;
            moveTypes.Add(mt);
            mt = new MoveType();
            mt.Id = 3;
            mt.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Kornit Header");
            mt.IsHeaderType = true;
            moveTypes.Add(mt);
            mt = new MoveType();
            mt.Id = 4;
            mt.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Copy Action");
            mt.IsHeaderType = true;
            moveTypes.Add(mt);
            // Directory.GetFiles throws if path does not exist. Each .jhdr file becomes an entry
            // with Id 0 and its file name without extension as Name, e.g. X.jhdr gives Name X. All
            // file-based entries therefore share Id 0 and differ only by Name.
            string[] files = Directory.GetFiles(path, "*.jhdr");
            foreach (string s in files)
            {
                MoveType mt2 = new MoveType();
                mt2.Id = 0;
                mt2.Name = Path.GetFileNameWithoutExtension(s);
                mt2.IsHeaderType = true;
                moveTypes.Add(mt2);
            }

            return moveTypes;
        }
        /// <summary>
        /// Decides by Id alone: 0 (file-based) and 3, 4 and 5 are header types, while -1 (unset),
        /// 1, 2 and any other value are not.
        /// </summary>
        public bool IsHeaderFile()
        {
            switch (this.Id)
            {
                case -1:
                    return false;
                case 0:
                    return true;
                case 3:
                    return true;
                case 4:
                    return true;
                case 5:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Lets callers test a stored moveTypeID without building a list or scanning a folder.
        /// </summary>
        public static bool IsHeaderFile(int id)
        {
            MoveType mt = new MoveType();
            mt.Id = id;
            return mt.IsHeaderFile();
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsHeaderType { get; set; }
    }
}
