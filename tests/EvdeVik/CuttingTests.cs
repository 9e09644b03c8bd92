using System.Drawing;
using System.IO;
using System.Linq;
using Cutting;
using Cutting.ProcessDatabase;
using NativeCuttingNest;
using WPFUserInterface;
using Xunit;

namespace Tests.EvdeVik
{
    /// <summary>008 Cutting jobs as the host calls them: cut language, stream values, process database, renderer.</summary>
    public class CuttingTests
    {
        // A driver as the host builds it: one process "Cut" with a number and an on/off control.
        static Process Cut(Control.ControlTypes speedType = Control.ControlTypes.CT_DOUBLE)
        {
            var p = new Process { Name = "Cut" };
            p.Controls.Add("Speed", new Control { Name = "Speed", ControlType = speedType, MaximumRange = 100, DefaultValue = speedType == Control.ControlTypes.CT_LONG ? "12" : "12.345",
                DecimalPlaces = 1, Multiplier = 10, RoundingType = RoundingTypes.Ceiling, Prefix = "VS", Suffix = ";" });
            p.Controls.Add("Knife", new Control { Name = "Knife", ControlType = Control.ControlTypes.CT_BOOL, DefaultValue = "1",
                OnString = "K1@Speed@\\r\\n", OffString = "K0" });
            return p;
        }

        static CutterData Cutter(Process p) => new CutterData { DisplayName = "Plotter One", CutterName = "P1", Processes = { { p.Name, p } } };

        [Fact]
        public void ParseString_GivesTokensAndReducedText()
        {
            var results = LanguageParser.ParseString("X@PosX,2f,10,X,;@ Y@S(PosY),0,1,P,S,BM2@", out string text);

            Assert.Equal("X@PosX@ Y@PosY@", text);
            var x = results["PosX"];
            Assert.Equal((2u, RoundingTypes.Floor, 10.0, "X", ";", true), (x.DecimalPlaces, x.RoundingType, x.Multiplier, x.Prefix, x.Suffix, x.UseMachineUnits));
            var y = results["PosY"];
            Assert.Equal((OutputTypes.Binary, BinaryTypes.Motorola, 2u, false), (y.OutputType, y.BinaryType, y.ByteSize, y.UseMachineUnits));
        }

        [Fact]
        public void ParseString_EscapedAtIsText_InvalidTokenIsDropped_FirstRulesWin()
        {
            var results = LanguageParser.ParseString("A\\@B@X,1@ a@b c@d@X,3@", out string text);

            Assert.Equal("A\\@B@X@ ad@X@", text);
            Assert.Equal(1u, results.Single().Value.DecimalPlaces);
        }

        [Fact]
        public void StreamValues_FromConditionProcessAndCutter()
        {
            var p = Cut();
            var condition = new ProcessCondition();
            condition.Validate(p);
            var cutter = Cutter(p);
            cutter.Globals.Add("Init", new Global { Name = "Init", Value = "IN;" });
            var v = new CutStreamVariables { CutterData = cutter, Process = p, Condition = condition };

            string speed = "", onOff = "", global = "";
            Assert.True(v.FormatDouble("Speed", ref speed));
            Assert.True(v.GetOnOffString("Knife", ref onOff));
            Assert.True(v.GetGlobal("Init", ref global));

            Assert.Equal("VS123.5;", speed);          // 12.345 x10, one decimal, ceiling
            Assert.Equal("K1VS123.5;\r\n", onOff);
            Assert.Equal("IN;", global);
        }

        [Theory]
        [InlineData(RoundingTypes.Floor, "1.2")]
        [InlineData(RoundingTypes.Ceiling, "1.3")]
        [InlineData(RoundingTypes.Average, "1.3")]
        public void FormatDouble_Rounding(RoundingTypes rounding, string expected)
        {
            var v = new CutStreamVariables { CutterData = new CutterData() };
            Assert.Equal(expected, v.FormatDouble("V", 1.26, rounding, 1, 1, "", "", true, OutputTypes.String, BinaryTypes.Intel, 1, false));
        }

