/*
 * Copies source products of ProductType 4 into the target PE_Present table, numbering them after
 * the target's highest PresentID. Alongside each insert it records the source ProductID, new
 * PresentID and ProductNum in an in-memory DataTable. Upgrade publishes that table in the
 * AppDomain under ProductRelationPresentKey only when base.Upgrade reports success. ProductKind is
 * mapped to a ProductCharacter code along the way.
 */
using System;
using System.Text;
using System.Data;

namespace UpgradeDatabase
{
    public class PresentTable : AbstractTable
    {
        public const string ProductRelationPresentKey = "ProductRelationPresent_Key";
        /// <summary>
        /// Last PresentID used; InsertRecord increments it before each row, so IDs continue from
        /// the target's maximum.
        /// </summary>
        private int m_MaxPresentID;
        /// <summary>
        /// Its columns are added in Upgrade, so rows can be added only after Upgrade has started.
        /// </summary>
        private DataTable m_ProductRelationPresent = new DataTable();

        #region 抽象成员·公共
        public override string NewTableName
        {
            get { return "PE_Present"; }
        }
        protected override string CountCommandText
        {
            get { return "select count(*) from PE_Product where ProductType = 4"; }
        }
        protected override string SelectCommandText
        {
            get { return "select * from PE_Product where ProductType = 4 order by productID ASC"; }
        }
        #endregion
        #region 重置升级方法
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级促销礼品商品....\r\n");
            System.Data.Common.DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT max(PresentID) FROM PE_Present";
            try
            {
                ConnTarget.Open();
                // Any error leaves the counter at 0, so new IDs start at 1.
                m_MaxPresentID = CLng(cmdTarget.ExecuteScalar());
            }
            catch
            {
                m_MaxPresentID = 0;
            }
            finally
            {
                ConnTarget.Close();
            }
            //创建产品id与礼品id对应表,供 纯商品与 赠品对应表升级
            m_ProductRelationPresent.Columns.Add("ProductID", typeof(int));
            m_ProductRelationPresent.Columns.Add("PresentID", typeof(int));
            m_ProductRelationPresent.Columns.Add("ProductNum", typeof(string));
            // The mapping table is published only on success; on failure nothing is stored under
            // the key.
            if (base.Upgrade())
            {
                AppDomain.CurrentDomain.SetData(ProductRelationPresentKey, m_ProductRelationPresent);
                return true;
            }
            return false;
        }
        #endregion
        #region 抽象方法的实现
        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // The same ID goes into both the mapping row and the insert; e.g. with a target
            // maximum of 40 the first product becomes present 41.
            m_MaxPresentID++;
            //在对应表中增加一行
            DataRow drTemp = m_ProductRelationPresent.NewRow();
            drTemp["ProductID"] = rdrSource.GetInt32("ProductID");
            drTemp["PresentID"] = m_MaxPresentID;
            drTemp["ProductNum"] = rdrSource.GetString("ProductNum");
            m_ProductRelationPresent.Rows.Add(drTemp);

            StringBuilder sbSQL = new StringBuilder();
            sbSQL.Append("INSERT INTO [PE_Present]");
            sbSQL.Append("([PresentID],[PresentName],[Unit]");
            sbSQL.Append(",[PresentPic],[ServiceTermUnit],[ServiceTerm]");
            sbSQL.Append(",[Price],[Price_Market],[ProductCharacter]");
            sbSQL.Append(",[Weight],[DownloadUrl],[Remark]");
            sbSQL.Append(",[Stocks],[PresentNum],[AlarmNum]");
            sbSQL.Append(") VALUES (");
            sbSQL.Append(m_MaxPresentID.ToString() + "," + rdrSource.GetInsertString("ProductName") +"," );
            // ProductThumb becomes PresentPic, and ServiceTermUnit is always written as 0.
            sbSQL.Append(rdrSource.GetInsertString("Unit") + "," + rdrSource.GetInsertString("ProductThumb") + ",0,");
            sbSQL.Append(rdrSource.GetInt32("ServiceTerm") + ",");
            sbSQL.Append(rdrSource.GetDecimal("Price") + ",");
            sbSQL.Append(rdrSource.GetDecimal("Price_Market") + ",");
            sbSQL.Append(ProcessProductCharacter(rdrSource.GetInt32("ProductKind")) + ",");

            sbSQL.Append(rdrSource.GetDouble("Weight") + ",");
            sbSQL.Append(rdrSource.GetInsertString("DownloadUrl") + "," + rdrSource.GetInsertString("Remark") + ",");
            // Stocks fills Stocks, and the source ProductNum fills PresentNum.
            sbSQL.Append(rdrSource.GetDouble("Stocks") + "," + rdrSource.GetInsertString("ProductNum") + ",");
            sbSQL.Append(rdrSource.GetInt32("AlarmNum") + ")");
            cmdTarget.CommandText = sbSQL.ToString();
            cmdTarget.ExecuteNonQuery();
        }
        #endregion 
        #region 辅助函数
        /// <summary>
        /// Maps ProductKind 1, 2 and 3 to 1, 5 and 9; any other value, including 0, falls back to
        /// 1.
        /// </summary>
        private static int ProcessProductCharacter(int productKind)
        {
            int productCharacter;
            switch (productKind)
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
            return productCharacter;
        }
        #endregion 
    }
}
