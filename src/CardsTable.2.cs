using System;
using System.Text;
using System.Data;
using System.Data.Common;
using DradeZo.Common;

namespace UpgradeDatabase
{
	public class CardsTable: SimpleTable
	{
		public CardsTable()
		{

		}
		public override bool Upgrade()
		{
			//升级冲值卡
			LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级冲值卡....\r\n");

			return base.Upgrade();
		}

		protected override string OldTableName
		{
			get { return"PE_Card"; }
		}

		protected override string OldPrimaryKey
		{
			get { return"CardID"; }
		}

		// 商品类型 
		private int m_ProductType = 0;
		private string m_ProductName = String.Empty;

		private DataTable m_ProductRelationPresent;
		private DataTable m_ProductIdTable;

		protected override void InitRelation()
		{
			//查询新旧赠品对应关系
			m_ProductRelationPresent = AppDomain.CurrentDomain.GetData("ProductRelationPresent_Key") as DataTable;
			// Filled by ProductTable.Upgrade only after it succeeds. While it is null, a lookup
			// for any non-present product throws.
			m_ProductIdTable = AppDomain.CurrentDomain.GetData("ProductIdTable_Key") as DataTable;

			Relation.Add(new Relation("CardType", FieldType.Int32));
			Relation.Add(new Relation("TableName", FieldType.String, new ConvertField(GetTableName)));
			Relation.Add(new Relation("ProductID", FieldType.Int32, new ConvertField(GetNewProductID)));
			Relation.Add(new Relation("ProductName", m_ProductName));
			Relation.Add(new Relation("CardNum", FieldType.String));
			Relation.Add(new Relation("Password", FieldType.String));
			Relation.Add(new Relation("AgentName", FieldType.String));
			Relation.Add(new Relation("Money", FieldType.Decimal));
			Relation.Add(new Relation("ValidNum", FieldType.Int32));
			Relation.Add(new Relation("ValidUnit", FieldType.Int32));
			Relation.Add(new Relation("EndDate", FieldType.DateTime));
			Relation.Add(new Relation("UserName", FieldType.String));
			Relation.Add(new Relation("UseTime", FieldType.NullableDateTime));
			Relation.Add(new Relation("CreateTime", FieldType.DateTime));
			Relation.Add(new Relation("OrderItemID", "OrderFormItemId", FieldType.Int32));
		}

		//获取新表名
		public override string NewTableName
		{
			get { return"PE_Cards"; }
		}

		//获取商品ID
		public string GetNewProductID(NullableDataReader rdrSource)
		{
			int productId = 0;

			if (m_ProductType == 4)
			{
				DataRow[] presents = m_ProductRelationPresent.Select("ProductID =" + rdrSource.GetInt32("ProductID"));
				if (presents.Length > 0)
				{
					productId = DataConverter.CLng(presents[0]["PresentID"].ToString());
				}
			}
			else if (m_ProductType != -1)
			{
				DataRow[] productIds = m_ProductIdTable.Select("ProductID =" + rdrSource.GetInt32("ProductID"));

				if (productIds.Length > 0)
				{
					productId = DataConverter.CLng(productIds[0]["NewProductID"].ToString());
				}
			}

			return productId.ToString();
		}

		//获取表名
		public string GetTableName(NullableDataReader rdrSource)
		{
			string tableName = String.Empty;

			if (rdrSource.GetInt32("ProductID") != 0)
			{
				DbCommand cmdQuery = ConnSourceTemp.CreateCommand();
				cmdQuery.CommandText = "select ProductType,ProductName from PE_Product where ProductID=" + rdrSource.GetInt32("ProductID");
				using (NullableDataReader rdrProduct = new NullableDataReader(cmdQuery.ExecuteReader()))
				{
					if (rdrProduct.Read())
					{
						m_ProductType = rdrProduct.GetInt32("ProductType");
						m_ProductName = rdrProduct.GetString("ProductName");
					}
					else
					{
						m_ProductType = -1;
						m_ProductName = String.Empty;
					}
				}
			}
			else
			{
				m_ProductType = -1;
				m_ProductName = String.Empty;
			}

			if (m_ProductType == 4 || m_ProductType == -1)
			{
				tableName = String.Empty;
			}
			else
			{
				tableName = "PE_U_Product";
			}
			return tableName;
		}

	}
}
