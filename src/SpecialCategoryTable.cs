/*
 * Builds PE_SpecialCategory from the old data. Every channel that owns at least one special
 * becomes a category whose ID is the channel ID, named after the channel and placed in the channel
 * directory plus 'Special'. Upgrade empties the target table, lets the base class run the per-row
 * inserts, then computes the next free category ID, stores it in AppDomain data under
 * MaxSpecialCategoryID and adds one site-wide category with that ID and the directory
 * 'SiteSpecial'. The ID is read only after the channel rows exist, so the site-wide category lands
 * above every channel ID.
 */
using System;
using System.Text;
using System.Data.Common;
using DradeZo.Common;

namespace UpgradeDatabase
{
    public class SpecialCategoryTable : AbstractTable
    {
        /// <summary>
        /// Starting value and fallback ID for the site-wide category, used when reading the maximum
        /// throws.
        /// </summary>
        private int maxCategoryId = 1000000;

        public override string NewTableName
        {
            get { return "PE_SpecialCategory"; }
        }

        protected override string CountCommandText
        {
            get { return "SELECT COUNT(*) FROM PE_Channel WHERE ChannelID IN (SELECT ChannelID FROM PE_Special GROUP BY ChannelID)"; }
        }

        protected override string SelectCommandText
        {
            get { return "SELECT * FROM PE_Channel WHERE ChannelID IN (SELECT ChannelID FROM PE_Special GROUP BY ChannelID)"; }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级专题类别....\r\n");

            // Emptying first means rows from an earlier run are not kept alongside the new ones.
            ClearTable();
            bool upgraded = base.Upgrade();
            GetMaxCategoryId();
            InstertSiteSpecial();
            return upgraded;
        }

        public void InstertSiteSpecial()
        {
            ConnTarget.Open();
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO PE_SpecialCategory");
            sql.Append(" (SpecialCategoryID, SpecialCategoryName, SpecialCategoryDir, SpecialTemplatePath, OrderId, OpenType, Description)");
            sql.Append("VALUES (");
            sql.Append(this.maxCategoryId);
            sql.Append(",");
            sql.Append("'全站专题'");
            sql.Append(",");
            sql.Append("'SiteSpecial'");
            sql.Append(",");
            sql.Append("''");
            sql.Append(",");
            sql.Append("0");
            sql.Append(",");
            sql.Append("0");
            sql.Append(",");
            sql.Append("''");
            sql.Append(")");
            DbCommand cmd = ConnTarget.CreateCommand();
            cmd.CommandText = sql.ToString();
            cmd.ExecuteNonQuery();
            ConnTarget.Close();
        }

        protected void ClearTable()
        {
            ConnTarget.Open();
            DbCommand cmd = ConnTarget.CreateCommand();
            cmd.CommandText = "delete from " + this.NewTableName + "";
            cmd.ExecuteNonQuery();
            ConnTarget.Close();
        }

        private void GetMaxCategoryId()
        {
            ConnTarget.Open();
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT max(SpecialCategoryID) FROM PE_SpecialCategory";
            try
            {
                // The next ID after the highest existing one, e.g. categories 1, 3 and 7 give 8.
                maxCategoryId = CLng(cmdTarget.ExecuteScalar()) + 1;
            }
            catch
            {
                maxCategoryId = 1000000;
            }
            finally
            {
                ConnTarget.Close();
            }

            // Stored in AppDomain data under this key, where other code in the process can read
            // it.
            AppDomain.CurrentDomain.SetData("MaxSpecialCategoryID", maxCategoryId);
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO PE_SpecialCategory");
            sql.Append(" (SpecialCategoryID, SpecialCategoryName, SpecialCategoryDir, SpecialTemplatePath, OrderId, OpenType, Description)");
            sql.Append("VALUES (");
            // The channel ID is reused as the category ID, keeping a direct mapping from old
            // channels.
            sql.Append(rdrSource.GetInt32("ChannelID"));
            sql.Append(",");
            sql.Append(rdrSource.GetInsertString("ChannelName"));
            sql.Append(",");
            sql.Append(GetSpecialDir(rdrSource));
            sql.Append(",");
            sql.Append("''");
            sql.Append(",");
            sql.Append(rdrSource.GetInt32("OrderID"));
            sql.Append(",");
            sql.Append(rdrSource.GetInt32("OpenType"));
            sql.Append(",");
            sql.Append(rdrSource.GetInsertString("ReadMe"));
            sql.Append(")");
            cmdTarget.CommandText = sql.ToString();
            cmdTarget.ExecuteNonQuery();
        }

        /// <summary>
        /// Appends 'Special' to the channel directory and doubles quotes, e.g. 'Soft' gives
        /// 'SoftSpecial'. An empty directory gives an empty literal.
        /// </summary>
        public string GetSpecialDir(NullableDataReader rdrSource)
        {
            string ChannelDir = rdrSource.GetString("ChannelDir");
            if (!string.IsNullOrEmpty(ChannelDir))
            {
                return "'" + ChannelDir.Replace("'", "''") + "Special'";
            }
            else
            {
                return "''";
            }
        }
    }
}
