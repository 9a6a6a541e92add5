using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 网站升级程序：广告信息转换。
    /// <para>旧表：PE_Advertisement</para>
    /// <para>新表：PE_Advertisement</para>
    /// 
    /// </summary>
    public class AdvertisementTable : SimpleTable
    {

        /// <summary>
        /// 升级一个数据库的数据到另一个数据库。
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级广告信息....\r\n");
            return base.Upgrade();
        }

        /// <summary>
        /// 设置旧数据库中表名
        /// </summary>
        protected override string OldTableName
        {
            get { return "PE_Advertisement"; }
        }

      /// <summary>
        /// 设置旧数据库表中主键名
        /// </summary>
        protected override string OldPrimaryKey
        {
            get { return "ADID"; }
        }

        /// <summary>
        /// 初始化字段关系
        /// </summary>
        protected override void InitRelation()
        {
            // ADID is copied as is, so advertisement ids stay the same in the new table.
            Relation.Add(new Relation("ADID", FieldType.Int32));
            Relation.Add(new Relation("UserID", FieldType.Int32));
            Relation.Add(new Relation("ADType", FieldType.Int32));
            Relation.Add(new Relation("ADName", FieldType.String));
            Relation.Add(new Relation("ImgUrl", FieldType.String));
            Relation.Add(new Relation("ImgWidth", FieldType.Int32));
            Relation.Add(new Relation("ImgHeight", FieldType.Int32));
            Relation.Add(new Relation("FlashWmode", FieldType.Int32));
            Relation.Add(new Relation("ADIntro", FieldType.UnHtmlDecodeString));
            Relation.Add(new Relation("LinkUrl", FieldType.String));
            Relation.Add(new Relation("LinkTarget", FieldType.Int32));
            Relation.Add(new Relation("LinkAlt", FieldType.String));
            // Priority is parsed from text; a value that is not a number becomes 0 instead of
            // failing the row.
            Relation.Add(new Relation("Priority", FieldType.Int32, new ConvertField(ConvertPriorityField)));
            Relation.Add(new Relation("Setting", FieldType.UnHtmlDecodeString));
            // CountView and CountClick are copied as Boolean flags beside their Views and Clicks
            // counters.
            Relation.Add(new Relation("CountView", FieldType.Boolean));
            Relation.Add(new Relation("Views", FieldType.Int32));
            Relation.Add(new Relation("CountClick", FieldType.Boolean));
            Relation.Add(new Relation("Clicks", FieldType.Int32));
            Relation.Add(new Relation("Passed", FieldType.Boolean));
        }

        /// <summary>
        /// 优先级
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string ConvertPriorityField(NullableDataReader rdrSource)
        {
            string PriorityStr = rdrSource.GetString("Priority");
            int j = 0;
            Int32.TryParse(PriorityStr, out j);
            return j.ToString();
        }




        /// <summary>
        /// 新表名称
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_Advertisement"; }
        }

        
    }
}
