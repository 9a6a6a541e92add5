/*
 * Describes how payment-type rows are migrated: the old and new tables share one name, TypeID is
 * the old key, and InitRelation registers one column mapping per target field. Most columns are
 * copied by type, while Category is computed from TypeName by GetCategory. Upgrade writes a
 * timestamped log line before handing the work to the base table logic.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace UpgradeDatabase
{
    /// <summary>
    /// 付款方式
    /// </summary>
    public class PaymentTypeTable:SimpleTable
    {
        protected override string OldTableName
        {
            get { return "PE_PaymentType"; }
        }

         protected override string OldPrimaryKey
        {
             get { return "TypeID"; }
        }

        public override string NewTableName
        {
            get { return "PE_PaymentType"; }
        }

        public override bool Upgrade()
        {
            // The log line is prefixed with a 24-hour (HH) timestamp down to the second.
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级付款方式....\r\n");
            return base.Upgrade();
        }

        protected override void InitRelation()
        {
            // 简单拷贝
            Relation.Add(new Relation("TypeID", FieldType.Int32));
            Relation.Add(new Relation("TypeName", FieldType.String));
            Relation.Add(new Relation("Intro", FieldType.String));
            Relation.Add(new Relation("Discount", FieldType.Double));
            Relation.Add(new Relation("OrderID", FieldType.Int32));
            Relation.Add(new Relation("IsDefault", FieldType.Boolean));
            Relation.Add(new Relation("IsDisabled", FieldType.Boolean));
            // 类别
            Relation.Add(new Relation("Category", FieldType.Int32, new ConvertField(GetCategory)));
        }

        /// <summary>
        /// Reads TypeName from the whole source row and returns the category as text: "在线支付" gives
        /// "1", "余额支付" gives "2", and any other name keeps the default "0".
        /// </summary>
        protected string GetCategory(NullableDataReader rdrSource)
        {
            string category="0";
            string name = rdrSource.GetString("TypeName");
            switch (name)
            {
                case "在线支付":
                    category="1";
                    break;
                case "余额支付":
                    category="2";
                    break;
            }
            return category;
        }
    }
}
