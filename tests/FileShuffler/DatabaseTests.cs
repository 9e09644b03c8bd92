using System.Collections.Generic;
using System.IO;
using FileShuffler;
using Xunit;

namespace Tests.FileShuffler
{
    public class DatabaseTests
    {
        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            using (var w = new WorkFolder())
            {
                DbManager.DatabaseFile = w.File("FileShuffler.db3");
                DbManager.Initialize();
                DbManager.CheckForUpdates();
                var p = ApplicationProperties.GetApplicationProperties();
                Assert.Equal(10, p.Automated_interval_seconds);
                p.Months_old = 3; p.CopyDuplicates = true; p.CopyOrder = "created_date";
                Assert.True(ApplicationProperties.AddUpdate(p));
                var back = ApplicationProperties.GetApplicationProperties();
                Assert.Equal(3, back.Months_old);
                Assert.True(back.CopyDuplicates);
                Assert.Equal("created_date", back.CopyOrder);
            }
        }
    }
}
