/*
 * Moves source guest-book messages into the target. A message that starts a thread becomes a
 * PE_CommonModel entry plus a PE_U_GuestBook row sharing one new GeneralId, and a reply becomes a
 * PE_Comment row attached to its thread's GeneralId. Node IDs come from the KindID map that
 * GuestBookNode published, so that upgrade must run first. Upgrade loads the map, the model ID and
 * the current highest GeneralId and CommentId before running base.Upgrade, and InsertRecord then
 * advances those counters row by row. Replies find their thread through the ItemId written for it,
 * which is the source GuestID.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace UpgradeDatabase
{
    //留言表
    public class GuestBookTable : AbstractTable
    {
        /// <summary>
        /// Target model ID for PE_U_GuestBook, written as ModelId on thread entries and matched by
        /// GetGeneralId; 0 if the lookup fails.
        /// </summary>
        private int m_ModelId;
        /// <summary>
        /// Last GeneralId used; incremented before each thread insert so IDs continue from the
        /// target's maximum.
        /// </summary>
        private int m_MaxGeneralId;
        /// <summary>
        /// Last CommentId used; incremented for every reply row, including replies that end up
        /// skipped.
        /// </summary>
        private int m_MaxCommentId;
        private Dictionary<int, int> m_GuestKindIdToNodeId;

        public GuestBookTable()
        { }

        public override string NewTableName
        {
            get { return "PE_U_GuestBook"; }
        }

        protected override string CountCommandText
        {
            get { return "SELECT COUNT(*) FROM PE_GuestBook"; }
        }

        protected override string SelectCommandText
        {
            get { return "SELECT * FROM PE_GuestBook ORDER BY GuestID"; }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级留言内容....\r\n");
            //根据kindId提取栏目id
            m_GuestKindIdToNodeId = (Dictionary<int, int>)AppDomain.CurrentDomain.GetData("GuestKindIdToNodeId");
            InitModelId();
            this.GetMaxGeneralId();
            this.GetMaxCommentId();
            // The three lookups above must finish first, since InsertRecord only increments the
            // counters they set.
            base.Upgrade();
            return true;
        }


        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            int KindId = rdrSource.GetInt32("KindID");
            int GuestId = rdrSource.GetInt32("GuestID");
            int TopicId = rdrSource.GetInt32("TopicID");


            // A row is a thread when TopicID is 0 or equals its own GuestID; e.g. GuestID 10 with
            // TopicID 10 is a thread, while GuestID 11 with TopicID 10 is a reply to it.
            if (TopicId == 0 || GuestId == TopicId)//topicId为参数对应guestId
            {//主题与留言放在当前表中
                // 99 marks an approved message; unapproved ones keep 0.
                int status = 0;
                if (rdrSource.GetBoolean("GuestIsPassed"))
                {
                    status = 99;		//已审核设置--默认为未审核状态;
                }
                // The indexer throws KeyNotFoundException for a KindID with no node; GuestDatetime
                // fills the update, create and input times, and ItemId stores the GuestID that
                // replies later look up.
                m_MaxGeneralId++;
                //title,inputer,inputeTime,state
                cmdTarget.CommandText = "INSERT INTO PE_CommonModel (GeneralId, NodeId, ModelId, ItemId, TableName, Title" +
                    ", Inputer, Hits, DayHits, WeekHits, MonthHits, LinkType" +
                    ", UpdateTime, CreateTime, InputTime , TemplateFile, Status, EliteLevel, Priority, CommentAudited, CommentUnAudited) " +
                    "VALUES (" + m_MaxGeneralId + "," + m_GuestKindIdToNodeId[KindId] + "," + m_ModelId + "," + rdrSource.GetInt32("GuestID") + ",'PE_U_GuestBook'," + rdrSource.GetInsertString("GuestTitle") + ","
                    + rdrSource.GetInsertString("GuestName") + ",0,0,0,0,0," + rdrSource.GetInsertDateTime("GuestDatetime")
                    + "," + rdrSource.GetInsertDateTime("GuestDatetime") + "," + rdrSource.GetInsertDateTime("GuestDatetime") + ",''," + status.ToString() + ",0,0,0,0)";
                cmdTarget.ExecuteNonQuery();
                //对应模型数据表
                cmdTarget.CommandText = "INSERT INTO PE_U_GuestBook (ID, GuestName, GuestOicq, GuestMsn, GuestEmail, GuestHomepage, GuestImages, GuestIP, GuestContent" +
                                        ", ReplyNum, LastReplyContent,LastReplyGuest,LastReplyTime,LastReplyTitle" +
                                        ", GuestReply,GuestReplyAdmin,GuestReplyDateTime" +
                                        ",GuestIsPrivate,ReplyIsPrivate,GuestContentLength,GuestFace) VALUES (" +
                                        m_MaxGeneralId + ","
                                        + rdrSource.GetInsertString("GuestName") + "," + rdrSource.GetInsertString("GuestOicq") + "," + rdrSource.GetInsertString("GuestMsn") + ","
                                        + rdrSource.GetInsertString("GuestEmail") + "," + rdrSource.GetInsertString("GuestHomepage") + ","
                                        + rdrSource.GetInsertString("GuestImages") + "," + rdrSource.GetInsertString("GuestIP") + ","
                                        + rdrSource.GetUnHtmlDecodeInsertString("GuestContent") + ","
                                        + rdrSource.GetInt32("ReplyNum") + "," + GetLastReplyContent(rdrSource) + "," + rdrSource.GetInsertString("LastReplyGuest") + "," + rdrSource.GetInsertDateTime("LastReplyTime")
                                        + "," + rdrSource.GetInsertString("LastReplyTitle") + "," + rdrSource.GetInsertString("GuestReply") + "," + rdrSource.GetInsertString("GuestReplyAdmin") + "," + rdrSource.GetInsertDateTime("GuestReplyDateTime")
                                        + "," + rdrSource.GetInsertBoolean("GuestIsPrivate") + "," + rdrSource.GetInsertBoolean("ReplyIsPrivate") + "," + rdrSource.GetInt32("GuestContentLength")
                                        + "," + rdrSource.GetInsertString("GuestFace") + ")";
                // Uses the same m_MaxGeneralId as its ID, tying this row to the PE_CommonModel
                // entry; GuestContent is HTML-decoded and LastReplyContent is trimmed by
                // GetLastReplyContent.
                cmdTarget.ExecuteNonQuery();
            }
            else
            {//主题和留言放在评论表中，此时TopicId!=GuestID
                // Rows are read in GuestID order, so a reply finds its thread only if the thread
                // has a lower GuestID and was already inserted; otherwise GeneralId is 0 and the
                // reply is not written.
                int GeneralId = GetGeneralId(TopicId);//需要知道generalid才能插入
                // Incremented before the check, so a reply that is not written still uses up a
                // CommentId.
                m_MaxCommentId++;
                if (GeneralId > 0)
                {
                    // Stored with TopicId 0 under the thread's GeneralId; GuestIsPassed becomes
                    // Status, and GuestContent goes in without the HTML decoding used for threads.
                    cmdTarget.CommandText = "INSERT INTO PE_Comment (CommentId, GeneralId, TopicId, CommentTitle, Email, [Content], Face" +
                                            ", UpdateDateTime, Position, Status, Agree, Oppose, Neutral, Score, IP, IsElite" +
                                            ", IsPrivate, UserName, Reply, ReplyAdmin, ReplyDatetime, ReplyIsPrivate" +
                                            ") VALUES (" + m_MaxCommentId + "," + GeneralId + ",0," + rdrSource.GetInsertString("GuestTitle") + "," //注意topicid=0存评论表
                                            + rdrSource.GetInsertString("GuestEmail") + "," + rdrSource.GetInsertString("GuestContent") + ","
                                            + rdrSource.GetInsertString("GuestFace") + "," + rdrSource.GetInsertDateTime("GuestDatetime") + ",0," + rdrSource.GetInsertBoolean("GuestIsPassed")
                                            + ",0,0,0,0," + rdrSource.GetInsertString("GuestIP") + ",0," + rdrSource.GetInsertBoolean("GuestIsPrivate") + ","
                                            + rdrSource.GetInsertString("GuestName") + "," + rdrSource.GetInsertString("GuestReply") + "," + rdrSource.GetInsertString("GuestReplyAdmin") + "," + rdrSource.GetInsertDateTime("GuestReplyDatetime")
                                            + "," + rdrSource.GetInsertBoolean("ReplyIsPrivate") + ")";
                    cmdTarget.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns a quoted SQL literal: the HTML-decoded text cut to its first 255 characters,
        /// with single quotes then doubled; null or empty input gives ''. E.g. a 300-character
        /// reply keeps characters 0 to 254.
        /// </summary>
        private string GetLastReplyContent(NullableDataReader rdrSource)
        {
            string content = rdrSource.GetUnHtmlDecodeString("LastReplyContent");
            if (!string.IsNullOrEmpty(content))
            {
                if (content.Length >= 255)
                {
                    content = content.Substring(0, 255);
                }
            }
            if (!string.IsNullOrEmpty(content))
            {
                content = content.Replace("'", "''");
            }
            return "'" + content + "'";
        }

        //根据主题id获取generalid
        private int GetGeneralId(int infoId)
        {
            int generalId = 0;
            System.Data.Common.DbCommand cmdTarget = ConnTarget.CreateCommand();
            // Matches ItemId, which thread inserts set to the source GuestID, within the
            // guest-book model.
            cmdTarget.CommandText = "SELECT GeneralId FROM PE_CommonModel WHERE ItemId=" + infoId.ToString() + " AND ModelId=" + m_ModelId;
            try
            {
                // Unlike the other lookups, ConnTarget is neither opened nor closed here, so this
                // runs on the connection state it has during InsertRecord; any error returns 0.
                generalId = CLng(cmdTarget.ExecuteScalar());
            }
            catch
            {
                generalId = 0;
            }
            return generalId;
        }

        //获取comment表最大id
        private void GetMaxCommentId()
        {
            System.Data.Common.DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT max(CommentId) FROM PE_Comment";
            try
            {
                ConnTarget.Open();
                // Any error leaves the counter at 0, so new CommentIds start at 1.
                m_MaxCommentId = CLng(cmdTarget.ExecuteScalar());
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

        //获取commonmodel表最大id
        public void GetMaxGeneralId()
        {
            System.Data.Common.DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT max(GeneralId) FROM PE_CommonModel";
            try
            {
                ConnTarget.Open();
                // Any error leaves the counter at 0, so new GeneralIds start at 1.
                m_MaxGeneralId = CLng(cmdTarget.ExecuteScalar());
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
        /// Same lookup as in GuestBookNode: the ModelID for PE_U_GuestBook, left at 0 when missing
        /// or on error.
        /// </summary>
        private void InitModelId()
        {
            System.Data.Common.DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT ModelID FROM PE_Model WHERE [TableName]='PE_U_GuestBook'";
            try
            {
                ConnTarget.Open();
                Object o = cmdTarget.ExecuteScalar();
                if (o != null)
                {
                    m_ModelId = (int)o;
                }
            }
            catch { }
            finally
            {
                ConnTarget.Close();
            }
        }
    }
}
