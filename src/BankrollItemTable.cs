/*
 * Defines the fund-detail upgrade as a SimpleTable over the old and new PE_BankrollItem, keyed by
 * ItemID, with sixteen columns to copy and their types; Upgrade logs a heading and then hands over
 * to the base class.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 资金明细升级: copies the old PE_BankrollItem into the new PE_BankrollItem, keeping ItemID.
    /// </summary>
    public class BankrollItemTable : SimpleTable
    {
        public override bool Upgrade()
        {
            // The heading comes first, then the base copy, whose result is returned unchanged.
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级资金明细....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_BankrollItem"; } }

        protected override string OldPrimaryKey { get { return "ItemID"; } }

        public override string NewTableName { get { return "PE_BankrollItem"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("ItemID", FieldType.Int32));
            this.Relation.Add(new Relation("UserName", FieldType.String));
            this.Relation.Add(new Relation("ClientID", FieldType.Int32));
            this.Relation.Add(new Relation("DateAndTime", FieldType.DateTime));
            this.Relation.Add(new Relation("Money", FieldType.Decimal));
            this.Relation.Add(new Relation("MoneyType", FieldType.Int32));
            this.Relation.Add(new Relation("CurrencyType", FieldType.Int32));
            // In this two-name form the second name, eBankID, differs from the first only in
            // letter case.
            this.Relation.Add(new Relation("EBankID", "eBankID", FieldType.Int32));
            this.Relation.Add(new Relation("Bank", FieldType.String));
            this.Relation.Add(new Relation("IncomePayout", FieldType.Int32));
            // OrderFormID is the key that OrdersTable reads from the old orders table, and it is
            // carried over here as OrderID, the same first name that OrdersTable gives it.
            this.Relation.Add(new Relation("OrderID", "OrderFormID", FieldType.Int32));
            this.Relation.Add(new Relation("PaymentID", FieldType.Int32));
            this.Relation.Add(new Relation("Remark", FieldType.String));
            this.Relation.Add(new Relation("LogTime", FieldType.DateTime));
            this.Relation.Add(new Relation("Inputer", FieldType.String));
            this.Relation.Add(new Relation("IP", FieldType.String));
        }
    }
}
