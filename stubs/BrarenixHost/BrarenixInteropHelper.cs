// Stand-in for the host's window helper (the maker's host program, not served). Written from 002's
// BrarenixLoader: a plug-in window becomes owned by the host window whose handle the host sent as text.
using System;
using System.Windows;
using System.Windows.Interop;

namespace Brarenix.BrarenixNet.Common
{
    public static class BrarenixInteropHelper
    {
        public static void SetParent(string parentHandle, Window window, BrarenixLoaderBase loader)
        {
            new WindowInteropHelper(window).Owner = new IntPtr(long.Parse(parentHandle));
        }
    }
}
