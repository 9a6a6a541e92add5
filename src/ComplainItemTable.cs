/*
 * Describes the upgrade of the PE_ComplainItem complaint-record table in the same shape as the
 * other SimpleTable subclasses. Upgrade logs a timestamped start line to LogMessage and delegates
 * to the base class. The overrides name the source table, its ItemID key column and the same-named
 * target table, and InitRelation fills Relation with the column list.
 */
using System;

namespace UpgradeDatabase {
    public class ComplainItemTable : SimpleTable {
        public override bool Upgrade() {
            // The timestamp uses zero-padded fields and a 24-hour clock in yyyy-MM-dd HH:mm:ss
            // order, so log lines written this way sort by time when compared as text.
            this.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级投诉信息....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName {
            get { return "PE_ComplainItem"; }
        }

        protected override string OldPrimaryKey {
            get { return "ItemID"; }
        }

        public override string NewTableName {
            get { return "PE_ComplainItem"; }
        }

        /// <summary>
        /// 初始化Relation
        /// </summary>
        protected override void InitRelation() {
            // The free-text columns Content, Process, Feedback and Remark are tagged
            // UnHtmlDecodeString, whereas Title, Result and ConfirmFeedback stay plain String.
            // ConfirmTime is the only NullableDateTime, and DateAndTime and EndTime use plain
            // DateTime.
            this.Relation.Add(new Relation("ItemID", FieldType.Int32));
            this.Relation.Add(new Relation("ClientID", FieldType.Int32));
            this.Relation.Add(new Relation("ContacterID", FieldType.Int32));
            this.Relation.Add(new Relation("ComplainType", FieldType.Int32));
            this.Relation.Add(new Relation("ComplainMode", FieldType.Int32));
            this.Relation.Add(new Relation("Title", FieldType.String));
            this.Relation.Add(new Relation("Content", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("FirstReceiver", FieldType.String));
            this.Relation.Add(new Relation("DateAndTime", FieldType.DateTime));
            this.Relation.Add(new Relation("MagnitudeOfExigence", FieldType.Int32));
            this.Relation.Add(new Relation("Process", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("Processor", FieldType.String));
            this.Relation.Add(new Relation("Result", FieldType.String));
            this.Relation.Add(new Relation("EndTime", FieldType.DateTime));
            this.Relation.Add(new Relation("Feedback", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("ConfirmTime", FieldType.NullableDateTime));
            this.Relation.Add(new Relation("ConfirmCaller", FieldType.String));
            this.Relation.Add(new Relation("ConfirmScore", FieldType.Int32));
            this.Relation.Add(new Relation("ConfirmFeedback", FieldType.String));
            this.Relation.Add(new Relation("Status", FieldType.Int32));
            this.Relation.Add(new Relation("CurrentOwner", FieldType.String));
            this.Relation.Add(new Relation("Remark", FieldType.UnHtmlDecodeString));
        }
    }
}
