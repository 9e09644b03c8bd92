using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Tests.DeviceColors
{
    public class DeviceColorsTests
    {
        private static string[] Inks(DeviceSpots.Form1 form) =>
            form.DataGridView3.Columns.Cast<DataGridViewColumn>()
                .Where(c => c.Visible && c.Name != "name").Select(c => c.HeaderText).ToArray();

        [Fact]
        public void ListsThePrinterAndItsInkModelsEachInkOnce()
        {
            using (new WorkFolder("003"))
            using (var form = new DeviceSpots.Form1())
            {
                form.Show();
                Assert.Equal(new object[] { "Demo Printer 9000" }, form.ComboBox1.Items.Cast<object>());
                Assert.Equal(new object[] { "CMYK + Orange Green", "RGB" }, form.ComboBox2.Items.Cast<object>());
                Assert.Equal(new[] { "Cyan", "Magenta", "Yellow", "Black", "Orange", "Green" }, Inks(form));
                Assert.Equal("Brand Orange", form.DataGridView3.Rows[0].Cells["name"].Value);

                form.ComboBox2.SelectedIndex = 1;
                Assert.Equal(new[] { "Red", "Green", "Blue" }, Inks(form));
            }
        }

        [Fact]
        public void SaveWritesTheEditedRecipeToThePrintersFile()
        {
            using (var folder = new WorkFolder("003"))
            using (var form = new DeviceSpots.Form1())
            {
                form.Show();
                form.DataGridView3.Rows[0].Cells["f5"].Value = "75";
                form.Button1.PerformClick();

                var spot = XDocument.Load(folder.File("PDF/Resource/SpotDevice/DEMO9K.xml")).Root.Elements("SPOT").Single();
                Assert.Equal("Brand Orange", (string)spot.Attribute("name"));
                Assert.Equal("75", (string)spot.Attribute("f5"));
            }
        }

        [Fact]
        public void AnOutOfRangeValueTypedInIsNotSaved()
        {
            using (var folder = new WorkFolder("003"))
            using (var form = new DeviceSpots.Form1())
            {
                form.Show();
                var grid = form.DataGridView3;
                grid.CurrentCell = grid.Rows[0].Cells["f2"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "150";
                grid.NotifyCurrentCellDirty(true);
                grid.CurrentCell = grid.Rows[0].Cells["f3"];
                form.Button1.PerformClick();

                var spot = XDocument.Load(folder.File("PDF/Resource/SpotDevice/DEMO9K.xml")).Root.Elements("SPOT").Single();
                Assert.Equal("10", (string)spot.Attribute("f2"));
            }
        }

        // Run as a child like the swatch test below; HOME is the work folder, so the file dialog starts there.
        [Fact]
        public void ImportKeepsTheEditsMadeToTheLoadedRecipes()
        {
            using (var folder = new WorkFolder("003"))
            {
                File.WriteAllText(folder.File("PDF/Resource/SpotDevice/DEMO9K.xml"), "<SPOT_LOOKUP>" +
                    "<SPOT name=\"Brand Orange\" SHORTNAME=\"DEMO9K\" nColor=\"CMYK + Orange Green\" f1=\"0\" f2=\"10\" f3=\"20\" f4=\"0\" f5=\"90\" f6=\"0\" />" +
                    "<SPOT name=\"Brand Blue\" SHORTNAME=\"DEMO9K\" nColor=\"CMYK + Orange Green\" f1=\"100\" f2=\"60\" f3=\"0\" f4=\"10\" f5=\"0\" f6=\"0\" /></SPOT_LOOKUP>");
                File.WriteAllText(folder.File("other.xml"), "<SPOT_LOOKUP><SPOT name=\"Brand Green\" SHORTNAME=\"DEMO9K\" nColor=\"CMYK + Orange Green\" f1=\"80\" f2=\"0\" f3=\"90\" f4=\"0\" f5=\"0\" f6=\"40\" /></SPOT_LOOKUP>");
                var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceSpots.exe"))
                { UseShellExecute = false, WorkingDirectory = folder.Path };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                start.EnvironmentVariables["HOME"] = folder.Path;
                var file = folder.File("PDF/Resource/SpotDevice/DEMO9K.xml");
                Application.DoEvents();
                using (var app = Process.Start(start))
                try
                {
                    // Orange (f5) of Brand Orange to 75, on to Brand Blue, Import other.xml, Save.
                    var user = Process.Start("sh", "-c \"xdotool search --sync --onlyvisible --name '^Device Colors$' sleep 1 mousemove --window %1 124 200 click 1 sleep 1 type 75; xdotool key Tab sleep 1" +
                        " search --sync --onlyvisible --name '^Device Colors$' mousemove --window %1 145 221 click 1 sleep 1 mousemove --window %1 808 45 click 1" +
                        " sleep 1 search --sync --onlyvisible --name '^Open$' type other.xml; xdotool key Return sleep 1" +
                        " search --sync --onlyvisible --name '^Device Colors$' mousemove --window %1 375 537 click 1\"");
                    Assert.True(user.WaitForExit(60000));
                    for (var i = 0; i < 20 && !File.ReadAllText(file).Contains("Brand Green"); i++) System.Threading.Thread.Sleep(500);
                }
                finally { if (!app.HasExited) app.Kill(); app.WaitForExit(); }

                var spots = XDocument.Load(file).Root.Elements("SPOT").ToList();
                Assert.Equal(new[] { "Brand Orange", "Brand Blue", "Brand Green" }, spots.Select(s => (string)s.Attribute("name")));
                Assert.Equal("75", (string)spots[0].Attribute("f5"));
            }
        }

        [Fact]
        public void CreateSwatchOpensTheSwatchDialogWithTheModelsInks()
        {
            using (new WorkFolder("003"))
            using (var form = new DeviceSpots.Form1())
            {
                form.Show();
                form.ComboBox2.SelectedIndex = 1;
                form.Button5.PerformClick();

                var dialog = DeviceSpots.My.MyProject.Forms.Dialog1;
                Assert.True(dialog.Visible);
                Assert.Equal(new object[] { "Red", "Green", "Blue" }, dialog.Spot4ComboBox.Items.Cast<object>());
                dialog.Close();
            }
        }

        // The swatch templates lie beside the program, so the built program runs as a child under the same
        // display and is worked as a user would. 003 sets no queue: Create asks for the file to write.
        [Fact]
        public void CreateSwatchWritesTheSwatchToTheFileChosenInTheSaveDialog()
        {
            using (var folder = new WorkFolder("003"))
            {
                var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceSpots.exe"))
                { UseShellExecute = false, WorkingDirectory = folder.Path };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                Application.DoEvents(); // the forms of the tests above stay mapped, under the same names, until this process pumps
                using (var app = Process.Start(start))
                try
                {
                    var user = Process.Start("sh", "-c \"xdotool search --sync --onlyvisible --name '^Create Swatch$' sleep 1 mousemove --window %1 5 5 click 1" +
                        " sleep 1 search --sync --onlyvisible --name '^Create$' mousemove --window %1 5 5 click 1" +
                        " sleep 1 search --sync --onlyvisible --name '^Save As$' type swatch.ps; xdotool key Return\"");
                    Assert.True(user.WaitForExit(60000));
                    for (var i = 0; i < 20 && !File.Exists(folder.File("swatch.ps")); i++) System.Threading.Thread.Sleep(500);
                }
                finally { if (!app.HasExited) app.Kill(); app.WaitForExit(); }

                var swatch = File.ReadAllText(folder.File("swatch.ps"));
                Assert.StartsWith("%!PS-Adobe-3.0", swatch);
                Assert.Contains("/Primary1 (Cyan) def", swatch);
            }
        }
    }
}
