namespace GenericHelpers;

using System;

internal static class HelpElementIDUtilities
{
    /// <summary>
    /// Map a settings tab index to its help id; falls back to the general tab.
    /// </summary>
    public static HelpElementID ConvertToTab(int id)
    {
        // Index 0 gives TabBar_General (3010002) and 3 gives 3010005. Index 48 (3010050) or -1
        // (3010001) is undefined, so it falls back to TabBar_General.
        HelpElementID tabID = (HelpElementID)(id + (int)HelpElementID.TabBar_General);
        if (Enum.IsDefined(typeof(HelpElementID), tabID))
        {
            return tabID;
        }
        return HelpElementID.TabBar_General;
    }

    /// <summary>
    /// Map a main section index to its help id; falls back to the settings section.
    /// </summary>
    public static HelpElementID ConvertToSection(int id)
    {
        // Index 0 gives TabBar_Settings and 4 gives TabBar_ImportOptions. Index -1 gives TabBar
        // (3000001), which is defined, so it is returned.
        HelpElementID sectionID = (HelpElementID)(id + (int)HelpElementID.TabBar_Settings);
        if (Enum.IsDefined(typeof(HelpElementID), sectionID))
        {
            return sectionID;
        }
        return HelpElementID.TabBar_Settings;
    }

    /// <summary>
    /// Convert a help id to the string passed to the unmanaged help callback.
    /// </summary>
    public static string ConvertToUnmangedID(this HelpElementID helpID)
    {
        // Sent as a decimal string, e.g. TabBar_Cutter becomes "3000005".
        return ((int)helpID).ToString();
    }
}
