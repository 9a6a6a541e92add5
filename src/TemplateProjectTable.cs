/*
 * Declares the PE_TemplateProject mapping for the AbstractTable upgrade: its target name, a count
 * query and a select ordered by TemplateProjectID.
 */
using System.Data.Common;

namespace UpgradeDatabase
{
    public class TemplateProjectTable : AbstractTable
    {
        #region AbstractTable 成员

        public override string NewTableName
        {
            get { return "PE_TemplateProject"; }
        }

        protected override string CountCommandText
        {
            get
            {
                return "SELECT COUNT(*) FROM PE_TemplateProject"; 
            }
        }

        protected override string SelectCommandText
        {
            get
            {
                return "SELECT * FROM PE_TemplateProject ORDER BY TemplateProjectID";
            }
        }

        /// <summary>
        /// Empty, so any source row handed to this hook writes nothing to the target.
        /// </summary>
        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
        }

        #endregion
    }
}
