using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Windows.Forms;

namespace UpgradeDatabase
{
    public class SpecialInfosTable : AbstractTable
    {
        public override string NewTableName
        {
            get
            {
                return "PE_SpecialInfos";
            }
        }

        protected override string CountCommandText
        {
            get
            {
                // Only rows that belong to a special topic are counted, matching the select below.
                return "SELECT COUNT(*) FROM PE_InfoS WHERE SpecialID>0";
            }
        }

        protected override string SelectCommandText
        {
            get
            {
                return "SELECT * FROM PE_InfoS WHERE SpecialID>0 ORDER BY InfoID ASC";
            }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级专题信息....\r\n");
            // The target table is emptied before copying, so running this again does not duplicate
            // rows.
            ClearTable();
            // The list must already be stored and sorted by ChannelID; BinarySearch below gives
            // wrong results on an unsorted list.
            m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");
            return base.Upgrade();
        }

        protected void ClearTable()
        {
            ConnTarget.Open();
            DbCommand delCmd = ConnTarget.CreateCommand();
            delCmd.CommandText = "delete from " + NewTableName;
            delCmd.ExecuteNonQuery();
            ConnTarget.Close();
        }

        private List<ChannelModelRelation> m_ChannelModelRelationList;
        private int GetGeneralId(int infoId, int moduleType)
        {
            string[] ModuleTypeArr = new string[] { "", "1", "2", "3", "4", "5" };
            string[] TableNameArr = new string[] { "", "PE_Article", "PE_Soft", "PE_Photo", "PE_GuestBook", "PE_Product" };
            string[] ItemIdNameArr = new string[] { "", "ArticleID", "SoftID", "PhotoID", "", "ProductID" };
            int GeneralId = 0;
            // Module types above 5 produce no GeneralId, so those rows are skipped. Type 4 has no
            // item id column, which makes its query invalid; the exception from that query is not
            // caught.
            if (moduleType <= 5)
            {
                //获得此模块对应的频道ID
                System.Data.Common.DbCommand getChannelCmd = ConnSourceTemp.CreateCommand();
                getChannelCmd.CommandText = "SELECT ChannelID FROM " + TableNameArr[moduleType] + " WHERE " + ItemIdNameArr[moduleType] + "=" + infoId;
                
                object tmpObj = getChannelCmd.ExecuteScalar();
                // A missing item gives 0, and InsertRecord skips the row.
                if (tmpObj == null)
                    return 0;
                int ChannelID = (int)tmpObj;
                //从模块频道对应表里得到模块ID
                int index = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(ChannelID), new ChannelIDComparer());
                ChannelModelRelation channelModelRelation = null;
                // When the channel is not in the list, a new relation built from the channel id
                // alone is used, so the resulting ModelId depends on that constructor.
                if (index < 0)
                    channelModelRelation = new ChannelModelRelation(ChannelID);
                else
                    channelModelRelation = m_ChannelModelRelationList[index];
                //返回GeneralID
                DbCommand cmd = ConnTarget.CreateCommand();
                cmd.CommandText = "SELECT GeneralId FROM PE_CommonModel WHERE ItemId=" + infoId + " AND ModelId=" + channelModelRelation.ModelId;
                try
                {
                    GeneralId = CLng(cmd.ExecuteScalar());
                }
                catch
                {
                    GeneralId = 0;
                }
            }
            return GeneralId;
        }
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            int infoId = rdrSource.GetInt32("ItemID");
            int moduleType = rdrSource.GetInt32("ModuleType");
            int GeneralId = GetGeneralId(infoId, moduleType);
            // Rows with no matching general record are dropped rather than stored with GeneralId
            // 0.
            if (GeneralId > 0)
            {
                // The old InfoID is kept as SpecialInfoID.
                cmdTarget.CommandText = "INSERT INTO PE_SpecialInfos (SpecialInfoID, SpecialID, GeneralId) VALUES (" + rdrSource.GetInt32("InfoID") + "," + rdrSource.GetInt32("SpecialID") + "," + GeneralId + ")";
                cmdTarget.ExecuteNonQuery();
            }
        }
    }
}
