using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests.SystemSpots
{
    public class SystemSpotsTests
    {
        [Fact]
        public void LoadsThreeGridsAndSaveAndExitWritesTheEdit()
        {
            using (var folder = new WorkFolder("005"))
            using (var form = new System_Spots.Form1())
            {
                form.Show();
                Assert.Equal("Brand Blue", form.DataGridView3.Rows[0].Cells["name"].Value);  // CMYK
                Assert.Equal("Corporate Red", form.DataGridView2.Rows[0].Cells["name"].Value); // RGB
                Assert.Equal("Logo Lab", form.DataGridView1.Rows[0].Cells["name"].Value);     // Lab

                form.DataGridView3.Rows[0].Cells["f2"].Value = "65";
                form.Button2.PerformClick();

                var spots = XDocument.Load(folder.File("PDF/Resource/SpotAppend.xml")).Root.Elements("SPOT").ToList();
                Assert.Equal(3, spots.Count);
                Assert.Equal("65", spots.Single(s => (string)s.Attribute("name") == "Brand Blue").Attribute("f2").Value);
            }
        }

        [Fact]
        public void AnOutOfRangeChannelTypedInIsNotSaved()
        {
            using (var folder = new WorkFolder("005"))
            using (var form = new System_Spots.Form1())
            {
                form.Show();
                var grid = form.DataGridView3; // CMYK
                grid.CurrentCell = grid.Rows[0].Cells["f1"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "150";
                grid.NotifyCurrentCellDirty(true);
                grid.CurrentCell = grid.Rows[0].Cells["f2"];
                form.Button2.PerformClick();

                var spots = XDocument.Load(folder.File("PDF/Resource/SpotAppend.xml")).Root.Elements("SPOT");
                Assert.Equal("100", spots.Single(s => (string)s.Attribute("name") == "Brand Blue").Attribute("f1").Value);
            }
        }
    }
}
