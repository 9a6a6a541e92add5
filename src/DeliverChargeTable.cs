/*
 * Defines the delivery-charge upgrade as a SimpleTable over the old and new PE_DeliverCharge,
 * keyed by ID, copying seven columns with their types after logging a heading.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 运费升级: copies the old PE_DeliverCharge into the new PE_DeliverCharge, keeping ID.
    /// </summary>
    public class DeliverChargeTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级运费设置....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_DeliverCharge"; } }

        protected override string OldPrimaryKey { get { return "ID"; } }

        public override string NewTableName { get { return "PE_DeliverCharge"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("ID", FieldType.Int32));
            this.Relation.Add(new Relation("TypeID", FieldType.Int32));
            this.Relation.Add(new Relation("AreaType", FieldType.Int32));
            this.Relation.Add(new Relation("arrArea", FieldType.String));
            // Here the two names differ by an underscore: Charge_Min is the second name and
            // ChargeMin the first; ChargeMax below is paired the same way.
            this.Relation.Add(new Relation("ChargeMin", "Charge_Min", FieldType.Decimal));
            this.Relation.Add(new Relation("ChargeMax", "Charge_Max", FieldType.Decimal));
            // This is Decimal like the two bounds above, so all three charge amounts keep one
            // type.
            this.Relation.Add(new Relation("ChargePerUnit", FieldType.Decimal));
        }
    }
}
