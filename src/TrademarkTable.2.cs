using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// This class copies brand rows from the old PE_Trademark into the table of the same name.
    /// </summary>
    public class TrademarkTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级品牌信息....\r\n");

            return base.Upgrade();
        }

        protected override string OldTableName
        {
            get
            {
                return "PE_Trademark";
            }
        }

        /// <summary>
        /// TrademarkID is named here as the key, so it is not listed in InitRelation.
        /// </summary>
        protected override string OldPrimaryKey
        {
            get
            {
                return "TrademarkID";
            }
        }

        public override string NewTableName
        {
            get { return "PE_Trademark"; }
        }

        /// <summary>
        /// 初始化字段关联关系
        /// </summary>
        protected override void InitRelation()
        {
            // Each entry pairs a column name with the field type used for its value. TrademarkType
            // is read as a byte.
            Relation.Add(new Relation("TrademarkType", FieldType.Byte));
            Relation.Add(new Relation("ProducerID", FieldType.Int32));
            Relation.Add(new Relation("TrademarkName", FieldType.String));
            Relation.Add(new Relation("TrademarkPhoto", FieldType.String));
            Relation.Add(new Relation("TrademarkIntro", FieldType.String));
            Relation.Add(new Relation("Passed", FieldType.Boolean));
            Relation.Add(new Relation("onTop", FieldType.Boolean));
            Relation.Add(new Relation("IsElite", FieldType.Boolean));
            Relation.Add(new Relation("Hits", FieldType.Int32));
        }
    }
}
