/*
 * Defines the member upgrade as a SimpleTable that reads the old PE_User and writes the new
 * PE_Users, keyed by UserID; fifteen columns are copied with their types after a log heading.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 会员升级: copies the old PE_User into the new PE_Users, keeping UserID.
    /// </summary>
    public class UsersTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级会员信息....\r\n");
            return base.Upgrade();
        }

        /// <summary>
        /// The same old table feeds UserPurview, and both keep UserID, so rows of the two new
        /// tables carry the same key values.
        /// </summary>
        protected override string OldTableName { get { return "PE_User"; } }

        protected override string OldPrimaryKey { get { return "UserID"; } }

        public override string NewTableName { get { return "PE_Users"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("UserID", FieldType.Int32));
            this.Relation.Add(new Relation("GroupID", FieldType.Int32));
            this.Relation.Add(new Relation("UserName", FieldType.String));
            this.Relation.Add(new Relation("UserPassword", FieldType.String));
            this.Relation.Add(new Relation("Email", FieldType.String));
            this.Relation.Add(new Relation("Question", FieldType.String));
            this.Relation.Add(new Relation("Answer", FieldType.String));
            this.Relation.Add(new Relation("RegTime", FieldType.DateTime));
            this.Relation.Add(new Relation("LoginTimes", FieldType.Int32));
            // This is the only NullableDateTime here: in AccessField the lower-case text null
            // stays a bare null, while any other value is wrapped in # marks.
            this.Relation.Add(new Relation("LastLoginTime", FieldType.NullableDateTime));
            this.Relation.Add(new Relation("LastLoginIP", FieldType.String));
            // Balance is Decimal, a type that AccessField leaves to SqlField.
            this.Relation.Add(new Relation("Balance", FieldType.Decimal));
            this.Relation.Add(new Relation("UserPoint", FieldType.Int32));
            this.Relation.Add(new Relation("UserExp", FieldType.Int32));
            this.Relation.Add(new Relation("IsLocked", FieldType.Boolean));
        }
    }
}
