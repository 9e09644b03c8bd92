using System;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using Xunit;

namespace Tests.PdfCompiler
{
    public class PdfCompilerTests
    {
        // Runs the program's own entry point as `PdfCompiler.exe args` and returns what it wrote to stderr.
        private static string Run(params string[] args)
        {
            var error = new StringWriter();
            var previous = Console.Error;
            Console.SetError(error);
            try { typeof(global::PdfCompiler.NewDataSet).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
            finally { Console.SetError(previous); }
            return error.ToString();
        }

        private static string[] Layers(PdfReader reader)
        {
            var ocgs = reader.Catalog.GetAsDict(PdfName.Ocproperties).GetAsArray(PdfName.Ocgs);
            return Enumerable.Range(0, ocgs.Size).Select(i => ocgs.GetAsDict(i).GetAsString(PdfName.Name).ToString()).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void LayoutJobPlacesPdfImageLabelsBarcodesAndMarkWithNamedLayers()
        {
            using (var folder = new WorkFolder("006"))
            {
                Assert.Contains("PROGRESS:100/%", Run("layout.xml"));
                var reader = new PdfReader(folder.File("layout.pdf"));
                Assert.Equal(1, reader.NumberOfPages);
                Assert.Equal(612f, reader.GetPageSize(1).Width);
                Assert.Equal(792f, reader.GetPageSize(1).Height);
                Assert.Equal(new[] { "Artwork", "Photo", "Rotated" }, Layers(reader));
            }
        }

        [Fact]
        public void TurnedObjectTakesItsWidthAlongTheSheetsHeight()
        {
            using (var folder = new WorkFolder("006"))
            {
                // art.pdf is 200 x 150: Width 100 halves it, Height 300 doubles it; turned 90 it fills 300 x 100 at 10,20.
                File.WriteAllText(folder.File("turned.xml"), "<Page><Height>400</Height><Width>400</Width><OutputFile>turned.pdf</OutputFile><Layout>" +
                    "<Object><File>art.pdf</File><Width>100</Width><Height>300</Height><OffsetX>10</OffsetX><OffsetY>20</OffsetY><Rotate>90</Rotate></Object></Layout></Page>");
                Run("turned.xml");
                var content = System.Text.Encoding.ASCII.GetString(new PdfReader(folder.File("turned.pdf")).GetPageContent(1));
                Assert.Contains("0 0.5 -2 0 310 280 cm", content);
            }
        }

        [Fact]
        public void SingleFileZeroWithMultiPageWritesOneFilePerSheet()
        {
            using (var folder = new WorkFolder("006"))
            {
                Directory.CreateDirectory(folder.File("sheets"));
                File.WriteAllText(folder.File("sheets.xml"),
                    "<Page><Height>300</Height><Width>400</Width><OutputFile>sheets/out.pdf</OutputFile>" +
                    "<Layout><SingleFile>0</SingleFile><MultiPage>1</MultiPage><TotalPages>2</TotalPages>" +
                    "<Object><File>art.pdf</File><Height>150</Height><Width>200</Width><OffsetX>10</OffsetX><OffsetY>10</OffsetY></Object>" +
                    "</Layout></Page>");
                Run("sheets.xml");
                foreach (var sheet in new[] { "out1.pdf", "out2.pdf" })
                {
                    var reader = new PdfReader(folder.File(Path.Combine("sheets", sheet)));
                    Assert.Equal(1, reader.NumberOfPages);
                    Assert.Equal(400f, reader.GetPageSize(1).Width);
                }
                Assert.False(File.Exists(folder.File("sheets/out3.pdf")));
            }
        }

        [Fact]
        public void GridJobWritesItsFiveLayersToTheNamedOutputFile()
        {
            using (var folder = new WorkFolder("006"))
            {
                Run("grid.xml");
                var reader = new PdfReader(folder.File("grid.pdf"));
                Assert.Equal(1, reader.NumberOfPages);
                Assert.Equal(700f, reader.GetPageSize(1).Width);
                Assert.Equal(new[] { "Artwork", "Background", "Kiss-cut", "Register", "Thru-cut" }, Layers(reader));
                // The second cell sits one cell width (300) right of the first; its order text and QR code move with it.
                var content = System.Text.Encoding.ASCII.GetString(reader.GetPageContent(1));
                Assert.Contains("1 0 0 1 32 460 Tm\n(Order # A-1001)Tj", content);
                Assert.Contains("1 0 0 1 332 460 Tm\n(Order # A-1002)Tj", content);
                Assert.Contains("q 58 0 0 58 332 400 cm", content);
            }
        }

        [Fact]
        public void SourceOrMarkPdfThatCannotBeReadIsReportedAndSkipped()
        {
            using (var folder = new WorkFolder("006"))
            {
                File.WriteAllText(folder.File("gone.xml"), "<Page><Height>400</Height><Width>400</Width><OutputFile>gone.pdf</OutputFile><Layout>" +
                    "<Object><File>missing.pdf</File><Width>100</Width><Height>75</Height><OffsetX>10</OffsetX><OffsetY>10</OffsetY></Object>" +
                    "<Object><File>art.pdf</File><Width>100</Width><Height>75</Height><OffsetX>10</OffsetX><OffsetY>200</OffsetY></Object>" +
                    "<Mark><File>missing.pdf</File><Height>20</Height><Width>20</Width><OffsetX>300</OffsetX><OffsetY>300</OffsetY></Mark></Layout></Page>");
                var errors = Run("gone.xml");
                Assert.Equal(2, errors.Split('\n').Count(l => l.Trim() == "ERROR:Bad data file."));
                Assert.Contains("PROGRESS:67/%", errors);
                Assert.Contains("/Xf", System.Text.Encoding.ASCII.GetString(new PdfReader(folder.File("gone.pdf")).GetPageContent(1)));
            }
        }

        [Fact]
        public void MultiPageSheetBeyondAShorterSourceSkipsThatSource()
        {
            using (var folder = new WorkFolder("006"))
            {
                // art.pdf has 2 pages, cut.pdf 1: sheet 2 takes art.pdf's page 2 and leaves cut.pdf out.
                File.WriteAllText(folder.File("pages.xml"), "<Page><Height>400</Height><Width>400</Width><OutputFile>pages.pdf</OutputFile><Layout><MultiPage>1</MultiPage><TotalPages>2</TotalPages>" +
                    "<Object><File>art.pdf</File><Width>100</Width><Height>75</Height><OffsetX>10</OffsetX><OffsetY>10</OffsetY></Object>" +
                    "<Object><File>cut.pdf</File><Width>100</Width><Height>75</Height><OffsetX>10</OffsetX><OffsetY>200</OffsetY></Object></Layout></Page>");
                Assert.Contains("ERROR:Page asked for out of scope.", Run("pages.xml"));
                Assert.Equal(2, new PdfReader(folder.File("pages.pdf")).NumberOfPages);
            }
        }

        [Fact]
        public void TurnedSourcePageKeepsItsOffCentreCropBox()
        {
            using (var folder = new WorkFolder("006"))
            {
                // art.pdf's page 1 (200 x 150) cropped to 0,0-150,100: the turn that undoes /Rotate must bring the crop box's corner to the template's origin.
                foreach (var (rotate, matrix) in new[] { (90, "0 -1 1 0 0 150 cm"), (180, "-1 0 0 -1 150 100 cm"), (270, "0 1 -1 0 100 0 cm") })
                {
                    File.WriteAllText(folder.File("cropped.xml"), "<Page><Height>400</Height><Width>400</Width><OutputFile>cropped_out.pdf</OutputFile><Layout>" +
                        $"<Object><File>cropped{rotate}.pdf</File><Width>100</Width><Height>100</Height><OffsetX>10</OffsetX><OffsetY>10</OffsetY></Object></Layout></Page>");
                    var stamper = new PdfStamper(new PdfReader(folder.File("art.pdf")), new FileStream(folder.File($"cropped{rotate}.pdf"), FileMode.Create));
                    stamper.Reader.GetPageN(1).Put(PdfName.Rotate, new PdfNumber(rotate));
                    stamper.Reader.GetPageN(1).Put(PdfName.Cropbox, new PdfRectangle(0, 0, 150, 100, 0));
                    stamper.Close();
                    Run("cropped.xml");
                    var xobjects = new PdfReader(folder.File("cropped_out.pdf")).GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
                    Assert.Contains(matrix, string.Concat(xobjects.Keys.Select(k => System.Text.Encoding.ASCII.GetString(PdfReader.GetStreamBytes((PrStream)PdfReader.GetPdfObject(xobjects.Get(k)))))));
                }
            }
        }

        [Fact]
        public void BadArgumentsAndMissingJobFileAreReportedOnStderr()
        {
            using (new WorkFolder())
            {
                Assert.Equal("ERROR:Bad Arguments. a.xml b.xml", Run("a.xml", "b.xml").Trim());
                Assert.Equal("ERROR:Bad input file.", Run("missing.xml").Trim());
            }
        }
    }
}
