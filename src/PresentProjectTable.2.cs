using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;

namespace UpgradeDatabase
{
	/// <summary>
	/// Copies promotion plans and rewrites the gift product ids into the new product ids.
	/// </summary>
	public class PresentProjectTable : SimpleTable
    {
        private DataTable m_ProductRelationPresent;

        #region override

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级促销方案....\r\n");
            return base.Upgrade();
        }

        /// <summary>
        /// 旧表名
        /// </summary>
        protected override string OldTableName { get { return "PE_PresentProject"; } }

        /// <summary>
        /// 旧表主键名
        /// </summary>
        protected override string OldPrimaryKey { get { return "ProjectID"; } }

        /// <summary>
        /// 新表名
        /// </summary>
        public override string NewTableName { get { return "PE_PresentProject"; } }

        /// <summary>
        /// 初始化新旧数据表字段对应关系
        /// </summary>
        protected override void InitRelation()
        {
            // Relies on the "ProductRelationPresent_Key" table stored in the AppDomain by an
            // earlier step. It is read here because InitRelation runs before rows are converted.
            m_ProductRelationPresent = AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;
            
            Relation.Add(new Relation("ProjectName", FieldType.String));
            Relation.Add(new Relation("BeginDate", FieldType.DateTime));
            Relation.Add(new Relation("EndDate", FieldType.DateTime));
            Relation.Add(new Relation("MinMoney", FieldType.Decimal));
            Relation.Add(new Relation("MaxMoney", FieldType.Decimal));
            Relation.Add(new Relation("PresentContent", FieldType.String));
            Relation.Add(new Relation("Price", FieldType.Decimal));
            Relation.Add(new Relation("PresentID", FieldType.String, new ConvertField(GetNewPresentID)));
            Relation.Add(new Relation("Cash", FieldType.Decimal));
            Relation.Add(new Relation("PresentExp", FieldType.Int32));
            Relation.Add(new Relation("PresentPoint", FieldType.Int32));
            // Disabled is set to false on every row rather than copied.
            Relation.Add(new Relation("Disabled", false));
        }

        //根据老的商品ID查找新的商品ID
        public string GetNewPresentID(NullableDataReader rdrSource)
        {
            StringBuilder presentIDNew = new StringBuilder();
            // Old ids are comma-separated. Ids with no match are dropped, e.g. "5,7" with only 5
            // mapped to 20 gives "20". An empty input gives "".
            string[] preID = rdrSource.GetString("PresentID").Split(',');
            foreach (string preOldID in preID)
            {
                // CLng turns the id text into a number so the Select filter compares it as a
                // number.
                DataRow[] drs = m_ProductRelationPresent.Select("ProductID =" + DradeZo.Common.DataConverter.CLng(preOldID));
                if (drs.Length > 0)
                {
                    presentIDNew.Append(drs[0]["PresentID"].ToString());
                    presentIDNew.Append(",");
                }
            }
            return presentIDNew.ToString().TrimEnd(',');
        }

        #endregion
	}
}
