using System;
using System.Data.Common;
namespace UpgradeDatabase
{
	/// <summary>
	/// Needs the PE_Courier rows and the ExpressCompany column that CourierTable adds on the
	/// target. For each distinct courier name it stores the matching CourierId, then drops that
	/// column.
	/// </summary>
	public class DeliverItemOneTable : AbstractTable
	{
		public override bool Upgrade()
		{
			base.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + "/***升级发退货快递查询信息....\r\n");
			return base.Upgrade();
		}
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
				return "SELECT COUNT(*) FROM PE_Courier";
			}
		}
		protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
		{
			string text = string.Empty;
			string text2 = "SELECT CourierId,ShortName FROM PE_Courier WHERE ShortName='" + AbstractTable.EscapeSql(rdrSource.GetString("ExpressCompany")) + "'";
			cmdTarget.CommandText = text2;
			// Builds one UPDATE per courier with this short name, joined by ';' into one batch. If
			// nothing matches, nothing runs.
			NullableDataReader nullableDataReader = new NullableDataReader(cmdTarget.ExecuteReader());
			while (nullableDataReader.Read())
			{
				text = string.Concat(new object[]
				{
					text,
					"UPDATE PE_DeliverItem SET CourierId=",
					nullableDataReader.GetInt32("CourierId"),
					" WHERE ExpressCompany='",
					AbstractTable.EscapeSql(nullableDataReader.GetString("ShortName")),
					"';"
				});
			}
			// The reader must be closed before cmdTarget runs again on the same connection.
			nullableDataReader.Close();
			if (!string.IsNullOrEmpty(text))
			{
				cmdTarget.CommandText = text;
				cmdTarget.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// Replaces the base handler, so RecordFinished is never raised for this table. The drop
		/// runs after cancellation or the error limit too.
		/// </summary>
		protected override void OnRecordFinished(EventArgs e)
		{
			DbCommand dbCommand = base.ConnTarget.CreateCommand();
			dbCommand.CommandText = "ALTER TABLE PE_DeliverItem DROP COLUMN ExpressCompany";
			dbCommand.ExecuteNonQuery();
		}
		public override string NewTableName
		{
			get
			{
				return "PE_DeliverItem";
			}
		}
	}
}
