using System.Windows.Forms;
using System.Data.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 模板方案表（由于之前的数据库少该表，所以无需升级）
    /// </summary>
    public class TemplateProjectTable : AbstractTable
    {
        public override string NewTableName
        {
            get { return "PE_TemplateProject"; }
        }

        protected override string CountCommandText
        {
            get { return "SELECT COUNT(*) FROM PE_TemplateProject"; }
        }

        protected override string SelectCommandText
        {
            get { return "SELECT * FROM PE_TemplateProject ORDER BY TemplateProjectID"; }
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // Nothing is copied because the old database has no such table, so the new table keeps
            // its own rows.
            return;
        }
    }
}
