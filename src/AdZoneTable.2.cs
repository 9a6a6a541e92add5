using System;
using System.Data.Common;

namespace UpgradeDatabase
{
    public class AdZoneTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级广告版位....\r\n");
            return base.Upgrade();
        }
        public override string NewTableName
        {
            get { return "PE_AdZone"; }
        }

        protected override string OldTableName
        {
            get { return "PE_AdZone"; }
        }
        protected override string OldPrimaryKey
        {
            get { return "ZoneID"; }
        }
        protected override void InitRelation()
        {
            //init field relation
            this.Relation.Add(new Relation("ZoneID", FieldType.Int32));
            this.Relation.Add(new Relation("ZoneName", FieldType.String));
            this.Relation.Add(new Relation("ZoneJSName", FieldType.String));
            this.Relation.Add(new Relation("ZoneIntro", FieldType.String));
            this.Relation.Add(new Relation("ZoneType", FieldType.Int32));
            this.Relation.Add(new Relation("DefaultSetting", FieldType.Boolean));
            this.Relation.Add(new Relation("ZoneSetting", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("ZoneWidth", FieldType.Int32));
            this.Relation.Add(new Relation("ZoneHeight", FieldType.Int32));
            this.Relation.Add(new Relation("Active", FieldType.Boolean));
            this.Relation.Add(new Relation("ShowType", FieldType.Int32,new ConvertField (ConvertShowType)));
            this.Relation.Add(new Relation("UpdateTime", FieldType.DateTime));

        }

        protected string ConvertShowType(NullableDataReader rdrSource)
        {
            return rdrSource.GetInt32("ShowType").ToString();
        }

    }
}
