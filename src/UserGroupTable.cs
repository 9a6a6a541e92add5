/*
 * Rebuilds the target PE_UserGroups table from the source PE_UserGroup table. Upgrade first
 * empties the target and re-creates the anonymous group (GroupID -2, GroupType 5), then runs the
 * base Upgrade, for which InsertRecord copies each source group. The group ID is kept, the intro
 * and settings text are copied, and the source GroupType is translated through a fixed lookup.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace UpgradeDatabase
{
    /// <summary>
    /// 用户组升级类
    /// </summary>
    public class UserGroupTable : AbstractTable
    {
        /// <summary>
        /// Maps the source GroupType to the target GroupType: 0 through 3 become 0, and 4 becomes
        /// 1. Any other source value makes the dictionary indexer in InsertRecord throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<Int32, Int32> m_GroupTypeDic;
        /// <summary>
        /// 转换构造方法
        /// </summary>
        public UserGroupTable()
        {
            m_GroupTypeDic = new Dictionary<Int32, Int32>();
            m_GroupTypeDic.Add(0, 0);
            m_GroupTypeDic.Add(1, 0);
            m_GroupTypeDic.Add(2, 0);
            m_GroupTypeDic.Add(3, 0);
            m_GroupTypeDic.Add(4, 1);
        }

        /// <summary>
        /// 新表名
        /// </summary>
        public override string NewTableName
        {
            get
            {
                return "PE_UserGroups";
            }
        }

        /// <summary>
        /// 记录计数的命令文本
        /// </summary>
        protected override string CountCommandText
        {
            get
            {
                return "select count(*) from PE_UserGroup";
            }
        }

        /// <summary>
        /// 查找记录的命令文本
        /// </summary>
        protected override string SelectCommandText
        {
            get
            {
                return "select * from PE_UserGroup order by GroupID asc";
            }
        }

        /// <summary>
        /// 执行升级
        /// </summary>
        /// <returns>成功返回true失败返回false</returns>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级用户组....\r\n");
            // Clearing comes first, so running the upgrade again does not leave earlier rows or
            // the anonymous group twice.
            ClearTable();
            return base.Upgrade();
        }
        protected void ClearTable()
        {
            ConnTarget.Open();
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "delete from " + NewTableName;
            cmdTarget.ExecuteNonQuery();
            // The anonymous group uses the fixed ID -2 and type 5, which the source values mapped
            // through m_GroupTypeDic never produce.
            cmdTarget.CommandText = "INSERT [dbo].[PE_UserGroups] ([GroupID], [GroupName], [Description], [Settings], [GroupType], [GroupSetting]) VALUES (-2, N'匿名用户组', N'匿名用户组', NULL, 5, NULL)";
            cmdTarget.ExecuteNonQuery();
            ConnTarget.Close();
        }

        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="cmdTarget">目标数据库命令对象</param>
        /// <param name="rdrSource">数据源读取器对象</param>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // GroupIntro is stored as Description and GroupSetting as Settings. For example, a
            // source group with GroupType 4 is inserted with GroupType 1.
            cmdTarget.CommandText = "INSERT INTO PE_UserGroups (GroupID, GroupName, Description, Settings , [GroupType]) VALUES (" +
                                    rdrSource.GetInt32("GroupID") + "," +
                                    rdrSource.GetInsertString("GroupName") + "," +
                                    rdrSource.GetInsertString("GroupIntro") + "," +
                                    rdrSource.GetInsertString("GroupSetting") + "," +
                                    m_GroupTypeDic[rdrSource.GetByte("GroupType")] +
                                    ")";
            cmdTarget.ExecuteNonQuery();
        }
    }
}
