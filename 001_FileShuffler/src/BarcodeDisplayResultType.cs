/*
 * Builds the fixed list of choices for how barcode results are displayed, each pairing a stored id
 * with a localized label. The static GetAll creates a throwaway instance to reach the protected
 * GetAll_, which returns a new list on every call in the order all, none, result. The id is the
 * text ApplicationProperties keeps in Barcode_display_result_type, whose default is "none".
 */
using System.Collections.Generic;
using Brarenix.Localize;
namespace FileShuffler
{
    public class BarcodeDisplayResultType
    {
        public BarcodeDisplayResultType() { }
        public string id { get; set; }
        public string name { get; set; }

        public static List<BarcodeDisplayResultType> GetAll()
        {
            BarcodeDisplayResultType result = new BarcodeDisplayResultType();
            return result.GetAll_();
        }

        protected List<BarcodeDisplayResultType> GetAll_()
        {
            List<BarcodeDisplayResultType> list = new List<BarcodeDisplayResultType>();
            BarcodeDisplayResultType result = new BarcodeDisplayResultType();
            result.id = "all";
            result.name = LocalizationManager.Localize("(*v*)All logs");
            list.Add(result);
            result = new BarcodeDisplayResultType();
            result.id = "none";
            result.name = LocalizationManager.Localize("(*v*)None");
            list.Add(result);
            result = new BarcodeDisplayResultType();
            result.id = "result";
            result.name = LocalizationManager.Localize("(*v*)Results");
            list.Add(result);
            return list;
        }
    }
}
