/*
 * Defines the member-group permission upgrade as a SimpleTable that reads the old PE_UserGroup and
 * writes the new PE_UserGroupPurview, keyed by GroupID, copying the three arrClass lists as
 * strings after a log heading.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 会员组权限升级: copies the old PE_UserGroup into the new PE_UserGroupPurview, keeping GroupID.
    /// </summary>
    public class UserGroupPurview : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级会员组权限....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_UserGroup"; } }

        protected override string OldPrimaryKey { get { return "GroupID"; } }

        public override string NewTableName { get { return "PE_UserGroupPurview"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("GroupID", FieldType.Int32));
            // These are the same three arrClass columns as in UserPurview, keyed by GroupID here
            // and by UserID there.
            this.Relation.Add(new Relation("arrClass_Browse", FieldType.String));
            this.Relation.Add(new Relation("arrClass_View", FieldType.String));
            this.Relation.Add(new Relation("arrClass_Input", FieldType.String));
        }
    }
}
