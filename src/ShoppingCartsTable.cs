/*
 * Migrates shopping cart entries from PE_ShoppingCarts to the new table of the same name. Upgrade
 * logs a timestamped line and then runs the base upgrade. The old PresentID column acts as a flag
 * that GetPresent, GetTableName and GetNewProductID each parse on their own. A value of 1 marks
 * the entry as a present, which changes its IsPresent value, its table name and the mapping table
 * used to translate ProductID. The two mapping DataTables are taken from the AppDomain when
 * InitRelation runs.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DradeZo.Common;

namespace UpgradeDatabase
{
   public class ShoppingCartsTable:SimpleTable
    {
        DataTable m_ProductRelationPresent;
        DataTable m_ProductIdTable;


        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级购物车记录....\r\n");
            return base.Upgrade();
        }
        protected override string OldTableName
        {
            get { return "PE_ShoppingCarts"; }

        }

        protected override string OldPrimaryKey 
        {
            get { return "CartItemID"; }
        }
        protected override void InitRelation()
        {
            // Both DataTables must be stored under these keys before InitRelation runs; otherwise
            // the as casts leave the fields null.
            this.m_ProductRelationPresent = AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;
            this.m_ProductIdTable = AppDomain.CurrentDomain.GetData("ProductIdTable_Key") as DataTable;

            Relation.Add(new Relation("UserName", FieldType.String));
            Relation.Add(new Relation("CartID", FieldType.String));
            Relation.Add(new Relation("UpdateTime", FieldType.DateTime));
            Relation.Add(new Relation("Quantity", FieldType.Int32));
            Relation.Add(new Relation("IsPresent", FieldType.Boolean, new ConvertField(GetPresent)));
            Relation.Add(new Relation("TableName", FieldType.String, new ConvertField(GetTableName)));
            Relation.Add(new Relation("ProductID", FieldType.Int32, new ConvertField(GetNewProductID)));
            // Property gets an empty string for every migrated cart entry.
            Relation.Add(new Relation("Property", string.Empty));

        }


        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_ShoppingCarts"; }
        }
        #endregion


        #region 转变规则
        /// <summary>
        /// 获取转变后的产品ID
        /// </summary>
        public string GetNewProductID(NullableDataReader rdrSource)
        {
            int  result=0;
            int isPresent=0;
            // A value that doesn't parse, such as "abc", leaves isPresent at 0, so the entry takes
            // the non-present branch.
            int.TryParse( rdrSource.GetValue("PresentID").ToString(),out isPresent);
            // A present (flag 1) maps through ProductRelationPresent to its PresentID. Anything
            // else maps through ProductIdTable to NewProductID. An unmatched ProductID gives "0"
            // in either branch.
            if (isPresent==1)
            {
                DataRow[] rows = m_ProductRelationPresent.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (rows.Length > 0)
                    result = DataConverter.CLng(rows[0]["PresentID"].ToString());
            }
            else
            {
                DataRow[] rows  = m_ProductIdTable.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (rows.Length > 0)
                {
                    result = DataConverter.CLng(rows[0]["NewProductID"].ToString());
                }
            }
            return result.ToString();
        }

        public string GetTableName(NullableDataReader rdrSource)
        {
            string result;
            int isPresent=0;
            int.TryParse(rdrSource.GetValue("PresentID").ToString(),out isPresent);
            // Flag 1 gives an empty table name; 0 and every other value, such as 2, give
            // PE_U_Product.
            switch (isPresent)
            {
                case 0:
                    result ="PE_U_Product";
                    break;
                case 1:
                    result = string.Empty;
                    break;
                default:
                    result = "PE_U_Product";
                    break;
            }
            return result;
        }

        public string GetPresent(NullableDataReader rdrSource)
        {
            string result;
            int isPresent=0;
            int.TryParse(rdrSource.GetValue("PresentID").ToString(),out isPresent);
            // Only flag 1 yields "true"; 0, 2 or unparseable text yield "false".
            switch (isPresent)
            {
                case 0:
                    result="false" ;
                    break;
                case 1:
                    result="true";
                    break;
                default:
                    result="false" ;
                    break;
            }
            return result;
        }
        #endregion

    }
}
