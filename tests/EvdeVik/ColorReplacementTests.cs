using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using global::EvdeVik;
using global::EvdeVik.Data;
using Xunit;

namespace Tests.EvdeVik
{
    public class ColorReplacementTests
    {
        private static ColorReplacement Rule(params (string plane, double value, double newValue)[] planes) =>
            new ColorReplacement { Planes = planes.Select(p => new PlaneReplacement { Plane = p.plane, Value = p.value, NewValue = p.newValue }).ToList() };

        // Written and read the way the colour replacement windows keep them in the job ticket.
        private static List<ColorReplacement> RoundTrip(params ColorReplacement[] rules)
        {
            var text = new StringWriter();
            using (var w = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment, Indent = true, IndentChars = "\t", NewLineChars = "\n" }))
            {
                w.WriteStartElement("JobColorReplacements");
                foreach (var rule in rules)
                {
                    w.WriteStartElement("JobColorReplacement");
                    rule.SaveToXml(w);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            var read = new List<ColorReplacement>();
            using (var r = XmlReader.Create(new StringReader(text.ToString()), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                while (r.Read())
                    if (r.NodeType == XmlNodeType.Element && r.Name == "JobColorReplacement")
                    {
                        r.ReadStartElement("JobColorReplacement");
                        var rule = new ColorReplacement();
                        rule.ReadFromXml(r);
                        read.Add(rule);
                    }
            return read;
        }

        [Fact]
        public void ReplacementsAndRemovalsReadBackFromTheirXml()
        {
            var replacement = Rule(("Cyan", 20, 35.5), ("Orange", 100, 80));
            var removal = Rule(("Cyan", 10, 0), ("Black", 5, 0));
            Assert.Equal(new[] { replacement, removal }, RoundTrip(replacement, removal));
        }

        [Fact]
        public void ValuesAreKeptToOneDecimal()
        {
            var read = RoundTrip(Rule(("Cyan", 12.34, 56.789))).Single().Planes.Single();
            Assert.Equal((12.3, 56.8), (read.Value, read.NewValue));
        }

        [Fact]
        public void ColorAdjustDataReadsBackWhatItWrites()
        {
            var data = new ColorAdjustData { CyanSlider = -5, MagentaSlider = 7, MaxInkSlider = 280, MergeSlider = 40, CorrectionType = 2 };
            string xml = null;
            data.WriteToXML(ref xml);
            var read = new ColorAdjustData();
            Assert.True(read.LoadFromXML(xml));
            Assert.Equal((-5, 7, 280, 40, 2), (read.CyanSlider, read.MagentaSlider, read.MaxInkSlider, read.MergeSlider, read.CorrectionType));
        }

        [Fact]
        public void ColorAdjustDataKeepsDefaultsForMissingValuesAndRefusesOtherRoots()
        {
            var data = new ColorAdjustData();
            Assert.True(data.LoadFromXML("<ColorAdjustData><Black>9</Black></ColorAdjustData>"));
            Assert.Equal((9, 400, 1), (data.BlackSlider, data.MaxInkSlider, data.CorrectionType));
            Assert.False(data.LoadFromXML("<LayerData/>"));
        }

        [Fact]
        public void LayerDataReadsBackWhatItWritesAndIsDisabledWithoutLayers()
        {
            var data = new LayerData();
            data.lstLayers.Add(new Layer { name = "Top", bCMYK = true, bHasWhite = true, whiteUsage = (int)Layer.WHITE_USAGE.WU_HIGHLIGHT, useAlpha = 1, gammaAlpha = 0.75, thresholdOffset = 128 });
            string xml = null;
            data.WriteToXML(ref xml);

            var read = new LayerData();
            Assert.True(read.LoadFromXML(xml));
            var layer = Assert.Single(read.lstLayers);
            Assert.Equal(("Top", true, true, false, 1, 1, 0.75, 128.0), (layer.name, layer.bCMYK, layer.bHasWhite, layer.bInkRemovalEnabled, layer.whiteUsage, layer.useAlpha, layer.gammaAlpha, layer.thresholdOffset));
            Assert.True(read.Enabled);
            Assert.False(read.LoadFromXML(""));
            Assert.False(read.Enabled);
        }

        [Fact]
        public void WideContentFitsInsideAContainerThatIsWiderStill()
        {
            // Content 2:1 in a 4:1 container is bounded by the container's height.
            var fit = global::EvdeVik.Utilities.ControlSupport.FitContentToContainerWidth(new System.Windows.Rect(0, 0, 200, 100), new System.Windows.Rect(10, 20, 400, 100));
            Assert.Equal(new System.Windows.Rect(10, 20, 200, 100), fit);
        }
    }
}
