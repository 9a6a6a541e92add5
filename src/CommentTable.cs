/*
 * Copies comments into the target PE_Comment table, changing each row's key from its InfoID and
 * ModuleType to the GeneralId of the matching PE_CommonModel item. Upgrade first loads a
 * channel-to-model relation list from the AppDomain, then runs the base upgrade. The InsertRecord
 * override uses GetGeneralId to find the row's channel in the source module table, map that
 * channel to a model, and look up the GeneralId in the target. Rows that get no positive GeneralId
 * are not inserted. Afterwards UpdateCommonModelContent recounts audited and unaudited comments
 * for every common model item.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;

namespace UpgradeDatabase
{
    public class CommentTable : AbstractTable
    {
        #region 属性
        public override string NewTableName
        {
            get { return "PE_Comment"; }
        }
        protected override string CountCommandText
        {
            get { return "SELECT COUNT(*) FROM PE_Comment"; }
        }

        protected override string SelectCommandText
        {
            get
            {
                return "SELECT * FROM PE_Comment ORDER BY CommentID ASC";
            }
        }
        #endregion

        #region 字段
        List<ChannelModelRelation> m_ChannelModelRelationList;
        #endregion    

        #region 基本方法
        /// <summary>
        /// Returns 0 when the module type has no ID field, when no source row has that info id, or
        /// when the target lookup or its conversion throws.
        /// </summary>
        private int GetGeneralId(int infoId, int moduleType)
        {
            // Both arrays are indexed by ModuleType 1 to 5, so slot 0 is only a placeholder. Type
            // 4 has no ID field, so it has no usable lookup and, like type 0, keeps GeneralId 0.
            string[] strModuleName = new string[] { "", "PE_Article", "PE_Soft", "PE_Photo", "PE_GuestBook", "PE_Product" };
            string[] strIDField = new string[] { "", "ArticleID", "SoftID", "PhotoID", "", "ProductID" };
            int generalId = 0;

            if (moduleType <= 5 && strIDField[moduleType].Length > 0)
            {
                #region 根据测试项的信息id查找所属频道再查找所对应的通用模型Id

                //获取表名为strModuleName[moduleType]中编号为strInfoID为InfoId的记录的ChannelId字段
                DbCommand cmdChannelID = ConnSourceTemp.CreateCommand();
                cmdChannelID.CommandText = "SELECT ChannelID FROM " + strModuleName[moduleType]
                                                + " WHERE " + strIDField[moduleType] + "=" + infoId;
                // ExecuteScalar gives null when no row matches, so a comment whose info item is
                // gone is dropped.
                object objChannelID = cmdChannelID.ExecuteScalar();
                if (objChannelID == null)
                    return 0;

                int intChannelID = (int)objChannelID;
                #endregion


                #region 根据频道Id及频道与模型对应关系获取相应的模型Id

                // BinarySearch only works if the list is sorted by channel ID in the order
                // ChannelIDComparer uses. It returns a negative index when the channel is missing.
                int index = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(intChannelID),
                                                                                    new ChannelIDComparer());
                ChannelModelRelation modelRelation = null;
                if (index < 0)
                {
                    // With no known relation, a relation built from the channel id alone is used,
                    // so the query below uses whatever ModelId that constructor sets.
                    modelRelation = new ChannelModelRelation(intChannelID);
                }
                else
                {
                    modelRelation = m_ChannelModelRelationList[index];
                }
                #endregion

                #region 由info id和频道模型对应关系得到通用模型Id
                DbCommand cmdGeneral = ConnTarget.CreateCommand();

                // ItemId holds the old per-module info id, and together with ModelId it picks out
                // one common model row.
                cmdGeneral.CommandText = "SELECT GeneralId FROM PE_CommonModel WHERE ItemId=" + infoId + " AND ModelId=" + modelRelation.ModelId;
                try
                {
                    // Any exception here becomes GeneralId 0, which makes InsertRecord skip the
                    // comment.
                    generalId = CLng(cmdGeneral.ExecuteScalar());
                }
                catch
                {
                    generalId = 0;
                }
                #endregion
            }

            return generalId;
        }
        #endregion

        #region 重写
        /// <summary>
        /// For example, a row with ModuleType 4 gets GeneralId 0 from GetGeneralId and produces no
        /// insert.
        /// </summary>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            int infoId = rdrSource.GetInt32("InfoID");
            int moduleType = rdrSource.GetInt32("ModuleType");
            int generalId = GetGeneralId(infoId, moduleType);

            if (generalId > 0)
            {

                #region 插入评论到PE_Comment表中

                // CommentID keeps its source value. Passed becomes Status, WriteTime becomes
                // UpdateDateTime, and the reply fields are taken from ReplyContent, ReplyName and
                // ReplyTime. TopicId, Position, the vote counts, IsElite, IsPrivate and
                // ReplyIsPrivate are fixed at 0, and Face is empty.
                cmdTarget.CommandText = "INSERT INTO PE_Comment (CommentId, GeneralId, TopicId, [Content], Face, UpdateDateTime, Position, Status, Agree, Oppose, Neutral, Score, IP, IsElite, IsPrivate, UserName, Reply, ReplyAdmin, ReplyDatetime, ReplyIsPrivate) VALUES ("
                                     + rdrSource.GetInt32("CommentID") + "," + generalId + ",0,"
                                     + rdrSource.GetUnHtmlDecodeInsertString("Content")
                                     + ",'',"
                                     + rdrSource.GetInsertDateTime("WriteTime") + ",0,"
                                     + rdrSource.GetInsertBoolean("Passed") + ",0,0,0,"
                                     + "@Score,"
                                     + rdrSource.GetInsertString("IP") + ",0,0,"
                                     + ReplaceUserNameLabel(rdrSource.GetInsertString("UserName")) + ","
                                     + rdrSource.GetUnHtmlDecodeInsertString("ReplyContent") + ","
                                     + rdrSource.GetInsertString("ReplyName") + "," + rdrSource.GetInsertDateTime("ReplyTime") + ",0)";

                DbParameter scoreParameter = cmdTarget.CreateParameter();
                scoreParameter.ParameterName = "@Score";
                // A null parameter Value is not sent as SQL NULL, so a missing score is turned
                // into DBNull.
                scoreParameter.Value = (object)rdrSource.GetString("Score") ?? DBNull.Value;
                cmdTarget.Parameters.Add(scoreParameter);
                try
                {
                    cmdTarget.ExecuteNonQuery();
                }
                finally
                {
                    // cmdTarget is reused for the next record, so the parameter is removed even
                    // when the insert throws. Otherwise a second @Score would be added.
                    cmdTarget.Parameters.Remove(scoreParameter);
                }
                #endregion
                
            }

        }

        
        #endregion

        /// <summary>
        /// The input is already a quoted SQL literal. The exact placeholder '{$UserName}' becomes
        /// the guest name '游客', and other names lose any ",&amp;nbsp;{$UserName}" suffix, so
        /// 'Tom,&amp;nbsp;{$UserName}' becomes 'Tom'. Null or empty gives ''.
        /// </summary>
        protected string ReplaceUserNameLabel(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return "''";
            }
            else
            {
                if (userName == "'{$UserName}'")
                {
                    return "'游客'";
                }
                else
                {
                    return userName.Replace(",&nbsp;{$UserName}", "");
                }
            }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级评论....\r\n");
            // GetGeneralId searches this list, so it is loaded before base.Upgrade runs.
            m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");

            bool returnBool = base.Upgrade();
            // The counts are rebuilt whatever base.Upgrade returned.
            UpdateCommonModelContent();
            return returnBool;
        }

        /// <summary>
        /// Status 1 counts as audited and Status 0 as unaudited. With no WHERE clause, every
        /// PE_CommonModel row is updated, and items with no comments get 0 for both.
        /// </summary>
        protected void UpdateCommonModelContent()
        {
            DbCommand cmd = ConnTarget.CreateCommand();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("UPDATE PE_CommonModel SET ");
            sb.Append("CommentAudited=");
            sb.Append("(SELECT COUNT(*) FROM PE_Comment WHERE PE_Comment.GeneralId=PE_CommonModel.GeneralId AND Status=1),");
            sb.Append("CommentUnAudited=");
            sb.Append("(SELECT COUNT(*) FROM PE_Comment WHERE PE_Comment.GeneralId=PE_CommonModel.GeneralId AND Status=0)");
            cmd.CommandText = sb.ToString();
            ConnTarget.Open();
            cmd.ExecuteNonQuery();
            ConnTarget.Close();
        }
    }
}
