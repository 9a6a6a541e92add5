using System;
using System.Data;
using DradeZo.Common;


namespace UpgradeDatabase
{
    /// <summary>
    /// 网站升级程序：购物车记录数据转换。
    /// <para>旧表：PE_ShoppingCarts</para>
    /// <para>新表：PE_ShoppingCarts</para>
    /// 
    /// </summary>
    public class ShoppingCartsTable : SimpleTable
    {
        /// <summary>
        /// 升级标准产品选择参数表
        /// </summary>
        DataTable m_ProductRelationPresent;

        /// <summary>
        /// 升级产品id对应数据表
        /// </summary>
        DataTable m_ProductIdTable;


        /// <summary>
        /// 升级一个数据库的数据到另一个数据库。
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级购物车记录....\r\n");
            return base.Upgrade();
        }

        /// <summary>
        /// 设置旧数据库中表名
        /// </summary>
        protected override string OldTableName
        {
            get { return "PE_ShoppingCarts"; }
        }

        /// <summary>
        /// 设置旧数据库表中主键名
        /// </summary>
        protected override string OldPrimaryKey
        {
            get { return "CartItemID"; }
        }



        /// <summary>
        /// 初始化字段关系
        /// </summary>
        protected override void InitRelation()
        {
            // Both lookup tables are read from the AppDomain, so the product upgrade that stores
            // them must run before this table. If either is missing the field stays null and the
            // Select calls in GetNewProductID throw.
            m_ProductRelationPresent = AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;
            m_ProductIdTable = AppDomain.CurrentDomain.GetData("ProductIdTable_Key") as DataTable;
            Relation.Add(new Relation("UserName", FieldType.String));//直接赋值
            Relation.Add(new Relation("CartID", FieldType.String));//直接赋值
            Relation.Add(new Relation("UpdateTime", FieldType.DateTime));//直接赋值
            Relation.Add(new Relation("Quantity", FieldType.Int32));//直接赋值
            // The three converters below all key on PresentID: a value of 1 marks a present item;
            // anything else, including non-numeric text, parses to 0 and is treated as a normal
            // product.
            Relation.Add(new Relation("IsPresent", FieldType.Boolean, new ConvertField(GetPresent)));//进行单个字段的转化
            Relation.Add(new Relation("TableName", FieldType.String, new ConvertField(GetTableName)));//进行单个字段的转化
            Relation.Add(new Relation("ProductID", FieldType.Int32, new ConvertField(GetNewProductID)));//进行单个字段的转化
            // Property has no old column; every cart row gets an empty string.
            Relation.Add(new Relation("Property", string.Empty));//直接赋值
        }

        /// <summary>
        /// 新表名称
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_ShoppingCarts"; }
        }

        /// <summary>
        /// 得到新的产品id
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public  string GetNewProductID(NullableDataReader rdrSource)
        {
            int NewProId = 0;
            int product = 0;
            // TryParse leaves product at 0 when PresentID is not a number.
            int.TryParse(rdrSource.GetValue("PresentID").ToString(), out product);
            if (product == 1)
            {
                // Present items look up the old ProductID in the present table and take its
                // PresentID column as the new id.
                DataRow[] _drNewProId = m_ProductRelationPresent.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (_drNewProId.Length > 0)
                {
                    NewProId = DataConverter.CLng(_drNewProId[0]["PresentID"].ToString());
                }
            }
            else
            {
                // Normal products look up the old ProductID in the id mapping table and take
                // NewProductID.
                DataRow[] _drNewProId = m_ProductIdTable.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
                if (_drNewProId.Length > 0)
                {
                    NewProId = DataConverter.CLng(_drNewProId[0]["NewProductID"].ToString());                
                }
            }
            // When no mapping row matches, the cart row keeps ProductID 0.
            return NewProId.ToString();
        }

        /// <summary>
        /// 得到产品商品系统表名
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string GetTableName(NullableDataReader rdrSource)
        {
            string ProductTable;
            int product = 0;
            int.TryParse(rdrSource.GetValue("PresentID").ToString(), out product);
            switch (product)
            {
                case 0:
                    // Cases 0 and default give the same table, so only 1 differs.
                    ProductTable = "PE_U_Product";
                    break;
                case 1:
                    // Present items get an empty table name instead of a product table.
                    ProductTable = string.Empty;
                    break;
                default:
                    ProductTable = "PE_U_Product";
                    break;
            }
            return ProductTable;
        }

        /// <summary>
        /// 得到是否参与积分产品
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string GetPresent(NullableDataReader rdrSource)
        {
            string IfPresent;
            int product = 0;
            int.TryParse(rdrSource.GetValue("PresentID").ToString(), out product);
            switch (product)
            {
                case 0:
                    IfPresent = "false";
                    break;
                case 1:
                    IfPresent = "true";
                    break;
                default:
                    IfPresent ="false";
                    break;
            }
            return IfPresent;
        }
    }
}
