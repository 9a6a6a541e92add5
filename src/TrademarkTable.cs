/*
 * Upgrades brand records from the source PE_Trademark table to the target table of the same name.
 * Upgrade logs a start message and then delegates to the SimpleTable Upgrade. The overrides supply
 * the source and target table names, the auto-number key TrademarkID, and the list of columns with
 * the field type each one is handled as.
 */
using System;
using System.Data.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 品牌升级
    /// </summary>
    public class TrademarkTable : SimpleTable
    {
        /// <summary>
        /// 执行升级
        /// </summary>
        /// <returns>成功返回true失败返回false</returns>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级品牌信息....\r\n");
            // The start message is appended before base.Upgrade runs, so it appears in the log
            // ahead of anything the base Upgrade records.
            return base.Upgrade();
        }
        /// <summary>
        /// 源数据库中的表名
        /// </summary>
        protected override string OldTableName { get { return "PE_Trademark"; } }
        /// <summary>
        /// 源数据表中的自动编号主键名
        /// </summary>
        protected override string OldPrimaryKey { get { return "TrademarkID"; } }
        /// <summary>
        /// 新表名
        /// </summary>
        public override string NewTableName { get { return "PE_Trademark"; } }
        /// <summary>
        /// 初始化要转换的列的关系
        /// </summary>
        protected override void InitRelation()
        {
            // Nine columns are described, each pairing a column name with a FieldType.
            this.Relation.Add(new Relation("TrademarkType", FieldType.Byte));   //   Access的Byte类型对应于SQL Server的Tinyint类型
            this.Relation.Add(new Relation("ProducerID", FieldType.Int32));     //   Access的Long类型对应于SQL Server的Int类型
            this.Relation.Add(new Relation("TrademarkName", FieldType.String));  //   Access的Text类型对应于SQL Server的string类型
            this.Relation.Add(new Relation("TrademarkPhoto", FieldType.String));
            this.Relation.Add(new Relation("TrademarkIntro", FieldType.String));
            this.Relation.Add(new Relation("Passed", FieldType.Boolean));   //   Access的Boolean类型对应于SQL Server的Bit类型
            this.Relation.Add(new Relation("onTop", FieldType.Boolean));
            this.Relation.Add(new Relation("IsElite", FieldType.Boolean));
            this.Relation.Add(new Relation("Hits", FieldType.Int32));
        }
    }
}