        [Theory]
        [InlineData(BinaryTypes.Intel, 1u, "[!002!]")]
        [InlineData(BinaryTypes.Intel, 2u, "[!002!][!001!]")]
        [InlineData(BinaryTypes.Motorola, 2u, "[!001!][!002!]")]
        [InlineData(BinaryTypes.Intel, 4u, "[!002!][!001!][!000!][!000!]")]
        public void FormatDouble_BinaryBytes(BinaryTypes order, uint size, string expected)
        {
            var v = new CutStreamVariables { CutterData = new CutterData() };
            Assert.Equal("<" + expected + ">", v.FormatDouble("V", 258, RoundingTypes.Floor, 0, 1, "<", ">", true, OutputTypes.Binary, order, size, false));
        }

        [Fact]
        public void ProcessDatabase_ValidateSaveLoad_RoundTrip()
        {
            using (var work = new WorkFolder())
            {
                var db = new CutProcessDatabase();
                db.Validate(Cutter(Cut()));
                var values = db["PLOTTER ONE"].Conditions[0].ProcessValues;
                ((DoubleProcessValue)values[0]).DoubleValue = 55.5;
                ((BooleanProcessValue)values[1]).BooleanValue = false;
                db["PLOTTER ONE"].Conditions[0].Help = " two\r\nlines ";   // kept as written

                db.SaveDatabase(work.File("process.xml"));
                var loaded = CutProcessDatabase.LoadDatabase(work.File("process.xml"));
                loaded.SaveDatabase(work.File("again.xml"));

                Assert.Same(loaded, CutProcessDatabaseInterface.Database);
                Assert.Equal("PLOTTER ONE", loaded.Keys.Single());
                Assert.Equal(File.ReadAllText(work.File("process.xml")), File.ReadAllText(work.File("again.xml")));   // all read back as written
                Assert.IsType<DoubleProcessValue>(loaded["PLOTTER ONE"].Conditions[0].ProcessValues[0]);
                Assert.Equal(new[] { "Cut" }, loaded.GetProcesses("plotter one"));
                Assert.Null(loaded.GetProcesses("other"));
            }
        }

        [Fact]
        public void ProcessDatabase_MissingFileGivesEmptyDatabase()
        {
            using (var work = new WorkFolder())
                Assert.Empty(CutProcessDatabase.LoadDatabase(work.File("none.xml")));
        }

        [Fact]
        public void Validate_ConvertsStoredValue_WhenDriverChangesType_AndDropsCuttersNotInList()
        {
            var db = new CutProcessDatabase();
            db.Validate(Cutter(Cut(Control.ControlTypes.CT_LONG)));
            db.Add("Gone", new CutProcessDatabaseRecord { Name = "Gone" });
            ((LongProcessValue)db["PLOTTER ONE"].Conditions[0].ProcessValues[0]).LongValue = 7;

            db.Validate(new CutterList { Cutter(Cut(Control.ControlTypes.CT_DOUBLE)) });

            var speed = db["PLOTTER ONE"].Conditions[0].ProcessValues.Single(pv => pv.Name == "Speed");
            Assert.Equal(7.0, Assert.IsType<DoubleProcessValue>(speed).DoubleValue);
            Assert.False(db.ContainsKey("Gone"));
        }

        [Fact]
        public void Render_WritesBmpWithFilledOutline()
        {
            var square = new CutSubPolygon { Closed = true };
            square.AddRange(new[] { new CutVertex(1, 1, 0), new CutVertex(3, 1, 0), new CutVertex(3, 3, 0), new CutVertex(1, 3, 0) });
            var obj = new CutObject { CutColor = Color.Red };
            obj.Add(new CutPolygon { square });
            using (var work = new WorkFolder())
            {
                // 254 dpi: 100 pixels per cut unit, so the square covers pixels 100..300 (y flipped).
                new CutRenderer().Render(new CutObjects { obj }, work.File("cut.bmp"), 400, 400, 400, 400, true, 254);

                using (var bmp = new Bitmap(work.File("cut.bmp")))
                {
                    Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(200, 200).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(50, 50).ToArgb());
                }
            }
        }
    }
}
