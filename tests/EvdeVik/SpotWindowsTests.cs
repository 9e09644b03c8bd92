using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Tests.EvdeVik
{
    // The spot windows read the host's data beside the program (Application.StartupPath), so the host
    // example runs as a child from a copy of the sample folder, under the same display, and is clicked
    // as a user would (positions inside each window as Mono lays it out).
    public class SpotWindowsTests
    {
        [Fact]
        public void DeviceSpotListsThePrinterAndItsInkModelsAndSavesAMeasuredRecipe()
        {
            using (var folder = new WorkFolder("008"))
            using (var host = Host.Start(folder, "DeviceSpot \"Demo Printer 9000\" \"CMYK + Orange Green\" DemoQueue Queues/DemoQueue/AutoLoad", "Device Spot"))
            {
                host.Click(653, 114); // Measure: the host measures and converts to the model's six inks
                host.Click(770, 545); // Save
                var file = folder.File("PDF/Resource/SpotDevice/DEMO9K.xml");
                host.WaitFor(file);

                var saved = XDocument.Load(file).Root;
                var models = saved.Elements("xColors").ToDictionary(x => (string)x.Element("nColor"));
                Assert.Equal(new[] { "CMYK", "CMYK + Orange Green" }, models.Keys);
                Assert.Equal("6", (string)models["CMYK + Orange Green"].Element("NumColors"));
                Assert.Equal("Green", (string)models["CMYK + Orange Green"].Element("f6"));
                var spot = saved.Elements("SPOT").Single();
                Assert.Equal("CMYK + Orange Green", (string)spot.Attribute("nColor"));
                Assert.Equal(6, spot.Attributes().Count(a => a.Name.LocalName.StartsWith("f")));
            }
        }

        [Fact]
        public void SystemSpotMeasuresTheSelectedLabSpotAndSavesTheLibrary()
        {
            using (var folder = new WorkFolder("008"))
            using (var host = Host.Start(folder, "SystemSpot", "System Spots"))
            {
                host.Click(20, 574);  // the "Logo Lab" row of the Lab grid
                host.Click(463, 498); // Connect
                host.Click(560, 498); // Measure
                host.Click(542, 787); // Save and Exit
                Assert.True(host.App.WaitForExit(30000));

                var spots = XDocument.Load(folder.File("PDF/Resource/SpotAppend.xml")).Root.Elements("SPOT")
                    .ToDictionary(s => (string)s.Attribute("name"), s => string.Join(" ", s.Attributes().Skip(1).Select(a => a.Value)));
                Assert.Equal("52.6 41.2 30.8 0 2", spots["Logo Lab"]);
                Assert.Equal("100 60 0 10 1", spots["Brand Blue"]);
                Assert.Equal("220 20 40 0 0", spots["Corporate Red"]);
            }
        }

        [Fact]
        public void CreateSwatchWritesThePostScriptJobIntoTheHotFolder()
        {
            using (var folder = new WorkFolder("008"))
            using (var host = Host.Start(folder, "CreateSwatchDialog \"Demo Printer 9000\" DemoQueue Queues/DemoQueue/AutoLoad Cyan Orange", "Create Swatch"))
            {
                host.Click(247, 350); // Create, with the first layout (2 spots)
                var job = folder.File("Queues/DemoQueue/AutoLoad/Demo .ps"); // first five characters of the printer
                host.WaitFor(job);

                var text = File.ReadAllText(job);
                Assert.StartsWith("%!PS-Adobe-3.0", text);
                Assert.Contains("/Primary1 (Cyan) def\n/Primary2 (Orange) def\n/Mc1start 0 def", text.Replace("\r", ""));
                Assert.EndsWith(File.ReadAllText(folder.File("PDF/Resource/2xSpotData.dat")), text);
            }
        }

        private sealed class Host : IDisposable
        {
            public Process App;
            private string window;

            public static Host Start(WorkFolder folder, string args, string title)
            {
                // A window an in-process test disposed stays mapped, under the same title, until this process pumps.
                System.Windows.Forms.Application.DoEvents();
                foreach (var name in new[] { "EvdeVikHost.exe", "EvdeVikHost.exe.config" })
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), folder.File(name));
                var start = new ProcessStartInfo("mono", "EvdeVikHost.exe " + args) { UseShellExecute = false, WorkingDirectory = folder.Path };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                start.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
                var host = new Host { App = Process.Start(start), window = "" };
                for (var i = 0; i < 60 && host.window == ""; i++, Thread.Sleep(500))
                    host.window = Xdotool("search --onlyvisible --name \"^" + title + "$\"");
                Assert.NotEqual("", host.window);
                Thread.Sleep(1000);
                return host;
            }

            public void Click(int x, int y) => Xdotool("mousemove --window " + window + " " + x + " " + y + " click 1 sleep 0.7");

            public void WaitFor(string file)
            {
                for (var i = 0; i < 40 && !File.Exists(file); i++) Thread.Sleep(250);
                Assert.True(File.Exists(file), file);
                Thread.Sleep(500); // the window may still be writing it
            }

            public void Dispose()
            {
                if (!App.HasExited) App.Kill();
                App.WaitForExit();
                App.Dispose();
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
}
