/*
 * Links PE_DeliverItem rows to PE_Courier by copying the CourierId of the courier whose ShortName
 * equals the row's ExpressCompany, then drops the ExpressCompany column. For each distinct source
 * name, InsertRecord looks up matching PE_Courier rows on the target and sends a batch of UPDATE
 * statements. OnRecordFinished then removes the column those updates filter on.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using DradeZo.Common;

namespace UpgradeDatabase
{
    public class DeliverItemOneTable:AbstractTable
    {
        public DeliverItemOneTable()
        {
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级发退货快递查询信息....\r\n");
            return base.Upgrade();
        }
        protected override string SelectCommandText
        {
            get {
                return "SELECT DISTINCT(ExpressCompany) FROM PE_DeliverItem WHERE ExpressCompany IS NOT NULL";
            }
        }

        protected override string CountCommandText
        {
            // The count runs on the source, like the select: one row per distinct name.
            get { return "SELECT COUNT(DISTINCT(ExpressCompany)) FROM PE_DeliverItem WHERE ExpressCompany IS NOT NULL"; }
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            StringBuilder sb = new StringBuilder();
            // The lookup runs on the target through cmdTarget, with single quotes doubled and a
            // null name treated as empty.
            string selectSql = "SELECT CourierId,ShortName FROM PE_Courier WHERE ShortName='" + (rdrSource.GetString("ExpressCompany") ?? string.Empty).Replace("'", "''") + "'";
            cmdTarget.CommandText = selectSql;
            NullableDataReader rds = new NullableDataReader(cmdTarget.ExecuteReader());
            while (rds.Read())
            {
                // One UPDATE is added for each matching courier, so if two couriers share a
                // ShortName both statements run in turn and the later one sets the final
                // CourierId.
                sb.Append("UPDATE PE_DeliverItem SET CourierId=" + rds.GetInt32("CourierId") + " WHERE ExpressCompany='" + (rds.GetString("ShortName") ?? string.Empty).Replace("'", "''") + "';");
            }
            // The reader is closed before cmdTarget is reused, because a connection cannot run
            // another command while a reader on it is still open.
            rds.Close();
           
            // When no courier matches, nothing is executed for this name.
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                cmdTarget.CommandText = sb.ToString();
                cmdTarget.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Dropping ExpressCompany removes the column that the UPDATE filters in InsertRecord
        /// depend on, so this can only happen after all names have been processed.
        /// </summary>
        protected override void OnRecordFinished(EventArgs e)
        {
            DbCommand cmdUpgradeFinished = ConnTarget.CreateCommand();
            cmdUpgradeFinished.CommandText = "ALTER TABLE PE_DeliverItem DROP COLUMN ExpressCompany";
            cmdUpgradeFinished.ExecuteNonQuery();    
        }

        public override string NewTableName
        {
            get { return "PE_DeliverItem"; }
        }
    }
}
