/*
 * Defines the special-topic upgrade as a SimpleTable that reads the old PE_Special and writes the
 * new PE_Specials, keyed by SpecialID; four of its nine columns are renamed.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 专题升级: copies the old PE_Special into the new PE_Specials, keeping SpecialID.
    /// </summary>
    public class SpecialsTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级专题....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_Special"; } }

        protected override string OldPrimaryKey { get { return "SpecialID"; } }

        public override string NewTableName { get { return "PE_Specials"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("SpecialID", FieldType.Int32));
            // The old ChannelID is paired with SpecialCategoryID.
            this.Relation.Add(new Relation("SpecialCategoryID", "ChannelID", FieldType.Int32));
            this.Relation.Add(new Relation("SpecialName", FieldType.String));
            this.Relation.Add(new Relation("SpecialDir", FieldType.String));
            // SpecialPicUrl is paired with SpecialPic.
            this.Relation.Add(new Relation("SpecialPic", "SpecialPicUrl", FieldType.String));
            // ReadMe becomes Description and is typed as UnHtmlDecodeString.
            this.Relation.Add(new Relation("Description", "ReadMe", FieldType.UnHtmlDecodeString));
            // OrderId and OrderID differ only in the case of the last letter.
            this.Relation.Add(new Relation("OrderId", "OrderID", FieldType.Int32));
            this.Relation.Add(new Relation("OpenType", FieldType.Int32));
            this.Relation.Add(new Relation("IsElite", FieldType.Boolean));
        }
    }
}
