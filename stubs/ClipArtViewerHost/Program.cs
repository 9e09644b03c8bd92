// Stand-in for the maker's host program (not served), doing only the host's part for the ClipArtViewer
// plug-in: it creates the plug-in's loader by name, calls Initialized, sends the start event and, when Enter
// is pressed, "DestroyWindow".
// Start: ClipArtViewerHost.exe [clip-art folder] [language]   (the filters sent are .svg .png .jpg .plt .dxf)
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using Brarenix.BrarenixNet.Common;
using ClrInterface;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
        string language = args.Length > 1 ? args[1] : "en";
        string exeFolder = AppDomain.CurrentDomain.BaseDirectory;

        Type loaderType = Assembly.LoadFrom(Path.Combine(exeFolder, "ClipArtViewer.dll")).GetType("ClipArtViewer.BrarenixLoader");
        var loader = (BrarenixLoaderBase)Activator.CreateInstance(loaderType);
        loader.Initialized();

        // Parent window handle (this host has no window: 0), the window's three entries, then the filters.
        var start = new StringCollection();
        start.AddRange(new[] { "0", folder, exeFolder, language, ".svg", ".png", ".jpg", ".plt", ".dxf" });
        loader.Event(new ClrActionEvent(ClrActionEvent.ActionType.ILogicActionStart, start));

        Console.WriteLine("ClipArt Viewer started. Press Enter to close it.");
        Console.ReadLine();
        var destroy = new StringCollection();
        destroy.Add("DestroyWindow");
        loader.Event(new ClrActionEvent(ClrActionEvent.ActionType.ILogicActionStart, destroy));
    }
}
