using System.Data;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class CommonTests
    {
        [Fact]
        public void UpgradesChannelsContentCommentsAndSpecials()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "Common", "Comment");

                // A guest book comment and topic item (module type 4) are skipped, not failed.
                Assert.DoesNotContain("异常", log);
                Assert.Contains("升级专题信息", log);
                // Channel 3 (ClassMaxId 6 + 3) is the article channel node over classes 1 to 3.
                Assert.Equal("9,1,2,3", db.Query("NewSite", "select arrChildID from PE_Nodes where NodeID = 9").Rows[0][0]);
                Assert.Equal("国内'新闻", db.Query("NewSite", "select NodeName from PE_Nodes where NodeID = 2").Rows[0][0]);
                // An old ParentDir without its leading slash.
                Assert.Equal("/Article/News/", db.Query("NewSite", "select ParentDir from PE_Nodes where NodeID = 2").Rows[0][0]);
                DataTable items = db.Query("NewSite", "select * from PE_CommonModel order by GeneralId");
                Assert.Equal(8, items.Rows.Count);
                // An https link is a redirect too.
                Assert.Equal("PE_U_RedirectLink", items.Rows[1]["TableName"]);
                // Paths whose channel and upload folders differ in case still become relative.
                Assert.Equal("Article_UploadFiles/a.jpg", items.Rows[0]["DefaultPicUrl"]);
                Assert.Equal("Article_UploadFiles/b.jpg|Article_UploadFiles/c.jpg", items.Rows[0]["UploadFiles"]);
                Assert.Equal("DYP?WZ", items.Rows[0]["PinyinTitle"]);
                // Each channel's custom field reaches its content table.
                Assert.Equal("新华社", db.Query("NewSite", "select MY_Source from PE_U_C_Article where ID = 1").Rows[0][0]);
                Assert.Equal("高", db.Query("NewSite", "select MY_Level from PE_U_C_Soft where ID = 3").Rows[0][0]);
                Assert.Equal("尼康", db.Query("NewSite", "select MY_Camera from PE_U_C_Photo where ID = 5").Rows[0][0]);
                Assert.Equal("$$$电信下载|1$$$O'网通|2", db.Query("NewSite", "select arrServerName from PE_U_C_Soft where ID = 3").Rows[0][0]);
                // The server-list marker stays in front of the rewritten path.
                Assert.Equal("@@@Soft_UploadSoft/soft/a.zip", db.Query("NewSite", "select DownloadUrl from PE_U_C_Soft where ID = 3").Rows[0][0]);
                Assert.Equal("<b>欢迎</b>", db.Query("NewSite", "select Content from PE_U_Announce where ID = 7").Rows[0][0]);
                DataTable comments = db.Query("NewSite", "select GeneralId, UserName from PE_Comment order by CommentId");
                Assert.Equal(new object[] { 1, 5 }, new[] { comments.Rows[0][0], comments.Rows[1][0] });
                Assert.Equal("游客", comments.Rows[1][1]);
                // The soft favourite (old channel 4) points at the soft's new item.
                Assert.Equal(3, db.Query("NewSite", "select InfoID from PE_Favorite where FavoriteID = 2").Rows[0][0]);
                Assert.Equal(2, db.Query("NewSite", "select count(*) from PE_WordReplaceItem").Rows[0][0]);
                Assert.Equal(5, db.Query("NewSite", "select GeneralId from PE_SpecialInfos where SpecialInfoID = 2").Rows[0][0]);
                Assert.Equal("全站专题", db.Query("NewSite", "select SpecialCategoryName from PE_SpecialCategory where SpecialCategoryID = 4").Rows[0][0]);
            }
        }
    }
}
