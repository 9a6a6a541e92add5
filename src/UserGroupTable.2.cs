using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 用户组
    /// </summary>
    public class UserGroupTable : AbstractTable
    {
        private Dictionary<int, int> m_GroupTypeDic;

        public UserGroupTable()
        {
            m_GroupTypeDic = new Dictionary<int, int>();
            // Old GroupType 0 to 3 map to 0, and 4 maps to 1. Any other old value makes the lookup
            // in InsertRecord throw KeyNotFoundException.
            m_GroupTypeDic.Add(0, 0);
            m_GroupTypeDic.Add(1, 0);
            m_GroupTypeDic.Add(2, 0);
            m_GroupTypeDic.Add(3, 0);
            m_GroupTypeDic.Add(4, 1);
        }

        public override string NewTableName
        {
            get { return "PE_UserGroups"; }
        }

        protected override string CountCommandText
        {
            get { return "select count(*) from PE_UserGroup"; }
        }

        protected override string SelectCommandText
        {
            get { return "select * from PE_UserGroup order by GroupID asc"; }
        }
     
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级用户组....\r\n");

            // 先清空表
            ClearTable();
            // The target table is emptied first, so the copied rows, which keep their old
            // GroupIDs, are not added on top of existing groups.
            return base.Upgrade();
        }

        // 先清空表
        protected void ClearTable()
        {
            ConnTarget.Open();
            DbCommand cmd = ConnTarget.CreateCommand();
            cmd.CommandText = "delete from " + NewTableName;
            cmd.ExecuteNonQuery();
            // 加上匿名用户组
            cmd.CommandText = "INSERT [dbo].[PE_UserGroups] ([GroupID], [GroupName], [Description], [Settings], [GroupType], [GroupSetting]) VALUES (-2, N'匿名用户组', N'匿名用户组', NULL, 5, NULL)";
            // The anonymous group (ID -2, GroupType 5) has no old row, so it is added again after
            // every delete.
            cmd.ExecuteNonQuery();
            ConnTarget.Close();
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            cmdTarget.CommandText = "INSERT INTO PE_UserGroups (GroupID, GroupName, Description, Settings , [GroupType]) VALUES ("
                + rdrSource.GetInt32("GroupID") + ","
                + rdrSource.GetInsertString("GroupName") + ","
                + rdrSource.GetInsertString("GroupIntro") + ","
                + rdrSource.GetInsertString("GroupSetting") + ","
                + m_GroupTypeDic[rdrSource.GetByte("GroupType")] + ")";
            cmdTarget.ExecuteNonQuery();
        }
    }
}
