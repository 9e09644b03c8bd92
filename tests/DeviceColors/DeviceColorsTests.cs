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
