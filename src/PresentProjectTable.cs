/*
 * Migrates promotion projects from PE_PresentProject into the new table of the same name. Upgrade
 * logs a timestamped line and runs the base upgrade. InitRelation fetches the product-to-present
 * mapping from the AppDomain, copies the project columns and fixes Disabled to false. It rewrites
 * PresentID through GetNewPresentID.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using DradeZo.Common;


namespace UpgradeDatabase
{
    public class PresentProjectTable : SimpleTable
    {
        DataTable m_ProductRelationPresent;


        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级促销方案....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName
        {
            get { return "PE_PresentProject"; }
           
        }

        protected override string OldPrimaryKey
        {
            get { return "ProjectID"; }
        }

        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_PresentProject"; }
        }

        protected override void InitRelation()
        {
            // The mapping table must be stored in the AppDomain under this key beforehand, because
            // GetNewPresentID queries it for every row.
            m_ProductRelationPresent = AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;
            Relation.Add(new Relation("ProjectName", FieldType.String));

            Relation.Add(new Relation("BeginDate", FieldType.DateTime));
            Relation.Add(new Relation("EndDate", FieldType.DateTime));
            Relation.Add(new Relation("MinMoney", FieldType.Decimal));
            Relation.Add(new Relation("MaxMoney", FieldType.Decimal));

            Relation.Add(new Relation("PresentContent", FieldType.String));
            Relation.Add(new Relation("Price", FieldType.Decimal));
            // PresentID stays a String because GetNewPresentID returns a comma-separated list of
            // IDs.
            Relation.Add(new Relation("PresentID", FieldType.String, new ConvertField(GetNewPresentID)));
            Relation.Add(new Relation("Cash", FieldType.Decimal));

            Relation.Add(new Relation("PresentExp", FieldType.Int32));
            Relation.Add(new Relation("PresentPoint", FieldType.Int32));
            Relation.Add(new Relation("Disabled", false));
            
        }
        #endregion

        #region 自定义字段规则
        /// <summary>
        /// Splits the old comma list, looks up each product ID in the mapping table and keeps the
        /// first match's PresentID, dropping IDs with no match. For "3,7" where only 3 maps to 11,
        /// the builder holds "11," and TrimEnd yields "11". If nothing matches, the result is
        /// empty.
        /// </summary>
        public string GetNewPresentID(NullableDataReader rdrSource)
        {
            StringBuilder sb = new StringBuilder();  
            string   Column   =   rdrSource.GetString("PresentID");
           string[] id = Column.Split(',');
            foreach (string ID in id)
            {
                DataRow[] row=  m_ProductRelationPresent.Select("ProductID =" + DataConverter.CLng(ID));
                if (row.Length > 0)
                {
                    sb.Append(row[0]["PresentID"].ToString());
                    sb.Append(",");
                }
            }
            return sb.ToString().TrimEnd(',');
        }
        #endregion
    }

}
