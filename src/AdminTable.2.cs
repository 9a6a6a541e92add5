using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// Moves PE_Admin rows to the new PE_Admin through the column mapping set up in InitRelation.
    /// </summary>
    public class AdminTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @" /***升级管理员信息....
");
            return base.Upgrade();
        }

        protected override string OldTableName
        {
            get { return "PE_Admin"; }
        }

        protected override string OldPrimaryKey
        {
            get { return "ID"; }
        }

        protected override void InitRelation()
        {
            // Old column ID becomes AdminID and Password becomes AdminPassword; entries naming one
            // column keep that name in both tables.
            Relation.Add(new Relation("AdminID", "ID", FieldType.Int32));
            Relation.Add(new Relation("AdminName", FieldType.String));
            Relation.Add(new Relation("AdminPassword", "Password", FieldType.String));
            Relation.Add(new Relation("UserName", FieldType.String));
            Relation.Add(new Relation("EnableMultiLogin", FieldType.Boolean));
            Relation.Add(new Relation("RndPassword", FieldType.String));
            Relation.Add(new Relation("LoginTimes", FieldType.Int32));
            Relation.Add(new Relation("LastLoginIP", FieldType.String));
            Relation.Add(new Relation("LastLoginTime", FieldType.DateTime));
            Relation.Add(new Relation("LastLogoutTime", FieldType.DateTime));
            // DateTime.Now is read once when the mapping is built, so every migrated admin gets
            // the same modify time.
            Relation.Add(new Relation("LastModifyPasswordTime", DateTime.Now));
            // The lock and password-change flags are fixed defaults for every admin, not copied
            // from the old table.
            Relation.Add(new Relation("IsLock", false));
            Relation.Add(new Relation("EnableModifyPassword", true));
        }

        public override string NewTableName
        {
            get { return "PE_Admin"; }
        }
    }
}
