using System;
using System.Collections.Generic;
using System.Data.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 网站升级程序：留言内容转换。
    /// <para>旧表：PE_GuestBook</para>
    /// <para>新表：PE_U_GuestBook</para>
    /// 
    /// </summary>
    public class GuestBookTable : AbstractTable
    {
        private Int32 m_ModelId;
        private Int32 m_MaxGeneralId;
        private Int32 m_MaxCommentId;
        private Dictionary<Int32, Int32> m_GuestKindIdToNodeId;

        /// <summary>
        /// 升级一个数据库的数据到另一个数据库。
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级留言内容....\r\n");
            // This map is read from the AppDomain, so the guestbook kind upgrade that stores it
            // must run first.
            m_GuestKindIdToNodeId = (Dictionary<Int32, Int32>)AppDomain.CurrentDomain.GetData("GuestKindIdToNodeId");
            // Model id and both max ids are read before copying so new GeneralId and CommentId
            // values follow on from existing rows.
            InitModelId();
            GetMaxGeneralId();
            GetMaxCommentId();
            // Returns true whatever the base upgrade returns.
            base.Upgrade();
            return true;

        }

        /// <summary>
        /// 新表名称
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_U_GuestBook"; }
        }

        /// <summary>
        /// 统计旧表记录数的命令
        /// </summary>
        protected override string CountCommandText
        {
            get { return "SELECT COUNT(*) FROM PE_GuestBook"; }
        }
        protected override string SelectCommandText
        {
            // Ordered by GuestID so a topic row is normally inserted before its replies, which
            // need its GeneralId.
            get { return "SELECT * FROM PE_GuestBook ORDER BY GuestID"; }
        }
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            Int32 kindID = rdrSource.GetInt32("KindID");
            Int32 guestID = rdrSource.GetInt32("GuestID");
            Int32 topicID = rdrSource.GetInt32("TopicID");

            // A row with TopicID 0 or its own GuestID as TopicID starts a topic; all other rows
            // are replies.
            if (topicID == 0 || guestID == topicID)
            {
                Int32 status = 0;
                // Passed messages get status 99, unpassed ones 0.
                if (rdrSource.GetBoolean("GuestIsPassed")) { status = 99; }
                m_MaxGeneralId++;
                // The indexer throws KeyNotFoundException when KindID has no entry in the kind
                // map.
                cmdTarget.CommandText = "INSERT INTO PE_CommonModel (GeneralId, NodeId, ModelId, ItemId, TableName, Title, Inputer, Hits, DayHits, WeekHits, MonthHits, LinkType, UpdateTime, CreateTime, TemplateFile, Status, EliteLevel, Priority, CommentAudited, CommentUnAudited) VALUES (" + m_MaxGeneralId + "," + m_GuestKindIdToNodeId[kindID] + "," + m_ModelId + "," + rdrSource.GetInt32("GuestID") + ",'PE_U_GuestBook'," + rdrSource.GetInsertString("GuestTitle") + "," + rdrSource.GetInsertString("GuestName") + ",0,0,0,0,0,'','',''," + status + ",0,0,0,0)";
                cmdTarget.ExecuteNonQuery();
                // PE_U_GuestBook.ID reuses the same GeneralId as the PE_CommonModel row just
                // inserted, linking the two.
                cmdTarget.CommandText = "INSERT INTO PE_U_GuestBook (ID, GuestName, GuestOicq, GuestMsn, GuestEmail, GuestHomepage, GuestImages, GuestIP, GuestContent, ReplyNum, LastReplyContent,LastReplyGuest,LastReplyTime,LastReplyTitle,GuestReply,GuestReplyAdmin,GuestReplyDateTime,GuestIsPrivate,ReplyIsPrivate,GuestContentLength,GuestFace) VALUES (" + m_MaxGeneralId + "," + rdrSource.GetInsertString("GuestName") + "," + rdrSource.GetInsertString("GuestOicq") + "," + rdrSource.GetInsertString("GuestMsn") + "," + rdrSource.GetInsertString("GuestEmail") + "," + rdrSource.GetInsertString("GuestHomepage") + "," + rdrSource.GetInsertString("GuestImages") + "," + rdrSource.GetInsertString("GuestIP") + "," + rdrSource.GetUnHtmlDecodeInsertString("GuestContent") + "," + rdrSource.GetInt32("ReplyNum") + "," + GetLastReplyContent(rdrSource) + "," + rdrSource.GetInsertString("LastReplyGuest") + "," + rdrSource.GetInsertDateTime("LastReplyTime") + "," + rdrSource.GetInsertString("LastReplyTitle") + "," + rdrSource.GetInsertString("GuestReply") + "," + rdrSource.GetInsertString("GuestReplyAdmin") + "," + rdrSource.GetInsertDateTime("GuestReplyDateTime") + "," + rdrSource.GetInsertBoolean("GuestIsPrivate") + "," + rdrSource.GetInsertBoolean("ReplyIsPrivate") + "," + rdrSource.GetInt32("GuestContentLength") + "," + rdrSource.GetInsertString("GuestFace") + ")";
                cmdTarget.ExecuteNonQuery();

            }
            else
            {
                // Replies are stored as comments on the topic's PE_CommonModel row, found by
                // TopicID as ItemId.
                Int32 generalId = GetGeneralId(topicID);
                // The comment id advances even when the reply is dropped, so skipped replies leave
                // gaps in CommentId.
                m_MaxCommentId++;
                // A reply whose topic was not found is not inserted.
                if (generalId > 0)
                {

                    cmdTarget.CommandText = "INSERT INTO PE_Comment (CommentId, GeneralId, TopicId, CommentTitle, Email, [Content], Face, UpdateDateTime, Position, Status, Agree, Oppose, Neutral, Score, IP, IsElite, IsPrivate, UserName, Reply, ReplyAdmin, ReplyDatetime, ReplyIsPrivate) VALUES (" + m_MaxCommentId + "," + generalId + ",0," + rdrSource.GetInsertString("GuestTitle") + "," + rdrSource.GetInsertString("GuestEmail") + "," + rdrSource.GetInsertString("GuestContent") + "," + rdrSource.GetInsertString("GuestFace") + "," + rdrSource.GetInsertDateTime("GuestDatetime") + ",0," + rdrSource.GetInsertBoolean("GuestIsPassed") + ",0,0,0,0," + rdrSource.GetInsertString("GuestIP") + ",0," + rdrSource.GetInsertBoolean("GuestIsPrivate") + "," + rdrSource.GetInsertString("GuestName") + "," + rdrSource.GetInsertString("GuestReply") + "," + rdrSource.GetInsertString("GuestReplyAdmin") + "," + rdrSource.GetInsertDateTime("GuestReplyDatetime") + "," + rdrSource.GetInsertBoolean("ReplyIsPrivate") + ")";
                    cmdTarget.ExecuteNonQuery();

                }
            }

        }

        /// <summary>
        /// 最后回复内容
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        private string GetLastReplyContent(NullableDataReader rdrSource)
        {

            string strLastReplyContent = rdrSource.GetUnHtmlDecodeString("LastReplyContent");
            if(!string.IsNullOrEmpty(strLastReplyContent))
            {
            // Keeps at most 255 characters; e.g. 300 characters become 255.
            if (strLastReplyContent.Length >= 255)
            {
                strLastReplyContent = strLastReplyContent.Substring(0, 255);
            }
            }
            
            if (!string.IsNullOrEmpty(strLastReplyContent))
            {
                // Quotes are doubled after cutting so the SQL literal stays closed; doubling can
                // make it longer than 255.
                strLastReplyContent = strLastReplyContent.Replace("'", "''");
            }
            return "'" + strLastReplyContent + "'";

        }
        /// <summary>
        /// 通用id
        /// </summary>
        /// <param name="infoId"></param>
        /// <returns></returns>
        private int GetGeneralId(int infoId)
        {
            int generalId = 0;
            DbCommand cmdSource = ConnTarget.CreateCommand();
            cmdSource.CommandText = "SELECT GeneralId FROM PE_CommonModel WHERE ItemId=" + infoId.ToString() + " AND ModelId=" + m_ModelId;
            try
            {
                // Any failure of the lookup gives 0, which makes the caller drop the reply.
                generalId = CLng(cmdSource.ExecuteScalar());
            }
            catch
            {
                generalId = 0;
            }

            return generalId;
        }

        /// <summary>
        /// 评论最大id
        /// </summary>
        private void GetMaxCommentId()
        {
            DbCommand cmdSource = ConnTarget.CreateCommand();
            cmdSource.CommandText = "SELECT max(CommentId) FROM PE_Comment";
            try
            {
                // These init methods open and close the connection themselves, so they expect it
                // closed on entry.
                ConnTarget.Open();
                // On failure or an empty table the counter starts from 0, making the first new id
                // 1.
                m_MaxCommentId = CLng(cmdSource.ExecuteScalar());
            }
            catch
            {
                m_MaxCommentId = 0;
            }
            finally
            {
                ConnTarget.Close();
            }
        }
        /// <summary>
        /// 通用最大id
        /// </summary>
        public void GetMaxGeneralId()
        {
            DbCommand cmdSource = ConnTarget.CreateCommand();
            cmdSource.CommandText = "SELECT max(GeneralId) FROM PE_CommonModel";
            try
            {
                ConnTarget.Open();
                m_MaxGeneralId = CLng(cmdSource.ExecuteScalar());

            }
            catch
            {
                m_MaxGeneralId = 0;
            }
            finally
            {
                ConnTarget.Close();
            }
        }

        /// <summary>
        /// 模型id
        /// </summary>
        private void InitModelId()
        {
            DbCommand cmdSource = ConnTarget.CreateCommand();
            cmdSource.CommandText = "SELECT ModelID FROM PE_Model WHERE [TableName]='PE_U_GuestBook'";
            try
            {
                ConnTarget.Open();
                object oModelId = cmdSource.ExecuteScalar();
                if (oModelId != null)
                {
                    // If no guestbook model row exists m_ModelId stays 0.
                    m_ModelId = (Int32)oModelId;
                }

            }
            catch
            {

            }
            finally
            {
                ConnTarget.Close();
            }
        }
    }
}
