/*
 * Defines the member permission upgrade as a SimpleTable that reads the old PE_User and writes the
 * new PE_UserPurview, keyed by UserID, copying three arrClass columns as strings after a log
 * heading.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 会员权限升级: copies the old PE_User into the new PE_UserPurview, keeping UserID.
    /// </summary>
    public class UserPurview : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级会员权限....\r\n");
            return base.Upgrade();
        }

        /// <summary>
        /// UsersTable also reads PE_User, but each of the two writes a different new table from it.
        /// </summary>
        protected override string OldTableName { get { return "PE_User"; } }

        protected override string OldPrimaryKey { get { return "UserID"; } }

        public override string NewTableName { get { return "PE_UserPurview"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("UserID", FieldType.Int32));
            this.Relation.Add(new Relation("arrClass_Browse", FieldType.String));
            this.Relation.Add(new Relation("arrClass_View", FieldType.String));
            this.Relation.Add(new Relation("arrClass_Input", FieldType.String));
        }
    }
}
