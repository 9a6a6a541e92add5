using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;

namespace UpgradeDatabase {
    /// <summary>
    /// Copies no rows itself. It serializes each survey's questions into QuestionField on the
    /// target PE_Survey row and writes option vote counts to PE_SurveyVote.
    /// </summary>
    public class SurveyQA : AbstractTable {
        public override string NewTableName {
            get { return "PE_SurveyQuestion"; }
        }

        protected override string CountCommandText {
            get { return "Select count(*) from PE_SurveyQuestion"; }
        }

        protected override string SelectCommandText {
            get { return "select * from PE_Survey order by SurveyID asc"; }
        }

        /// <summary>
        /// Replaces the base flow entirely and returns true whenever no exception escapes.
        /// </summary>
        public override bool Upgrade() {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级调查问卷问题与答案....\r\n");
            this.ConnSource.Open();
            DbCommand cmd = this.ConnSource.CreateCommand();
            cmd.CommandText = SelectCommandText;

            using (NullableDataReader reader = new NullableDataReader(cmd.ExecuteReader())) {
                while (reader.Read()) {
                    IList<SurveyFieldInfo> questions = new List<SurveyFieldInfo>();
                    int surveyId = reader.GetInt32("SurveyID");
                    //取出所有的问题，并加入list里
                    DataTable survey = GetQuestionTable(surveyId);
                    foreach (DataRow question in survey.Rows) {
                        questions.Add(SurveyFieldInfoFromTable(question, surveyId));
                    }

                    // Surveys without questions leave QuestionField untouched.
                    if (questions.Count != 0) {
                        //生成Questions的序列化字符串
                        Serialize<SurveyFieldInfo> serializeUtil = new Serialize<SurveyFieldInfo>();
                        string serializedQuestionsString = serializeUtil.SerializeFieldList(questions);

                        this.ConnTarget.Open();
                        DbCommand targetCommand = this.ConnTarget.CreateCommand();
                        // Single quotes are doubled so the serialized text stays inside the SQL
                        // literal; a null result is written as empty.
                        targetCommand.CommandText = "update PE_Survey set QuestionField = '" + (serializedQuestionsString ?? string.Empty).Replace("'", "''") + "' where SurveyID = " + surveyId;
                        targetCommand.ExecuteNonQuery();
                        this.ConnTarget.Close();
                    }
                }
            }

            this.ConnSource.Close();
            return true;
        }

        /// <summary>
        /// Left empty because Upgrade does all the writing.
        /// </summary>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource) {

        }

        /// <summary>
        /// Uses ConnSourceTemp because ConnSource still holds the open PE_Survey reader in Upgrade.
        /// Copying into a DataTable lets this connection close before the option queries reuse it.
        /// </summary>
        private DataTable GetQuestionTable(int surveyId) {
            DataTable result = new DataTable();
            this.ConnSourceTemp.Open();
            DbCommand cmd = this.ConnSourceTemp.CreateCommand();
            cmd.CommandText = string.Format(
                @"select QuestionID,QuestionContent,QuestionType,InputType,NotEmpty,DataRight,ContentLength from PE_SurveyQuestion where SurveyID={0} order by QuestionID asc ",
                surveyId);
            NullableDataReader reader = new NullableDataReader(cmd.ExecuteReader());
            result.Columns.Add("QuestionID", typeof(int));
            result.Columns.Add("QuestionContent", typeof(string));
            result.Columns.Add("QuestionType", typeof(byte));
            result.Columns.Add("InputType", typeof(byte));
            result.Columns.Add("NotEmpty", typeof(int));
            result.Columns.Add("DataRight", typeof(int));
            result.Columns.Add("ContentLength", typeof(int));

            while (reader.Read()) {
                DataRow dr = result.NewRow();
                dr["QuestionID"] = reader.GetInt32("QuestionID");
                dr["QuestionContent"] = reader.GetString("QuestionContent");
                dr["QuestionType"] = reader.GetByte("QuestionType");
                dr["InputType"] = reader.GetByte("InputType");
                dr["NotEmpty"] = reader.GetInt32("NotEmpty");
                dr["DataRight"] = reader.GetInt32("DataRight");
                dr["ContentLength"] = reader.GetInt32("ContentLength");
                result.Rows.Add(dr);
            }

            this.ConnSourceTemp.Close();
            return result;
        }

