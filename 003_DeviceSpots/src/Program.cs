using System;
using System.Windows.Forms;

namespace DeviceSpots
{
    /// <summary>
    /// The start that VB's My.MyApplication gave the program (Form1 as the startup form).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
