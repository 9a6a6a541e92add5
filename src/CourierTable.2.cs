using System;
using System.Data.Common;
namespace UpgradeDatabase
{
	/// <summary>
	/// Adds one PE_Courier row per distinct non-null ExpressCompany in the source, setting only
	/// ShortName.
	/// </summary>
	public class CourierTable : AbstractTable
	{
		protected override string SelectCommandText
		{
			get
			{
				return "SELECT DISTINCT(ExpressCompany) FROM PE_DeliverItem WHERE ExpressCompany IS NOT NULL";
			}
		}
		protected override string CountCommandText
		{
			get
			{
				return "SELECT COUNT(DISTINCT(ExpressCompany)) FROM PE_DeliverItem WHERE ExpressCompany IS NOT NULL";
			}
		}
		public override bool Upgrade()
		{
			base.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + "/***升级快递查询表....\r\n");
			// Adds the column that DeliverItemOneTable matches on and later drops. If the column
			// already exists, this ALTER throws and no couriers are copied.
			base.ConnTarget.Open();
			DbCommand dbCommand = base.ConnTarget.CreateCommand();
			dbCommand.CommandText = "ALTER TABLE PE_DeliverItem ADD ExpressCompany NVARCHAR(512) NULL";
			dbCommand.ExecuteNonQuery();
			base.ConnTarget.Close();
			return base.Upgrade();
		}
		public override string NewTableName
		{
			get
			{
				return "PE_Courier";
			}
		}
		protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
		{
			string text = string.Empty;
			string text2 = "INSERT PE_Courier (ShortName) VALUES ('" + AbstractTable.EscapeSql(rdrSource.GetString("ExpressCompany")) + "');";
			text += text2;
			if (!string.IsNullOrEmpty(text))
			{
				cmdTarget.CommandText = text;
				cmdTarget.ExecuteNonQuery();
			}
		}
	}
}
