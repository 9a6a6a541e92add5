/*
 * Migrates order line items from PE_OrderFormItem to PE_OrderItem, translating each old product
 * reference. The converters share per-row state. GetTableName queries PE_Product for the row's
 * ProductID and caches the type, kind, unit, weight and name in instance fields. GetNewProductID,
 * GetProductCharacter, GetUnit, GetWeight and GetProductName then read those fields. They must
 * therefore be evaluated after GetTableName for the same row, otherwise they return what the
 * previous row left; TableName is registered ahead of them. The product ID mappings come from two
 * DataTables that must be placed in the AppDomain beforehand.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DradeZo.Common;
using UpgradeDatabase;


namespace UpgradeDatabase
{
   public class OrderItemTable:SimpleTable
    {
        /// <summary>
        /// These fields hold the cached lookup tables and the product details that GetTableName
        /// sets for the current row.
        /// </summary>
        DataTable m_ProductRelationPresent;
          DataTable m_ProductIdTable;
        int productType;
        int productKind;
        string unit = "";
         double weight = 0;
        string productName="";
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

        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_OrderItem"; }
        }
        #endregion

        protected override void InitRelation()
        {
            // Both tables must already be stored in the AppDomain under these keys. A missing
            // slot, or a value that isn't a DataTable, leaves the field null through the as cast.
            this.m_ProductRelationPresent = AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;
            this.m_ProductIdTable = AppDomain.CurrentDomain.GetData("ProductIdTable_Key") as DataTable;
            Relation.Add(new Relation("ItemID", FieldType.Int32));
            Relation.Add(new Relation("OrderID", "OrderFormID", FieldType.Int32));

            Relation.Add(new Relation("TableName", FieldType.String, new ConvertField(GetTableName)));
            // Property gets an empty constant for every item, and ServiceTermUnit below gets 0.
            Relation.Add(new Relation("Property", ""));
            Relation.Add(new Relation("SaleType", FieldType.Int32));

            // The old Price_Original column becomes Price_Market.
            Relation.Add(new Relation("Price_Market", "Price_Original", FieldType.Decimal));
            Relation.Add(new Relation("Price", FieldType.Decimal));
            Relation.Add(new Relation("TruePrice", FieldType.Decimal));
            Relation.Add(new Relation("Amount", FieldType.Int32));
            Relation.Add(new Relation("SubTotal", FieldType.Decimal));

            Relation.Add(new Relation("BeginDate", FieldType.DateTime));
            Relation.Add(new Relation("ServiceTerm", FieldType.Int32));
            Relation.Add(new Relation("ServiceTermUnit", 0));
            Relation.Add(new Relation("Remark",FieldType.UnHtmlDecodeString));

            Relation.Add(new Relation("PresentMoney", FieldType.Decimal));
            Relation.Add(new Relation("PresentPoint", FieldType.Int32));
            Relation.Add(new Relation("PresentExp", FieldType.Int32));

            Relation.Add(new Relation("ProductID", FieldType.Int32,new ConvertField(GetNewProductID)));
            Relation.Add(new Relation("ProductCharacter", FieldType.Int32, new ConvertField(GetProductCharacter)));
            Relation.Add(new Relation("Unit", FieldType.String, new ConvertField(GetUnit)));
            Relation.Add(new Relation("Weight",FieldType.String, new ConvertField(GetWeight)));
            Relation.Add(new Relation("ProductName",FieldType.String, new ConvertField(GetProductName)));
        }


        #region 自定义字段转换

        /// <summary>
        /// Returns the unit cached by the last GetTableName call, not anything read from rdrSource.
        /// </summary>
        public string GetUnit(NullableDataReader rdrSource)
        {
            
            return this.unit;
           
        }

        public string GetWeight(NullableDataReader rdrSource)
        {
            return this.weight.ToString();
        }

        public string GetProductName(NullableDataReader rdrSource)
        {
            
            return this.productName;
        }
        public string GetTableName(NullableDataReader rdrSource)
        {
            string TableName;
             DbCommand command=ConnSourceTemp.CreateCommand();

             // Concatenates the integer ProductID into the query text; only the first returned row
             // is read.
             command.CommandText = "select ProductType,ProductKind,Unit,Weight,ProductName from PE_Product where ProductID=" + rdrSource.GetInt32("ProductID");
             using (NullableDataReader rdrProduct = new NullableDataReader(command.ExecuteReader()))
             {
                 if (rdrProduct.Read())
                 {
                     productType = CLng(rdrProduct[0]);
                     productKind = CLng(rdrProduct[1]);
                     unit = Convert.ToString(rdrProduct[2]);
                     // A NULL Weight is stored as 0 instead of being converted.
                     weight = Convert.IsDBNull(rdrProduct[3]) ? 0 : Convert.ToDouble(rdrProduct[3]);
                     productName = Convert.ToString(rdrProduct[4]);
                 }
                 else
                 {
                     // When the product no longer exists, type, kind and weight fall back to 0,
                     // the unit to "个" and the name to "商品被删除".
                     productType = 0;
                     productKind = 0;
                     unit = "个";
                     weight = 0;
                     productName = "商品被删除";
                 }
             }
            // Items of product type 4 get an empty TableName. Any other type, including 0 for a
            // missing product, gets PE_U_Product.
            if (productType==4)
            {
                TableName = string.Empty;
            }
            else
            {
                TableName="PE_U_Product";
            }
             return TableName;
            
        }

        public string GetProductCharacter(NullableDataReader rdrSource)
        {
           int p;
           // Kind 2 maps to 5 and kind 3 maps to 9. Kind 1 and any other kind, including 0 for a
           // missing product, map to 1.
           switch (productKind)
           {
               case 1 :
                   p =1;
                   break;
               case 2:
                   p=5;
                   break;
               case 3: 
                  p=9;
                   break;
               default:
                   p=1;
                   break;
           }
           return p.ToString();
        }

        public string GetNewProductID(NullableDataReader rdrSource)
        {
            int NewProductID=0;
            // Type 4 products are looked up in ProductRelationPresent and take its PresentID;
            // other products take NewProductID from ProductIdTable. When no row matches, the
            // result stays 0, so an unmapped ProductID 42 yields "0".
            if (productType == 4)
            {
                DataRow[] rows = m_ProductRelationPresent.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (rows.Length > 0)
                    NewProductID = DataConverter.CLng(rows[0]["PresentID"].ToString());
            }
            else
            {
                DataRow[] rows = m_ProductIdTable.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (rows.Length > 0)
                {
                    NewProductID = DataConverter.CLng(rows[0]["NewProductID"].ToString());
                }
            }
            return NewProductID.ToString();
        }
        #endregion
    }
}
