using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
        public void FormatDouble_UnknownTokenInPrefixOrSuffix_IsKept_KnownOnesExpanded()
        {
            var p = new Process { Name = "Cut" };
            p.Controls.Add("Speed", new Control { Name = "Speed", DefaultValue = "2", Prefix = "@Wait@@Init@", Suffix = "@Wait@@Init@" });
            var cutter = Cutter(p);
            cutter.Globals.Add("Init", new Global { Name = "Init", Value = "IN;" });
            var v = new CutStreamVariables { CutterData = cutter, Process = p };

            string speed = "", suffix = "";
            var run = Task.Run(() => { v.FormatDouble("Speed", ref speed); v.GetSuffixString("Speed", ref suffix); });

            Assert.True(run.Wait(10000));   // hung on the unknown @Wait@ before
            Assert.Equal("@Wait@IN;2@Wait@IN;", speed);
            Assert.Equal("@Wait@IN;", suffix);
        }

        [Fact]
        public void FormatDouble_DotDecimalDefault_UnderDecimalCommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var p = Cut();
                var v = new CutStreamVariables { CutterData = Cutter(p), Process = p };
                string speed = "";
                Assert.True(v.FormatDouble("Speed", ref speed));
                Assert.Equal("VS123.5;", speed);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("Binary Intel 8 Byte", 0u, "[!002!][!001!][!000!][!000!][!000!][!000!][!000!][!000!]")]
        [InlineData("Binary Motorola 8 Byte", 0u, "[!000!][!000!][!000!][!000!][!000!][!000!][!001!][!002!]")]
        [InlineData("Binary Intel 8 Byte", 1u, "[!000!][!000!][!000!][!000!][!000!][!032!][!112!][!064!]")]   // 258.0 as a double
        public void EightByteOutputType_WritesEightBytes(string outputType, uint decimals, string expected)
        {
            var control = new Control { Name = "V", DefaultValue = "258", DecimalPlaces = decimals };
            Control.ParseOutputType(outputType, ref control);
            var global = new Global();
            Global.ParseOutputType(outputType, ref global);
            var cutter = new CutterData();
            cutter.UserGlobals.Add("V", control);

            string value = "";
            new CutStreamVariables { CutterData = cutter }.FormatDouble("V", ref value);

            Assert.Equal(expected, value);
            Assert.Equal(8u, global.BinarySize);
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
        public void Validate_NewValuesTakeDefaults_ClampedAndParsed()
        {
            var p = new Process { Name = "Cut" };
            p.Controls.Add("Speed", new Control { Name = "Speed", ControlType = Control.ControlTypes.CT_DOUBLE, MaximumRange = 100, DefaultValue = "150" });
            p.Controls.Add("Line", new Control { Name = "Line", ControlType = Control.ControlTypes.CT_COLOR, DefaultValue = "10,20,30" });
            p.Controls.Add("Fill", new Control { Name = "Fill", ControlType = Control.ControlTypes.CT_FULL_COLOR, DefaultValue = "CMYK,0,100,0,50" });
            var condition = new ProcessCondition();

            condition.Validate(p);

            var values = condition.ProcessValues;
            Assert.Equal(100.0, ((DoubleProcessValue)values.Single(v => v.Name == "Speed")).DoubleValue);
            Assert.Equal("#0A141E", ((ColorProcessValue)values.Single(v => v.Name == "Line")).HexColorValue);
            Assert.Equal("#7F007F", ((FullColorProcessValue)values.Single(v => v.Name == "Fill")).HexColorValue);
        }

        [Fact]
        public void Validate_KeepsColourChildrenOfComposite()
        {
            var p = new Process { Name = "Cut" };
            p.Controls.Add("Mark", new CompositeControl { Name = "Mark", ControlType = Control.ControlTypes.CT_BOOL, DefaultValue = "1", Children = new ControlMap {
                { "Fill", new Control { Name = "Fill", ControlType = Control.ControlTypes.CT_FULL_COLOR, DefaultValue = "RGB,0,0,0" } },
                { "Line", new Control { Name = "Line", ControlType = Control.ControlTypes.CT_COLOR, DefaultValue = "0,0,0" } } } });
            var condition = new ProcessCondition();
            condition.Validate(p);
            var children = ((CompositeProcessValue)condition.ProcessValues.Single()).Children;
            ((FullColorProcessValue)children.Single(c => c.Name == "Fill")).ColorValue = "RGB,255,0,0";
            ((ColorProcessValue)children.Single(c => c.Name == "Line")).ColorValue = "255,0,0";

            condition.Validate(p);

            Assert.Equal(new[] { "RGB,255,0,0", "255,0,0" }, children.OrderBy(c => c.Name).Select(c => (string)c.Value));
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
