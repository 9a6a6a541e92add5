using System;
using System.Text;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using UpgradeDatabase;

namespace UpgradeDatabase
{
    public class SurveyRecordTable : AbstractTable
    {
        public override string NewTableName
        {
            get { return "PE_SurveyRecord"; }
        }
        protected override string CountCommandText
        {
            get
            {
                return "Select count(*) from PE_SurveyAnswer";
            }
        }

        protected override string SelectCommandText
        {
            get
            {
                return "select * from PE_Survey order by SurveyID asc";
            }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级调查问卷记录....\r\n");
            ConnSource.Open();
            DbCommand cmdSource = ConnSource.CreateCommand();
            cmdSource.CommandText = SelectCommandText;
            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    if (rdrSource.GetInt32("IsOpen") == 1)
                    {
                        //创建调查问卷表
                        int surveyId = rdrSource.GetInt32("SurveyID");
                        DataTable questionDt = GetQuestionTable(surveyId);
                        ConnTarget.Open();
                        if (CreateRecordTable(surveyId, questionDt))
                        {
                            DataTable optionsDt = GetOptionsTable(surveyId);
                            ProcessSurveyRecord(surveyId, questionDt, optionsDt);
                        }
                        ConnTarget.Close();
                    }
                }
            }
            ConnSource.Close();
            return true;
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// 创建调查问卷记录表
        /// </summary>
        private bool CreateRecordTable(int surveyId, DataTable questionDt)
        {
            string recordTableName = NewTableName + surveyId.ToString();
            try
            {
                StringBuilder builderSql = new StringBuilder(256);
                builderSql.Append(" IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID('" + recordTableName + "') AND type in (N'U')) ");
                builderSql.Append(" Begin ");
                builderSql.Append(" drop table " + recordTableName);
                builderSql.Append(" End ");

                builderSql.Append("CREATE TABLE " + recordTableName + " ([RecordID] [int] IDENTITY (1, 1) PRIMARY KEY,[SurveyID] [int],[UserName] [nvarchar](255),[IP] [nvarchar](255),[SubmitTime] [datetime],");
                //根据题目动态创建记录表
                foreach (DataRow dr in questionDt.Rows)
                {
                    int questionId = CLng(dr["QuestionID"]);
                    int questionType = CLng(dr["QuestionType"]);
                    int inputType = CLng(dr["InputType"]);
                    builderSql.Append(" [Q" + questionId + "] ");

                    switch (questionType)
                    {
                        case (int)DradeZo.Enums.SurveyQuestionType.CompletionQuestion:
                            if (inputType == (int)DradeZo.Enums.SurveyInputType.SingleLine)
                            {
                                builderSql.Append(" [nvarchar](255)");
                            }
                            else
                            {
                                //留言反馈
                                builderSql.Append(" [ntext]");
                            }
                            break;
                        case (int)DradeZo.Enums.SurveyQuestionType.OptionQuestion:
                        case (int)DradeZo.Enums.SurveyQuestionType.FillBlankQuestion:
                        case (int)DradeZo.Enums.SurveyQuestionType.SortQuestion:
                            builderSql.Append(" [nvarchar](255)");
                            if (inputType == (int)DradeZo.Enums.SurveyInputType.SingleLine)
                            {
                                builderSql.Append(",[Q" + questionId + "Input][nvarchar](255)");
                            }
                            else if (inputType == (int)DradeZo.Enums.SurveyInputType.MultiLine)
                            {
                                builderSql.Append(",[Q" + questionId + "Input][ntext]");
                            }
                            break;
                        default:
                            builderSql.Append(" [nvarchar](255)");
                            break;
                    }
                    builderSql.Append(",");
                }
                builderSql.Replace(",", "", builderSql.Length - 1, 1);
                builderSql.Append(" )");

                DbCommand cmdTarget = ConnTarget.CreateCommand();
                cmdTarget.CommandText = builderSql.ToString();
                cmdTarget.ExecuteNonQuery();

            }
            catch
            {
                //建立创建失效
                return false;
            }
            return true;
        }


