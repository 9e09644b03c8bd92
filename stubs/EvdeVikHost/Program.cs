// Stands in for the native print-and-cut host that opens the EvdeVik windows, and for its
// spectrophotometer and colour management: it sets the translation and help callbacks, builds the
// window the command line names, answers the query verbs that window sends, and shows it.
// Its cutting side is in Cut.cs.
// Its install data (Printers\, PDF\Resource\) lies beside the exe, as the windows expect.
//   EvdeVikHost DeviceSpot "<printer long name>" "<ink model>" <queue> <hot folder>
//   EvdeVikHost SystemSpot
//   EvdeVikHost CreateSwatchDialog "<printer long name>" <queue> <hot folder> <ink> [<ink> ...]
//   EvdeVikHost CameraSelect "<device path|NONE>;<name>;<brightness>;<contrast>;<saturation>;<sharpness>;<focus>;<autofocus>;<positioning>"
//   EvdeVikHost AlignmentCamera "<type>;<image>;<device path>;...;<autofocus>" (25 fields, AlignmentCamera.cs)
// Both print what the window returns; the camera is the stand-in named by STANDIN_CAMERA_IMAGES.
//   EvdeVikHost Cut <process database .xml> <preview .bmp> "<x,y,bulge> <x,y,bulge> ..." ["<cut-language line>"]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using EvdeVik.Forms;
using EvdeVik.Utilities;
using GenericHelpers;

namespace EvdeVikHost
{
    static class Program
    {
        // The host keeps its callbacks alive as long as the windows may call them.
        static readonly Translator.TranslatorDelegate translate = Translate;
        static readonly HelpManager.HelpManagerDelegate help = id => { Console.WriteLine("help: " + id); return 0; };
        static readonly DeviceSpot.MeasureDialogDelegate deviceQuery = (query, result, capacity, queue) => Answer(query, result);
        static readonly SystemSpot.CallbackDelegate spotQuery = (query, result, capacity) => Answer(query, result);

        [STAThread]
        static int Main(string[] args)
        {
            Translator.SetTranslationCallback(translate);
            HelpManager.Initialize(help);
            Application.EnableVisualStyles();

            Form window;
            switch (args.Length > 0 ? args[0] : "")
            {
                case "DeviceSpot" when args.Length == 5:
                    Directory.CreateDirectory(args[4]);
                    var deviceSpot = new DeviceSpot(args[1], args[2], args[3], args[4]);
                    // The host passes the spot being measured: its name and one tint per plane of the ink model.
                    deviceSpot.Shown += (s, e) => DeviceSpot.OpenWindow(new IntPtr(1), "Measured" + string.Concat(Enumerable.Repeat("|0", deviceSpot.Numfs)), deviceQuery);
                    window = deviceSpot;
                    break;
                case "SystemSpot":
                    window = new SystemSpot(spotQuery);
                    break;
                case "CreateSwatchDialog" when args.Length >= 5:
                    Directory.CreateDirectory(args[3]);
                    var swatch = new CreateSwatchDialog { m_szQName = args[1], m_szQueueName = args[2], m_szHotFolder = args[3] };
                    foreach (var combo in new[] { swatch.Spot1ComboBox, swatch.Spot2ComboBox, swatch.Spot3ComboBox, swatch.Spot4ComboBox })
                        combo.Items.AddRange(args.Skip(4).ToArray<object>());
                    foreach (var control in new Control[] { swatch.StartColorLabel, swatch.ColorLabel, swatch.Spot1StepSizeLabel, swatch.Spot1StepSizeComboBox, swatch.Spot2StepSizeLabel, swatch.Spot2StepSizeComboBox })
                        control.Hide();
                    swatch.Spot1ComboBox.SelectedIndex = 0;
                    swatch.Spot2ComboBox.SelectedIndex = Math.Min(1, swatch.Spot2ComboBox.Items.Count - 1);
                    swatch.Spot3ComboBox.SelectedIndex = Math.Min(2, swatch.Spot3ComboBox.Items.Count - 1);
                    swatch.Spot4ComboBox.SelectedIndex = 0;
                    window = swatch;
                    break;
                case "CameraSelect" when args.Length == 2:
                    Console.WriteLine(EvdeVik.CameraSelect.Run(args[1]));
                    return 0;
                case "AlignmentCamera" when args.Length == 2:
                    Console.WriteLine(EvdeVik.AlignmentCamera.Run(args[1]));
                    return 0;
                case "Cut" when args.Length == 4 || args.Length == 5:
                    return Cut.Run(args[1], args[2], args[3], args.Length == 5 ? args[4] : null);
                default:
                    Console.Error.WriteLine("usage: EvdeVikHost DeviceSpot <printer> <ink model> <queue> <hot folder> | SystemSpot | CreateSwatchDialog <printer> <queue> <hot folder> <ink>... | CameraSelect <args> | AlignmentCamera <args> | Cut <process database .xml> <preview .bmp> <outline> [<cut-language line>]");
                    return 2;
            }
            Application.Run(window);
            return 0;
        }

        // English is the host's language here: the text comes back without the "(*v*)" marker.
        static void Translate(string data, StringBuilder result, int capacity)
        {
            result.Clear().Append(data.Replace("(*v*)", ""));
        }

        // A fixed reading stands in for the spectrophotometer.
        const string Reading = "<COLORLAB L=\"52.6\" A=\"41.2\" B=\"30.8\"/>";

        // Like the native host, each answer replaces what the buffer held.
        static void Answer(string query, StringBuilder result)
        {
            Console.WriteLine("query: " + query);
            result.Clear();
            if (query == "ConnectSpectro") result.Append("True");
            else if (query == "MeasureMessage") result.Append("Place the instrument on the colour.");
            else if (query == "MeasureSpot" || query.StartsWith("MeasureSingleColor")) result.Append(Reading);
            else if (query.StartsWith("ConvertSingleColor")) result.Append(LabToInks(XElement.Parse(query.Substring("ConvertSingleColor".Length))));
        }

        // Lab (D50) to sRGB to plain CMYK percentages, then 0 for every further plane.
        static string LabToInks(XElement lab)
        {
            double L = (double)lab.Element("L"), a = (double)lab.Element("A"), b = (double)lab.Element("B");
            Func<double, double> f = t => t > 6.0 / 29 ? t * t * t : 3 * (6.0 / 29) * (6.0 / 29) * (t - 4.0 / 29);
            double fy = (L + 16) / 116, X = 0.9642 * f(fy + a / 500), Y = f(fy), Z = 0.8249 * f(fy - b / 200);
            Func<double, double> g = v => Math.Max(0, Math.Min(1, v <= 0.0031308 ? 12.92 * v : 1.055 * Math.Pow(v, 1 / 2.4) - 0.055));
            double r = g(3.1338561 * X - 1.6168667 * Y - 0.4906146 * Z), gr = g(-0.9787684 * X + 1.9161415 * Y + 0.0334540 * Z), bl = g(0.0719453 * X - 0.2289914 * Y + 1.4052427 * Z);
            double k = 1 - Math.Max(r, Math.Max(gr, bl)), d = k < 1 ? 1 - k : 1;
            var inks = new[] { (1 - r - k) / d, (1 - gr - k) / d, (1 - bl - k) / d, k }.Select(v => Math.Round(v * 100, 1)).ToList();
            int planes = (int)lab.Element("OutChannels");
            while (inks.Count < planes) inks.Add(0);
            return string.Join(",", inks.Take(planes).Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
