using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using global::EvdeVik.CxFColors;
using Xunit;

namespace Tests.EvdeVik
{
    public class CxFFileTests
    {
        [Fact]
        public void ColoursWrittenByCxFFileReadBackWithTheSameValues()
        {
            using (var folder = new WorkFolder())
            {
                var lab = new CxFColorObject { ColorName = "Logo Lab" };
                lab.ColorValuesLAB.AddRange(new[] { Tuple.Create("L", 50.5m), Tuple.Create("A", 72m), Tuple.Create("B", -40.25m) });
                var cmyk = new CxFColorObject { ColorName = "Brand Blue", ColorID = "B1" };
                cmyk.ColorValuesCMYK.AddRange(new[] { Tuple.Create("Cyan", 100m), Tuple.Create("Magenta", 60m), Tuple.Create("Yellow", 0m), Tuple.Create("Black", 10m) });
                cmyk.ColorValuesRGB.AddRange(new[] { Tuple.Create("R", 0m), Tuple.Create("G", 40m), Tuple.Create("B", 120m) });
                var colors = new List<CxFColorObject> { lab, cmyk };

                var written = new CxFFile(folder.File("spots.cxf"));
                written.AddColorsToFile(ref colors);
                written.SaveToFile();

                var read = new CxFFile(folder.File("spots.cxf"));
                read.LoadColorsFromFile();
                lab.ColorID = "EXC_1"; // a colour without an Id gets the next generated one
                Assert.Equal(colors, read.m_CxFColors);
                Assert.Equal("100___60___0___10___", read.m_CxFColors[1].GetColorValuesString((int)CxFColorObject.ColorSpace.CMYK));
                Assert.Equal("0___40___120___", read.m_CxFColors[1].GetColorValuesString((int)CxFColorObject.ColorSpace.RGB));
                Assert.Equal("", read.m_CxFColors[1].GetColorValuesString((int)CxFColorObject.ColorSpace.LAB));
            }
        }

        [Fact]
        public void CommaDecimalsAreReadAndIncompleteColoursDropped()
        {
            using (var folder = new WorkFolder())
            {
                File.WriteAllText(folder.File("in.cxf"), "<cc:CxF xmlns:cc='http://colorexchangeformat.com/CxF3-core'><cc:Resources><cc:ObjectCollection>" +
                    "<cc:Object Name='Red' Id='r'><cc:ColorValues><cc:ColorCIELab><cc:L>50,5</cc:L><cc:A>60,25</cc:A><cc:B>40</cc:B></cc:ColorCIELab>" +
                    "<cc:ColorCIELab Name='FOGRA39'><cc:L>51</cc:L><cc:A>61</cc:A><cc:B>41</cc:B></cc:ColorCIELab></cc:ColorValues></cc:Object>" +
                    "<cc:Object Name='Half' Id='h'><cc:DeviceColorValues><cc:ColorCMYK><cc:Cyan>1</cc:Cyan></cc:ColorCMYK></cc:DeviceColorValues></cc:Object>" +
                    "</cc:ObjectCollection></cc:Resources></cc:CxF>");
                var file = new CxFFile(folder.File("in.cxf"));
                file.LoadColorsFromFile();

                var red = Assert.Single(file.m_CxFColors);
                Assert.Equal(new[] { 50.5m, 60.25m, 40m }, red.ColorValuesLAB.Select(v => v.Item2));
                Assert.Equal(new[] { 51m, 61m, 41m }, red.ColorValuesFogra.Select(v => v.Item2));
                Assert.Equal("FOGRA39", red.ColorNameFogra);
            }
        }

        [Fact]
        public void CommaDecimalsAreFoundAfterAWholeFirstValue()
        {
            // The decimal style found is kept for the process: start as a new process does.
            CxFColorObject.cultureFlag = false;
            CxFColorObject.importCultureType = new System.Globalization.CultureInfo("en-US");
            using (var folder = new WorkFolder())
            {
                File.WriteAllText(folder.File("in.cxf"), "<cc:CxF xmlns:cc='http://colorexchangeformat.com/CxF3-core'><cc:Resources><cc:ObjectCollection>" +
                    "<cc:Object Name='Red' Id='r'><cc:ColorValues><cc:ColorCIELab><cc:L>50</cc:L><cc:A>60,25</cc:A><cc:B>40,5</cc:B></cc:ColorCIELab></cc:ColorValues></cc:Object>" +
                    "</cc:ObjectCollection></cc:Resources></cc:CxF>");
                var file = new CxFFile(folder.File("in.cxf"));
                file.LoadColorsFromFile();

                Assert.Equal(new[] { 50m, 60.25m, 40.5m }, Assert.Single(file.m_CxFColors).ColorValuesLAB.Select(v => v.Item2));
            }
        }
    }
}
