using System;
using System.Text;
using System.Data;
using System.Data.Common;
using DradeZo.Common;

namespace UpgradeDatabase
{
	public class ProductTable: AbstractTable
	{
		public const string ProductIdTableKey = "ProductIdTable_Key";

		int m_MaxGeneralId = 0;
		int m_ModelId = 0;
		DataTable m_ProductIdTable = new DataTable();
		DataTable m_ProductRelationPresent;

		#region 构造函数
		public ProductTable()
		{

		}
		#endregion

		private static readonly string m_TableName = "PE_U_Product";

		#region 公共属性
		public override string NewTableName
		{
			get { return m_TableName; }
		}

		protected override string CountCommandText
		{
			// Type 4 rows are skipped here. References to them resolve through the
			// ProductRelationPresent map in GetNewPresentID and CardsTable.
			get { return "select count(*) from PE_Product where ProductType <> 4"; }
		}

		protected override string SelectCommandText
		{
			get { return "select * from PE_Product where ProductType <> 4 order by productID ASC"; }
		}

		/// <summary>
		/// 是否包含有税
		/// </summary>
		private bool m_IncludeTax = false;
		/// <summary>
		/// 税率
		/// </summary>
		private int m_TaxRate = 0;
		/// <summary>
		/// Reads the site-wide tax setting applied to every product. With several config rows the
		/// last one wins, and any failure means no tax and rate 0.
		/// </summary>
		private void SetTax()
		{
			DbCommand cmdQuery = ConnSource.CreateCommand();
			cmdQuery.CommandText = "select IncludeTax,TaxRate from PE_Config";
			try
			{
				ConnSource.Open();
				using (NullableDataReader rdr = new NullableDataReader(cmdQuery.ExecuteReader()))
				{
					while (rdr.Read())
					{
						m_IncludeTax = System.Convert.IsDBNull(rdr["IncludeTax"]) ? false : System.Convert.ToBoolean(rdr["IncludeTax"]);
						m_TaxRate = CLng(rdr["TaxRate"]);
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
		#endregion

		public override bool Upgrade()
		{
			//升级商品
			LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级商品....\r\n");

			//基础信息
			DbCommand cmdTarget = ConnTarget.CreateCommand();

			//判断主键和模型ID
			cmdTarget.CommandText = "SELECT max(GeneralId) FROM PE_CommonModel";
			// If either query fails, the catch sets the base to 0, so new ids start at 1.
			try
			{
				ConnTarget.Open();
				m_MaxGeneralId = CLng(cmdTarget.ExecuteScalar());
				cmdTarget.CommandText = "select top 1 ModelId from  PE_Model where TableName='" + m_TableName + "'";
				m_ModelId = CLng(cmdTarget.ExecuteScalar());
				// Without a model row for PE_U_Product no product can be linked, so Upgrade
				// returns false. The finally block still closes the connection.
				if (m_ModelId > 0)
					SetTax();
				else
					return false;
			}
			catch
			{
				m_MaxGeneralId = 0;
			}
			finally
			{
				ConnTarget.Close();
			}

			//初始化商品表和产品ID新对应表
			m_ProductIdTable.Columns.Add("ProductID", typeof(int));
			// Upgrade runs once per instance, because a second call adds these columns again and
			// the column collection throws.
			m_ProductIdTable.Columns.Add("NewProductID", typeof(int));

			// 查询新旧赠品对应关系
			m_ProductRelationPresent = AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;

			// The ID map is published for CardsTable, and dependent products are rewritten, only
			// when every product row was inserted.
			if (base.Upgrade())
			{
				// 存放到域对象，带更新依存商品使用
				AppDomain.CurrentDomain.SetData(ProductIdTableKey, m_ProductIdTable);

				UpdateDependentProducts();
				return true;
			}
			else
			{
				return false;
			}


		}

		#region 公共方法
		protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
		{
			// This one id serves as GeneralId, ItemId, PE_CommonProduct.ProductID, the
			// PE_U_Product ID and the keyword entry. With a current max of 120 the first product
			// gets 121 and the next 122.
			m_MaxGeneralId = m_MaxGeneralId + 1;

			// 保存新旧ID对应关系
			DataRow drNew = m_ProductIdTable.NewRow();
			drNew["ProductID"] = rdrSource.GetInt32("ProductID");
			drNew["NewProductID"] = m_MaxGeneralId;
			m_ProductIdTable.Rows.Add(drNew);

			DbCommand cmdSource = ConnSourceTemp.CreateCommand();

			cmdSource.CommandText = "SELECT * FROM PE_Channel WHERE ChannelID=" + rdrSource.GetInt32("ChannelID");

			string channelDir = "";
			string uploadDir = "";

			using (NullableDataReader rdrChannelDir = new NullableDataReader(cmdSource.ExecuteReader()))
			{
				if (rdrChannelDir.Read())
				{
					channelDir = EscapeSql(rdrChannelDir.GetString("ChannelDir"));
					uploadDir = EscapeSql(rdrChannelDir.GetString("UploadDir"));
				}
			}


			#region CommonModel - Insert commond model information
			cmdTarget.CommandText = "INSERT INTO [PE_CommonModel]([GeneralId],[NodeId],[ModelId],[ItemId],[TableName],[Title],[Inputer],[Hits],[DayHits],[WeekHits],[MonthHits],[LinkType] ,[UpdateTime],[InputTime],[CreateTime],[TemplateFile],[Status],[EliteLevel],[Priority],[CommentAudited],[CommentUnAudited]) VALUES ("
				+ m_MaxGeneralId.ToString() + ","
				+ rdrSource.GetInt32("ClassID") + ","
				+ m_ModelId.ToString() + ","
				+ m_MaxGeneralId.ToString() + ",'"
				+ m_TableName + "',"
				+ rdrSource.GetInsertString("ProductName") + " ,"
				+ rdrSource.GetInsertString("Inputer") + ","
				+ rdrSource.GetInt32("Hits") + ",0,0,0,0,"
				+ rdrSource.GetInsertDateTime("UpdateTime") + ","
				+ rdrSource.GetInsertDateTime("UpdateTime") + ","
				+ rdrSource.GetInsertDateTime("CreateTime") + ",'',"
				+ ConvertStatus(rdrSource) + ","
				+ rdrSource.GetInsertBoolean("IsElite") + ","
				+ rdrSource.GetInsertBoolean("OnTop") + ","
				+ rdrSource.GetInt32("CommentCount") + ",0)";

			cmdTarget.ExecuteNonQuery();
			#endregion

			#region commonProduct - Insert product information
			StringBuilder sbSql = new StringBuilder();

			sbSql.Append("INSERT INTO [PE_CommonProduct]");
			sbSql.Append("([ProductID],[TableName],[ProductName],[ProductType],[Unit],[ProductPic],[ServiceTermUnit],[ServiceTerm]");
			sbSql.Append(",[Price],[Price_Market],[Price_Member],[Price_Agent],[EnableWholesale],[Price_Wholesale1],[Price_Wholesale2]");
			sbSql.Append(",[Price_Wholesale3],[Number_Wholesale1],[Number_Wholesale2],[Number_Wholesale3],[PresentId],[PresentNumber],[PresentPoint],[PresentExp]");
			sbSql.Append(",[PresentMoney],[StocksProject],[SalePromotionType],[MinNumber],[Discount],[IncludeTax]");
			sbSql.Append(",[TaxRate],[Properties],[Weight],[LimitNum],[EnableSale],[EnableSingleSell],[ProductKind],[DependentProducts],[DownloadUrl],[Remark],");
			sbSql.Append("[ProductCharacter],[Stocks],[OrderNum],[AlarmNum],[BuyTimes],[ProductNum],[BarCode],[ProducerName],[TrademarkName],");
			sbSql.Append("[ProductIntro],[ProductExplain],[ProductThumb],[IsHot],[Stars],[Keyword]) VALUES (");

			// Values must follow the column list one for one. Fixed values fill ServiceTermUnit,
			// StocksProject, Properties, LimitNum and ProductKind. The old ProductKind goes to
			// ProductCharacter, and the raw ProductThumb goes to ProductPic.
			sbSql.Append(m_MaxGeneralId + ",'");
			sbSql.Append(m_TableName + "',");
			sbSql.Append(rdrSource.GetInsertString("ProductName") + ",");

			sbSql.Append(rdrSource.GetInt32("ProductType") + ",");
			sbSql.Append(rdrSource.GetInsertString("Unit") + ",");
			sbSql.Append(rdrSource.GetInsertString("ProductThumb") + ",0,");

			sbSql.Append(rdrSource.GetInt32("ServiceTerm") + ",");
			sbSql.Append(rdrSource.GetDecimal("Price") + ",");
			sbSql.Append(rdrSource.GetDecimal("Price_Market") + ",");
			sbSql.Append(rdrSource.GetDecimal("Price_Member") + ",");
			sbSql.Append(rdrSource.GetDecimal("Price_Agent") + ",");

			sbSql.Append(rdrSource.GetInsertBoolean("EnableWholesale") + ",");
			sbSql.Append(rdrSource.GetDecimal("Price_Wholesale1") + ",");
			sbSql.Append(rdrSource.GetDecimal("Price_Wholesale2") + ",");

			sbSql.Append(rdrSource.GetDecimal("Price_Wholesale3") + ",");
			sbSql.Append(rdrSource.GetInt32("Number_Wholesale1") + ",");
			sbSql.Append(rdrSource.GetInt32("Number_Wholesale2") + ",");

			sbSql.Append(rdrSource.GetInt32("Number_Wholesale3") + ",");
			sbSql.Append(GetNewPresentID(rdrSource.GetString("PresentId")) + ",");
			sbSql.Append(rdrSource.GetInt32("PresentNumber") + ",");

			sbSql.Append(rdrSource.GetInt32("PresentPoint") + ",");
			sbSql.Append(rdrSource.GetInt32("PresentExp") + ",");
			sbSql.Append(rdrSource.GetDecimal("PresentMoney") + ",0,");

			sbSql.Append(rdrSource.GetInt32("SalePromotionType") + ",");
			sbSql.Append(rdrSource.GetInt32("MinNumber") + ",");
			sbSql.Append(rdrSource.GetDouble("Discount") + ",");

			sbSql.Append((m_IncludeTax ? "1" : "0") + ",");

			sbSql.Append(m_TaxRate.ToString() + ",'',");
			sbSql.Append(rdrSource.GetDouble("Weight") + ",0,");

			sbSql.Append(rdrSource.GetInsertBoolean("EnableSale") + ",");
			sbSql.Append(rdrSource.GetInsertBoolean("EnableSingleSell") + ",0,'" + EscapeSql(rdrSource.GetString("DependentProducts")) + "',");
			sbSql.Append(rdrSource.GetInsertString("DownloadUrl") + "," + rdrSource.GetUnHtmlDecodeInsertString("Remark") + ",");

			sbSql.Append(ProcessProductCharacter(rdrSource.GetInt32("ProductKind")) + ",");

			sbSql.Append(rdrSource.GetDouble("Stocks") + ",");
			sbSql.Append(rdrSource.GetFloat("OrderNum") + ",");
			sbSql.Append(rdrSource.GetInt32("AlarmNum") + ",");
			sbSql.Append(rdrSource.GetInt32("BuyTimes") + ",");

			sbSql.Append(rdrSource.GetInsertString("ProductNum") + "," + rdrSource.GetInsertString("BarCode") + ",");

			sbSql.Append(rdrSource.GetInsertString("ProducerName") + ",");
			sbSql.Append(rdrSource.GetInsertString("TrademarkName") + "," + rdrSource.GetInsertString("ProductIntro") + ",");

			sbSql.Append(ConvertProductExplain(channelDir, uploadDir, rdrSource) + "," + ConvertProductThumb(channelDir, uploadDir, rdrSource) + ",");
			sbSql.Append(rdrSource.GetInsertBoolean("IsHot") + ",");
			sbSql.Append(rdrSource.GetInt32("Stars") + "," + rdrSource.GetInsertString("Keyword") + ")");

			cmdTarget.CommandText = sbSql.ToString();
			cmdTarget.ExecuteNonQuery();
			#endregion

			#region 具体的查属性
			cmdTarget.CommandText = "INSERT INTO " + m_TableName + "(ID,ProductModel,ProductStandard,UploadFiles) VALUES ("
				+ m_MaxGeneralId + ","
				+ rdrSource.GetInsertString("ProductModel") + ","
				+ rdrSource.GetInsertString("ProductStandard") + ","
				+ ConvertUploadFiles(channelDir, uploadDir, rdrSource) + ")";


			cmdTarget.ExecuteNonQuery();
			#endregion

			#region Insert Keyword information

			string keywords = rdrSource.GetString("Keyword");

			if (!String.IsNullOrEmpty(keywords))
			{
				// Keywords are escaped once before the split, so each strKeyword goes straight
				// into the SQL below. An existing keyword gets this id appended, turning "5,9"
				// into "5,9,121", and a new keyword starts with this id alone.
				string[] keywordArray = EscapeSql(keywords).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

				foreach (string strKeyword in keywordArray)
				{
					int iKeywordCount;
					StringBuilder arrData;

					cmdTarget.CommandText = "SELECT COUNT(*) FROM PE_Keywords WHERE KeywordText='" + strKeyword + "'";
					iKeywordCount = (int)cmdTarget.ExecuteScalar();
					
					if (iKeywordCount > 0)
					{
						cmdTarget.CommandText = "SELECT arrGeneralID FROM PE_Keywords WHERE KeywordText='" + strKeyword + "'";
						arrData = new System.Text.StringBuilder("");
						using (NullableDataReader rdrKeyword = new NullableDataReader(cmdTarget.ExecuteReader()))
						{
							if (rdrKeyword.Read())
							{
								string strGeneralIDArray = rdrKeyword.GetString("arrGeneralID");
								if (String.IsNullOrEmpty(strGeneralIDArray))
								{
									arrData.Append(m_MaxGeneralId.ToString());
								}
								else
								{
									arrData.Append(strGeneralIDArray + "," + m_MaxGeneralId);
								}
							}
						}
						cmdTarget.CommandText = "UPDATE PE_Keywords SET arrGeneralID='" + EscapeSql(arrData.ToString()) + "' WHERE KeywordText='" + strKeyword + "'";
						cmdTarget.ExecuteNonQuery();
					}
					else
					{
						cmdTarget.CommandText = "INSERT INTO PE_Keywords(KeywordText, KeywordType, Priority, Hits, LastUseTime, arrGeneralID, QuoteTimes)"
							+ "VALUES('" + strKeyword + "',1,0,0,'1900-01-01','" + m_MaxGeneralId + "',1)";
						cmdTarget.ExecuteNonQuery();
					}
				}
			}

			#endregion

		}

		/// <summary>
		/// 转换商品说明
		/// </summary>
		protected string ConvertProductExplain(string channelDir, string uploadDir, NullableDataReader rdrSource)
		{
			StringBuilder sbProductExplain = new StringBuilder(rdrSource.GetUnHtmlDecodeInsertString("ProductExplain"));

			if (sbProductExplain.Length > 0)
			{
				// Points the old upload placeholder at the site config tokens plus the same
				// channelDir_uploadDir folder used for thumbnails and attachments.
				sbProductExplain.Replace(@"[InstallDir_ChannelDir]{$UploadDir}", @"{PE.SiteConfig.ApplicationPath/}{PE.SiteConfig.uploaddir/}/" + channelDir + "_" + uploadDir);
			}
			return sbProductExplain.ToString();
		}

		/// <summary>
		/// 商品缩略图
		/// </summary>
		protected string ConvertProductThumb(string channelDir, string uploadDir, NullableDataReader rdrSource)
		{
			// Returns a quoted SQL literal. With channel "Shop" and upload dir "Files",
			// "/Shop/Files/a.jpg" and "a.jpg" both become "Shop_Files/a.jpg". Full URLs and other
			// rooted paths stay as they are, and empty gives ''.
			string productThumb = EscapeSql(rdrSource.GetString("ProductThumb"));

			if (!String.IsNullOrEmpty(productThumb))
			{
				if (productThumb.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
				{
					return "'" + productThumb.Replace("/" + channelDir + "/" + uploadDir + "/", channelDir + "_" + uploadDir + "/") + "'";
				}
				else if (productThumb.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase)
					|| productThumb.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase)
					|| productThumb.StartsWith("/"))
				{
					return "'" + productThumb + "'";
				}
				else
				{
					return "'" + channelDir + "_" + uploadDir + "/" + productThumb + "'";
				}
			}
			else
				return "''";

		}
		/// <summary>
		/// 处理商品状态
		/// </summary>
		protected int ConvertStatus(NullableDataReader rdrSource)
		{
			// 99 when the old product was on sale, otherwise 90.
			int status = 90;
			if (rdrSource.GetBoolean("EnableSale"))
				status = 99;

			return status;
		}
		/// <summary>
		/// 处理原上传附件地址
		/// </summary>
		protected string ConvertUploadFiles(string channelDir, string uploadDir, NullableDataReader rdrSource)
		{
			string strUploadFiles = EscapeSql(rdrSource.GetString("UploadFiles"));
			// Starts with the opening quote, so a length above 1 means an item is already written
			// and the next one needs "|" first. With "Shop"/"Files", "a.zip|b.zip" becomes
			// 'Shop_Files/a.zip|Shop_Files/b.zip', while http and https entries are kept.
			StringBuilder sbFileData = new StringBuilder("'");

			if (!String.IsNullOrEmpty(strUploadFiles))
			{
				string[] arrayUploadFiles = strUploadFiles.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

				foreach (string strUploadFilesItem in arrayUploadFiles)
				{
					if (sbFileData.Length > 1)
					{
						sbFileData.Append("|");
					}

					if (strUploadFilesItem.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase)
						|| strUploadFilesItem.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
					{
						sbFileData.Append(strUploadFilesItem);
					}
					else
					{
						sbFileData.Append(channelDir + "_" + uploadDir + "/" + strUploadFilesItem);
					}
				}
			}

			sbFileData.Append("'");
			return sbFileData.ToString();
		}
		/// <summary>
		/// 处理商品性质
		/// </summary>
		private static int ProcessProductCharacter(int productKind)
		{
			int productCharacter;
			// 1 stays 1, 2 becomes 5 and 3 becomes 9, while any other kind falls back to 1.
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

		private int GetNewPresentID(string presentNum)
		{
			// Looks the present up by its old product number, and an empty or unmatched number
			// gives 0.
			if (String.IsNullOrEmpty(presentNum))
			{
				return 0;
			}

			DataRow[] rePresentIds = m_ProductRelationPresent.Select("ProductNum ='" + EscapeSql(presentNum) + "'");
			if (rePresentIds.Length > 0)
			{
				return DataConverter.CLng(rePresentIds[0]["PresentID"].ToString());
			}

			return 0;
		}

		/// <summary>
		/// 更新依存商品
		/// </summary>
		private void UpdateDependentProducts()
		{
			StringBuilder updateSql = new StringBuilder();

			// 查询所有哟依存商品的商品
			ConnTarget.Open();
			DbCommand cmdTarget = ConnTarget.CreateCommand();
			cmdTarget.CommandText = "select * from PE_CommonProduct where DataLength(DependentProducts)>0 order by ProductID ASC";
			using (NullableDataReader rdrTarget = new NullableDataReader( cmdTarget.ExecuteReader()))
			{
				while (rdrTarget.Read())
				{
					updateSql.Append("update PE_CommonProduct set DependentProducts = '" + GetNewProductID(rdrTarget.GetString("DependentProducts")) + "' where ProductID = " + rdrTarget.GetInt32("ProductID"));
					updateSql.Append(";");
				}
			}
			ConnTarget.Close();

			if (!String.IsNullOrEmpty(updateSql.ToString()))
			{
				ConnTarget.Open();
				DbCommand cmdTargetSql = ConnTarget.CreateCommand();
				cmdTargetSql.CommandText = updateSql.ToString();
				cmdTargetSql.ExecuteNonQuery();
				ConnTarget.Close();
			}
		}

		/// <summary>
		/// 获取商品id
		/// </summary>
		private string GetNewProductID(string dependentProducts)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string item in dependentProducts.Split(','))
			{
				DataRow[] productIds = m_ProductIdTable.Select("ProductID =" + DataConverter.CLng(item));

				if (productIds.Length > 0)
				{
					sb.Append(productIds[0]["NewProductID"].ToString());
					sb.Append(",");
				}
			}
			return sb.ToString().TrimEnd(',');
		}

		private static string EscapeSql(string value)
		{
			// Doubles single quotes, and null or empty come back unchanged.
			return String.IsNullOrEmpty(value) ? value : value.Replace("'", "''");
		}
		#endregion
	}
}