        private DataTable GetQuestionTable(int surveyId)
        {
            DataTable dt = new DataTable();
            ConnSourceTemp.Open();
            DbCommand cmdSource = ConnSourceTemp.CreateCommand();
            cmdSource.CommandText = string.Format("select QuestionID,QuestionContent,QuestionType,InputType,NotEmpty,DataRight,ContentLength from PE_SurveyQuestion where SurveyID={0} order by QuestionID asc ", surveyId);
            NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader());
            dt.Columns.Add("QuestionID", typeof(int));
            dt.Columns.Add("QuestionContent", typeof(string));
            dt.Columns.Add("QuestionType", typeof(byte));
            dt.Columns.Add("InputType", typeof(byte));
            dt.Columns.Add("NotEmpty", typeof(int));
            dt.Columns.Add("DataRight", typeof(int));
            dt.Columns.Add("ContentLength", typeof(int));
            while (rdrSource.Read())
            {
                DataRow dr = dt.NewRow();
                dr["QuestionID"] = rdrSource.GetInt32("QuestionID");
                dr["QuestionContent"] = rdrSource.GetString("QuestionContent");
                dr["QuestionType"] = rdrSource.GetByte("QuestionType");
                dr["InputType"] = rdrSource.GetByte("InputType");
                dr["NotEmpty"] = rdrSource.GetInt32("NotEmpty");
                dr["DataRight"] = rdrSource.GetInt32("DataRight");
                dr["ContentLength"] = rdrSource.GetInt32("ContentLength");
                dt.Rows.Add(dr);
            }
            ConnSourceTemp.Close();
            return dt;
        }

        /// <summary>
        /// 处理调查问卷记录
        /// </summary>
        private void ProcessSurveyRecord(int surveyId, DataTable questionDt, DataTable optionsDt)
        {
            string recordTableName = NewTableName + surveyId.ToString();
            StringBuilder builderSql = new StringBuilder(128);
            ConnSourceTemp.Open();
            DbCommand cmdSource = ConnSourceTemp.CreateCommand();
            cmdSource.CommandText = "select * from " + recordTableName;
            NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader());
            while (rdrSource.Read())
            {
                string sqlValue = string.Empty;
                builderSql.Append(" INSERT INTO " + recordTableName + "(SurveyID,UserName,IP,SubmitTime,");
                foreach (DataRow dr in questionDt.Rows)
                {
                    int questionId = CLng(dr["QuestionID"]);

                    builderSql.Append("Q" + questionId.ToString() + ",");

                    int questionType = CLng(dr["QuestionType"]);
                    switch (CLng(dr["QuestionType"]))
                    {
                        case (int)DradeZo.Enums.SurveyQuestionType.OptionQuestion:
                        case (int)DradeZo.Enums.SurveyQuestionType.FillBlankQuestion:
                        case (int)DradeZo.Enums.SurveyQuestionType.SortQuestion:
                            //选项转换
                            if (CLng(dr["InputType"]) > 0)
                            {
                                builderSql.Append("Q" + questionId.ToString() + "Input,");
                                string str = rdrSource.GetString("Q" + questionId.ToString());

                                string[] strArr = str.Split(new string[] { "$$" }, StringSplitOptions.None);
                                sqlValue += "'" + GetOptionIndex(surveyId, questionId, GetString(strArr[0]), optionsDt) + "','" + GetString(strArr[1]).Replace("'", "''") + "',";
                            }
                            else
                            {
                                sqlValue += "'" + GetOptionIndex(surveyId, questionId, rdrSource.GetString("Q" + questionId), optionsDt) + "',";
                            }
                            break;

                        default:
                            sqlValue += rdrSource.GetInsertString("Q" + questionId) + ",";
                            break;
                    }

                }
                //替换后一个

                builderSql.Replace(",", "", builderSql.Length - 1, 1);
                builderSql.Append(") Values (" + surveyId.ToString() + ",'" + GetString(rdrSource.GetString("UserName")).Replace("'", "''") + "','" + GetString(rdrSource.GetString("IP")).Replace("'", "''") + "','" + rdrSource.GetDateTime("SubmitTime") + "'," + sqlValue.TrimEnd(',') + ")  ");


            }
            ConnSourceTemp.Close();
            //插入调查问卷记录
            if (builderSql.Length != 0)
            {
                DbCommand cmdTarget = ConnTarget.CreateCommand();
                cmdTarget.CommandText = builderSql.ToString();
                cmdTarget.ExecuteNonQuery();
            }

        }
        //返回字符串(防止解析为Null值)
        private static string GetString(object obj)
        {
            if (obj == null)
                return string.Empty;
            else
                return obj.ToString();
        }
        /// <summary>
        /// 依次返回该题目各个选项的本题目下的索引,以,分隔,如"2,3"
        /// </summary>
        /// <param name="questionId">题目ID</param>
        /// <param name="optionsDt">选項表</param>
        private string GetOptionIndex(int surveyId,int questionId,string optionIdList,DataTable optionsDt)
        {
            if (string.IsNullOrEmpty(optionIdList))
                return string.Empty;
            DataRow[] optionIdRow = optionsDt.Select("QuestionID=" + questionId.ToString());
            string[] arr = optionIdList.Split(',');
            string tmp = string.Empty;
            foreach (string s in arr)
            {
                tmp += GetIndex(optionIdRow, s.Trim()) + ",";
            }
            return tmp.TrimEnd(',');
        }

        private string GetIndex(DataRow[] drList, string option)
        {
            int i = 0;
            foreach (DataRow dr in drList)
            {
                if (dr["AnswerID"].ToString() == option)
                {
                    break;
                }
                i++;
            }
            return i.ToString();
        }


        private DataTable GetOptionsTable(int surveyId)
        {
            DataTable optionsDt = new DataTable();
            ConnSourceTemp.Open();
            DbCommand cmdSource = ConnSourceTemp.CreateCommand(); 
            cmdSource.CommandText = string.Format("SELECT AnswerID,QuestionID,AnswerContent,VoteAmount FROM PE_SurveyAnswer WHERE QuestionID IN (SELECT QuestionID FROM PE_SurveyQuestion WHERE SurveyID={0}) ORDER BY AnswerID ASC",surveyId);
            NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader());
            optionsDt.Columns.Add("AnswerID", typeof(int));
            optionsDt.Columns.Add("QuestionID", typeof(int));
            optionsDt.Columns.Add("AnswerContent", typeof(string));
            optionsDt.Columns.Add("VoteAmount", typeof(int));
            while (rdrSource.Read())
            {
                DataRow dr = optionsDt.NewRow();
                dr["AnswerID"] = rdrSource.GetInt32("AnswerID");
                dr["QuestionID"] = rdrSource.GetInt32("QuestionID");
                dr["AnswerContent"] = rdrSource.GetString("AnswerContent");
                dr["VoteAmount"] = rdrSource.GetInt32("VoteAmount");
                optionsDt.Rows.Add(dr);
            }
            ConnSourceTemp.Close();
            return optionsDt;
        }
    }
}
