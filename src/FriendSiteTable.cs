/*
 * Defines the friendly-link upgrade as a SimpleTable over the old and new PE_FriendSite, keyed by
 * ID; it logs a heading, then the base class copies the fourteen listed columns with their types.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 友情链接升级: copies the old PE_FriendSite into the new PE_FriendSite, keeping ID.
    /// </summary>
    public class FriendSiteTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级友情链接....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_FriendSite"; } }

        protected override string OldPrimaryKey { get { return "ID"; } }

        public override string NewTableName { get { return "PE_FriendSite"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("ID", FieldType.Int32));
            this.Relation.Add(new Relation("KindID", FieldType.Int32));
            this.Relation.Add(new Relation("LinkType", FieldType.Int32));
            this.Relation.Add(new Relation("SiteName", FieldType.String));
            this.Relation.Add(new Relation("SiteUrl", FieldType.String));
            // UnHtmlDecodeString is a separate type from String, yet AccessField still quotes it
            // just like a string, with quotes doubled.
            this.Relation.Add(new Relation("SiteIntro", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("LogoUrl", FieldType.String));
            this.Relation.Add(new Relation("SiteAdmin", FieldType.String));
            // In this two-name form the column listed as Email is paired with SiteEmail, the
            // second name.
            this.Relation.Add(new Relation("Email", "SiteEmail", FieldType.String));
            this.Relation.Add(new Relation("Hits", FieldType.Int32));
            this.Relation.Add(new Relation("Elite", FieldType.Boolean));
            this.Relation.Add(new Relation("OnTop", FieldType.Boolean));
            this.Relation.Add(new Relation("Passed", FieldType.Boolean));
            // UpdateTime is a plain DateTime, so AccessField wraps it as #value#, with no null
            // case of the kind NullableDateTime has.
            this.Relation.Add(new Relation("UpdateTime", FieldType.DateTime));
        }
    }
}
