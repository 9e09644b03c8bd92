/*
 * Supplies start-point choices for a selection list: the constructor fills this observable
 * collection with one GComboDataItem per Types value, pairing a translated resource label with the
 * enum value, so a chosen item yields its Types value directly.
 */
using System.Collections.ObjectModel;
using EvdeVik.Utilities;
using EvdeVik.Properties;

namespace EvdeVik.Cutting
{
    public class AdjustStartPointEnum : ObservableCollection<GComboDataItem<AdjustStartPointEnum.Types>>
    {
        public enum Types 
        {
            CURRENT,
            TOP_RIGHT,
            TOP_MIDDLE,
            TOP_LEFT,
            MIDDLE_RIGHT,
            MIDDLE_LEFT,
            BOTTOM_RIGHT,
            BOTTOM_MIDDLE,
            BOTTOM_LEFT
        }

        /// <summary>
        /// Item order is the on-screen order (current, then the top row, middle row and bottom row,
        /// each from left to right), which differs from the declaration order of Types, so a list
        /// index must not be used as an enum value.
        /// </summary>
        public AdjustStartPointEnum()
        {
            this.Add(new GComboDataItem<Types>(Translator.Translate(Resources.current), Types.CURRENT));
            this.Add(new GComboDataItem<Types>(Translator.Translate(Resources.topleft), Types.TOP_LEFT));
            this.Add(new GComboDataItem<Types>(Translator.Translate(Resources.topcenter), Types.TOP_MIDDLE));
            this.Add(new GComboDataItem<Types>(Translator.Translate(Resources.topright), Types.TOP_RIGHT));
            this.Add(new GComboDataItem<Types>(Translator.Translate(Resources.middleleft), Types.MIDDLE_LEFT));
            this.Add(new GComboDataItem<Types>(Translator.Translate(Resources.middleright), Types.MIDDLE_RIGHT));
            this.Add(new GComboDataItem<Types>(Translator.Translate(Resources.bottomleft), Types.BOTTOM_LEFT));
            this.Add(new GComboDataItem<Types>(Translator.Translate(Resources.bottomcenter), Types.BOTTOM_MIDDLE));
            this.Add(new GComboDataItem<Types>(Translator.Translate(Resources.bottomright), Types.BOTTOM_RIGHT));
        }
    }
}
