/*
 * Migrates product records from the source PE_Product table (all but ProductType 4) into the
 * target schema, writing each product to PE_CommonModel, PE_CommonProduct and the PE_U_Product
 * extension table, and keeping PE_Keywords up to date. Upgrade first reads the highest GeneralId,
 * the model id and the tax settings, then lets the base class run the migration, during which
 * InsertRecord hands out consecutive ids and records each old-to-new ProductID pair in
 * m_ProductIdTable. After a successful run that mapping is published in the AppDomain and used to
 * rewrite the DependentProducts lists, which until then still hold old ids.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;

namespace UpgradeDatabase
{
    public class ProductTable : AbstractTable
    {
        /// <summary>
        /// AppDomain data slot under which the old-to-new ProductID DataTable is published after a
        /// successful upgrade.
        /// </summary>
        public const string ProductIdTableKey = "ProductIdTable_Key";

        public ProductTable()
        {
        }

        /// <summary>
        /// Extension table name, used in the PE_Model lookup, in the TableName columns and as the
        /// target of the extension-row insert.
        /// </summary>
        private static readonly string m_TableName = "PE_U_Product";
        /// <summary>
        /// Highest GeneralId handed out so far; seeded from PE_CommonModel and raised by one in
        /// InsertRecord for every product.
        /// </summary>
        private int m_MaxGeneralId;

        private int m_ModelId;

        /// <summary>
        /// Two int columns, ProductID and NewProductID, added in Upgrade; filled by InsertRecord
        /// and read by GetNewProductID.
        /// </summary>
        private DataTable m_ProductIdTable = new DataTable();

        /// <summary>
        /// Read from the AppDomain in Upgrade; the `as` cast leaves it null when the slot is empty
        /// or holds something else.
        /// </summary>
        private DataTable m_ProductRelationPresent;

        /// <summary>
        /// Shop-wide tax settings read once from PE_Config and written into every product row.
        /// </summary>
        private bool m_IncludeTax;
        private double m_TaxRate;

        public override string NewTableName
        {
            get { return "PE_U_Product"; }
        }

        protected override string CountCommandText
        {
            // Uses the same filter as SelectCommandText, so the count matches the rows that are
            // selected.
            get { return "select count(*) from PE_Product where ProductType <> 4"; }
        }

        protected override string SelectCommandText
        {
            get { return "select * from PE_Product where ProductType <> 4 order by productID ASC"; }
        }

        /// <summary>
        /// Returns false when no PE_Model row names PE_U_Product, or when the base migration fails.
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级商品....\r\n");

            DbCommand cmdNewTableId = ConnTarget.CreateCommand();
            cmdNewTableId.CommandText = "SELECT max(GeneralId) FROM PE_CommonModel";
            try
            {
                ConnTarget.Open();
                // Every new product id is counted up from this maximum, so new ids never collide
                // with existing PE_CommonModel rows.
                m_MaxGeneralId = CLng(cmdNewTableId.ExecuteScalar());

                cmdNewTableId.CommandText = "select top 1 ModelId from  PE_Model where TableName='" + m_TableName + "'";
                m_ModelId = CLng(cmdNewTableId.ExecuteScalar());
                // Returning here skips SetTax; the finally block still closes the connection.
                if (m_ModelId <= 0)
                {
                    return false;
                }

                SetTax();
            }
            catch
            {
                // Any failure in the lookups or in SetTax is swallowed: numbering restarts at 1
                // and the model id keeps whatever value it had, and the upgrade goes on.
                m_MaxGeneralId = 0;
            }
            finally
            {
                ConnTarget.Close();
            }

            //用于记录迁移过程中的ID变化
            m_ProductIdTable.Columns.Add("ProductID", typeof(int));
            // The mapping gets one row per migrated product, e.g. (15, 121).
            m_ProductIdTable.Columns.Add("NewProductID", typeof(int));

            //迁移附送产品需要
            m_ProductRelationPresent =
                AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;

            // The mapping is published and the dependent products rewritten only after the base
            // upgrade succeeds, because UpdateDependentProducts reads the mapping that
            // InsertRecord fills.
            if (base.Upgrade())
            {
                //将ConvertID表存入AppDomain供业务使用
                AppDomain.CurrentDomain.SetData(ProductIdTableKey, m_ProductIdTable);

                //处理前置商品
                UpdateDependentProducts();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the tax flag and rate from the source PE_Config; with several rows the last one
        /// wins, NULL columns become false and 0, and any error resets both to false and 0.
        /// </summary>
        private void SetTax()
        {
            DbCommand cmdConfig = ConnSource.CreateCommand();
            cmdConfig.CommandText = "select IncludeTax,TaxRate from PE_Config";
            try
            {
                ConnSource.Open();
                using (NullableDataReader rdr = new NullableDataReader(cmdConfig.ExecuteReader()))
                {
                    while (rdr.Read())
                    {
                        m_IncludeTax = Convert.IsDBNull(rdr["IncludeTax"])
                                        ? false
                                        : Convert.ToBoolean(rdr["IncludeTax"]);
                        m_TaxRate = Convert.IsDBNull(rdr["TaxRate"]) ? 0 : Convert.ToDouble(rdr["TaxRate"]);
                    }
                }
            }
            catch
            {
                m_IncludeTax = false;
                m_TaxRate = 0;
            }
            finally
            {
                ConnSource.Close();
            }
        }

        /// <summary>
        /// 数据库新增
        /// </summary>
        /// <param name="cmdTarget">写入数据</param>
        /// <param name="rdrSource">读取数据</param>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // Claims the next id, e.g. a starting maximum of 120 gives 121 for the first product
            // and 122 for the second; the same id is used for all three inserts and for the
            // keyword links.
            m_MaxGeneralId += 1;

            //记录迁移过程中的ID变化
            m_ProductIdTable.Rows.Add(
                rdrSource.GetInt32("ProductID"), m_MaxGeneralId);

            DbCommand cmdQuery;
            cmdQuery = ConnSourceTemp.CreateCommand();
            // Looks up the product's channel directories; the values are used to rewrite image,
            // explanation and upload-file paths.
            cmdQuery.CommandText = "SELECT * FROM PE_Channel WHERE ChannelID="
                                   + rdrSource.GetInt32("ChannelID");
            string channelDir = "";
            string uploadDir = "";
            using (NullableDataReader rdrQuery = new NullableDataReader(cmdQuery.ExecuteReader()))
            {
                // When no channel row matches, both directories stay empty.
                if (rdrQuery.Read())
                {
                    channelDir = EscapeSql(rdrQuery.GetString("ChannelDir"));
                    uploadDir = EscapeSql(rdrQuery.GetString("UploadDir"));
                }
            }

            //写入公共模型表
            cmdTarget.CommandText = "INSERT INTO [PE_CommonModel]([GeneralId],[NodeId],[ModelId],[ItemId],[TableName],[Title],[Inputer],[Hits],[DayHits],[WeekHits],[MonthHits],[LinkType] " +
                          ",[UpdateTime],[InputTime],[CreateTime],[TemplateFile],[Status],[EliteLevel],[Priority],[CommentAudited],[CommentUnAudited]) " +
                          "VALUES (" + m_MaxGeneralId+ "," +
                          (rdrSource.GetInt32("ClassID") == -1 ? rdrSource.GetInt32("ChannelID") + (int)AppDomain.CurrentDomain.GetData("ClassMaxId") : rdrSource.GetInt32("ClassID")) + ","+ m_ModelId + "," +
                          rdrSource.GetInt32("ProductID") +
                          ",'"+ m_TableName + "'," +
                          rdrSource.GetInsertString("ProductName") + " ," +
                          rdrSource.GetInsertString("Inputer") + "," +
                          rdrSource.GetInt32("Hits") + ",0,0,0,0," +
                          rdrSource.GetInsertDateTime("UpdateTime") + "," +
                          rdrSource.GetInsertDateTime("UpdateTime") + "," +
                          rdrSource.GetInsertDateTime("CreateTime") + ",'',"+ 
                          ConvertStatus(rdrSource) + "," +
                          rdrSource.GetInsertBoolean("IsElite") + "," +
                          rdrSource.GetInsertBoolean("OnTop") + "," +
                          rdrSource.GetInt32("CommentCount") + "," +
                          "0)";
            // Writes the common-model row: NodeId is the ClassID, but a ClassID of -1 maps to
            // ChannelID plus the int stored under ClassMaxId (ChannelID 3 with ClassMaxId 50 gives
            // 53), and the unboxing throws if that slot is not set. UpdateTime fills both
            // UpdateTime and InputTime, IsElite and OnTop become EliteLevel and Priority, and
            // CommentCount goes to CommentAudited.
            cmdTarget.ExecuteNonQuery();

            //写入产品表
            StringBuilder sql = new StringBuilder();
            // Builds the product row; values must stay in the same order as the column list.
            sql.Append("INSERT INTO [PE_CommonProduct]");
            sql.Append("([ProductID],[TableName],[ProductName],[ProductType],[Unit],[ProductPic],[ServiceTermUnit],[ServiceTerm]");
            sql.Append(",[Price],[Price_Market],[Price_Member],[Price_Agent],[EnableWholesale],[Price_Wholesale1],[Price_Wholesale2]");
            sql.Append(",[Price_Wholesale3],[Number_Wholesale1],[Number_Wholesale2],[Number_Wholesale3],[PresentId],[PresentNumber],[PresentPoint],[PresentExp]");
            sql.Append(",[PresentMoney],[StocksProject],[SalePromotionType],[MinNumber],[Discount],[IncludeTax]");
            sql.Append(",[TaxRate],[Properties],[Weight],[LimitNum],[EnableSale],[EnableSingleSell],[ProductKind],[DependentProducts],[DownloadUrl],[Remark],");
            sql.Append("[ProductCharacter],[Stocks],[OrderNum],[AlarmNum],[BuyTimes],[ProductNum],[BarCode],[ProducerName],[TrademarkName],");
            sql.Append("[ProductIntro],[ProductExplain],[ProductThumb],[IsHot],[Stars],[Keyword]) VALUES (");
            // ProductID is the new GeneralId, not the source ProductID, so the product row shares
            // its key with the common-model row.
            sql.Append(m_MaxGeneralId).Append( ",'");
            sql.Append(m_TableName).Append("',");
            sql.Append(rdrSource.GetInsertString("ProductName")).Append(",");
            sql.Append(rdrSource.GetInt32("ProductType")).Append(",");
            sql.Append(rdrSource.GetInsertString("Unit")).Append(",");
            // ProductPic takes the raw ProductThumb value, while the ProductThumb column later
            // gets the rewritten path; ServiceTermUnit is fixed at 0.
            sql.Append(rdrSource.GetInsertString("ProductThumb")).Append(",0,");
            sql.Append(rdrSource.GetInt32("ServiceTerm")).Append(",");
            sql.Append(rdrSource.GetDecimal("Price")).Append(",");

            sql.Append(rdrSource.GetDecimal("Price_Market")).Append(",");
            sql.Append(rdrSource.GetDecimal("Price_Member")).Append(",");
            sql.Append(rdrSource.GetDecimal("Price_Agent")).Append(",");
            sql.Append(rdrSource.GetInsertBoolean("EnableWholesale")).Append(",");
            sql.Append(rdrSource.GetDecimal("Price_Wholesale1")).Append(",");
            sql.Append(rdrSource.GetDecimal("Price_Wholesale2")).Append(",");

            sql.Append(rdrSource.GetDecimal("Price_Wholesale3")).Append(",");
            sql.Append(rdrSource.GetInt32("Number_Wholesale1")).Append(",");
            sql.Append(rdrSource.GetInt32("Number_Wholesale2")).Append(",");
            sql.Append(rdrSource.GetInt32("Number_Wholesale3")).Append(",");
            sql.Append(GetNewPresentID(rdrSource.GetString("PresentId"))).Append(",");  //重新处理自身ID
            sql.Append(rdrSource.GetInt32("PresentNumber")).Append(",");
            sql.Append(rdrSource.GetInt32("PresentPoint")).Append(",");
            sql.Append(rdrSource.GetInt32("PresentExp")).Append(",");
            // StocksProject is fixed at 0.
            sql.Append(rdrSource.GetDecimal("PresentMoney")).Append(",0,");

            sql.Append(rdrSource.GetInt32("SalePromotionType")).Append(",");
            sql.Append(rdrSource.GetInt32("MinNumber")).Append(",");
            sql.Append(rdrSource.GetDouble("Discount")).Append(",");
            // Tax flag and rate come from the shared settings, not from the source row.
            sql.Append(m_IncludeTax ? "1" : "0").Append(",");
            sql.Append(m_TaxRate.ToString()).Append(",'',");
            sql.Append(rdrSource.GetDouble("Weight")).Append(",0,");
            sql.Append(rdrSource.GetInsertBoolean("EnableSale")).Append(",");
            // LimitNum and ProductKind are fixed at 0, and DependentProducts is copied with old
            // ids, quotes doubled; UpdateDependentProducts replaces them once every product has
            // its new id.
            sql.Append(rdrSource.GetInsertBoolean("EnableSingleSell")).Append(",0,'" + (rdrSource.GetString("DependentProducts") ?? string.Empty).Replace("'", "''") + "',");
            sql.Append(rdrSource.GetInsertString("DownloadUrl")).Append(",").Append(rdrSource.GetUnHtmlDecodeInsertString("Remark")).Append(",");
            // The source ProductKind is mapped to the ProductCharacter column.
            sql.Append(ProcessProductCharacter(rdrSource.GetInt32("ProductKind"))).Append(",");

            sql.Append(rdrSource.GetDouble("Stocks")).Append(",");
            sql.Append(rdrSource.GetFloat("OrderNum")).Append(",");
            sql.Append(rdrSource.GetInt32("AlarmNum")).Append(",");
            sql.Append(rdrSource.GetInt32("BuyTimes")).Append(",");
            sql.Append(rdrSource.GetInsertString("ProductNum")).Append(",").Append(rdrSource.GetInsertString("BarCode")).Append(",");
            sql.Append(rdrSource.GetInsertString("ProducerName")).Append(",");

            sql.Append(rdrSource.GetInsertString("TrademarkName")).Append(",").Append(rdrSource.GetInsertString("ProductIntro")).Append(",");
            sql.Append(ConvertProductExplain(channelDir, uploadDir, rdrSource)).Append(",").Append(ConvertProductThumb(channelDir, uploadDir, rdrSource)).Append(",");
            sql.Append(rdrSource.GetInsertBoolean("IsHot")).Append(",");

            sql.Append(rdrSource.GetInt32("Stars")).Append(",");
            sql.Append(rdrSource.GetInsertString("Keyword")).Append(")");

            cmdTarget.CommandText = sql.ToString();
            cmdTarget.ExecuteNonQuery();

            //写入扩展模型表
            cmdTarget.CommandText = "INSERT INTO " + m_TableName + "(ID,ProductModel,ProductStandard,UploadFiles) VALUES (" + m_MaxGeneralId + ",";
            // Extension row keyed by the same new id; UploadFiles paths are rewritten with the
            // channel directories.
            cmdTarget.CommandText += rdrSource.GetInsertString("ProductModel") + "," +
                                    rdrSource.GetInsertString("ProductStandard") + "," +
                                    ConvertUploadFiles(channelDir, uploadDir, rdrSource) + ")";
            cmdTarget.ExecuteNonQuery();

            //更新关键词信息表
            string keyword = rdrSource.GetString("Keyword");
            // Keywords are stored as a '|'-separated list, e.g. "tea|cup" gives two keyword
            // entries.
            if(!string.IsNullOrEmpty(keyword))
            {
                string[] keywordsArr = keyword.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                foreach(string keywordText in keywordsArr)
                {
                    string safeKeyword = keywordText.Replace("'", "''");
                    cmdTarget.CommandText = "SELECT COUNT(*) FROM PE_Keywords WHERE KeywordText='" + safeKeyword + "'";
                    // Uses the same command and connection as the product inserts.
                    int count = (int)cmdTarget.ExecuteScalar();
                    if(count > 0)
                    {
                        cmdTarget.CommandText = "SELECT arrGeneralID FROM PE_Keywords WHERE KeywordText='" + safeKeyword + "'";
                        string arrGeneralID = "";
                        using(NullableDataReader rdr = new NullableDataReader(cmdTarget.ExecuteReader()))
                        {
                            if(rdr.Read())
                            {
                                string arr = rdr.GetString("arrGeneralID");
                                // arrGeneralID holds a comma-separated list of GeneralIds, e.g.
                                // "121,130" becomes "121,130,135" when product 135 uses the
                                // keyword.
                                if(string.IsNullOrEmpty(arr))
                                {
                                    arrGeneralID = m_MaxGeneralId.ToString();
                                }
                                else
                                {
                                    arrGeneralID = arr + "," + m_MaxGeneralId;
                                }
                            }
                        }
                        cmdTarget.CommandText = "UPDATE PE_Keywords SET arrGeneralID='" + arrGeneralID + "' WHERE KeywordText='" + safeKeyword + "'";
                        cmdTarget.ExecuteNonQuery();
                    }
                    else
                    {
                        // New keywords start with Priority 0, Hits 0, a fixed LastUseTime of
                        // 1900-01-01 and this product as their only GeneralId.
                        cmdTarget.CommandText = "INSERT INTO PE_Keywords(KeywordText, KeywordType, Priority, Hits, LastUseTime, arrGeneralID, QuoteTimes)" +
                        "VALUES('" + safeKeyword + "',1,0,0,'1900-01-01','" + m_MaxGeneralId + "',1)";
                        cmdTarget.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 转换产品说明
        /// </summary>
        protected string ConvertProductExplain(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            // Only the placeholder token is replaced; empty text is returned as it came.
            StringBuilder productExplain = new StringBuilder(rdrSource.GetUnHtmlDecodeInsertString("ProductExplain"));
            if (productExplain.Length > 0)
            {
                // For channel "Shop" and upload directory "Up" the token becomes the site-config
                // path tokens followed by "/Shop_Up".
                productExplain.Replace("[InstallDir_ChannelDir]{$UploadDir}",
                                  "{PE.SiteConfig.ApplicationPath/}{PE.SiteConfig.uploaddir/}/" + channelDir + "_" + uploadDir);
            }
            return productExplain.ToString();
        }

        /// <summary>
        /// 转换产品图片
        /// </summary>
        protected string ConvertProductThumb(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            // The path is escaped before the prefix checks, and the result is returned as a quoted
            // SQL literal.
            string thumbnailPath = EscapeSql(rdrSource.GetString("ProductThumb"));
            if (!string.IsNullOrEmpty(thumbnailPath))
            {
                // Paths under the channel's own upload folder lose that prefix, e.g.
                // "/Shop/Up/a.jpg" becomes 'Shop_Up/a.jpg'.
                if (thumbnailPath.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
                {
                    return "'" +
                           channelDir + "_" + uploadDir + "/" + thumbnailPath.Substring(("/" + channelDir + "/" + uploadDir + "/").Length) +
                           "'";
                }
                else if (thumbnailPath.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) ||
                         thumbnailPath.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) ||
                         thumbnailPath.StartsWith("/"))
                {
                    // Absolute URLs and other site-rooted paths are kept as they are.
                    return "'" + thumbnailPath + "'";
                }
                else
                {
                    // Any other relative path is placed under the channel folder, e.g. "a.jpg"
                    // becomes 'Shop_Up/a.jpg'.
                    return "'" + channelDir + "_" + uploadDir + "/" + thumbnailPath + "'";
                }
            }
            // An empty or missing thumbnail becomes an empty SQL string.
            return "''";
        }

        /// <summary>
        /// 转换产品状态
        /// </summary>
        protected int ConvertStatus(NullableDataReader rdrSource)
        {
            // Status is 99 when EnableSale is set and 90 otherwise.
            int status = 90;
            if (rdrSource.GetBoolean("EnableSale"))
            {
                status = 99;
            }
            return status;
        }

        /// <summary>
        /// 转换附加文件
        /// </summary>
        protected string ConvertUploadFiles(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            string uploadFiles = EscapeSql(rdrSource.GetString("UploadFiles"));
            // Starts with the opening quote, so a length above 1 means at least one entry has been
            // added.
            StringBuilder newUploadFiles = new StringBuilder("'");
            if (!string.IsNullOrEmpty(uploadFiles))
            {
                string[] uploadFilesArr = uploadFiles.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string uploadFile in uploadFilesArr)
                {
                    // Puts a '|' before every entry except the first; empty entries were already
                    // dropped by the split.
                    if(newUploadFiles.Length > 1)
                    {
                        newUploadFiles.Append("|");
                    }
                    // http and https entries are kept; anything else is prefixed, e.g.
                    // "a.zip|b.zip" becomes 'Shop_Up/a.zip|Shop_Up/b.zip'.
                    if (uploadFile.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) ||
                             uploadFile.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
                    {
                        newUploadFiles.Append(uploadFile);
                    }
                    else
                    {
                        newUploadFiles.Append(channelDir).Append("_").Append(uploadDir).Append("/").Append(uploadFile);
                    }
                }
            }
            // An empty source value gives an empty SQL string.
            newUploadFiles.Append("'");
            return newUploadFiles.ToString();
        }

        /// <summary>
        /// 转换产品类型
        /// </summary>
        private static int ProcessProductCharacter(int productKind)
        {
            // Kind 1 gives 1, 2 gives 5, 3 gives 9, and any other value falls back to 1.
            switch (productKind)
            {
                case 1:
                    return 1;
                case 2:
                    return 5;
                case 3:
                    return 9;
                default:
                    return 1;
            }
        }

        private int GetNewPresentID(string presentNum)
        {
            // No present gives 0, and so does a ProductNum with no match.
            if (String.IsNullOrEmpty(presentNum))
            {
                return 0;
            }

            // Finds the present by product number, with quotes doubled for the filter expression;
            // m_ProductRelationPresent must be set whenever a product has a PresentId.
            DataRow[] filterRow = m_ProductRelationPresent.Select("ProductNum ='" + presentNum.Replace("'", "''") + "'");
            if (filterRow.Length > 0)
            {
                // Only the first matching row is used.
                return DradeZo.Common.DataConverter.CLng(filterRow[0]["PresentID"].ToString());
            }

            return 0;
        }

        /// <summary>
        /// 更新前置商品信息
        /// </summary>
        private void UpdateDependentProducts()
        {
            // All updates are collected into one ';'-separated batch, which is run after the
            // reader is closed because both use the same connection.
            StringBuilder updateExpandSql = new StringBuilder();

            ConnTarget.Open();
            DbCommand cmdProduct = ConnTarget.CreateCommand();
            // Reads every product in the target table that has a non-empty DependentProducts list.
            cmdProduct.CommandText = "select * from PE_CommonProduct where DataLength(DependentProducts)>0 order by ProductID ASC";
            using (NullableDataReader rdr = new NullableDataReader(cmdProduct.ExecuteReader()))
            {
                while (rdr.Read())
                {
                    updateExpandSql.Append("update PE_CommonProduct set DependentProducts = '")
                        .Append(GetNewProductID(rdr.GetString("DependentProducts")))
                        .Append("' where ProductID = ")
                        .Append(rdr.GetInt32("ProductID"));
                    updateExpandSql.Append(";");
                }
            }
            ConnTarget.Close();

            // When no product has dependents, the batch is empty and nothing runs.
            if(!string.IsNullOrEmpty(updateExpandSql.ToString()))
            {
                ConnTarget.Open();
                DbCommand cmdQuery = ConnTarget.CreateCommand();
                cmdQuery.CommandText = updateExpandSql.ToString();
                cmdQuery.ExecuteNonQuery();
                ConnTarget.Close();
            }
        }

        private string GetNewProductID(string dependentProducts)
        {
            StringBuilder result = new StringBuilder();

            // Each comma-separated old id is converted to a number and mapped; ids with no mapping
            // are dropped, e.g. "5,8,12" with 5→121 and 12→133 gives "121,133".
            string[] products = dependentProducts.Split(',');
            foreach (string product in products)
            {
                DataRow[] filterRow = m_ProductIdTable.Select("ProductID =" + DradeZo.Common.DataConverter.CLng(product));
                if (filterRow.Length > 0)
                {
                    result.Append(filterRow[0]["NewProductID"].ToString());
                    result.Append(",");
                }
            }

            // Removes the trailing comma; when nothing maps, the list becomes empty.
            return result.ToString().TrimEnd(',');
        }
    }
}
