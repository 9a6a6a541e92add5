using System;
using System.Data;
using System.Data.Common;
using System.Text;
namespace UpgradeDatabase
{
	/// <summary>
	/// Turns products with ProductType 4 into gifts, numbered after the highest PresentID already
	/// present. It records which product became which gift.
	/// </summary>
	public class PresentTable : AbstractTable
	{
		public const string ProductRelationPresentKey = "ProductRelationPresent_Key";
		private int m_MaxPresentID;
		private DataTable m_ProductRelationPresent = new DataTable();
		public override string NewTableName
		{
			get
			{
				return "PE_Present";
			}
		}
		protected override string CountCommandText
		{
			get
			{
				return "select count(*) from PE_Product where ProductType = 4";
			}
		}
		protected override string SelectCommandText
		{
			get
			{
				return "select * from PE_Product where ProductType = 4 order by productID ASC";
			}
		}
		public override bool Upgrade()
		{
			base.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + "/***升级促销礼品商品....\r\n");
			// The target is not emptied, so new IDs continue from the current maximum: a maximum
			// of 7 gives 8, 9, and so on. An empty table or a failed query starts at 1.
			DbCommand dbCommand = base.ConnTarget.CreateCommand();
			dbCommand.CommandText = "SELECT max(PresentID) FROM PE_Present";
			try
			{
				base.ConnTarget.Open();
				this.m_MaxPresentID = AbstractTable.CLng(dbCommand.ExecuteScalar());
			}
			catch
			{
				this.m_MaxPresentID = 0;
			}
			finally
			{
				base.ConnTarget.Close();
			}
			// The columns are added on every call, so Upgrade runs once per instance.
			this.m_ProductRelationPresent.Columns.Add("ProductID", typeof(int));
			this.m_ProductRelationPresent.Columns.Add("PresentID", typeof(int));
			this.m_ProductRelationPresent.Columns.Add("ProductNum", typeof(string));
			// The product-to-gift map is published to the AppDomain under
			// ProductRelationPresent_Key for later steps. It is published whenever the base loop
			// returns.
			if (base.Upgrade())
			{
				AppDomain.CurrentDomain.SetData("ProductRelationPresent_Key", this.m_ProductRelationPresent);
				return true;
			}
			return false;
		}
		protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
		{
			// The ID and the map row are taken before the INSERT runs, so a failed insert still
			// uses up an ID and stays in the map.
			this.m_MaxPresentID++;
			DataRow dataRow = this.m_ProductRelationPresent.NewRow();
			dataRow["ProductID"] = rdrSource.GetInt32("ProductID");
			dataRow["PresentID"] = this.m_MaxPresentID;
			dataRow["ProductNum"] = rdrSource.GetString("ProductNum");
			this.m_ProductRelationPresent.Rows.Add(dataRow);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("INSERT INTO [PE_Present]");
			stringBuilder.Append("([PresentID],[PresentName],[Unit]");
			stringBuilder.Append(",[PresentPic],[ServiceTermUnit],[ServiceTerm]");
			stringBuilder.Append(",[Price],[Price_Market],[ProductCharacter]");
			stringBuilder.Append(",[Weight],[DownloadUrl],[Remark]");
			stringBuilder.Append(",[Stocks],[PresentNum],[AlarmNum]");
			stringBuilder.Append(") VALUES (");
			stringBuilder.Append(this.m_MaxPresentID.ToString() + "," + rdrSource.GetInsertString("ProductName") + ",");
			// ServiceTermUnit is always 0.
			stringBuilder.Append(rdrSource.GetInsertString("Unit") + "," + rdrSource.GetInsertString("ProductThumb") + ",0,");
			object[] array = new object[4];
			array[0] = rdrSource.GetInt32("ServiceTerm");
			array[1] = ",";
			array[2] = rdrSource.GetDecimal("Price");
			array[3] = ",";
			stringBuilder.Append(string.Concat(array));
			array = new object[4];
			array[0] = rdrSource.GetDecimal("Price_Market");
			array[1] = ",";
			// ProductKind 2 becomes 5 and 3 becomes 9. Kind 1 and any other value become 1.
			array[2] = PresentTable.ProcessProductCharacter(rdrSource.GetInt32("ProductKind"));
			array[3] = ",";
			stringBuilder.Append(string.Concat(array));
			stringBuilder.Append(rdrSource.GetDouble("Weight") + ",");
			stringBuilder.Append(rdrSource.GetInsertString("DownloadUrl") + "," + rdrSource.GetInsertString("Remark") + ",");
			array = new object[4];
			array[0] = rdrSource.GetDouble("Stocks");
			array[1] = ",";
			// ProductNum fills PresentNum.
			array[2] = rdrSource.GetInsertString("ProductNum");
			array[3] = ",";
			stringBuilder.Append(string.Concat(array));
			stringBuilder.Append(rdrSource.GetInt32("AlarmNum") + ")");
			cmdTarget.CommandText = stringBuilder.ToString();
			cmdTarget.ExecuteNonQuery();
		}
		private static int ProcessProductCharacter(int productKind)
		{
			int result;
			switch (productKind)
			{
			case 1:
				result = 1;
				break;
			case 2:
				result = 5;
				break;
			case 3:
				result = 9;
				break;
			default:
				result = 1;
				break;
			}
			return result;
		}
	}
}
