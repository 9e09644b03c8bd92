using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using FileShuffler;
using Xunit;

namespace Tests.FileShuffler
{
    public class FilesTests
    {
        [Fact]
        public void JobOrderHeaderIsBuiltFromTheFileName()
        {
            var result = HeaderFileGenerator.GenerateBrarenixHeaderFile(HeaderFileGenerator.ParseBrarenixFilename("PM;HighQ_MN;Canvas_XR;10_YR;-1_RO;90_JO;3"));
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>\n<JHDR>\n <DeleteJHDRfile type=\"bool\">1</DeleteJHDRfile>\n"
                + " <PrintMode name=\"HighQ\" />\n <Media name=\"Canvas\" />\n <Offset PositionType=\"2\" x=\"10\" y=\"-1\" />\n <Rotate type=\"int\">90</Rotate>\n</JHDR>",
                result["header"].TrimEnd());
            Assert.Equal("3", result["order"]);
            var bad = Assert.Throws<Exception>(() => HeaderFileGenerator.GenerateBrarenixHeaderFile(new[] { "JO;first" }));
            Assert.Equal("Invalid number used for header file: job order", bad.Message);
        }

        [Fact]
        public void KornitHeaderTakesModeMediaAndOffsetsInPoints()
        {
            string header = HeaderFileGenerator.GenerateKornitHeaderFile(HeaderFileGenerator.ParseKornitFilename("Fast_Cotton_a_b_10_-1"));
            Assert.Contains(" <PrintMode name=\"Fast\" />\n <Media name=\"Cotton\" />\n", header);
            Assert.Contains(" <Offset PositionType=\"2\" x=\"" + (10 * 2.835).ToString() + "\" y=\"-1\" />", header);
            Assert.Throws<Exception>(() => HeaderFileGenerator.GenerateKornitHeaderFile(HeaderFileGenerator.ParseKornitFilename("Fast_Cotton")));
        }

        [Fact]
        public void HeaderValuesWithAnAmpersandGiveWellFormedXml()
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(HeaderFileGenerator.GenerateBrarenixHeaderFile(HeaderFileGenerator.ParseBrarenixFilename("PM;Fast&Fine_MN;Black&White_SL;1"))["header"]);
            Assert.Equal("Fast&Fine", doc.SelectSingleNode("/JHDR/PrintMode/@name").Value);
            Assert.Equal("Black&White", doc.SelectSingleNode("/JHDR/Template/@name").Value);
        }

        private static string MakeZip(string path, params string[] entries)
        {
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var e in entries)
                    using (var w = new StreamWriter(zip.CreateEntry(e).Open())) w.Write(e);
            return path;
        }

        [Fact]
        public void ZipContentsAreSearchedAndTheArchiveRebuiltWithoutMovedEntries()
        {
            using (var w = new WorkFolder())
            {
                string zipFile = MakeZip(w.File("jobs.zip"), "job_1.pdf", "sub/job_2.pdf");
                // As RuleProcessor.searchZipFileContents unpacks into its temp folder.
                string unzipDir = w.Path + "/tmp/ajs-" + ProcessedFile.RandomString(10, false) + "\\";
                Directory.CreateDirectory(unzipDir);
                var handler = new ZipFileHandler(zipFile, unzipDir);
                Assert.Equal(2, handler.files.Count);
                string moved = handler.files.Single(f => f.EndsWith("job_1.pdf"));
                Assert.True(handler.ContainsFile(moved));
                Assert.True(handler.RemoveFile(moved));
                Assert.True(handler.Finish());

                Assert.False(Directory.Exists(unzipDir));
                using (var zip = ZipFile.OpenRead(zipFile))
                    Assert.Equal("job_2.pdf", Path.GetFileName(zip.Entries.Single().FullName.Replace('\\', '/')));
                MakeZip(w.File("evil.zip"), "../escape.txt");
                Assert.Throws<InvalidDataException>(() => new ZipFileHandler(w.File("evil.zip"), unzipDir));
            }
        }

        [Fact]
        public void ArchiveIsKeptWhenItCannotBeRebuilt()
        {
            using (var w = new WorkFolder())
            {
                string zipFile = MakeZip(w.File("jobs.zip"), "job_1.pdf", "job_2.pdf");
                string unzipDir = w.Path + "/tmp/ajs-x\\";
                Directory.CreateDirectory(unzipDir);
                var handler = new ZipFileHandler(zipFile, unzipDir);
                handler.RemoveFile(handler.files.Single(f => f.EndsWith("job_1.pdf")));
                // The other entry's extracted copy is gone, so the rebuild fails.
                File.Delete(handler.files.Single());
                Assert.ThrowsAny<Exception>(() => handler.Finish());
                using (var zip = ZipFile.OpenRead(zipFile))
                    Assert.Equal(2, zip.Entries.Count);

                // Two entries of one path: the second is not extracted, so the archive stays whole.
                MakeZip(w.File("twice.zip"), "job_1.pdf", "job_2.pdf", "job_1.pdf");
                handler = new ZipFileHandler(w.File("twice.zip"), unzipDir);
                handler.RemoveFile(handler.files.Single(f => f.EndsWith("job_2.pdf")));
                handler.Finish();
                using (var zip = ZipFile.OpenRead(w.File("twice.zip")))
                    Assert.Equal(3, zip.Entries.Count);
            }
        }

        [Fact]
        public void ImportedActionPackageYieldsItsHeaderTemplates()
        {
            using (var w = new WorkFolder())
            {
                string package = MakeZip(w.File("set.cadact"), "actions/Canvas.jhdr", "readme.txt");
                string extract = w.Path + "/tmp/ajsunzip-" + ProcessedFile.RandomString(10, true) + @"\";
                Directory.CreateDirectory(extract);
                var zip = new ZipFileHandler(package, extract);
                var headers = zip.files.Where(f => Path.GetExtension(f).ToLower() == ".jhdr").ToList();
                Assert.Equal("Canvas.jhdr", Path.GetFileName(headers.Single().Replace('\\', '/')));
                Assert.Equal("actions/Canvas.jhdr", File.ReadAllText(headers.Single()));
                // The templates found are what the action choices list (exe\Actions\*.jhdr).
                Directory.CreateDirectory(w.File("Actions"));
                File.Copy(headers.Single(), w.File("Actions/Canvas.jhdr"));
                Assert.Contains(MoveType.GetAll(w.File("Actions")), m => m.Id == 0 && m.Name == "Canvas");
            }
        }
    }
}
