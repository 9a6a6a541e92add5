/*
 * Moves administrator accounts from PE_Admin into a new PE_Admin table. Upgrade logs a timestamped
 * line and defers to the base class. InitRelation maps renamed columns such as ID to AdminID and
 * Password to AdminPassword, copies the rest by name, and fills three new columns with fixed
 * values.
 */
using System;

namespace UpgradeDatabase
{
    public class AdminTable:SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级管理员信息....\r\n");
            return base.Upgrade();
        }
        protected override string OldTableName
        {
            get
            {
                return "PE_Admin";

            }

        }

        protected override string OldPrimaryKey
        {
            get { return "ID"; }
        }
        #region 字段规则

        protected override void InitRelation()
        {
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
            // DateTime.Now is evaluated once, when InitRelation runs, not per row, so every
            // migrated account receives that same modification time.
            Relation.Add(new Relation("LastModifyPasswordTime", DateTime.Now));
            // Fixed values: each account starts unlocked and is allowed to change its password.
            Relation.Add(new Relation("IsLock", false));
            Relation.Add(new Relation("EnableModifyPassword", true));
        }
        #endregion

        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_Admin"; }
        }
        #endregion

    }
}
