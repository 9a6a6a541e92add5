/*
 * Migrates customer-service records from PE_ServiceItem into the target table of the same name,
 * logging a timestamped line first and then handing the work to the base class. InitRelation lists
 * the columns to carry over, each with a FieldType that says how its value is read.
 */
using System;
using System.Data.Common;

namespace UpgradeDatabase
{
    public class ServiceItemTable : SimpleTable
    {
        /// <summary>
        /// Returns the base result unchanged; the log line is written even if the migration then
        /// fails.
        /// </summary>
        public override bool Upgrade()
        {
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
            get
            {
                return "PE_ServiceItem";
            }
        }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("ClientID", FieldType.Int32));
            this.Relation.Add(new Relation("ContacterID", FieldType.Int32));
            // The only entry with two names, pairing OrderID with OrderFormID.
            this.Relation.Add(new Relation("OrderID", "OrderFormID", FieldType.Int32));
            // Service and confirm times use NullableDateTime, while the three free-text fields
            // below use UnHtmlDecodeString instead of String.
            this.Relation.Add(new Relation("ServiceTime", FieldType.NullableDateTime));
            this.Relation.Add(new Relation("ServiceType", FieldType.String));
            this.Relation.Add(new Relation("ServiceMode", FieldType.String));
            this.Relation.Add(new Relation("ServiceTitle", FieldType.String));
            this.Relation.Add(new Relation("ServiceContent", FieldType.String));
            this.Relation.Add(new Relation("ServiceResult", FieldType.Int32));
            this.Relation.Add(new Relation("TakeTime", FieldType.Int32));
            this.Relation.Add(new Relation("Processor", FieldType.String));
            this.Relation.Add(new Relation("Inputer", FieldType.String));
            this.Relation.Add(new Relation("Feedback", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("ConfirmTime", FieldType.NullableDateTime));
            this.Relation.Add(new Relation("ConfirmCaller", FieldType.String));
            this.Relation.Add(new Relation("ConfirmScore", FieldType.Int32));
            this.Relation.Add(new Relation("ConfirmFeedback", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("Remark", FieldType.UnHtmlDecodeString));
        }
    }
}
