/*
 * Upgrades the customer-relations tables into NewSite and checks a sample of each: text with & and
 * ', money read back as decimal, a missing time as DBNull, and dictionary values joined with $.
 */
using System.Data;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class CrmTests
    {
        [Fact]
        public void UpgradesClientsContactsCompaniesComplaintsServicesAndDictionary()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "Crm");

                Assert.DoesNotContain("异常", log);
                DataTable clients = db.Query("NewSite", "select * from PE_Client order by ClientID");
                Assert.Equal("重要&客户", clients.Rows[0]["Remark"]);
                // 1234.56m is a decimal, so Balance must come back as decimal and not double for
                // Equals to hold.
                Assert.Equal(1234.56m, clients.Rows[0]["Balance"]);
                Assert.Equal(System.DBNull.Value, clients.Rows[0]["LastServiceTime"]);
                // The contact takes the user name of the member that points at it.
                DataTable contacts = db.Query("NewSite", "select UserName, Family from PE_Contacter order by ContacterID");
                Assert.Equal(new object[] { "王五", "三口&之家" }, contacts.Rows[0].ItemArray);
                Assert.Equal("O'Neil", contacts.Rows[1]["UserName"]);
                Assert.Equal("company.gif", db.Query("NewSite", "select CompanyPic from PE_Company where CompanyID = 1").Rows[0][0]);
                Assert.Equal("<b>投诉</b>", db.Query("NewSite", "select Content from PE_ComplainItem where ItemID = 1").Rows[0][0]);
                // The doubled quote is the SQL escape, so the title searched for is 安装'服务.
                Assert.Equal(1, db.Query("NewSite", "select OrderID from PE_ServiceItem where ServiceTitle = '安装''服务'").Rows[0][0]);
                DataTable dictionary = db.Query("NewSite", "select FieldValue from PE_Dictionary order by FieldID");
                // The three dictionary values are compared as one array, and the third must be an
                // empty string, not DBNull.
                Assert.Equal(new object[] { "华南$华北$华东", "IT$O'Reilly&Co", "" }, new[] { dictionary.Rows[0][0], dictionary.Rows[1][0], dictionary.Rows[2][0] });
            }
        }
    }
}
