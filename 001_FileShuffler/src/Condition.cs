/*
 * Supplies the fixed list of text tests a rule condition can use, each a numeric Id with a
 * localized Name. The list is built in code, not read from the database.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace FileShuffler
{
    public class Condition 
    {
        public Condition()
        {
            this.Id = 0;
        }
        public Condition(bool init)
        {
            // The init constructor takes the first entry of the list, so it defaults to Id 1. The
            // list order is 1, 5, 2, 3, 4, not sorted by Id, so index and Id differ after the
            // first entry.
            var list = GetAll();
            this.Id = list[0].Id;
        }
        /// <summary>
        /// Creates a throwaway instance only to reach the protected builder.
        /// </summary>
        public static List<Condition> GetAll()
        {
            Condition option = new Condition();
            return option.GetAll_();
        }
        protected List<Condition> GetAll_()
        {
            List<Condition> conditions = new List<Condition>();
            Condition ft = new Condition();
            ft.Id = 1;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Contains");
            conditions.Add(ft);
            ft = new Condition();
            ft.Id = 5;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Doesn't contain");
            conditions.Add(ft);
            ft = new Condition();
            ft.Id = 2;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Is");
            conditions.Add(ft);
            ft = new Condition();
            ft.Id = 3;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Begins with");
            conditions.Add(ft);
            ft = new Condition();
            ft.Id = 4;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Ends with");
            conditions.Add(ft);
            return conditions;
        }


        public int Id { get; set; }
        public string Name { get; set; }
    }
}
