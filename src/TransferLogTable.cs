/*
 * Defines the order-transfer record upgrade as a SimpleTable over the old and new PE_TransferLog,
 * keyed by ID, copying eight columns after a log heading.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 订单过户记录升级: copies the old PE_TransferLog into the new PE_TransferLog, keeping ID.
    /// </summary>
    public class TransferLogTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级订单过户记录....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_TransferLog"; } }

        protected override string OldPrimaryKey { get { return "ID"; } }

        public override string NewTableName { get { return "PE_TransferLog"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("ID", FieldType.Int32));
            // OrderFormID is paired with OrderID, as in OrdersTable, whose key is mapped the same
            // way.
            this.Relation.Add(new Relation("OrderID", "OrderFormID", FieldType.Int32));
            this.Relation.Add(new Relation("OwnerUserName", FieldType.String));
            this.Relation.Add(new Relation("TargetUserName", FieldType.String));
            this.Relation.Add(new Relation("TransferTime", FieldType.DateTime));
            // Poundage is Decimal, a type that AccessField leaves to SqlField to format.
            this.Relation.Add(new Relation("Poundage", FieldType.Decimal));
            this.Relation.Add(new Relation("Inputer", FieldType.String));
            this.Relation.Add(new Relation("Remark", FieldType.String));
        }
    }
}
