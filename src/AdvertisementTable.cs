/*
 * Transfers advertisement rows from PE_Advertisement to a same-named new table. Upgrade writes a
 * timestamped progress line and then calls the base upgrade. InitRelation declares each column by
 * name and type and keeps ADID as the key. It routes Priority through ConvertPriorityField so that
 * text in the old column becomes a number.
 */
using System;
using System.Data;
using System.Configuration;

namespace UpgradeDatabase
{
    public class AdvertisementTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级广告信息....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName
        {
            get
            {
                return "PE_Advertisement";

            }

        }

        protected override string OldPrimaryKey
        {
            get { return "ADID"; }
        }


        #region 字段规则

        protected override void InitRelation()
        {
            Relation.Add(new Relation("ADID", FieldType.Int32));
            Relation.Add(new Relation("UserID", FieldType.Int32));
            Relation.Add(new Relation("ADType", FieldType.Int32));
            Relation.Add(new Relation("ADName", FieldType.String));
            Relation.Add(new Relation("ImgUrl", FieldType.String));
            Relation.Add(new Relation("ImgWidth", FieldType.Int32));
            Relation.Add(new Relation("ImgHeight", FieldType.Int32));
            Relation.Add(new Relation("FlashWmode", FieldType.Int32));
            // ADIntro here and Setting below are typed UnHtmlDecodeString, unlike plain String
            // columns such as ADName and LinkUrl.
            Relation.Add(new Relation("ADIntro", FieldType.UnHtmlDecodeString));
            Relation.Add(new Relation("LinkUrl", FieldType.String));
            Relation.Add(new Relation("LinkTarget", FieldType.Int32));
            Relation.Add(new Relation("LinkAlt", FieldType.String));
            // Priority is registered as Int32 but filled by ConvertPriorityField, because the
            // source value is read as a string.
            Relation.Add(new Relation("Priority", FieldType.Int32, new ConvertField(ConvertPriorityField)));
            Relation.Add(new Relation("Setting", FieldType.UnHtmlDecodeString));
            Relation.Add(new Relation("CountView", FieldType.Boolean));
            Relation.Add(new Relation("Views", FieldType.Int32));
            Relation.Add(new Relation("CountClick", FieldType.Boolean));
            Relation.Add(new Relation("Clicks", FieldType.Int32));
            Relation.Add(new Relation("Passed", FieldType.Boolean));
            
        }

        #region 类型转变 

        /// <summary>
        /// Reads Priority as text and parses it. When parsing fails, for example on an empty or
        /// non-numeric value, TryParse sets result to 0. So "5" gives "5" and "high" gives "0".
        /// </summary>
        public string ConvertPriorityField(NullableDataReader rdrSource)
        {
            string value = rdrSource.GetString("Priority");
            int result = 0;
           int.TryParse(value, out result);
            return result.ToString();
        }
        
        #endregion 

        
        #endregion

        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_Advertisement"; }
        }
        #endregion


    }
}
