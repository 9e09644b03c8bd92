/*
 * Lets a remote caller close the application through the main window, if one exists.
 */
using System;

namespace FileShuffler
{
    public class ChannelObject : MarshalByRefObject
    {
        public void ShutdownApplication()
        {
            MainWindow.AppWindow?.CloseApplication();
        }
    }
}
