using System.Windows.Forms;

namespace DeviceSpots
{
    /// <summary>
    /// The Create Swatch dialog: EvdeVik's swatch dialog, its four spot lists under the names Form1 fills.
    /// </summary>
    internal class Dialog1 : EvdeVik.Forms.CreateSwatchDialog
    {
        internal ComboBox ComboBox1 => (ComboBox)Controls["Spot1ComboBox"];
        internal ComboBox ComboBox2 => (ComboBox)Controls["Spot2ComboBox"];
        internal ComboBox ComboBox3 => (ComboBox)Controls["Spot3ComboBox"];
        internal ComboBox ComboBox4 => (ComboBox)Controls["Spot4ComboBox"];
    }
}
