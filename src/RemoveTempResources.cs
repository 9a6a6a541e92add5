/*
 * Runs as the final upgrade step. It sets ItemID equal to GeneralID for PE_CommonModel in the
 * target database and then logs the end of the upgrade. It reports no rows to upgrade, and its
 * select and insert members are empty.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace UpgradeDatabase
{
    public class RemoveTempResources : AbstractTable
	{

		public override string NewTableName
		{
			get
			{
				return "清除临时资源";
			}
		}

		protected override string CountCommandText
		{
			get
			{
				return "";
			}
		}

        public override bool Upgrade()
        {
			LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @" /***清除临时资源....
");

			this.RemoveItemId();

			LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @" /*******************************************升级数据库结束*****************************************/
");
			// Returns true whenever RemoveItemId returns; an exception from the UPDATE leaves this
			// method before the end message is logged.
			return true;
        }

		public override int NumberToUpgrade
		{
			get
			{
				return 0;
			}
		}

		protected void RemoveItemId()
		{
			ConnTarget.Open();
			DbCommand cmdTarget = ConnTarget.CreateCommand();
			// The statement has no WHERE clause, so every row in PE_CommonModel is changed.
			cmdTarget.CommandText = "UPDATE PE_CommonModel SET ItemID=GeneralID";
			cmdTarget.ExecuteNonQuery();
			ConnTarget.Close();
		}

		#region InsertRecord

		protected override string SelectCommandText
		{
			get
			{
				return "";
			}
		}

		protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
		{
			
		}
		#endregion



	}
}
