/*
 * Checks the connection test and the ways an upgrade run stops: a target catalog that cannot be
 * opened, a connection string that cannot be read, and a cancelled run. UpgradeInto takes the
 * target connection string, the version text, whether to cancel, and the groups to run.
 */
using System;
using System.IO;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void TestConnectionSaysWhetherTheCatalogCanBeOpened()
        {
            using (StandIn db = new StandIn())
            {
                Assert.True(db.Info("OldSite").TestConnection());
                Assert.True(db.Info("NewSite").TestConnection());
                Assert.False(db.Info("NoSuchSite").TestConnection());
                DbConnectionInfo wrongPassword = db.Info("NewSite");
                // Only the password changes, so the failure comes from the login alone; this needs
                // the NewSite string to hold Password=upgrade.
                wrongPassword.ConnectionString = wrongPassword.ConnectionString.Replace("Password=upgrade", "Password=wrong");
                Assert.False(wrongPassword.TestConnection());
            }
        }

        [Fact]
        public void AFailingTableStopsTheRunAndIsLogged()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.UpgradeInto(db.ConnectionString("NoSuchSite"), "", false, "UserAdmin");

                // ConfigTable is the first table that opens the target.
                Assert.Contains("升级PE_Config失败", log);
                Assert.DoesNotContain("升级管理员信息", log);
                // The error file sits in the application base directory and must name the catalog
                // that failed.
                Assert.Contains("NoSuchSite", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Error.Log")));
                // A connection string that cannot be read fails the first table the same way.
                Assert.Contains("失败", db.UpgradeInto("Data Source", "", false, "UserAdmin"));
            }
        }

        [Fact]
        public void CancelStopsTheRun()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.UpgradeInto(db.ConnectionString("NewSite"), "", true, "UserAdmin");

                Assert.Contains("升级已取消", log);
                Assert.DoesNotContain("升级短消息", log);
                // No message rows reach NewSite, so the run stopped before that table copied
                // anything.
                Assert.Equal(0, db.Query("NewSite", "select count(*) from PE_Message").Rows[0][0]);
            }
        }
    }
}
