using System;
using System.Data.Common;
namespace UpgradeDatabase
{
	/// <summary>
	/// Makes one special topic category per channel that owns at least one PE_Special row.
	/// </summary>
	public class SpecialCategoryTable : AbstractTable
	{
		public override string NewTableName
		{
			get
			{
				return "PE_SpecialCategory";
			}
		}
		protected override string CountCommandText
		{
			get
			{
				return "SELECT COUNT(*) FROM PE_Channel WHERE ChannelID IN (SELECT ChannelID FROM PE_Special GROUP BY ChannelID)";
			}
		}
		protected override string SelectCommandText
		{
			get
			{
				return "SELECT * FROM PE_Channel WHERE ChannelID IN (SELECT ChannelID FROM PE_Special GROUP BY ChannelID)";
			}
		}
		/// <summary>
		/// The target is emptied first so a rerun does not meet rows with the same IDs.
		/// </summary>
		public override bool Upgrade()
		{
			base.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + "/***升级专题类别....\r\n");
			this.ClearTable();
			return base.Upgrade();
		}
		protected void ClearTable()
		{
			base.ConnTarget.Open();
			DbCommand dbCommand = base.ConnTarget.CreateCommand();
			dbCommand.CommandText = "delete from " + this.NewTableName;
			dbCommand.ExecuteNonQuery();
			base.ConnTarget.Close();
		}
		protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append("INSERT INTO PE_SpecialCategory");
			stringBuilder.Append(" (SpecialCategoryID, SpecialCategoryName, SpecialCategoryDir, SpecialTemplatePath, OrderId, OpenType, Description)");
			stringBuilder.Append("VALUES (");
			// ChannelID is reused as SpecialCategoryID.
			stringBuilder.Append(rdrSource.GetInt32("ChannelID"));
			stringBuilder.Append(",");
			stringBuilder.Append(rdrSource.GetInsertString("ChannelName"));
			stringBuilder.Append(",");
			stringBuilder.Append(rdrSource.GetInsertString("ChannelDir"));
			stringBuilder.Append(",");
			// The template path has no source column and is always stored empty.
			stringBuilder.Append("''");
			stringBuilder.Append(",");
			stringBuilder.Append(rdrSource.GetInt32("OrderID"));
			stringBuilder.Append(",");
			stringBuilder.Append(rdrSource.GetInt32("OpenType"));
			stringBuilder.Append(",");
			stringBuilder.Append(rdrSource.GetInsertString("ReadMe"));
			stringBuilder.Append(")");
			cmdTarget.CommandText = stringBuilder.ToString();
			cmdTarget.ExecuteNonQuery();
		}
	}
}
