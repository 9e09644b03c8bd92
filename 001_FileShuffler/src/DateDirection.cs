/*
 * Provides the two directions for a date test, Id 1 and Id 2, with localized names built in code.
 */
using System.Collections.Generic;

namespace FileShuffler
{
    public class DateDirection
    {
        public DateDirection()
        {
            this.Id = 0;
        }
        public DateDirection(bool Initialized)
        {
            var list = GetAll_();
            // The init constructor takes the first entry, so it defaults to Id 1.
            this.Id = list[0].Id;
        }
        public static List<DateDirection> GetAll()
        {
            DateDirection option = new DateDirection();
            return option.GetAll_();
        }

        protected List<DateDirection> GetAll_()
        {
            List<DateDirection> dates = new List<DateDirection>();
            DateDirection ft = new DateDirection();
            ft.Id = 1;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Older than"); 
            dates.Add(ft);
            ft = new DateDirection();
            ft.Id = 2;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Newer than");
            dates.Add(ft);
            return dates;
        }
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
