/*
 * Defines the author upgrade as a SimpleTable: it names the old and new PE_Author tables and their
 * key, lists the nine columns to copy with their types, and logs a heading before the base class
 * runs the copy.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 作者升级: copies the old PE_Author into the new PE_Author, keeping ID.
    /// </summary>
    public class AuthorTable : SimpleTable
    {
        public override bool Upgrade()
        {
            // The heading goes into LogMessage before base.Upgrade runs, so it comes first in this
            // table's log, which MainForm shows only after the table is done.
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级作者....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_Author"; } }

        protected override string OldPrimaryKey { get { return "ID"; } }

        public override string NewTableName { get { return "PE_Author"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("ID", FieldType.Int32));
            this.Relation.Add(new Relation("AuthorName", FieldType.String));
            this.Relation.Add(new Relation("Sex", FieldType.Int32));
            this.Relation.Add(new Relation("Photo", FieldType.String));
            this.Relation.Add(new Relation("Intro", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("Passed", FieldType.Boolean));
            this.Relation.Add(new Relation("OnTop", FieldType.Boolean));
            this.Relation.Add(new Relation("IsElite", FieldType.Boolean));
            this.Relation.Add(new Relation("LastUseTime", FieldType.DateTime));
        }
    }
}
