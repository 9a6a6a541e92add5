using System;
using System.Data.Common;
using System.Data;
using System.Collections;
using DradeZo.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 产品订单表
    /// </summary>
    public class OrderItemTable : SimpleTable
    {
        /// <summary>
        /// Product lookups are stored flat, five values per item: type, kind, unit, weight, name.
        /// m_Num is the start of the current item's group.
        /// </summary>
        private ArrayList m_ArrayList = new ArrayList();
        private int m_Num = 0;
        private int m_Index = 0;

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级订单....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName
        {
            get { return "PE_OrderFormItem"; }
        }

        protected override string OldPrimaryKey
        {
            get { return "ItemID"; }
        }

        public override string NewTableName
        {
            get { return "PE_OrderItem"; }
        }

        private DataTable m_ProductRelationPresent;
        private DataTable m_ProductIdTable;

        /// <summary>
        /// The converters below share cursor state and depend on Relation order: GetTableName must
        /// run first to load the product, and GetProductName must run last to advance to the next
        /// group of five.
        /// </summary>
        protected override void InitRelation()
        {
            m_ProductRelationPresent = AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;
            m_ProductIdTable = AppDomain.CurrentDomain.GetData("ProductIdTable_Key") as DataTable;

            Relation.Add(new Relation("ItemID", FieldType.Int32));
            Relation.Add(new Relation("OrderID", "OrderFormID", FieldType.Int32));
            Relation.Add(new Relation("TableName", FieldType.String, new ConvertField(GetTableName)));
            Relation.Add(new Relation("Property", "")); 
            Relation.Add(new Relation("SaleType", FieldType.Int32));
            Relation.Add(new Relation("Price_Market", "Price_Original", FieldType.Decimal));
            Relation.Add(new Relation("Price", FieldType.Decimal));
            Relation.Add(new Relation("TruePrice", FieldType.Decimal));
            Relation.Add(new Relation("Amount", FieldType.Int32));
            Relation.Add(new Relation("SubTotal", FieldType.Decimal));
            Relation.Add(new Relation("BeginDate", FieldType.DateTime));
            Relation.Add(new Relation("ServiceTerm", FieldType.Int32));
            Relation.Add(new Relation("ServiceTermUnit", 0));
            Relation.Add(new Relation("Remark", FieldType.UnHtmlDecodeString));
            Relation.Add(new Relation("PresentMoney", FieldType.Decimal));
            Relation.Add(new Relation("PresentPoint", FieldType.Int32));
            Relation.Add(new Relation("PresentExp", FieldType.Int32));
            Relation.Add(new Relation("ProductID", FieldType.Int32, new ConvertField(GetNewProductID)));
                        
            Relation.Add(new Relation("ProductCharacter", FieldType.Int32, new ConvertField(GetProductCharacter)));
            Relation.Add(new Relation("Unit", FieldType.String, new ConvertField(GetUnit)));
            Relation.Add(new Relation("Weight", FieldType.String, new ConvertField(GetWeight)));
            Relation.Add(new Relation("ProductName", FieldType.String, new ConvertField(GetProductName)));
        }

        public string GetUnit(NullableDataReader rdrSource)
        {
            // Offset 2 is Unit and offset 3 is Weight within the current five-value group.
            return m_ArrayList[m_Num + 2].ToString();
        }

        public string GetWeight(NullableDataReader rdrSource)
        {
            return m_ArrayList[m_Num + 3].ToString();
        }

        /// <summary>
        /// Advancing here moves the cursor. Example: after the second item, m_Index is 2 and m_Num
        /// is 10.
        /// </summary>
        public string GetProductName(NullableDataReader rdrSource)
        {
            string result = m_ArrayList[m_Num + 4].ToString();
            m_Index++;
            m_Num = 5 * m_Index;
            return result;
        }

        public string GetTableName(NullableDataReader rdrSource)
        {
            int productType;
            string tableName;
            DbCommand commandText = ConnSourceTemp.CreateCommand();
            commandText.CommandText = "select ProductType,ProductKind,Unit,Weight,ProductName from PE_Product where ProductID=" + rdrSource.GetInt32("ProductID");

            using (NullableDataReader rdr = new NullableDataReader(commandText.ExecuteReader()))
            {
                // When the product is missing nothing is added, so later indexes point at the
                // wrong group or past the end of the list.
                if (rdr.Read())
                {                    
                    m_ArrayList.Add(rdr[0]);
                    m_ArrayList.Add(rdr[1]);
                    m_ArrayList.Add(rdr[2]);
                    m_ArrayList.Add(rdr[3]);
                    m_ArrayList.Add(rdr[4]);                                        
                }
            }

            // Type 4 items get an empty table name and are looked up as presents.
            productType = CLng(m_ArrayList[m_Num]);
            if (productType == 4)
            {
                tableName = string.Empty;
            }
            else
            {
                tableName = "PE_U_Product";
            }

            return tableName;
        }

        public string GetProductCharacter(NullableDataReader rdrSource)
        {
            int productCharacter;
            // Old product kinds 1, 2 and 3 map to 1, 5 and 9; anything else maps to 1.
            switch (CLng(m_ArrayList[m_Num + 1]))
            {
                case 1:
                    productCharacter = 1;
                    break;
                case 2:
                    productCharacter = 5;
                    break;
                case 3:
                    productCharacter = 9;
                    break;
                default:
                    productCharacter = 1;
                    break;
            }
            return productCharacter.ToString();
        }

        /// <summary>
        /// Returns 0 when no mapping row is found. Type 4 products are mapped through the present
        /// table, and all others through the product id table.
        /// </summary>
        public string GetNewProductID(NullableDataReader rdrSource)
        {
            int newProductID = 0;

            if (CLng(m_ArrayList[m_Num]) == 4)
            {
                DataRow[] dr = m_ProductRelationPresent.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (dr.Length > 0)
                {
                    newProductID = DataConverter.CLng(dr[0]["PresentID"].ToString());
                }
            }
            else
            {
                DataRow[] dr = m_ProductIdTable.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (dr.Length > 0)
                {
                    newProductID = DataConverter.CLng(dr[0]["NewProductID"].ToString());
                }
            }

            return newProductID.ToString();
        }
    }
}
