/*
 * Tests for backup sets created under a temporary root. Saved properties and the creation date
 * must survive a round trip through Load. The database-backup flag needs a file in the database
 * folder, not just the folder. The creation-date property name is reserved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace TrackIt.Deployment.Common.Tests
{
    public class BackupSetTests
    {
        [Fact]
        public void ASavedBackupSetLoadsWithItsProperties()
        {
            using (Installation work = new Installation())
            {
                BackupSet created = BackupSet.Create(work.Root, new Dictionary<string, string> { { "Server", "DB01" }, { "Database", "TRACKIT9" } });
                created.Save();

                BackupSet loaded = BackupSet.Load(created.BackupSetRoot);

                Assert.Equal("DB01", loaded.Properties["Server"]);
                Assert.Equal("TRACKIT9", loaded.Properties["Database"]);
                // The caller never passes the creation date, yet the reloaded set must carry the
                // same value.
                Assert.Equal(created.Properties.BackupSetCreatedDate, loaded.Properties.BackupSetCreatedDate);
            }
        }

        [Fact]
        public void ContainsDatabaseBackupOnlyWhenTheDatabaseFolderHoldsAFile()
        {
            using (Installation work = new Installation())
            {
                BackupSet backupSet = BackupSet.Create(work.Root, new Dictionary<string, string>());
                Assert.False(backupSet.ContainsDatabaseBackup);

                backupSet.DatabaseDirectory.Create();
                Assert.False(backupSet.ContainsDatabaseBackup);

                File.WriteAllText(Path.Combine(backupSet.DatabaseDirectory.FullName, "TRACKIT9.bak"), "backup");
                Assert.True(backupSet.ContainsDatabaseBackup);
            }
        }

        [Fact]
        public void ACallerPropertyNamedBackupSetCreatedDateThrows()
        {
            // BackupSetCreatedDate is a reserved property name, so passing it among the caller's
            // properties must throw ArgumentException.
            Assert.Throws<ArgumentException>(() =>
                BackupSet.Create(new DirectoryInfo(Path.GetTempPath()), new Dictionary<string, string> { { "BackupSetCreatedDate", "20240102030405" } }));
        }
    }
}
