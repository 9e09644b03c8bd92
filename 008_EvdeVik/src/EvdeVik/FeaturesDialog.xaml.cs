/*
 * Page that shows one checkbox per feature bit and can take a snapshot of their states for later
 * queries. AddFeatureBit stores each bit number in the checkbox's Name. MakeFeaturesTable parses
 * it back into a table of checked states, and IsFeatureEnabled answers from that table.
 * MakeFeaturesTable must run before IsFeatureEnabled.
 */
using System;
using System.Windows.Controls;
using System.Collections.Specialized;

namespace EvdeVik
{
    public partial class FeaturesDialog : Page
    {
        /// <summary>
        /// Snapshot keyed by UInt32 bit number; it stays null until MakeFeaturesTable runs.
        /// </summary>
        HybridDictionary SavedFeatureBits;
        
        public FeaturesDialog()
        {
            this.InitializeComponent();
        }

        public void AddFeatureBit(UInt32 iFeatureBit, bool bChecked, string sFeatureBit)
        {
            CheckBox checkbox = new CheckBox();
            checkbox.Content = sFeatureBit;
            checkbox.IsChecked = bChecked;
            // The bit number is kept in the name with a "FEATURE_" prefix; for bit 12 the name is
            // "FEATURE_12", which MakeFeaturesTable later parses back.
            checkbox.Name = "FEATURE_" + iFeatureBit.ToString();
            FeatureBits.Items.Add(checkbox);
        }
        /// <summary>
        /// Builds a new table each call from the current checkbox states; later clicks are not seen
        /// until it is called again. A repeated bit number keeps the last checkbox's state.
        /// </summary>
        public void MakeFeaturesTable()
        {
            SavedFeatureBits = new HybridDictionary();
            foreach (CheckBox chk in FeatureBits.Items)
            {
                // Removes the prefix and parses the rest, so "FEATURE_12" gives 12.
                UInt32 iFeatureBit = System.Convert.ToUInt32(chk.Name.Replace("FEATURE_", ""));
                SavedFeatureBits[iFeatureBit] = chk.IsChecked.Value;
            }
        }

        /// <summary>
        /// Bits missing from the snapshot count as disabled; present bits return their stored
        /// checked state.
        /// </summary>
        public Boolean IsFeatureEnabled(UInt32 key)
        {
            if (!SavedFeatureBits.Contains(key))
            {
                return false;
            }
            return (Boolean)(SavedFeatureBits[key]);
        }
    }
}
