/*
 * Moves in-site link and word filter entries from PE_KeyLink into PE_WordReplaceItem, renaming ID,
 * Source and ReplaceText and deriving three columns from the old LinkType and ReplaceType. The old
 * ReplaceType column means different things depending on LinkType: when LinkType is 0 it becomes
 * the new ReplaceTimes, otherwise the new ScopesType. The three converters each read LinkType
 * again to decide which slot gets it.
 */
using System;  

namespace UpgradeDatabase
{
    /// <summary>
    /// 网站升级程序：站内链接和字符过滤数据转换。
    /// <para>旧表：PE_KeyLink</para>
    /// <para>新表：PE_WordReplaceItem</para>
    /// </summary>
    public class KeyLinkTable : SimpleTable
    {

        /// <summary>
        /// 升级一个数据库的数据到另一个数据库。
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级站内链接和字符过滤数据....\r\n");
            return base.Upgrade();
        }

       /// <summary>
        /// 设置升级的新表的信息
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_WordReplaceItem"; }
        }

      /// <summary>
        /// 设置旧数据库中表名
        /// </summary>
        protected override string OldTableName
        {
            get { return "PE_KeyLink"; }
        }

     /// <summary>
        /// 设置旧数据库表中主键名
        /// </summary>
        protected override string OldPrimaryKey
        {
            get { return "ID"; }
        }
     
        /// <summary>
        /// 初始化字段关系
        /// </summary>
        protected override void InitRelation()
        {
            // ItemID keeps the old ID value, the column also named as OldPrimaryKey, so existing
            // item numbers carry over.
            Relation.Add(new Relation("ItemID","ID",FieldType.Int32));//直接赋值
            Relation.Add(new Relation("SourceWord", "Source", FieldType.String));//直接赋值
            Relation.Add(new Relation("TargetWord", "ReplaceText", FieldType.String));//直接赋值
            // Trace: an old row with LinkType 0 and ReplaceType 3 yields ReplaceType 1, ScopesType
            // 0 and ReplaceTimes 3, while one with LinkType 2 and ReplaceType 1 yields ReplaceType
            // 0, ScopesType 1 and ReplaceTimes 0.
            Relation.Add(new Relation("ReplaceType", FieldType.Int32, new ConvertField(ConvertLinkTypeField)));//进行单个字段的转化
            Relation.Add(new Relation("ScopesType", FieldType.Int32, new ConvertField(ConvertReplaceTypeField)));//进行单个字段的转化
            Relation.Add(new Relation("ReplaceTimes", FieldType.Int32, new ConvertField(ConvertReplaceTimesField)));//进行单个字段的转化
            Relation.Add(new Relation("Priority", FieldType.Int16));//直接赋值
            Relation.Add(new Relation("OpenType", FieldType.Byte));//直接赋值
            Relation.Add(new Relation("Title", ""));//直接赋值
            Relation.Add(new Relation("IsEnabled", true));//直接赋值
        }

        /// <summary>
        /// 单个字段的转换：链接类型
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string ConvertLinkTypeField(NullableDataReader rdrSource)
        {
            // Only LinkType 0 maps to 1, and any other LinkType value, not just 1, maps to 0.
            int linkType = rdrSource.GetByte("LinkType");
            if (linkType == 0)
                return "1";
            else
                return "0";
        }

        /// <summary>
        /// 单个字段的转换：替换类型
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string ConvertReplaceTypeField(NullableDataReader rdrSource)
        {
            // For LinkType 0 the scope is forced to 0 because the old ReplaceType value is used as
            // the replace count instead.
            int linkType = rdrSource.GetByte("LinkType");
            if (linkType == 0)
                return "0" ;
            else
                return  rdrSource.GetInt16("ReplaceType").ToString();
        }

     /// <summary>
        /// 单个字段的转换：替换次数
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string ConvertReplaceTimesField(NullableDataReader rdrSource)
        {
            // This mirrors ConvertReplaceTypeField, so the old ReplaceType lands in exactly one of
            // ScopesType and ReplaceTimes, and the other one is set to 0.
            int linkType = rdrSource.GetByte("LinkType");
            if (linkType == 0)
                return rdrSource.GetInt16("ReplaceType").ToString();
            else
                return "0";
        }
        
    }
}
