using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FileShuffler;
using Xunit;

namespace Tests.FileShuffler
{
    /// <summary>A fresh database in a temp folder, made as MainWindow's constructor makes it.</summary>
    public sealed class Db : IDisposable
    {
        public readonly WorkFolder Folder = new WorkFolder();
        public Db()
        {
            DbManager.DatabaseFile = Folder.File("FileShuffler.db3");
            DbManager.Initialize();
            DbManager.CheckForUpdates();
            // MainWindow's constructor makes the Actions folder beside the program.
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(typeof(DbManager).Assembly.Location), "Actions"));
        }
        public void Dispose() => Folder.Dispose();
    }

    public class DatabaseTests
    {
        [Fact]
        public void SettingsAndWindowPositionAreSavedAndReadBack()
        {
            using (new Db())
            {
                var p = ApplicationProperties.GetApplicationProperties();
                Assert.Equal(10, p.Automated_interval_seconds);
                Assert.Equal("", DbManager.GetWindowPositoin());
                p.Months_old = 3; p.CopyDuplicates = true; p.CopyOrder = "created_date"; p.BarcodeScannerIgnoreEnd = 2;
                Assert.True(ApplicationProperties.AddUpdate(p));
                DbManager.UpdateWindowPosition("10 20 800 600");
                var back = ApplicationProperties.GetApplicationProperties();
                Assert.Equal(new object[] { 3, true, "created_date", 2 }, new object[] { back.Months_old, back.CopyDuplicates, back.CopyOrder, back.BarcodeScannerIgnoreEnd });
                Assert.Equal("10 20 800 600", DbManager.GetWindowPositoin());
            }
        }

        [Fact]
        public void RulesAreAddedCopiedRenamedAndDeletedWithTheirParts()
        {
            using (var db = new Db())
            {
                Rule rule = Rule.AddUpdate(new Rule());
                Assert.Equal("Rule", rule.Name);
                Folder.AddUpdate(new Folder(rule.Id) { Path = db.Folder.Path }, false);
                RuleCondition.AddUpdate(new RuleCondition(rule.Id) { Text = "job" });
                ActionType.AddUpdate(new ActionType(rule.Id) { Folder = db.Folder.File("out") });

                Rule copy = Rule.Copy(rule.Id);
                Assert.Equal("Rule Copy", copy.Name);
                Rule loaded = Rule.GetAllForProcessing("copy", copy.Id)[0];
                Assert.False(loaded.IsActive);
                Assert.Equal(db.Folder.Path, loaded.Folders.Single().Path);
                Assert.Equal("job", loaded.Conditions.Single().Text);
                Assert.Equal(db.Folder.File("out"), loaded.Actions.Single().Folder);

                // Renaming onto a taken name is refused by a suffix, as the rules list shows it.
                Assert.True(Rule.IsDuplicateName(copy.Id, "Rule"));
                copy.Name = "Rule";
                Assert.Equal("Rule Copy0", Rule.AddUpdate(copy).Name);
                Assert.Equal(new[] { "Rule", "Rule Copy0" }, Rule.GetAll().Select(r => r.Name));

                Assert.True(Rule.Delete(rule.Id));
                Assert.Equal(new[] { copy.Id }, Rule.GetAll().Select(r => r.Id));
                Assert.Empty(Folder.GetByRuleID(rule.Id));
                Assert.Empty(RuleCondition.GetByRuleID(rule.Id));
                Assert.Empty(ActionType.GetByRuleID(rule.Id));
                Assert.Single(ActionType.GetByRuleID(copy.Id));
            }
        }

        [Fact]
        public void DateConditionWithoutSearchTextIsLoadedWithTheRestOfTheRule()
        {
            using (var db = new Db())
            {
                Rule rule = Rule.AddUpdate(new Rule { IsActive = true });
                Folder.AddUpdate(new Folder(rule.Id) { Path = db.Folder.Path }, false);
                RuleCondition.AddUpdate(new RuleCondition(rule.Id) { Text = null, DateValue = "2" });
                ActionType.AddUpdate(new ActionType(rule.Id) { Folder = db.Folder.File("out") });

                Rule loaded = Rule.GetAllForProcessing("single", rule.Id).Single();
                Assert.Equal("2", loaded.Conditions.Single().DateValue);
                Assert.Single(loaded.Actions);
                Assert.Equal("2", RuleCondition.GetByRuleID(rule.Id).Single().DateValue);
            }
        }

        [Fact]
        public void FolderPasswordIsStoredEncryptedAndReadBackForProcessing()
        {
            using (new Db())
            {
                Rule rule = Rule.AddUpdate(new Rule { IsActive = true });
                // As FolderSelectorControl.UpdateUserInfo stores a login.
                var folder = Folder.AddUpdate(new Folder(rule.Id) { Path = "ftp://127.0.0.1/in/" }, false);
                folder.Username = "user";
                folder.Password = DbManager.Encrypt("s3cret");
                Folder.AddUpdate(folder, true);

                string stored = Folder.GetByRuleID(rule.Id).Single().Password;
                Assert.NotEqual("s3cret", stored);
                Assert.Equal("s3cret", DbManager.Decrypt(stored));
                Folder forProcessing = Rule.GetAllForProcessing("single", rule.Id).Single().Folders.Single();
                Assert.Equal("user", forProcessing.Username);
                Assert.Equal("s3cret", DbManager.Decrypt(forProcessing.Password));
            }
        }

        [Fact]
        public void LogSearchFiltersByDatesTextAndRules()
        {
            using (new Db())
            {
                Log first = Log.Add(new Log(1) { From = "a.pdf", Note = "Moved File" });
                Log.Add(new Log(2) { From = "b.PDF", Note = "Copied File" });
                string today = DateTime.Now.ToString("yyyyMMdd"), yesterday = DateTime.Now.AddDays(-1).ToString("yyyyMMdd");
                var none = new List<int>();

                Assert.Equal(2, Log.Search(today + "000000", today + "235959", "", none, none).Count);
                Assert.Empty(Log.Search(yesterday + "000000", yesterday + "235959", "", none, none));
                Assert.Equal("b.PDF", Log.Search("", "", "b.pdf", none, none).Single().From);
                Assert.Equal("a.pdf", Log.Search(today + "000000", today + "235959", "", new List<int> { 1 }, none).Single().From);
                Assert.Single(Log.Search("", "", "", none, new List<int> { first.Transaction_Id }));
            }
        }

        [Fact]
        public void ProcessedFilesAreKnownByTheirMd5UntilTheRuleHistoryIsPurged()
        {
            using (var db = new Db())
            {
                string file = db.Folder.File("job.pdf");
                File.WriteAllText(file, "print me");
                string tmp = db.Folder.Path + "/";
                Checksum ck = ProcessedFile.HasFileBeenProcessed(tmp, 7, file, "", "", "", "", DateTime.Now);
                Assert.Equal("e3103e6ba9a2083cf70dc15276926c39", ck.Hash.ToLower());
                Assert.False(ck.IsProcessed);

                ProcessedFile.Add(new ProcessedFile(7, file, false, ck.Hash, DateTime.Now));
                Assert.True(ProcessedFile.HasFileBeenProcessed(tmp, 7, file, "", "", "", "", DateTime.Now).IsProcessed);
                Assert.False(ProcessedFile.HasFileBeenProcessed(tmp, 8, file, "", "", "", "", DateTime.Now).IsProcessed);
                File.WriteAllText(file, "changed");
                Assert.False(ProcessedFile.HasFileBeenProcessed(tmp, 7, file, "", "", "", "", DateTime.Now).IsProcessed);

                File.WriteAllText(file, "print me");
                ProcessedFile.DeleteEntriesForRule(7);
                Assert.False(ProcessedFile.HasFileBeenProcessed(tmp, 7, file, "", "", "", "", DateTime.Now).IsProcessed);
            }
        }
    }
}
