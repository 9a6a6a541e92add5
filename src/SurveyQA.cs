/*
 * Converts survey questions into a serialized form. For each survey in the source PE_Survey table
 * it reads that survey's questions and answers, turns each question into a SurveyFieldInfo,
 * serializes the list and writes it into PE_Survey.QuestionField on the target. While the options
 * are gathered, each answer's vote count is also written to PE_SurveyVote on the target.
 * ConnSource keeps its survey reader open for the whole run, so every nested query uses the second
 * source connection ConnSourceTemp, which is opened and closed per call. ConnTarget is likewise
 * opened and closed around each write.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using UpgradeDatabase.BusinessInfo;
using System.Data;

namespace UpgradeDatabase
{
    public class SurveyQA : AbstractTable
    {
        #region AbstractTable 成员

        public override string NewTableName
        {
            get { return "PE_SurveyQuestion"; }
        }

        protected override string CountCommandText
        {
            get { return "Select count(*) from PE_SurveyQuestion"; }
        }

        protected override string SelectCommandText
        {
            get { return "select * from PE_Survey order by SurveyID asc"; }
        }

        /// <summary>
        /// Runs the whole migration itself instead of going through InsertRecord, and returns true
        /// after the last survey has been read; exceptions from the database calls are not caught
        /// here.
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级调查问卷问题与答案....\r\n");
            ConnSource.Open();
            DbCommand cmdSource = this.ConnSource.CreateCommand();            

            cmdSource.CommandText = this.SelectCommandText;
            using(NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                IList<SurveyFieldInfo> fields;
                int surveyId;
                DataTable questionDt;
                Serialize<SurveyFieldInfo> sr;
                string fieldInfo;
                DbCommand cmdTarget;

                while (rdrSource.Read())
                {
                    // A fresh list for each survey, so questions from one survey never carry over
                    // into the next.
                    fields = new List<SurveyFieldInfo>();
                    surveyId = rdrSource.GetInt32("SurveyID");

                    // The question table is fully read and ConnSourceTemp is closed before the
                    // loop below runs, because that loop reopens the same connection in
                    // GetOptionsTable for choice questions.
                    questionDt = GetQuestionTable(surveyId);
                    foreach (DataRow dr in questionDt.Rows)
                    {
                        fields.Add(this.SurveyFieldInfoFromTable(dr, surveyId));
                    }
                    // No update is issued for a survey without questions, so its QuestionField on
                    // the target stays as it was.
                    if (fields.Count == 0)
                    {
                        continue;
                    }

                    sr = new Serialize<SurveyFieldInfo>();
                    fieldInfo = sr.SerializeFieldList(fields);

                    // ConnTarget is opened only after all questions are converted, because
                    // InsertOptionVoteAmount, called during that conversion, opens and closes the
                    // same connection itself.
                    this.ConnTarget.Open();
                    cmdTarget = this.ConnTarget.CreateCommand();
                    DbParameter fieldParam = cmdTarget.CreateParameter();
                    fieldParam.ParameterName = "@QuestionField";
                    // The serialized text is passed as a parameter so it needs no quoting; a null
                    // result is stored as DBNull.
                    fieldParam.Value = (object)fieldInfo ?? DBNull.Value;
                    cmdTarget.Parameters.Add(fieldParam);
                    cmdTarget.CommandText = "update PE_Survey set QuestionField = @QuestionField where SurveyID = " + surveyId;
                    cmdTarget.ExecuteNonQuery();
                    this.ConnTarget.Close();
                }

            }
            ConnSource.Close();

            return true;
        }

        /// <summary>
        /// Left empty: Upgrade above writes the target rows itself and does not call this per-row
        /// hook.
        /// </summary>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            return;
        }


        /// <summary>
        /// Copies one survey's questions, in QuestionID order, into a typed DataTable. The reader
        /// is fully consumed before ConnSourceTemp closes, so the caller can iterate the rows
        /// without an open reader.
        /// </summary>
        private DataTable GetQuestionTable(int surveyId)
        { 
            DataTable questionDt = new DataTable();

            this.ConnSourceTemp.Open();
            DbCommand cmd = this.ConnSourceTemp.CreateCommand();
            cmd.CommandText = string.Format("select QuestionID,QuestionContent,QuestionType,InputType,NotEmpty,DataRight,ContentLength from PE_SurveyQuestion where SurveyID={0} order by QuestionID asc ", surveyId);

            NullableDataReader rdr = new NullableDataReader(cmd.ExecuteReader());

            questionDt.Columns.Add("QuestionID", typeof(int));
            questionDt.Columns.Add("QuestionContent", typeof(string));
            questionDt.Columns.Add("QuestionType", typeof(byte));
            questionDt.Columns.Add("InputType", typeof(byte));
            questionDt.Columns.Add("NotEmpty", typeof(int));
            questionDt.Columns.Add("DataRight", typeof(int));
            questionDt.Columns.Add("ContentLength", typeof(int));
            
            while (rdr.Read())
            {
                DataRow dr = questionDt.NewRow();
                dr["QuestionID"] = rdr.GetInt32("QuestionID");
                dr["QuestionContent"] = rdr.GetString("QuestionContent");
                dr["QuestionType"] = rdr.GetByte("QuestionType");
                dr["InputType"] = rdr.GetByte("InputType");
                dr["NotEmpty"] = rdr.GetInt32("NotEmpty");
                dr["DataRight"] = rdr.GetInt32("DataRight");
                dr["ContentLength"] = rdr.GetInt32("ContentLength");

                questionDt.Rows.Add(dr);
            
            }

            this.ConnSourceTemp.Close();

            return questionDt;
 
        
        }

        /// <summary>
        /// Builds one SurveyFieldInfo from a question row. Source question types 0, 1, 2 and 3
        /// become 0, 2, 3 and 4, so a type 1 question is stored with type 2. Any other value leaves
        /// QuestionType as the new SurveyFieldInfo has it.
        /// </summary>
        private SurveyFieldInfo SurveyFieldInfoFromTable(DataRow dr, int surveyId)
        { 
            SurveyFieldInfo info = new SurveyFieldInfo();
            info.QuestionId = CLng(dr["QuestionID"]);
            info.QuestionContent = GetString(dr["QuestionContent"]);

            int questionType = CLng(dr["QuestionType"]);
            switch (questionType)
            { 
                case 0:
                    info.QuestionType = 0;
                    break;
                case 1:
                    info.QuestionType = 2;
                    break;
                case 2:
                    info.QuestionType = 3;
                    break;
                case 3:
                    info.QuestionType = 4;
                    break;
            }

            // Every non-zero source type, including unmapped ones, loads its option texts into the
            // settings. GetOptions also writes vote counts to the target, so this call performs
            // writes, not just reads.
            if (questionType != 0)
            { 
                info.CopyToSettings(GetOptions(info.QuestionId, surveyId)); 
            }            

            info.InputType = CLng(dr["InputType"]);
            // EnableNull is true exactly when NotEmpty holds 1 and false for every other value;
            // the cast works because the column was created as int.
            info.EnableNull = ((int)dr["NotEmpty"] == 1) ? true : false;
            info.ContentLength = CLng(dr["ContentLength"]);

            return info;
        }

        /// <summary>
        /// Returns the option texts of one question and records each option's vote count under its
        /// zero-based position among the rows Select returns for that question. For example, if
        /// Select returns answers 17, 18 and 20 for question 5, PE_SurveyVote gets OptionID 0, 1
        /// and 2 for them. The answer table for the whole survey is reloaded on every call and
        /// filtered here by QuestionID.
        /// </summary>
        private string[] GetOptions(int questionId, int surveyId)
        { 
            DataTable optionsDt =GetOptionsTable(surveyId);
            DataRow[] rows = optionsDt.Select("QuestionID=" + questionId);
            int i = 0;
            string[] options = new string[rows.Length];
            foreach (DataRow dr in rows)
            { 
                options[i] = GetString(dr["AnswerContent"]);
                InsertOptionVoteAmount(surveyId, questionId, CLng(dr["VoteAmount"]), i);
                i++;
            }

            return options;
        }

        /// <summary>
        /// Null becomes an empty string; anything else, DBNull included, goes through ToString.
        /// </summary>
        private static string GetString(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return obj.ToString();
        }


        /// <summary>
        /// Loads every answer that belongs to any question of the survey, ordered by AnswerID, into
        /// a typed DataTable; callers filter it by QuestionID.
        /// </summary>
        private DataTable GetOptionsTable(int surveyId)
        {
            DataTable dt = new DataTable();

            this.ConnSourceTemp.Open();
            DbCommand cmd = this.ConnSourceTemp.CreateCommand();
            cmd.CommandText = string.Format("SELECT AnswerID,QuestionID,AnswerContent,VoteAmount FROM PE_SurveyAnswer WHERE QuestionID IN (SELECT QuestionID FROM PE_SurveyQuestion WHERE SurveyID={0}) ORDER BY AnswerID ASC",surveyId);

            NullableDataReader rdr = new NullableDataReader(cmd.ExecuteReader());

            dt.Columns.Add("AnswerID", typeof(int));
            dt.Columns.Add("QuestionID", typeof(int));
            dt.Columns.Add("AnswerContent", typeof(string));
            dt.Columns.Add("VoteAmount", typeof(int));

            while (rdr.Read())
            {
                DataRow dr = dt.NewRow();
                dr["AnswerID"] = rdr.GetInt32("AnswerID");
                dr["QuestionID"] = rdr.GetInt32("QuestionID");
                dr["AnswerContent"] = rdr.GetString("AnswerContent");
                dr["VoteAmount"] = rdr.GetInt32("VoteAmount");
                
                dt.Rows.Add(dr);
            }

            this.ConnSourceTemp.Close();

            return dt;
        }


        /// <summary>
        /// Inserts a vote row only when no row with the same survey, question, option and vote
        /// amount exists. Rerunning the upgrade therefore does not duplicate unchanged counts, but
        /// a changed count is added as another row.
        /// </summary>
        private void InsertOptionVoteAmount(int surveyId, int questionId, int voteAmount, int optionId)
        {
            this.ConnTarget.Open();
            DbCommand cmd = this.ConnTarget.CreateCommand();
            
            StringBuilder sb = new StringBuilder();
            sb.Append(" IF NOT EXISTS (SELECT * FROM PE_SurveyVote WHERE SurveyID = " + surveyId + " and QuestionID = " + questionId + " and OptionID = " + optionId + " and VoteAmount = " + voteAmount + ") ");
            sb.Append(" Begin ");
            sb.Append(string.Format("INSERT INTO PE_SurveyVote(SurveyId,QuestionId,OptionId,VoteAmount) VALUES({0},{1},{2},{3})",surveyId,questionId,optionId,voteAmount));
            sb.Append(" End ");
            cmd.CommandText = sb.ToString();

            cmd.ExecuteNonQuery();
            this.ConnTarget.Close();
        }


        #endregion
    }
}
