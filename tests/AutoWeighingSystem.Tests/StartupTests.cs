/*
 * Startup checks against the test database. The B_MainForm connection check throws when the server
 * cannot be reached, while Mtd's check records the outcome in DatabaseConnectionOK instead.
 * Mtd.ClearLogs is checked to delete old log files under Log.LogPath.
 */
using System;
using System.IO;
using AutoScale.BLL.AWS;
using Common;
using Xunit;

namespace AutoWeighingSystem.Tests
{
    [Collection("Database")]
    public class StartupTests
    {
        /// <summary>
        /// Points at port 1 on the local host with a two-second connect timeout, so the failure
        /// test ends quickly.
        /// </summary>
        internal const string Unreachable = "Server=127.0.0.1;Port=1;Database=awstest;User ID=root;Connection Timeout=2";

        [Fact]
        public void DatabaseCheckPassesForTheTestDatabase()
        {
            new B_MainForm().TestDBConn();
            Mtd.TestDBConn();
            Assert.True(Mtd.DatabaseConnectionOK);
        }

        [Fact]
        public void DatabaseCheckFailsWhenTheServerCannotBeReached()
        {
            // The using block restores the real connection string even when an assertion throws.
            using (new ConnectionStringScope(Unreachable))
            {
                Assert.ThrowsAny<Exception>(() => new B_MainForm().TestDBConn());
                Mtd.TestDBConn();
                Assert.False(Mtd.DatabaseConnectionOK);
            }
        }

        [Fact]
        public void ClearLogsRemovesOnlyOldLogFiles()
        {
            string dir = Path.Combine(Log.LogPath, "ClearLogsTest");
            Directory.CreateDirectory(dir);
            string oldFile = Path.Combine(dir, "old.txt");
            string newFile = Path.Combine(dir, "new.txt");
            string other = Path.Combine(dir, "keep.dat");
            File.WriteAllText(oldFile, "x");
            File.WriteAllText(newFile, "x");
            File.WriteAllText(other, "x");
            // The files are dated one day past the keep limit. keep.dat gets the same age but must
            // survive, so age alone does not decide what is deleted.
            File.SetLastWriteTime(oldFile, DateTime.Now.AddDays(-Mtd.LogKeepDays - 1));
            File.SetLastWriteTime(other, DateTime.Now.AddDays(-Mtd.LogKeepDays - 1));

            new Mtd().ClearLogs();

            Assert.False(File.Exists(oldFile));
            Assert.True(File.Exists(newFile));
            Assert.True(File.Exists(other));
        }
    }
}
