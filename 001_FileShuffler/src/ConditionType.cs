/*
 * Lists the three ways a rule's conditions can combine, ids 1 to 3, with localized names, returned
 * sorted by name.
 */
using System.Collections.Generic;
using System.Linq;

namespace FileShuffler
{
    public class ConditionType
    {
        public static List<ConditionType> GetAll()
        {
            ConditionType option = new ConditionType();
            return option.GetAll_();
        }
        public ConditionType()
        {
        }

        public ConditionType(bool init)
        {
            var list = GetAll_();
            // Takes index 1 of the list sorted by name. Which Id becomes the default therefore
            // depends on how the localized names sort in the current language, not on the order
            // they are added below.
            this.Id = list[1].Id;
        }

        protected List<ConditionType> GetAll_()
        {
            List<ConditionType> conditionTypes = new List<ConditionType>();
            ConditionType ct = new ConditionType();
            ct.Id = 1;
            ct.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)All Files");
            conditionTypes.Add(ct);
            ct = new ConditionType();
            ct.Id = 2;
            ct.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)All of the following");
            conditionTypes.Add(ct);
            ct = new ConditionType();
            ct.Id = 3;
            ct.Name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Any of the following");
            conditionTypes.Add(ct);          
           return conditionTypes.OrderBy(o => o.Name).ToList();
        }
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
