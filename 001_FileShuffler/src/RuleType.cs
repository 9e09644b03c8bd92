/*
 * Supplies the fixed set of rule types, each an integer Id paired with a localized display name.
 * GetAll makes a throwaway instance to reach the protected GetAll_, which builds a new list on
 * every call. The bool constructor reads the same list to pick its default Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Brarenix.Localize;

namespace FileShuffler
{
    public class RuleType
    {
        #region Constructors
        /// <summary>
        /// Id 0 matches none of the listed rule types.
        /// </summary>
        public RuleType()
        {
            this.Id = 0;
        }

        /// <summary>
        /// The argument's value is ignored; Id always becomes that of the first entry of the list
        /// without PDF splitting, which is 1.
        /// </summary>
        public RuleType(bool Initialized)
        {
            List<RuleType> l = this.GetAll_(false);
            this.Id = l[0].Id;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Returns all Rule Types
        /// </summary>
        /// <param name="allowPDFSplitting">Include the PDF splitting rule type</param>
        /// <returns>List of Rule Types</returns>
        public static List<RuleType> GetAll(bool allowPDFSplitting)
        {
            RuleType value = new RuleType();
            return value.GetAll_(allowPDFSplitting);
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// Entries come in ascending Id order, but Ids are not list positions: without PDF
        /// splitting Id 6 is skipped, so the six entries end with Id 7 at index 5.
        /// </summary>
        protected List<RuleType> GetAll_(bool allowPDFSplitting)
        {
            List<RuleType> result = new List<RuleType>();

            RuleType value = new RuleType();
            value.Id = 1;
            value.Name = LocalizationManager.Localize("(*v*)File name");
            result.Add(value);

            value = new RuleType();
            value.Id = 2;
            value.Name = LocalizationManager.Localize("(*v*)File Extension");
            result.Add(value);

            value = new RuleType();
            value.Id = 3;
            value.Name = LocalizationManager.Localize("(*v*)Date Created");
            result.Add(value);

            value = new RuleType();
            value.Id = 4;
            value.Name = LocalizationManager.Localize("(*v*)Date Modified");
            result.Add(value);

            value = new RuleType();
            value.Id = 5;
            value.Name = LocalizationManager.Localize("(*v*)Barcode");
            result.Add(value);

            if (allowPDFSplitting)
            {
                value = new RuleType();
                value.Id = 6;
                value.Name = LocalizationManager.Localize("(*v*)PDF file splitting");
                result.Add(value);
            }

            value = new RuleType();
            value.Id = 7;
            // Joins two localized strings with " - " and lowercases the second, reusing Id 1's
            // text.
            value.Name = LocalizationManager.Localize("(*v*)Action") + " - " + LocalizationManager.Localize("(*v*)File name").ToLower();
            result.Add(value);

            return result;
        }

        #endregion

        #region Properties
        public int Id { get; set; }
        public string Name { get; set; }
        #endregion
    }
}
