/*
 * Runs the Survey upgrade through a StandIn and checks what lands in the NewSite database: survey
 * names and question XML with their apostrophes kept, vote rows keyed by option position, and a
 * record table only for the open survey. The second test runs the upgrade twice on one StandIn, so
 * its counts hold only if a rerun replaces rows instead of adding to them. Each test builds its
 * own StandIn in a using block, which disposes it when the test ends.
 */
using System.Data;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class SurveyTests
    {
        [Fact]
        public void UpgradesSurveysQuestionsVotesAndRecords()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "Survey");

                // Checked before any row is read, so a logged 异常 fails the test even when rows
                // were written.
                Assert.DoesNotContain("异常", log);
                DataTable surveys = db.Query("NewSite", "select SurveyID, SurveyName, QuestionField from PE_Survey order by SurveyID");
                // The apostrophe must come through whole, neither dropped nor doubled by SQL
                // quoting on the way.
                Assert.Equal("网站'满意度", surveys.Rows[0]["SurveyName"]);
                string questions = (string)surveys.Rows[0]["QuestionField"];
                Assert.Contains("<QuestionContent>您的'评价</QuestionContent>", questions);
                Assert.Contains("<string>不'满意</string>", questions);
                // Votes are kept by the option's position within its question.
                DataTable votes = db.Query("NewSite", "select QuestionId, OptionId, VoteAmount from PE_SurveyVote where SurveyId = 1 order by QuestionId, OptionId");
                Assert.Equal(5, votes.Rows.Count);
                // Ordered by QuestionId then OptionId, row 3 is question 3, option 1, with 5
                // votes.
                Assert.Equal(new object[] { 3, 1, 5 }, votes.Rows[3].ItemArray);
                // Only the open survey gets a record table; answers become option positions.
                DataTable records = db.Query("NewSite", "select UserName, Q1, Q2, Q3, Q3Input from PE_SurveyRecord1 order by RecordID");
                // Q1 holds the single position 0, Q3 holds two picks as "0,2", and Q3Input keeps
                // that question's free text.
                Assert.Equal(new object[] { "王五", "王'五", "0", "0,2", "其他'说明" }, records.Rows[0].ItemArray);
                Assert.Equal("1", records.Rows[1]["Q2"]);
                // A count of 0 from sys.objects means no user table named PE_SurveyRecord2 exists.
                Assert.Equal(0, db.Query("NewSite", "select count(*) from sys.objects where object_id = OBJECT_ID('PE_SurveyRecord2') and type in (N'U')").Rows[0][0]);
            }
        }

        [Fact]
        public void ARerunReplacesTheRecordsAndKeepsOneVoteRowAnOption()
        {
            using (StandIn db = new StandIn())
            {
                db.Upgrade("", "Survey");
                string log = db.Upgrade("", "Survey");

                Assert.DoesNotContain("异常", log);
                // After two runs there must still be exactly 2 records; rows left from the first
                // run would raise this count.
                Assert.Equal(2, db.Query("NewSite", "select count(*) from PE_SurveyRecord1").Rows[0][0]);
                // Likewise 6 vote rows in the whole table, one per option, not one per run.
                Assert.Equal(6, db.Query("NewSite", "select count(*) from PE_SurveyVote").Rows[0][0]);
            }
        }
    }
}
