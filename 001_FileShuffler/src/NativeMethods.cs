/*
 * Wraps two user32 calls: one registers a named window message and one posts a message to a window
 * handle.
 */
using System;
using System.Runtime.InteropServices;

namespace FileShuffler
{
    class NativeMethods
    {
        /// <summary>
        /// Passed as hwnd, this posts the message to every top-level window.
        /// </summary>
        public const int HWND_BROADCAST = 0xffff;
        public static int WM_SHOWME = -1;
        [System.Runtime.InteropServices.DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        [System.Runtime.InteropServices.DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);
    }
}
