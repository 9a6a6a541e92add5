/*
 * Copies advertising zone rows from the old PE_AdZone table into a new table of the same name
 * through the SimpleTable machinery. Upgrade appends a timestamped progress line to LogMessage and
 * then hands over to the base class. InitRelation lists the columns to carry across with their
 * field types, and ConvertShowType supplies the ShowType value for each source row.
 */
using System;
using System.Data;

namespace UpgradeDatabase
{
    public class AdZoneTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级广告版位....\r\n");
            return base.Upgrade();
        }
        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_AdZone"; }
        }

        #endregion


        protected override string OldTableName
        {
            get
            {
                return "PE_AdZone";

            }

        }

        protected override string OldPrimaryKey
        {
            get { return "ZoneID"; }
        }

        /// <summary>
        /// 确定新旧表之间的关系
        /// </summary>
        protected override void InitRelation()
        {

            Relation.Add(new Relation("ZoneID", FieldType.Int32));
            Relation.Add(new Relation("ZoneName", FieldType.String));
            Relation.Add(new Relation("ZoneJSName", FieldType.String));
            Relation.Add(new Relation("ZoneIntro", FieldType.String));
            Relation.Add(new Relation("ZoneType", FieldType.Int32));
            Relation.Add(new Relation("DefaultSetting", FieldType.Boolean));
            // ZoneSetting is the one column here typed UnHtmlDecodeString instead of plain String.
            Relation.Add(new Relation("ZoneSetting", FieldType.UnHtmlDecodeString));
            Relation.Add(new Relation("ZoneWidth", FieldType.Int32));
            Relation.Add(new Relation("ZoneHeight", FieldType.Int32));
            Relation.Add(new Relation("Active", FieldType.Boolean));
            // ShowType is the only column with a ConvertField delegate, so its value comes from
            // ConvertShowType rather than a direct copy.
            Relation.Add(new Relation("ShowType", FieldType.Int32, new ConvertField(ConvertShowType)));
            Relation.Add(new Relation("UpdateTime", FieldType.DateTime));
        }


        #region 字段规则

        /// <summary>
        /// Reads ShowType as an integer from the current source row and returns its decimal text,
        /// so 2 becomes "2".
        /// </summary>
        protected string ConvertShowType(NullableDataReader rdrSource)
        {
           return rdrSource.GetInt32("ShowType").ToString();
        }
        #endregion
    }

}
