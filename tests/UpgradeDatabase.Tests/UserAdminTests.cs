/*
 * Runs the UserAdmin upgrade and checks admins, their roles, user groups, users, friends and
 * messages in NewSite, then the site config file written under Website/Config. One test covers
 * both the table rows and the XML file, so a fault in either part fails it.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class UserAdminTests
    {
        [Fact]
        public void UpgradesAdministratorsUsersAndMessages()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "UserAdmin");

                // This checks for the 升级用户组 step in the log, not for the absence of 异常.
                Assert.Contains("升级用户组", log);
                DataTable admins = db.Query("NewSite", "select * from PE_Admin order by AdminID");
                Assert.Equal(2, admins.Rows.Count);
                Assert.Equal("editor's", admins.Rows[1]["AdminName"]);
                // Assert.Equal against true needs the boxed value to be a bool, not 1.
                Assert.Equal(true, admins.Rows[0]["EnableMultiLogin"]);
                // Admin 1 must hold role 0 in exactly one row.
                Assert.Equal(1, db.Query("NewSite", "select * from PE_Admin_Roles where AdminID = 1 and RoleID = 0").Rows.Count);
                DataTable groups = db.Query("NewSite", "select * from PE_UserGroups order by GroupID");
                // Sorted by GroupID, the groups are -2, 1 and 2, so the negative ID comes first.
                Assert.Equal(new object[] { -2, 1, 2 }, new object[] { groups.Rows[0]["GroupID"], groups.Rows[1]["GroupID"], groups.Rows[2]["GroupID"] });
                Assert.Equal(1, groups.Rows[2]["GroupType"]);
                Assert.Equal("O'Neil", db.Query("NewSite", "select UserName from PE_Users where UserID = 2").Rows[0][0]);
                Assert.Equal(2, db.Query("NewSite", "select * from PE_Friend").Rows.Count);
                DataTable messages = db.Query("NewSite", "select * from PE_Message order by SendTime");
                // Sorted by SendTime, the first message keeps its HTML tags as written, not
                // encoded.
                Assert.Equal("<b>问候</b>", messages.Rows[0]["Content"]);
                Assert.Equal(1, messages.Rows[1]["IsRead"]);
                string siteConfig = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Website/Config/Site.config"));
                // The & in the site name appears as &amp; in the written XML, and TemplateDir
                // points at the 默认方案 folder.
                Assert.Contains("<SiteName>示例&amp;网站</SiteName>", siteConfig);
                Assert.Contains("<TemplateDir>/Template/默认方案</TemplateDir>", siteConfig);
            }
        }
    }
}
