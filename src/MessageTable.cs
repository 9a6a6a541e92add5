/*
 * Migrates short messages from PE_Message into the new PE_Message table. Upgrade logs a
 * timestamped line and defers to the base upgrade. InitRelation pairs each capitalised new column
 * with its lower-case or abbreviated old column.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using DradeZo.Common;
using UpgradeDatabase;

namespace UpgradeDatabase
{
    public class MessageTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级短消息....\r\n");
            return base.Upgrade();
        }


        protected override string OldTableName
        {
            get { return "PE_Message"; }

        }
        protected override string OldPrimaryKey
        {
            get { return "id"; }
        }

        protected override void InitRelation()
        {
            Relation.Add(new Relation("Sender", "sender", FieldType.String));
            Relation.Add(new Relation("Incept", "incept", FieldType.String));
            Relation.Add(new Relation("Title", "title", FieldType.String));
            // Content is typed UnHtmlDecodeString rather than copied as a plain String.
            Relation.Add(new Relation("Content", "content", FieldType.UnHtmlDecodeString));
            // The old flag column becomes IsRead, and delR and delS below become IsDelInbox and
            // IsDelSendbox; all three stay Int32 rather than Boolean.
            Relation.Add(new Relation("IsRead", "flag", FieldType.Int32));
            Relation.Add(new Relation("SendTime", "sendtime", FieldType.DateTime));
            Relation.Add(new Relation("IsDelInbox", "delR", FieldType.Int32));
            Relation.Add(new Relation("IsDelSendbox", "delS", FieldType.Int32));
            Relation.Add(new Relation("IsSend", "issend", FieldType.Int32));
        }

        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_Message"; }
        }

        #endregion
    }
}
