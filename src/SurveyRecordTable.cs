/*
 * Recreates each open survey's answer-record table on the target and copies its rows across.
 * Upgrade walks the source PE_Survey table. For a survey whose IsOpen is 1, it reads the
 * questions, then drops and creates a table named PE_SurveyRecord plus the survey id, with columns
 * per question. If that succeeds, it loads the answers and copies every record row, turning choice
 * answers from answer ids into zero-based option positions. ConnSource holds the survey reader
 * throughout, so nested reads use ConnSourceTemp, while ConnTarget is opened once per survey and
 * shared by table creation and the inserts.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;

namespace UpgradeDatabase
{
    public class SurveyRecordTable : AbstractTable
    {

        #region AbstractTable 成员

        public override string NewTableName
        {
            get { return "PE_SurveyRecord"; }
        }

        protected override string CountCommandText
        {
            get { return "Select count(*) from PE_SurveyAnswer"; }
        }

        protected override string SelectCommandText
        {
            get { return "select * from PE_Survey order by SurveyID asc"; }
        }

        /// <summary>
        /// Returns true after the last survey; a survey whose IsOpen is not 1 gets no record table
        /// at all.
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级调查问卷记录....\r\n");
            ConnSource.Open();
            DbCommand cmdSource = this.ConnSource.CreateCommand();

            cmdSource.CommandText = this.SelectCommandText;
            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    if (rdrSource.GetInt32("IsOpen") == 1)
                    {
                        int surveyId = rdrSource.GetInt32("SurveyID");

                        DataTable questionDt = GetQuestionTable(surveyId);
                        // Opened here rather than inside the helpers, because CreateRecordTable
                        // and ProcessSurveyRecord both create commands on ConnTarget and expect it
                        // to be open.
                        this.ConnTarget.Open();

                        // When the table cannot be created, that survey's records are not copied
                        // and the loop moves on.
                        if (CreateRecordTable(surveyId, questionDt))
                        {
                            DataTable optionsDt = GetOptionsTable(surveyId);

                            ProcessSurveyRecord(surveyId, questionDt, optionsDt);
                        }
                        
                        this.ConnTarget.Close();
                    }

                }
            }
            ConnSource.Close();

            return true;
        }

        /// <summary>
        /// Upgrade above does not call this hook; calling it throws.
        /// </summary>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion



        /// <summary>
        /// Builds and runs one SQL Server batch that drops any existing user table of this name and
        /// creates it anew. The new table has RecordID, SurveyID, UserName, IP and SubmitTime plus
        /// columns per question. Any exception yields false instead of propagating.
        /// </summary>
        private bool CreateRecordTable(int surveyId, DataTable questionDt)
        { 
            string recordName = "PE_SurveyRecord" + surveyId;

            try
            {
                StringBuilder sb = new StringBuilder(256);
                sb.Append(" IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID('" + recordName + "') AND type in (N'U')) ");
                sb.Append(" Begin ");
                sb.Append(" drop table " + recordName);
                sb.Append(" End ");
                sb.Append("CREATE TABLE " + recordName + " ([RecordID] [int] IDENTITY (1, 1) PRIMARY KEY," +
                      "[SurveyID] [int],[UserName] [nvarchar](255)," +
                      "[IP] [nvarchar](255),[SubmitTime] [datetime],");

                foreach (DataRow dr in questionDt.Rows)
                {
                    int questionId = CLng(dr["QuestionID"]);
                    int questionType =CLng(dr["QuestionType"]);
                    int inputType = CLng(dr["InputType"]);

                    // The column is named Q followed by the question id, matching the source
                    // record table's columns that ProcessSurveyRecord reads.
                    sb.Append(" [Q" + questionId + "] ");

                    // Type 0 is text: nvarchar(255) when InputType is 1, otherwise ntext. Types 1
                    // to 3 store option positions in nvarchar(255), plus a column named Q, the id
                    // and Input, which is nvarchar(255) for InputType 1 or ntext for InputType 2.
                    // For example, question 7 of type 1 with InputType 2 adds [Q7]
                    // [nvarchar](255),[Q7Input][ntext],.
                    switch (questionType)
                    { 
                        case 0:
                            if (inputType == 1)
                            {
                                sb.Append(" [nvarchar](255)");
                            }
                            else
                            {
                                sb.Append(" [ntext]");
                            }
                            break;
                        case 1:
                        case 2:
                        case 3:
                            sb.Append(" [nvarchar](255)");
                            if (inputType == 1)
                            {
                                sb.Append(",[Q" + questionId + "Input][nvarchar](255)");
                            }
                            else if (inputType == 2)
                            {
                                sb.Append(",[Q" + questionId + "Input][ntext]");
                            }
                            break;
                        default:
                            sb.Append(" [nvarchar](255)");
                            break;

                    }
                    sb.Append(",");
                }

                // Drops the comma after the last column. With no questions this is the comma after
                // SubmitTime, so the statement still ends on a column definition.
                sb.Replace(",", "", sb.Length - 1, 1);
                sb.Append(" )");

                DbCommand cmdTarget = this.ConnTarget.CreateCommand();
                cmdTarget.CommandText = sb.ToString();
                cmdTarget.ExecuteNonQuery();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The same typed copy of the survey's questions as in SurveyQA, in QuestionID order. Its
        /// row order fixes the column order of both the created table and every INSERT.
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
        /// Reads every row of the source record table through ConnSourceTemp and appends one INSERT
        /// per row into a single batch. The batch runs on ConnTarget only after the reader is
        /// exhausted, and a source table with no rows sends nothing.
        /// </summary>
        private void ProcessSurveyRecord(int surveyId, DataTable questionDt,DataTable optionsDt)
        { 
            string recordName = "PE_SurveyRecord" + surveyId;

            StringBuilder sb = new StringBuilder(128);


            ConnSourceTemp.Open();
            DbCommand cmdTemp = this.ConnSourceTemp.CreateCommand();
            cmdTemp.CommandText = "select * from " + recordName;
            NullableDataReader rdrTemp = new NullableDataReader(cmdTemp.ExecuteReader());
            while (rdrTemp.Read())
            {
                // Collects this row's values in the same order as the column names appended below,
                // one or two per question.
                string values = string.Empty;

                sb.Append(" INSERT INTO " + recordName + "(SurveyID,UserName,IP,SubmitTime,");
                foreach (DataRow dr in questionDt.Rows)
                {
                    int questionId = CLng(dr["QuestionID"]);
                    sb.Append("Q" + questionId + ",");

                    int questionType = CLng(dr["QuestionType"]);

                    switch (questionType)
                    { 
                        case 1:
                        case 2:
                        case 3:
                            // A choice question with a free-text input stores both parts in one
                            // source column, separated by $$: the chosen answer ids come before it
                            // and the typed text after. For example, 12,15$$other becomes '1,2'
                            // when the question's answers are 11, 12 and 15, and becomes 'other'
                            // for the input column. Without $$ the input value is empty.
                            if (CLng(dr["InputType"]) > 0)
                            {
                                sb.Append("Q" + questionId + "Input" + ",");

                                string[] arrValue = rdrTemp.GetString("Q" + questionId).Split(new string[]{"$$"},StringSplitOptions.None);
                                values = values + "'" +  GetOptionIndex(surveyId, questionId, GetString(arrValue[0]), optionsDt) + "'" +
                                    ",'" + EscapeSql(GetString(arrValue.Length > 1 ? arrValue[1] : null)) + "'" + ",";
                            }
                            else
                            {
                                values = values + "'" + GetOptionIndex(surveyId, questionId, rdrTemp.GetString("Q" + questionId), optionsDt) + "'" + ",";
                            }

                            break;
                        default:
                            // Text and other types are copied as the value GetInsertString renders
                            // for the INSERT.
                            values = values + rdrTemp.GetInsertString("Q" + questionId) + ",";
                            break;
                    }

                }
                // Removes the comma after the last column name. sb already holds earlier rows'
                // statements, but only its final character is touched.
                sb.Replace(",", "", sb.Length - 1, 1);
                sb.Append(") Values (");
                sb.Append(surveyId + ",'" + EscapeSql(rdrTemp.GetString("UserName")) + "','" +
                          EscapeSql(rdrTemp.GetString("IP")) + "'," + rdrTemp.GetInsertDateTime("SubmitTime") + "," + values.TrimEnd(new char[] { ',' }) + ")  ");

            }
            ConnSourceTemp.Close();

            if (sb.Length != 0)
            {
                DbCommand cmdTarget = this.ConnTarget.CreateCommand();
                cmdTarget.CommandText = sb.ToString();
                cmdTarget.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Null becomes empty; everything else goes through ToString.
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
        /// Turns a comma-separated list of answer ids into the matching zero-based positions among
        /// the question's answer rows, the same positions that SurveyQA's GetOptions uses as
        /// OptionID. Ids are trimmed before matching, and an empty or null list gives an empty
        /// string.
        /// </summary>
        private string GetOptionIndex(int surveyId,int questionId, string optionIdList, DataTable optionsDt)
        {
            if (string.IsNullOrEmpty(optionIdList))
            {
                return string.Empty;
            }

            DataRow[] drList = optionsDt.Select("QuestionID=" + questionId);
            string[] options = optionIdList.Split(new char[] { ',' });
            string result = string.Empty;
            foreach (string optionId in options)
            {
                result = result + GetIndex(drList, optionId.Trim()) + ",";
            }

            return result.TrimEnd(new char[] { ',' });
        }

        /// <summary>
        /// Linear search that compares answer ids as text. An id that no row holds returns the row
        /// count, for example 3 for a question with three answers.
        /// </summary>
        private string GetIndex(DataRow[] drList, string option)
        {
            int j = 0;
            foreach (DataRow dr in drList)
            {
                if (dr["AnswerID"].ToString() == option)
                {
                    break;
                }
                else
                {
                    j++;
                }
            }

            return j.ToString();
        }


        /// <summary>
        /// Loads every answer of the survey's questions in AnswerID order; Upgrade builds it once
        /// per survey and GetOptionIndex filters it per question.
        /// </summary>
        private DataTable GetOptionsTable(int surveyId)
        {
            DataTable dt = new DataTable();

            this.ConnSourceTemp.Open();
            DbCommand cmd = this.ConnSourceTemp.CreateCommand();
            cmd.CommandText = string.Format("SELECT AnswerID,QuestionID,AnswerContent,VoteAmount FROM PE_SurveyAnswer WHERE QuestionID IN (SELECT QuestionID FROM PE_SurveyQuestion WHERE SurveyID={0}) ORDER BY AnswerID ASC", surveyId);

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

    }
}
