/*
 * Sets up the mapping from PE_Card (keyed by CardID) into PE_Cards for the SimpleTable base by
 * registering field relations in InitRelation. The product is resolved in two steps: GetTableName
 * looks up the old product's type and name in PE_Product, and GetNewProductID maps the old
 * ProductID through DataTables that are kept in AppDomain data. The fields m_ProductType and
 * m_ProductName carry per-record state from GetTableName to GetNewProductID and to the ProductName
 * relation.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;

using DradeZo.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 处理升级产品卡密表的类
    /// </summary>
    public class CardsTable : SimpleTable
    {
        /// <summary>
        /// Rows that link an old ProductID to a PresentID; only products of type 4 are looked up
        /// here.
        /// </summary>
        private DataTable m_ProductRelationPresent;
        /// <summary>
        /// Rows that link an old ProductID to a NewProductID, used for every product type except 4
        /// and -1.
        /// </summary>
        private DataTable m_ProductIdTable;
        private string m_ProductName = string.Empty;
        /// <summary>
        /// Set by GetTableName for each record: -1 means ProductID was 0 or had no PE_Product row,
        /// and 4 means the product is a gift.
        /// </summary>
        private int m_ProductType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CardsTable()
        {
        }

        /// <summary>
        /// 升级
        /// </summary>
        /// <returns></returns>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级冲值卡....\r\n");
            return base.Upgrade();
        }

        /// <summary>
        /// 源表名称
        /// </summary>
        protected override string OldTableName
        {
            get { return "PE_Card"; }
        }

        /// <summary>
        /// 源表主键
        /// </summary>
        protected override string OldPrimaryKey
        {
            get { return "CardID"; }
        }

        /// <summary>
        /// 初始化转换关系
        /// </summary>
        protected override void InitRelation()
        {
            // Both tables are read from AppDomain data, and the as cast leaves a field null if no
            // DataTable is stored under that key.
            m_ProductRelationPresent = AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;
            m_ProductIdTable = AppDomain.CurrentDomain.GetData("ProductIdTable_Key") as DataTable;

            this.Relation.Add(new Relation("CardType", FieldType.Int32));
            // GetTableName sets m_ProductType and m_ProductName, and GetNewProductID and the
            // ProductName relation read them.
            // So for each record, TableName has to be converted before ProductID.
            this.Relation.Add(new Relation("TableName", FieldType.String, new ConvertField(GetTableName)));
            this.Relation.Add(new Relation("ProductID", FieldType.Int32, new ConvertField(GetNewProductID)));
            this.Relation.Add(new Relation("ProductName", FieldType.String, delegate (NullableDataReader rdr) { return m_ProductName; }));
            this.Relation.Add(new Relation("CardNum", FieldType.String));
            this.Relation.Add(new Relation("Password", FieldType.String));
            this.Relation.Add(new Relation("AgentName", FieldType.String));
            this.Relation.Add(new Relation("Money", FieldType.Decimal));
            this.Relation.Add(new Relation("ValidNum", FieldType.Int32));
            this.Relation.Add(new Relation("ValidUnit", FieldType.Int32));
            this.Relation.Add(new Relation("EndDate", FieldType.DateTime));
            this.Relation.Add(new Relation("UserName", FieldType.String));
            this.Relation.Add(new Relation("UseTime", FieldType.NullableDateTime));
            this.Relation.Add(new Relation("CreateTime", FieldType.DateTime));
            this.Relation.Add(new Relation("OrderItemID", "OrderFormItemId", FieldType.Int32));
        }

        /// <summary>
        /// 新表名称
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_Cards"; }
        }

        /// <summary>
        /// 获取新的产品ID
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string GetNewProductID(NullableDataReader rdrSource)
        {
            // The result defaults to 0 when there is no matching mapping row or when the product
            // type is -1.
            int productId = 0;
            if (m_ProductType == 4)//产品类型 为 赠品 
            {
                // For a gift with old ProductID 12, the filter is "ProductID =12" and the
                // PresentID of the first matching row is used.
                DataRow[] da = m_ProductRelationPresent.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (da.Length > 0)
                {
                    productId = DataConverter.CLng(da[0]["PresentID"].ToString());
                }
            }
            else if (m_ProductType != -1)
            {
                DataRow[] da = m_ProductIdTable.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (da.Length > 0)
                {
                    productId = DataConverter.CLng(da[0]["NewProductID"].ToString());
                }
            }
            // The result is returned as a string because ConvertField delegates return strings,
            // for example "0" for an unknown product.
            return productId.ToString();
        }

        /// <summary>
        /// 根据产品类型获取对应的产品表
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string GetTableName(NullableDataReader rdrSource)
        {
            // Returns "PE_U_Product" for ordinary products and an empty string for gifts or
            // unresolved products, and sets the product type and name as side effects.
            string table = string.Empty;
            if (rdrSource.GetInt32("ProductID") != 0)
            {
                // The PE_Product lookup runs on ConnSourceTemp, a separate connection from
                // ConnSource.
                DbCommand cmdSource = ConnSourceTemp.CreateCommand();
                cmdSource.CommandText = "select ProductType,ProductName from PE_Product where ProductID=" + rdrSource.GetInt32("ProductID");
                using (NullableDataReader rdrProductType = new NullableDataReader(cmdSource.ExecuteReader()))
                {
                    if (rdrProductType.Read())
                    {
                        m_ProductType = rdrProductType.GetInt32("ProductType");
                        m_ProductName = rdrProductType.GetString("ProductName");
                    }
                    else
                    {
                        // An unknown ProductID is handled like ProductID 0, so GetNewProductID
                        // later yields "0" and ProductName is empty.
                        m_ProductType = -1;
                        m_ProductName = string.Empty;
                    }
                }
            }
            else//产品Id为0
            {
                m_ProductType = -1;
                m_ProductName = string.Empty;
            }
            // For example, type 4 or -1 gives an empty table name, and any other type such as 1
            // gives "PE_U_Product".
            if (m_ProductType == 4 || m_ProductType == -1)
            {
                table = string.Empty;
            }
            else
            {
                table = "PE_U_Product";
            }
            return table;
        }
    }
}
