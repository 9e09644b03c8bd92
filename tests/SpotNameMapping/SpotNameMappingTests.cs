using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Tests.SpotNameMapping
{
    public class SpotNameMappingTests
    {
        // Form1 saves when its window closes and then ends its process, so the built program runs as a
        // child under the same display and is worked with keys as a user would.
        [Fact]
        public void LoadsTheMapAndSavesAnEditedOutputnameOnClose()
        {
            using (var folder = new WorkFolder("004"))
            {
                var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SpotNameMapping.exe"))
                { UseShellExecute = false, WorkingDirectory = folder.Path };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (var app = Process.Start(start))
                try
                {
                    var window = "";
                    for (var i = 0; i < 60 && window == ""; i++, Thread.Sleep(500))
                        window = Xdotool("search --onlyvisible --name \"^Spot Name Mapping$\"");
                    // The grid starts on Orange's Inputname; Tab goes to its Outputname. ctrl+Tab leaves
                    // the grid for "Save and Exit".
                    Xdotool("windowfocus --sync " + window + " key Tab F2 ctrl+a type \"Spot Orange 999\"");
                    Xdotool("key Return sleep 0.5 key ctrl+Tab space");
                    Assert.True(app.WaitForExit(30000));
                }
                finally { if (!app.HasExited) app.Kill(); }

                var map = XDocument.Load(folder.File("PDF/Resource/Spotmap.xml")).Root.Elements("SPOT")
                    .ToDictionary(s => (string)s.Attribute("Inputname"), s => (string)s.Attribute("Outputname"));
                Assert.Equal("Spot Orange 999", map["Orange"]);
                Assert.Equal("Spot Green 355", map["Green"]);
            }
        }

        private static string Xdotool(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Split('\n')[0].Trim();
            }
        }
    }
}
