/*
 * Upgrades the common tables and the guest book together and follows the data through: kinds
 * become nodes, a topic becomes an item of the guest book model with its own row, and a reply
 * becomes a comment on that item.
 */
using System.Data;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class GuestTests
    {
        [Fact]
        public void UpgradesGuestKindsToNodesAndPostsToItemsAndReplies()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "Common", "Guest");

                Assert.DoesNotContain("异常", log);
                // Kinds become nodes under the guest book channel node (ClassMaxId 6 + channel 2).
                DataTable kinds = db.Query("NewSite", "select NodeID, NodeName, ParentID from PE_Nodes where ParentID = 8 order by NodeID");
                Assert.Equal(2, kinds.Rows.Count);
                Assert.Equal("O'问题", kinds.Rows[1]["NodeName"]);
                // A topic becomes an item of the guest book model; its reply a comment on it.
                DataTable item = db.Query("NewSite", "select GeneralId, NodeId, Title from PE_CommonModel where TableName = 'PE_U_GuestBook'");
                Assert.Equal(1, item.Rows.Count);
                // The topic belongs to the first kind, so its item sits on that kind's node.
                Assert.Equal(kinds.Rows[0]["NodeID"], item.Rows[0]["NodeId"]);
                DataTable post = db.Query("NewSite", "select * from PE_U_GuestBook where ID = " + item.Rows[0]["GeneralId"]);
                Assert.Equal("<p>留言内容</p>", post.Rows[0]["GuestContent"]);
                // The reply time must come back as a DateTime equal to the second.
                Assert.Equal(new System.DateTime(2008, 9, 3, 10, 0, 0), post.Rows[0]["GuestReplyDateTime"]);
                DataTable reply = db.Query("NewSite", "select GeneralId, UserName, Content, IsPrivate from PE_Comment");
                // ItemArray is compared element by element with Equals, so IsPrivate must come
                // back as bool and GeneralId as the same type the item query gave.
                Assert.Equal(new object[] { item.Rows[0]["GeneralId"], "O'Brien", "回复'内容", true }, reply.Rows[0].ItemArray);
            }
        }
    }
}
