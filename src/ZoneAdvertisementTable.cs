/*
 * Rebuilds PE_Zone_Advertisement from PE_Advertisement. Upgrade first empties the target table,
 * then runs the base upgrade with count and select queries over PE_Advertisement in ADID order.
 * The InsertRecord override expands a source row's comma-separated ZoneID list into one link row
 * per zone.
 */
using System;
using System.Text;
using System.Data.Common;

namespace UpgradeDatabase {
    public class ZoneAdvertisementTable : AbstractTable {
        public override bool Upgrade() {
            // Clearing before base.Upgrade means a repeated run starts from an empty table instead
            // of adding the same zone links again.
            this.ClearTable();
            return base.Upgrade();
        }

        protected void ClearTable() {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级广告版位....\r\n");
            this.ConnTarget.Open();
            DbCommand cmd = this.ConnTarget.CreateCommand();
            cmd.CommandText = "delete from " + NewTableName;
            cmd.ExecuteNonQuery();
            this.ConnTarget.Close();
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource) {
            string xxx = rdrSource.GetString("ZoneID");
            int adid = rdrSource.GetInt32("ADID");

            // For example, ZoneID "1, 3,,x" splits to "1", " 3" and "x". Trimming and parsing
            // yield zones 1 and 3, and x is skipped, so two rows are inserted for that
            // advertisement.
            string[] zoneids = xxx.Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
            
            foreach (string item in zoneids) {
                int zoneId;
                if (!int.TryParse(item.Trim(), out zoneId)) {
                    continue;
                }
                cmdTarget.CommandText = "INSERT INTO PE_Zone_Advertisement (ZoneID,ADID) VALUES (" + zoneId + "," + adid + ")";
                cmdTarget.ExecuteNonQuery();
            }
        }

        public override string NewTableName {
            get { return "PE_Zone_Advertisement"; }
        }

        protected override string CountCommandText {
            get { return "SELECT COUNT(*) FROM PE_Advertisement" ; }
        }

        protected override string SelectCommandText {
            get { return "SELECT * FROM PE_Advertisement order by ADID asc"; }
        }
    }
}
