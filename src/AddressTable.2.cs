using System;
using System.Data;
using System.Data.Common;
using System.Text;
namespace UpgradeDatabase
{
	/// <summary>
	/// Builds delivery addresses for each contact that has a user name. These are the contact's own
	/// details plus each distinct set from that user's orders, with place names looked up by post
	/// code.
	/// </summary>
	public class AddressTable : AbstractTable
	{
		public override string NewTableName
		{
			get
			{
				return "PE_Address";
			}
		}
		protected override string CountCommandText
		{
			get
			{
				return "select count(*) from PE_Contacter";
			}
		}
		protected override string SelectCommandText
		{
			get
			{
				return "select * from PE_Contacter order by ContacterID asc";
			}
		}
		/// <summary>
		/// Replaces the base loop, so rows are not caught one by one. Any exception ends the whole
		/// table, and RecordFinished is not raised.
		/// </summary>
		public override bool Upgrade()
		{
			base.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + "/***升级联系人地址表....\r\n");
			base.ConnTarget.Open();
			DbCommand dbCommand = base.ConnTarget.CreateCommand();
			dbCommand.CommandText = "delete from PE_Address";
			dbCommand.ExecuteNonQuery();
			base.ConnTarget.Close();
			base.ConnSource.Open();
			base.ConnTarget.Open();
			base.ConnSourceTemp.Open();
			DbCommand dbCommand2 = base.ConnSourceTemp.CreateCommand();
			DbCommand dbCommand3 = base.ConnSource.CreateCommand();
			DbCommand dbCommand4 = base.ConnTarget.CreateCommand();
			dbCommand3.CommandText = this.SelectCommandText;
			// AddressID starts at 1 after the table is emptied and is carried through every
			// contact.
			int num = 1;
			using (NullableDataReader rdrSource = new NullableDataReader(dbCommand3.ExecuteReader()))
			{
				while (rdrSource.Read())
				{
					num = this.InsertContacterRecord(dbCommand4, dbCommand2, rdrSource, num);
					this.OnRecordInserted(new EventArgs());
					if (this.CancelUpgrade)
					{
						break;
					}
				}
			}
			base.ConnSourceTemp.Close();
			base.ConnSource.Close();
			base.ConnTarget.Close();
			return true;
		}
		protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
		{
		}
		/// <summary>
		/// Returns the next free AddressID. A contact with no user name adds nothing and returns it
		/// unchanged.
		/// </summary>
		private int InsertContacterRecord(DbCommand cmdTarget, DbCommand cmdUser, NullableDataReader rdrSource, int addressId)
		{
			int contacterId = rdrSource.GetInt32("ContacterID");
			// Uses ConnSourceTemp because ConnSource still holds the open contact reader.
			cmdUser.CommandText = "Select top 1 UserName from PE_User where ContacterID = " + contacterId;
			object obj = cmdUser.ExecuteScalar();
			string text = (obj == null) ? "" : obj.ToString();
			if (string.IsNullOrEmpty(text))
			{
				return addressId;
			}
			// The first row is the contact's own details. An order row is added only when no
			// existing row matches it on all four of ZipCode, Phone, Mobile and ContacterName.
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("ZipCode");
			dataTable.Columns.Add("Phone");
			dataTable.Columns.Add("Mobile");
			dataTable.Columns.Add("ContacterName");
			DataRow dataRow = dataTable.NewRow();
			dataRow["ZipCode"] = rdrSource.GetString("ZipCode");
			dataRow["Phone"] = rdrSource.GetString("HomePhone");
			dataRow["Mobile"] = rdrSource.GetString("Mobile");
			dataRow["ContacterName"] = rdrSource.GetString("TrueName");
			dataTable.Rows.Add(dataRow);
			cmdUser.CommandText = "select ZipCode,Mobile,Phone,ContacterName from PE_OrderForm where UserName = '" + AbstractTable.EscapeSql(text) + "' order by OrderFormID asc";
			using (NullableDataReader nullableDataReader = new NullableDataReader(cmdUser.ExecuteReader()))
			{
				while (nullableDataReader.Read())
				{
					if (!this.ExistsDataRow(dataTable, nullableDataReader))
					{
						dataRow = dataTable.NewRow();
						dataRow["ZipCode"] = nullableDataReader.GetString("ZipCode");
						dataRow["Phone"] = nullableDataReader.GetString("Phone");
						dataRow["Mobile"] = nullableDataReader.GetString("Mobile");
						dataRow["ContacterName"] = nullableDataReader.GetString("ContacterName");
						dataTable.Rows.Add(dataRow);
					}
				}
			}
			DataRow[] array = dataTable.Select();
			// num is a 1-based position that also advances for skipped rows. Only the last row
			// gets IsDefault 1: with 3 rows, the third. If that last row is skipped, no address is
			// the default.
			int num = 1;
			DataRow[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				DataRow dataRow2 = array2[i];
				string text2 = dataRow2["ZipCode"].ToString();
				// Rows with no zip code, or a zip code missing from PE_City, are skipped.
				if (string.IsNullOrEmpty(text2))
				{
					num++;
				}
				else
				{
					string text3 = "";
					string text4 = "";
					string text5 = "";
					cmdUser.CommandText = "select top 1 * from PE_City where PostCode = '" + AbstractTable.EscapeSql(text2) + "'";
					using (NullableDataReader nullableDataReader2 = new NullableDataReader(cmdUser.ExecuteReader()))
					{
						if (nullableDataReader2.Read())
						{
							text3 = nullableDataReader2.GetString("Country");
							text4 = nullableDataReader2.GetString("Province");
							text5 = nullableDataReader2.GetString("City");
						}
						else
						{
							num++;
							continue;
						}
					}
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append("INSERT INTO [PE_Address]");
					stringBuilder.Append("([AddressID]");
					stringBuilder.Append(",[UserName]");
					stringBuilder.Append(",[ConsigneeName]");
					stringBuilder.Append(",[HomePhone]");
					stringBuilder.Append(",[Mobile]");
					stringBuilder.Append(",[Country]");
					stringBuilder.Append(",[Province]");
					stringBuilder.Append(",[City]");
					stringBuilder.Append(",[Address]");
					stringBuilder.Append(",[ZipCode]");
					stringBuilder.Append(",[IsDefault])");
					stringBuilder.Append("VALUES");
					stringBuilder.Append("(" + addressId);
					stringBuilder.Append(",'" + AbstractTable.EscapeSql(text) + "'");
					stringBuilder.Append(",'" + AbstractTable.EscapeSql(dataRow2["ContacterName"].ToString()) + "'");
					stringBuilder.Append(", '" + AbstractTable.EscapeSql(dataRow2["Phone"].ToString()) + "'");
					stringBuilder.Append(",'" + AbstractTable.EscapeSql(dataRow2["Mobile"].ToString()) + "'");
					stringBuilder.Append(",'" + AbstractTable.EscapeSql(text3) + "'");
					stringBuilder.Append(",'" + AbstractTable.EscapeSql(text4) + "'");
					stringBuilder.Append(",'" + AbstractTable.EscapeSql(text5) + "'");
					// The street address has no source and is stored empty.
					stringBuilder.Append(",''");
					stringBuilder.Append(",'" + AbstractTable.EscapeSql(text2) + "'");
					if (num == array.Length)
					{
						stringBuilder.Append(",1)");
					}
					else
					{
						stringBuilder.Append(",0)");
					}
					cmdTarget.CommandText = stringBuilder.ToString();
					// The ID advances only when exactly one row was inserted.
					if (cmdTarget.ExecuteNonQuery() == 1)
					{
						addressId++;
					}
					num++;
				}
			}
			return addressId;
		}
		/// <summary>
		/// Matches only when all four fields are equal as exact strings.
		/// </summary>
		private bool ExistsDataRow(DataTable dataTable, NullableDataReader rdrOrderInfo)
		{
			DataRow[] array = dataTable.Select();
			DataRow[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				DataRow dataRow = array2[i];
				if (dataRow["ZipCode"].ToString() == rdrOrderInfo.GetString("ZipCode") && dataRow["Phone"].ToString() == rdrOrderInfo.GetString("Phone") && dataRow["Mobile"].ToString() == rdrOrderInfo.GetString("Mobile") && dataRow["ContacterName"].ToString() == rdrOrderInfo.GetString("ContacterName"))
				{
					return true;
				}
			}
			return false;
		}
	}
}
