/*
 * Copies the download-server table into a table of the same name, keyed by ServerID, after adding
 * a timestamped progress line to the shared log. The actual row transfer is left to the
 * SimpleTable base run.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;

namespace UpgradeDatabase
{
    public class DownServerTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级下载服务器....\r\n");
            return base.Upgrade();
        }

        public override string NewTableName
        {
            get
            {
                return "PE_DownServer";
            }
        }
        protected override string OldTableName
        {
            get
            {
                return "PE_DownServer"; 
            }
        }

        protected override string OldPrimaryKey
        {
            get
            {
                return "ServerID";
            }
        }
        /// <summary>
        /// Each of the six columns keeps its own name and only declares a type, so no converter or
        /// constant default is applied.
        /// </summary>
        protected override void InitRelation()
        {
            Relation.Add(new Relation("ServerID", FieldType.Int32));
            Relation.Add(new Relation("ServerName", FieldType.String));
            Relation.Add(new Relation("ServerUrl", FieldType.String));
            Relation.Add(new Relation("ServerLogo", FieldType.String));
            Relation.Add(new Relation("OrderID", FieldType.Int32));
            Relation.Add(new Relation("ShowType", FieldType.Int32));
        }
    }
}
