/*
 * Copies bank accounts from PE_Bank in the source into PE_Bank in the target, ordered by BankID,
 * with each field named once and typed as integer, string or boolean.
 */
using System;
namespace UpgradeDatabase
{
	public class BankTable : SimpleTable
	{
		protected override string OldTableName
		{
			get
			{
				return "PE_Bank";
			}
		}
		protected override string OldPrimaryKey
		{
			get
			{
				return "BankID";
			}
		}
		public override string NewTableName
		{
			get
			{
				return "PE_Bank";
			}
		}
		public override bool Upgrade()
		{
			// The log line is appended before base.Upgrade, so it comes ahead of the clear and the
			// copy.
			base.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + "/***升级银行账户....\r\n");
			return base.Upgrade();
		}
		protected override void InitRelation()
		{
			// The order of these relations sets the column order of the generated INSERT.
			base.Relation.Add(new Relation("BankID", FieldType.Int32));
			base.Relation.Add(new Relation("BankShortName", FieldType.String));
			base.Relation.Add(new Relation("BankName", FieldType.String));
			base.Relation.Add(new Relation("Accounts", FieldType.String));
			base.Relation.Add(new Relation("CardNum", FieldType.String));
			base.Relation.Add(new Relation("HolderName", FieldType.String));
			base.Relation.Add(new Relation("BankIntro", FieldType.String));
			base.Relation.Add(new Relation("BankPic", FieldType.String));
			base.Relation.Add(new Relation("OrderID", FieldType.Int32));
			base.Relation.Add(new Relation("IsDefault", FieldType.Boolean));
			base.Relation.Add(new Relation("IsDisabled", FieldType.Boolean));
		}
	}
}
