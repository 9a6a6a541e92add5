/*
 * Supplies the settings for moving download-error rows from PE_DownError, keyed by ErrorID, to
 * PE_DownloadError; Upgrade logs a timestamped line and then hands the work to SimpleTable.
 */
using System;

namespace UpgradeDatabase
{
	public class DownloadErrorTable: SimpleTable
	{
		public DownloadErrorTable()
		{
		}
		public override bool Upgrade()
		{
			//升级下载报错
			LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级下载报错....\r\n");

			return base.Upgrade();
		}

		//获取新表名
		public override string NewTableName
		{
			get { return"PE_DownloadError"; }
		}

		protected override string OldTableName
		{
			get { return"PE_DownError"; }
		}

		protected override string OldPrimaryKey
		{
			get { return"ErrorID"; }
		}

		protected override void InitRelation()
		{

			Relation.Add(new Relation("ErrorID", FieldType.Int32));
			Relation.Add(new Relation("InfoID", FieldType.Int32));
			Relation.Add(new Relation("ErrorTimes", FieldType.Int32));
			// ErrorDate is passed a DateTime value rather than a FieldType, unlike the three Int32
			// fields.
			Relation.Add(new Relation("ErrorDate", DateTime.Parse("1900-01-01 00:00:00")));
		}

	}
}
