/*
 * Provides the time units a date test can use, with localized names built in code: ids 1 to 5 run
 * from minutes up to months, and Id 6 is named Date.
 */
using System.Collections.Generic;

namespace FileShuffler
{
    public class DateType
    {
        /// <summary>
        /// Id 0 matches no entry of the list and marks an unset unit.
        /// </summary>
        public DateType()
        {
            this.Id = 0;
        }
        /// <summary>
        /// The init constructor defaults to Id 3, the Days entry of the list below.
        /// </summary>
        public DateType(bool init)
        {
            var list = GetAll();
            this.Id = 3;
        }
        public static List<DateType> GetAll()
        {
            DateType option = new DateType();
            return option.GetAll_();
        }

        protected List<DateType> GetAll_()
        {
            List<DateType> dates = new List<DateType>();
            DateType ft = new DateType();
            ft.Id = 1;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)minutes");
            dates.Add(ft);
            ft = new DateType();
            ft.Id = 2;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)hours");
            dates.Add(ft);
            ft = new DateType();
            ft.Id = 3;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Days");
            dates.Add(ft);
            ft = new DateType();
            ft.Id = 4;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Weeks");
            dates.Add(ft);
            ft = new DateType();
            ft.Id = 5;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Months");
            dates.Add(ft);
            ft = new DateType();
            ft.Id = 6;
            ft.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Date");
            dates.Add(ft);
            return dates;
        }
        public int Id { get; set; }
        public string Name { get; set; }
        
    }
}
