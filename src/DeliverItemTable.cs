/*
 * Defines the ship-and-return record upgrade as a SimpleTable over the old and new PE_DeliverItem,
 * keyed by ItemID, copying twelve columns with their types after a log heading.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 发退货记录升级: copies the old PE_DeliverItem into the new PE_DeliverItem, keeping ItemID.
    /// </summary>
    public class DeliverItemTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级发退货记录....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_DeliverItem"; } }

        protected override string OldPrimaryKey { get { return "ItemID"; } }

        public override string NewTableName { get { return "PE_DeliverItem"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("ItemID", FieldType.Int32));
            this.Relation.Add(new Relation("UserName", FieldType.String));
            // OrderFormID, the key that OrdersTable reads from the old orders, is carried over as
            // OrderID, the first name that OrdersTable gives it as well.
            this.Relation.Add(new Relation("OrderID", "OrderFormID", FieldType.Int32));
            this.Relation.Add(new Relation("DeliverDate", FieldType.DateTime));
            this.Relation.Add(new Relation("DeliverDirection", FieldType.Int32));
            this.Relation.Add(new Relation("DeliverType", FieldType.Int32));
            this.Relation.Add(new Relation("ExpressCompany", FieldType.String));
            this.Relation.Add(new Relation("ExpressNumber", FieldType.String));
            this.Relation.Add(new Relation("HandlerName", FieldType.String));
            this.Relation.Add(new Relation("Inputer", FieldType.String));
            this.Relation.Add(new Relation("Remark", FieldType.String));
            // If this is written through AccessField, it gives True only for text equal to true in
            // any case, and False for anything else.
            this.Relation.Add(new Relation("Received", FieldType.Boolean));
        }
    }
}
