/*
 * Upgrades member friend records through SimpleTable. It gives the same PE_Friend name for the old
 * and new tables and ID as the old primary key. InitRelation lists the four columns to carry over,
 * each paired with a field type.
 */
using System;
using System.Data.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 会员好友表
    /// </summary>
    public class FriendTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级好友....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName
        {
            get { return "PE_Friend"; }
        }

        protected override string OldPrimaryKey
        {
            get { return "ID"; }
        }

        public override string NewTableName
        {
            get { return "PE_Friend"; }
        }

        protected override void InitRelation()
        {
            // The user name and friend name are both copied as strings.
            Relation.Add(new Relation("UserName", FieldType.String));
            Relation.Add(new Relation("FriendName", FieldType.String));
            Relation.Add(new Relation("AddTime", FieldType.DateTime));
            // The group number is typed as a byte.
            Relation.Add(new Relation("GroupID", FieldType.Byte));
        }
    }
}
