/*
 * Fills PE_Courier with one row for each courier name taken from the distinct, non-null
 * ExpressCompany values in PE_DeliverItem. Upgrade first adds the ExpressCompany column to
 * PE_DeliverItem in the target and then calls the base upgrade. The select and count text defined
 * here describe the source rows, and InsertRecord writes one PE_Courier row for each row it is
 * given.
 */
using System;
using System.Text;
using System.Data.Common;

using DradeZo.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 处理快递查询表的类
    /// </summary>
    public class CourierTable : AbstractTable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CourierTable()
        {
        }

        /// <summary>
        /// 升级
        /// </summary>
        /// <returns></returns>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级快递查询表....\r\n");
            // The nullable ExpressCompany column is added on the target before the base upgrade
            // starts.
            ConnTarget.Open();
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "ALTER TABLE PE_DeliverItem ADD ExpressCompany NVARCHAR(512) NULL";
            cmdTarget.ExecuteNonQuery();
            ConnTarget.Close();
            return base.Upgrade();
        }

        /// <summary>
        /// 源表查询Sql语句
        /// </summary>
        protected override string SelectCommandText
        {
            get { return "SELECT DISTINCT(ExpressCompany) FROM PE_DeliverItem WHERE ExpressCompany IS NOT NULL"; }
        }

        /// <summary>
        /// 源表记录数统计Sql语句
        /// </summary>
        protected override string CountCommandText
        {
            get { return "SELECT COUNT(DISTINCT(ExpressCompany)) FROM PE_DeliverItem WHERE ExpressCompany IS NOT NULL"; }
        }

        /// <summary>
        /// 新表名称
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_Courier"; }
        }

        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="cmdTarget"></param>
        /// <param name="rdrSource"></param>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            StringBuilder sb = new StringBuilder();
            // A null name becomes an empty string, and single quotes are doubled so the name stays
            // inside its quoted literal.
            string newSql = "INSERT PE_Courier (ShortName) VALUES ('" + (rdrSource.GetString("ExpressCompany") ?? string.Empty).Replace("'", "''") + "');";
            sb.Append(newSql);
            // The builder always holds the INSERT statement at this point, so the check always
            // passes.
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                cmdTarget.CommandText = sb.ToString();
                cmdTarget.ExecuteNonQuery();
            }
        }
    }
}
