/*
 * Builds the fixed list of file copy order choices, each with an id, a localized label and a
 * stored value. GetAll reaches the protected GetAll_ through a throwaway instance and gets a fresh
 * list on each call, with the latest-modified entry first.
 */
using System.Collections.Generic;
using Brarenix.Localize;
namespace FileShuffler
{
    public class FileCopyOrderType
    {
        public FileCopyOrderType() { }
        public string id { get; set; }
        public string name { get; set; }
        public string value { get; set; }

        public static List<FileCopyOrderType> GetAll()
        {
            FileCopyOrderType result = new FileCopyOrderType();
            return result.GetAll_();
        }

        protected List<FileCopyOrderType> GetAll_()
        {
            List<FileCopyOrderType> list = new List<FileCopyOrderType>();
            FileCopyOrderType result = new FileCopyOrderType();
            result.id = "all";
            // The value, not the id, is the text that matches ApplicationProperties.CopyOrder,
            // whose default "modified_date" corresponds to this first entry.
            result.value = "modified_date";
            result.name = LocalizationManager.Localize("(*v*)Latest Modified Date First");
            list.Add(result);
            result = new FileCopyOrderType();
            result.id = "none";
            result.value = "created_date";
            result.name = LocalizationManager.Localize("(*v*)Oldest First(Create Date)");
            list.Add(result);            
            return list;
        }
    }
}
