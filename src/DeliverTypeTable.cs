/*
 * Describes the upgrade of the PE_DeliverType delivery-method table. Upgrade logs a timestamped
 * start line and delegates to SimpleTable. The overrides give the same table name for source and
 * target and TypeID as the source key, and InitRelation lists the columns.
 */
using System;

namespace UpgradeDatabase {
    /// <summary>
    /// 送货方式表转换类
    /// </summary>
    public class DeliverTypeTable : SimpleTable {
        public override bool Upgrade() {
            this.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级送货方式....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName {
            get { return "PE_DeliverType"; }
        }

        protected override string OldPrimaryKey {
            get { return "TypeID"; }
        }

        public override string NewTableName {
            get { return "PE_DeliverType"; }
        }
        /// <summary>
        /// 初始化Relation
        /// </summary>
        protected override void InitRelation() {
            // IsDefault and IsDisabled are typed Boolean, and the MinMoney and Charge columns are
            // Decimal. Charge_Percent is Int16 rather than Int32 like the other integer columns.
            this.Relation.Add(new Relation("TypeID", FieldType.Int32));
            this.Relation.Add(new Relation("TypeName", FieldType.String));
            this.Relation.Add(new Relation("Intro", FieldType.String));
            this.Relation.Add(new Relation("ChargeType", FieldType.Int32));
            this.Relation.Add(new Relation("IsDefault", FieldType.Boolean));
            this.Relation.Add(new Relation("IsDisabled", FieldType.Boolean));
            this.Relation.Add(new Relation("OrderID", FieldType.Int32));
            this.Relation.Add(new Relation("ReleaseType", FieldType.Int32));
            this.Relation.Add(new Relation("MinMoney1", FieldType.Decimal));
            this.Relation.Add(new Relation("ReleaseCharge", FieldType.Decimal));
            this.Relation.Add(new Relation("Minmoney2", FieldType.Decimal));
            this.Relation.Add(new Relation("MaxCharge", FieldType.Decimal));
            this.Relation.Add(new Relation("MinMoney3", FieldType.Decimal));
            this.Relation.Add(new Relation("Charge_Min", FieldType.Decimal));
            this.Relation.Add(new Relation("Charge_Max", FieldType.Decimal));
            this.Relation.Add(new Relation("Charge_Percent", FieldType.Int16));
            // These last two entries pass a literal value, the integer 3 and the double 0.0,
            // instead of a FieldType. They therefore go through a different Relation constructor
            // than the rest of the list.
            this.Relation.Add(new Relation("IncludeTax", 3));
            this.Relation.Add(new Relation("TaxRate", 0.0));
        }
    }
}
