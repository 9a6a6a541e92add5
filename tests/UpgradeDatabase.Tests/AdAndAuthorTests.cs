/*
 * Runs the advertisement group and the author group, each against a fresh StandIn, and reads the
 * NewSite tables back. The checks cover text holding & and ', and rows that are rebuilt from other
 * rows.
 */
using System.Data;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class AdAndAuthorTests
    {
        [Fact]
        public void UpgradesAdvertisementsZonesAndTheirLinks()
        {
            using (StandIn db = new StandIn())
            {
                // The empty first argument is the old database version text, and the other
                // arguments name the groups of tables that run.
                string log = db.Upgrade("", "Ad");

                Assert.DoesNotContain("异常", log);
                DataTable ads = db.Query("NewSite", "select * from PE_Advertisement order by ADID");
                Assert.Equal("横幅&广告", ads.Rows[0]["ADIntro"]);
                Assert.Equal("O'Flash", ads.Rows[1]["ADName"]);
                DataTable zones = db.Query("NewSite", "select * from PE_AdZone order by ZoneID");
                Assert.Equal(2, zones.Rows.Count);
                // The comma list of zone ids of each advertisement becomes one row a zone.
                DataTable links = db.Query("NewSite", "select ZoneID, ADID from PE_Zone_Advertisement order by ADID, ZoneID");
                Assert.Equal(3, links.Rows.Count);
                // Rows are in ADID, ZoneID order, so with three links the last is ad 2 in zone 2.
                // Object arrays compare element by element with Equals, so the columns must come
                // back as int, the type of the literals.
                Assert.Equal(new object[] { 2, 2 }, links.Rows[2].ItemArray);
            }
        }

        [Fact]
        public void UpgradesAuthorsAndSources()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "Author");

                Assert.DoesNotContain("异常", log);
                DataTable authors = db.Query("NewSite", "select * from PE_Author order by ID");
                Assert.Equal("作家&思想家", authors.Rows[0]["Intro"]);
                Assert.Equal("O'Henry", authors.Rows[1]["AuthorName"]);
                DataTable sources = db.Query("NewSite", "select * from PE_Source order by ID");
                Assert.Equal(2, sources.Rows.Count);
                Assert.Equal("新华社", sources.Rows[0]["SourceName"]);
            }
        }
    }
}
