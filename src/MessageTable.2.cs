using System;

namespace UpgradeDatabase {
    /// <summary>
    /// 短消息表转换类
    /// </summary>
    public class MessageTable : SimpleTable {
        public override bool Upgrade() {
            this.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级短消息....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName {
            get { return "PE_Message"; }
        }

        protected override string OldPrimaryKey {
            // The old key is lowercase "id", and the relation list copies no id column.
            get { return "id"; }
        }

        /// <summary>
        /// 初始化Relation
        /// </summary>
        protected override void InitRelation() {
            // Each entry gives the new name, then the old one. Example: flag becomes IsRead and
            // delR becomes IsDelInbox.
            this.Relation.Add(new Relation("Sender", "sender", FieldType.String));
            this.Relation.Add(new Relation("Incept", "incept", FieldType.String));
            this.Relation.Add(new Relation("Title", "title", FieldType.String));
            this.Relation.Add(new Relation("Content", "content", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("IsRead", "flag", FieldType.Int32));
            this.Relation.Add(new Relation("SendTime", "sendtime", FieldType.DateTime));
            this.Relation.Add(new Relation("IsDelInbox", "delR", FieldType.Int32));
            this.Relation.Add(new Relation("IsDelSendbox", "delS", FieldType.Int32));
            this.Relation.Add(new Relation("IsSend", "issend", FieldType.Int32));
        }

        public override string NewTableName {
            get { return "PE_Message"; }
        }
    }
}
