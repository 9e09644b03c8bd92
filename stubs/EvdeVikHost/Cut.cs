// Stands in for the cutting side of the native print-and-cut host that loads EvdeVik: it builds a
// cutter's driver model (CutterData) as the host does from its driver file, loads the process
// database, merges it with the driver and saves it, turns a cut-language line into cutter stream
// text with the stored process values, and renders the outline it is given to a BMP preview.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Cutting;
using Cutting.ProcessDatabase;
using NativeCuttingNest;
using WPFUserInterface;

namespace EvdeVikHost
{
    static class Cut
    {
        public static int Run(string databaseFile, string previewFile, string vertices, string line)
        {
            // The outline in cut units: "x,y,bulge" vertices separated by spaces; a bulge that is not 0 makes
            // the edge from that vertex an arc.
            var outline = new CutSubPolygon { Closed = true };
            outline.AddRange(vertices.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => v.Split(',').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray())
                .Select(v => new CutVertex(v[0], v[1], v[2])));

            // The driver: one cutter with a knife process of two settings and one global.
            var process = new Process { Name = "Cut", IsDefault = true, ToolType = Process.ToolTypes.TT_KNIFE };
            process.Controls.Add("Speed", new Control { Name = "Speed", DisplayName = "Speed", ControlType = Control.ControlTypes.CT_DOUBLE,
                MaximumRange = 100, DefaultValue = "30", DecimalPlaces = 1, RoundingType = RoundingTypes.Average, Prefix = "VS", Suffix = ";" });
            process.Controls.Add("Pressure", new Control { Name = "Pressure", DisplayName = "Pressure", ControlType = Control.ControlTypes.CT_LONG,
                MaximumRange = 400, DefaultValue = "120", Prefix = "FX", Suffix = ";" });
            var cutter = new CutterData { DisplayName = "Plotter One", CutterName = "PLOTTER1", CoreNotes = "Example driver", Processes = { { process.Name, process } } };
            cutter.Globals.Add("Init", new Global { Name = "Init", Value = "IN;" });

            var database = CutProcessDatabase.LoadDatabase(databaseFile);
            database.Validate(new CutterList { cutter });
            database.SaveDatabase(databaseFile);
            Console.WriteLine("processes of {0}: {1}", cutter.DisplayName, string.Join(", ", database.GetProcesses(cutter.DisplayName)));

            var tokens = LanguageParser.ParseString(line ?? "@Init@@Speed@@Pressure@PU@XAbs,2f,40@,@YAbs,2f,40@;", out string text);
            var stream = new CutStreamVariables { CutterData = cutter, Process = process, Condition = database.HasRecord(cutter.DisplayName).HasCondition(process.Name) };
            // The tool moves to the start of the path it cuts.
            stream.SetValue("XAbs", outline[0].GetX());
            stream.SetValue("YAbs", outline[0].GetY());
            foreach (var token in tokens)
            {
                // A global, else a tool-path value set by the host, else a process setting.
                string value = "";
                if (!stream.GetGlobal(token.Key, ref value))
                {
                    if (stream.HasVariable(token.Key))
                        value = stream.FormatDouble(token.Key, stream.GetStandardValue(token.Key), token.Value, false);
                    else
                        stream.FormatDouble(token.Key, ref value);
                }
                text = text.Replace("@" + token.Key + "@", value);
            }
            Console.WriteLine("stream: " + text);

            var cut = new CutObject { CutColor = Color.Red };
            cut.Add(new CutPolygon { outline });
            new CutRenderer().Render(new CutObjects { cut }, previewFile, 400, 300, 400, 300, false, 254);
            Console.WriteLine("preview: " + previewFile);
            return 0;
        }
    }
}
