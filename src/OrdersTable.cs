/*
 * Defines the order upgrade as a SimpleTable that reads the old PE_OrderForm and writes the new
 * PE_Orders. The key and the order number are renamed through the two-name Relation form, and
 * nineteen columns are copied in all after a log heading.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 订单升级: copies the old PE_OrderForm into the new PE_Orders, keeping OrderID.
    /// </summary>
    public class OrdersTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级订单....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_OrderForm"; } }

        /// <summary>
        /// This is the old key name; the first Relation below pairs it with OrderID, and the other
        /// order-related tables map OrderFormID to OrderID the same way.
        /// </summary>
        protected override string OldPrimaryKey { get { return "OrderFormID"; } }

        public override string NewTableName { get { return "PE_Orders"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("OrderID", "OrderFormID", FieldType.Int32));
            // OrderFormNum is paired with OrderNum and copied as a quoted string.
            this.Relation.Add(new Relation("OrderNum", "OrderFormNum", FieldType.String));
            this.Relation.Add(new Relation("UserName", FieldType.String));
            this.Relation.Add(new Relation("ClientID", FieldType.Int32));
            this.Relation.Add(new Relation("AgentName", FieldType.String));
            this.Relation.Add(new Relation("ContacterName", FieldType.String));
            this.Relation.Add(new Relation("Address", FieldType.String));
            this.Relation.Add(new Relation("ZipCode", FieldType.String));
            this.Relation.Add(new Relation("Mobile", FieldType.String));
            this.Relation.Add(new Relation("Phone", FieldType.String));
            this.Relation.Add(new Relation("Email", FieldType.String));
            this.Relation.Add(new Relation("PaymentType", FieldType.Int32));
            this.Relation.Add(new Relation("DeliverType", FieldType.Int32));
            // The three money columns are Decimal, a type that AccessField leaves to SqlField.
            this.Relation.Add(new Relation("MoneyTotal", FieldType.Decimal));
            this.Relation.Add(new Relation("MoneyGoods", FieldType.Decimal));
            this.Relation.Add(new Relation("MoneyReceipt", FieldType.Decimal));
            this.Relation.Add(new Relation("Status", FieldType.Int32));
            this.Relation.Add(new Relation("InputTime", FieldType.DateTime));
            this.Relation.Add(new Relation("Remark", FieldType.String));
        }
    }
}