        private SurveyFieldInfo SurveyFieldInfoFromTable(DataRow dr, int surveyId) {
            SurveyFieldInfo sfi = new SurveyFieldInfo();
            sfi.QuestionId = CLng(dr["QuestionID"]);
            sfi.QuestionContent = GetString(dr["QuestionContent"]);
            // Source types 0, 1, 2, 3 become 0, 2, 3, 4. Any other value leaves QuestionType
            // unset.
            int sourceQuestionType = CLng(dr["QuestionType"]);

            // question type mapping
            switch (sourceQuestionType) {
                case 0:
                    sfi.QuestionType = 0;
                    break;
                case 1:
                    sfi.QuestionType = 2;
                    break;
                case 2:
                    sfi.QuestionType = 3;
                    break;
                case 3:
                    sfi.QuestionType = 4;
                    break;
                default:
                    break;
            }

            // Type 0 questions get no options, and so no vote rows.
            if (sourceQuestionType != 0) {
                sfi.CopyToSettings(GetOptions(sfi.QuestionId, surveyId));
            }

            sfi.InputType = CLng(dr["InputType"]);
            sfi.EnableNull = ((((int)dr["NotEmpty"]) == 1 ? 1 : 0) == 1);
            sfi.ContentLength = CLng(dr["ContentLength"]);
            return sfi;
        }

        /// <summary>
        /// Option index i is the answer's position within its question, ordered by AnswerID. It is
        /// stored as OptionID, so option text and vote rows line up by position.
        /// </summary>
        private string[] GetOptions(int questionId, int surveyId) {
            DataTable dt = GetOptionsTable(surveyId);
            DataRow[] drs = dt.Select("QuestionID=" + questionId.ToString());
            int i = 0;

            string[] options = new string[drs.Length];

            foreach (DataRow dr in drs) {
                //获取选项
                options[i] = GetString(dr["AnswerContent"]);
                //写入投票数
                InsertOptionVoteAmount(surveyId, questionId, CLng(dr["VoteAmount"]), i);
                i++;
            }
            return options;
        }

        /// <summary>
        /// Null becomes an empty string; any other value uses ToString.
        /// </summary>
        private static string GetString(object obj) {
            if (obj == null) return string.Empty;
            return obj.ToString();
        }

        private DataTable GetOptionsTable(int surveyId) {
            DataTable result = new DataTable();
            this.ConnSourceTemp.Open();
            DbCommand cmd = this.ConnSourceTemp.CreateCommand();
            cmd.CommandText = string.Format("SELECT AnswerID,QuestionID,AnswerContent,VoteAmount " +
                "FROM PE_SurveyAnswer WHERE QuestionID IN " +
                "(SELECT QuestionID FROM PE_SurveyQuestion WHERE SurveyID={0}) ORDER BY AnswerID ASC",
                surveyId);
            NullableDataReader reader = new NullableDataReader(cmd.ExecuteReader());
            result.Columns.Add("AnswerID", typeof(int));
            result.Columns.Add("QuestionID", typeof(int));
            result.Columns.Add("AnswerContent", typeof(string));
            result.Columns.Add("VoteAmount", typeof(int));

            while (reader.Read()) {
                DataRow dr = result.NewRow();
                dr["AnswerID"] = reader.GetInt32("AnswerID");
                dr["QuestionID"] = reader.GetInt32("QuestionID");
                dr["AnswerContent"] = reader.GetString("AnswerContent");
                dr["VoteAmount"] = reader.GetInt32("VoteAmount");
                result.Rows.Add(dr);
            }

            this.ConnSourceTemp.Close();
            return result;
        }

        private void InsertOptionVoteAmount(int surveyId, int questionId, int voteAmount, int optionId) {
            ConnTarget.Open();
            DbCommand cmd = ConnTarget.CreateCommand();
            StringBuilder sb = new StringBuilder();
            // The guard skips a vote row already present with the same survey, question, option
            // and amount. A rerun with a changed amount inserts another row.
            sb.Append(" IF NOT EXISTS (SELECT * FROM PE_SurveyVote WHERE SurveyID = " + surveyId + " and QuestionID = " + questionId + " and OptionID = " + optionId +" and VoteAmount = " + voteAmount  + ") ");
            sb.Append(" Begin ");
            sb.Append(string.Format(@"INSERT INTO PE_SurveyVote(SurveyId,QuestionId,OptionId,VoteAmount) VALUES({0},{1},{2},{3})", surveyId, questionId, optionId, voteAmount));
            sb.Append(" End ");

            cmd.CommandText = sb.ToString();
            cmd.ExecuteNonQuery();
            ConnTarget.Close();
        }
    }
}
