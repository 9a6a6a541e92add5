/*
 * Defines the source upgrade as a SimpleTable that reads the old PE_CopyFrom and writes the new
 * PE_Source, keyed by ID, copying ten columns after a log heading.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 来源升级: copies the old PE_CopyFrom into the new PE_Source, keeping ID.
    /// </summary>
    public class SourceTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级来源....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_CopyFrom"; } }

        protected override string OldPrimaryKey { get { return "ID"; } }

        /// <summary>
        /// The table name changes, but no column does: every Relation below uses a single name.
        /// </summary>
        public override string NewTableName { get { return "PE_Source"; } }

        protected override void InitRelation()
        {
            // Seven of these columns (ID, Photo, Intro, the three flags and LastUseTime) match
            // AuthorTable's list in both name and type.
            this.Relation.Add(new Relation("ID", FieldType.Int32));
            this.Relation.Add(new Relation("SourceName", FieldType.String));
            this.Relation.Add(new Relation("Photo", FieldType.String));
            this.Relation.Add(new Relation("Intro", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("Address", FieldType.String));
            this.Relation.Add(new Relation("Tel", FieldType.String));
            this.Relation.Add(new Relation("Passed", FieldType.Boolean));
            this.Relation.Add(new Relation("OnTop", FieldType.Boolean));
            this.Relation.Add(new Relation("IsElite", FieldType.Boolean));
            this.Relation.Add(new Relation("LastUseTime", FieldType.DateTime));
        }
    }
}
