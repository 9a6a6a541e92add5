using System;
using System.Windows.Forms;

namespace UpgradeDatabase
{
    public class ServiceItemTable: SimpleTable
    {
        public override bool Upgrade()
        {
            // Log line written before the rows are copied, so the log shows which table was in
            // progress if the copy fails.
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级客户服务信息....\r\n");
            return base.Upgrade();
        }
        protected override string OldTableName
        {
            get
            {
                return "PE_ServiceItem";
            }
        }

        protected override string OldPrimaryKey
        {
            get
            {
                return "ItemID";
            }
        }
        public override string NewTableName
        {
            get { return "PE_ServiceItem"; }
        }
        protected override void InitRelation()
        {
            Relation.Add(new Relation("ClientID", FieldType.Int32));
            Relation.Add(new Relation("ContacterID", FieldType.Int32));
            // The old OrderFormID column is read into the new OrderID field; the other fields keep
            // the same name in both tables.
            Relation.Add(new Relation("OrderID", "OrderFormID", FieldType.Int32));
            // Service and confirm times use the nullable type because records may lack a date, and
            // a fixed type would fail or invent one.
            Relation.Add(new Relation("ServiceTime", FieldType.NullableDateTime));
            Relation.Add(new Relation("ServiceType", FieldType.String));
            Relation.Add(new Relation("ServiceMode", FieldType.String));
            Relation.Add(new Relation("ServiceTitle", FieldType.String));
            Relation.Add(new Relation("ServiceContent", FieldType.String));
            Relation.Add(new Relation("ServiceResult", FieldType.Int32));
            Relation.Add(new Relation("TakeTime", FieldType.Int32));
            Relation.Add(new Relation("Processor", FieldType.String));
            Relation.Add(new Relation("Inputer", FieldType.String));
            // Free-text fields use the decoding type rather than a plain string.
            Relation.Add(new Relation("Feedback", FieldType.UnHtmlDecodeString));
            Relation.Add(new Relation("ConfirmTime", FieldType.NullableDateTime));
            Relation.Add(new Relation("ConfirmCaller", FieldType.String));
            Relation.Add(new Relation("ConfirmScore", FieldType.Int32));
            Relation.Add(new Relation("ConfirmFeedback", FieldType.UnHtmlDecodeString));
            Relation.Add(new Relation("Remark", FieldType.UnHtmlDecodeString));
        }
    }
}
