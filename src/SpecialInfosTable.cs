/*
 * Rebuilds PE_SpecialInfos by linking each old PE_InfoS row with a positive SpecialID to the
 * GeneralId its item received in PE_CommonModel. Upgrade clears the target table and takes the
 * channel-to-model relation list from AppDomain data before the base class runs. InsertRecord then
 * resolves each item through GetGeneralId, which looks up the item's channel in the source, maps
 * that channel to a model and queries the target. Items whose GeneralId cannot be found are
 * skipped, so only links to content already in PE_CommonModel are written.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using DradeZo.Common;
using DradeZo.Enumerations;

namespace UpgradeDatabase
{
    public class SpecialInfosTable : AbstractTable
    {
        private List<ChannelModelRelation> m_ChannelModelRelationList;

        public override string NewTableName
        {
            get { return "PE_SpecialInfos"; }
        }

        protected override string CountCommandText
        {
            get { return "SELECT COUNT(*) FROM PE_InfoS WHERE SpecialID>0"; }
        }

        protected override string SelectCommandText
        {
            get { return "SELECT * FROM PE_InfoS WHERE SpecialID>0 ORDER BY InfoID ASC"; }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级专题信息....\r\n");
            // Rows from an earlier run are removed, so the InfoID keys are written afresh.
            ClearTable();
            m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");

            return base.Upgrade();
        }

        protected void ClearTable()
        {
            ConnTarget.Open();
            DbCommand cmd = ConnTarget.CreateCommand();
            cmd.CommandText = "delete from " + this.NewTableName + "";
            cmd.ExecuteNonQuery();
            ConnTarget.Close();
        }

        //获取infoId所在信息的GeneralId
        private int GetGeneralId(int infoId, int moduleType)
        {
            // Both arrays are indexed by ModuleType 1 to 5, with index 0 unused. A ModuleType
            // above 5, or 0 or 4, which have no key field, returns 0.
            string[] TableNames = new string[] { "", "PE_Article", "PE_Soft", "PE_Photo", "PE_GuestBook", "PE_Product" };
            string[] KeyFieldNames = new string[] { "", "ArticleID", "SoftID", "PhotoID", "", "ProductID" };
            int result = 0;
            if (moduleType <= 5 && KeyFieldNames[moduleType].Length > 0)
            {
                DbCommand cmdSource = ConnSourceTemp.CreateCommand();
                cmdSource.CommandText = "SELECT ChannelID FROM " + TableNames[moduleType] + " WHERE " + KeyFieldNames[moduleType] + "=" + infoId;
                object obj = cmdSource.ExecuteScalar();
                // No matching source item means no link.
                if (obj == null)
                {
                    return 0;
                }
                else
                {
                    int channelId = (int)obj;
                    // Same relation lookup as in the software migration, which again needs the
                    // list sorted for this comparer. An unknown channel falls back to a relation
                    // built from its ID.
                    int index = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(channelId), new ChannelIDComparer());
                    ChannelModelRelation relation = null;
                    if (index < 0)
                    {
                        relation = new ChannelModelRelation(channelId);
                    }
                    else
                    {
                        relation = m_ChannelModelRelationList[index];
                    }
                    DbCommand cmdTarget = ConnTarget.CreateCommand();
                    // Products are matched by their table name instead of by the channel's model.
                    if (moduleType == 5)
                    {
                        cmdTarget.CommandText = "SELECT GeneralId FROM PE_CommonModel WHERE ItemId=" + infoId + " AND TableName='PE_U_Product'";
                    }
                    else
                    {
                        cmdTarget.CommandText = "SELECT GeneralId FROM PE_CommonModel WHERE ItemId=" + infoId + " AND ModelId=" + relation.ModelId;
                    }
                    // Any failure of the target query yields 0, which makes InsertRecord skip the
                    // row.
                    try
                    {
                        result = CLng(cmdTarget.ExecuteScalar());
                    }
                    catch
                    {
                        result = 0;
                    }
                }
            }
            return result;
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            int itemId = rdrSource.GetInt32("ItemID");
            int moduleType = rdrSource.GetInt32("ModuleType");

            int generalId = GetGeneralId(itemId, moduleType);
            // The old InfoID becomes SpecialInfoID, keeping the original link IDs.
            if (generalId > 0)
            {
                cmdTarget.CommandText = "INSERT INTO PE_SpecialInfos (SpecialInfoID, SpecialID, GeneralId) VALUES (" + rdrSource.GetInt32("InfoID") + "," + rdrSource.GetInt32("SpecialID") + "," + generalId + ")";
                cmdTarget.ExecuteNonQuery();
            }
        }
    }
}
