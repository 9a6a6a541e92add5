/*
 * Defines the manufacturer upgrade as a SimpleTable over the old and new PE_Producer, keyed by
 * ProducerID; after a log heading the base class copies the fifteen listed columns.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 厂商升级: copies the old PE_Producer into the new PE_Producer, keeping ProducerID.
    /// </summary>
    public class ProducerTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级厂商信息....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_Producer"; } }

        protected override string OldPrimaryKey { get { return "ProducerID"; } }

        public override string NewTableName { get { return "PE_Producer"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("ProducerID", FieldType.Int32));
            this.Relation.Add(new Relation("ProducerName", FieldType.String));
            this.Relation.Add(new Relation("ProducerShortName", FieldType.String));
            // AccessField has no Byte case, so this value is formatted by SqlField.
            this.Relation.Add(new Relation("ProducerType", FieldType.Byte));
            this.Relation.Add(new Relation("Address", FieldType.String));
            this.Relation.Add(new Relation("Phone", FieldType.String));
            this.Relation.Add(new Relation("Fax", FieldType.String));
            this.Relation.Add(new Relation("Homepage", FieldType.String));
            this.Relation.Add(new Relation("Email", FieldType.String));
            // The intro text is UnHtmlDecodeString, like the other intro and description columns,
            // and AccessField quotes it the same way as String.
            this.Relation.Add(new Relation("ProducerIntro", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("ProducerPhoto", FieldType.String));
            this.Relation.Add(new Relation("Passed", FieldType.Boolean));
            // The second name, onTop, differs only in letter case, while the other tables list
            // OnTop with a single name.
            this.Relation.Add(new Relation("OnTop", "onTop", FieldType.Boolean));
            this.Relation.Add(new Relation("IsElite", FieldType.Boolean));
            this.Relation.Add(new Relation("Hits", FieldType.Int32));
        }
    }
}
