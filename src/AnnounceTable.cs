/*
 * Copies announcements from the source database into the target's shared content table and its
 * announcement table. Upgrade first reads the highest GeneralId from the target and the highest
 * ClassID from the source. Each read opens and closes its own connection, and any exception sets
 * the value to 0. It then calls base.Upgrade. For each source row, InsertRecord numbers the record
 * from those two values.
 */
using System;
using System.Data.Common;
namespace UpgradeDatabase
{
    /// <summary>
    /// 公告
    /// </summary>
    public class AnnounceTable : AbstractTable
    {
        /// <summary>
        /// Holds the last GeneralId used. InsertRecord raises it by one per record, so a target
        /// maximum of 500 gives the first announcement 501.
        /// </summary>
        private int m_MaxGeneralId;

        public override string NewTableName
        {
            get { return "PE_Announce"; }
        }

        protected override string CountCommandText
        {
            get
            {
                return "SELECT COUNT(*) FROM PE_Announce";
            }
        }

        protected override string SelectCommandText
        {
            get
            {
                return "SELECT * FROM PE_Announce ORDER BY ID ASC";
            }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级公告内容....\r\n");
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT max(GeneralId) FROM PE_CommonModel";
            try 
            {
                ConnTarget.Open();
                m_MaxGeneralId = CLng(cmdTarget.ExecuteScalar());                
            }
            catch 
            {
                // Any failure, such as a failed open, makes numbering start from 1.
                m_MaxGeneralId = 0;
            }
            finally
            {
                ConnTarget.Close();
            }

            //得到 Class 表中的最大的 Id
            this.GetClassMaxId();

            // GetClassMaxId must already have run here, because InsertRecord adds m_ClassMaxId to
            // each ChannelID.
            return base.Upgrade();
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            int modelId = 0;
            cmdTarget.CommandText = "SELECT ModelID FROM PE_Model WHERE TableName = 'PE_U_Announce'";
            // This lookup runs once per record. It needs a PE_Model row for PE_U_Announce, because
            // casting a null result to int throws.
            modelId = (int)cmdTarget.ExecuteScalar();

            m_MaxGeneralId++;

            // Places channels after the existing classes. With a maximum ClassID of 40, ChannelID
            // 2 becomes NodeId 42.
            int classId = m_ClassMaxId + rdrSource.GetInt32("ChannelID");             
            
            //1.先增加公共模型
            cmdTarget.CommandText = "INSERT INTO PE_CommonModel (GeneralId, NodeId, ModelId, ItemId, TableName, Title, Inputer, Hits, DayHits, WeekHits, MonthHits, LinkType, UpdateTime, CreateTime, TemplateFile, Status, EliteLevel, Priority, CommentAudited, CommentUnAudited) VALUES ("
                + m_MaxGeneralId + "," + classId + "," + modelId + "," + rdrSource.GetInt32("ID") + ",'PE_U_Announce'," + rdrSource.GetInsertString("Title") + ",'',0,0,0,0,0,'','','',99,0,0,0,0)";
            cmdTarget.ExecuteNonQuery();

            // This reuses the GeneralId just inserted as ID, which ties the announcement row to
            // its common model row, so it must follow the first insert.
            cmdTarget.CommandText = "INSERT INTO PE_U_Announce (ID, [Content], Author, IsSelected, ShowType, OutTime, DateAndTime) VALUES ("
                + m_MaxGeneralId + "," + rdrSource.GetUnHtmlDecodeInsertString("Content") + "," + rdrSource.GetInsertString("Author") + "," + rdrSource.GetInsertBoolean("IsSelected") + "," + rdrSource.GetInt32("ShowType") + "," + rdrSource.GetInt32("OutTime") + "," + rdrSource.GetInsertDateTime("DateAndTime") + ")";
            cmdTarget.ExecuteNonQuery();
        }
        /// <summary>
        /// Stays -1 until GetClassMaxId sets it.
        /// </summary>
        private int m_ClassMaxId = -1;
        private void GetClassMaxId()
        {
            DbCommand cmdSource = ConnSource.CreateCommand();
            // This reads from the source connection, unlike the GeneralId query, which reads from
            // the target.
            cmdSource.CommandText = "SELECT max(ClassID) FROM PE_Class";
            try
            {
                ConnSource.Open();
                m_ClassMaxId = CLng(cmdSource.ExecuteScalar());
            }
            catch
            {
                m_ClassMaxId = 0;
            }
            finally
            {
                ConnSource.Close();
            }
        }
    }
}
