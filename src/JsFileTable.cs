/*
 * Copies PE_JsFile rows into PE_IncludeFile and turns each stored JS configuration into label
 * template text. Upgrade creates a LabelConverter that shares ConnSourceTemp before starting the
 * base upgrade. For each record, InsertRecord builds a label from Config, runs it through the
 * converter and keeps the result in m_Template before calling the base InsertRecord, whose
 * Template relation reads it back through TemplateField. The select joins PE_Channel to supply the
 * ModuleType that decides which label is built.
 */
using System;
using System.Data.Common;
using System.ComponentModel;

using DradeZo.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 处理升级JS文件表的类
    /// </summary>
    public class JsFileTable : SimpleTable
    {
        LabelConverter m_LabelConverter;
        /// <summary>
        /// Holds the converted template of the record being inserted, and is overwritten for each
        /// record.
        /// </summary>
        string m_Template;

        /// <summary>
        /// 构造函数
        /// </summary>
        public JsFileTable()
        {
        }

        /// <summary>
        /// 升级
        /// </summary>
        /// <returns></returns>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级JS文件....\r\n");

            // The converter is created before the base upgrade because InsertRecord uses it for
            // every record.
            m_LabelConverter = new LabelConverter();
            m_LabelConverter.ConnSourceTemp = ConnSourceTemp;
            return base.Upgrade();
        }

        /// <summary>
        /// 源表名称
        /// </summary>
        protected override string OldTableName
        {
            get { return "PE_JsFile"; }
        }

        protected override string SelectCommandText
        {
            // The left join still selects JS files whose ChannelID has no PE_Channel row.
            get { return "SELECT PE_JsFile.*,PE_Channel.ModuleType FROM PE_JsFile Left Join PE_Channel ON PE_Channel.ChannelID = PE_JsFile.ChannelID"; }
        }

        /// <summary>
        /// 源表主键
        /// </summary>
        protected override string OldPrimaryKey
        {
            get { return "ID"; }
        }

        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="cmdTarget"></param>
        /// <param name="rdrSource"></param>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // The label text is set first and Convert rewrites Template in place, so the converted
            // text is read back from the same property.
            m_LabelConverter.Template = ConvertTemplateField(rdrSource);
            m_LabelConverter.ModuleType = rdrSource.GetInt32("ModuleType");
            m_LabelConverter.TemplateType = 1;                
            m_LabelConverter.ChannelId = rdrSource.GetInt32("ChannelID");
            m_LabelConverter.SkinId = 0;
            m_LabelConverter.Convert();
            m_Template = m_LabelConverter.Template;

            // The base insert has to come last, because its Template relation returns the
            // m_Template value set just above.
            base.InsertRecord(cmdTarget, rdrSource);
        }

        /// <summary>
        /// 初始化转换关系
        /// </summary>
        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("ID", FieldType.Int32));
            this.Relation.Add(new Relation("Name", "JsName", FieldType.String));
            this.Relation.Add(new Relation("Description", "JsReadme", FieldType.String));
            this.Relation.Add(new Relation("IncludeType", FieldType.Int32, new ConvertField(ConvertIncludeTypeField)));
            this.Relation.Add(new Relation("FileName", "JsFileName", FieldType.String));
            this.Relation.Add(new Relation("Template", FieldType.String, new ConvertField(TemplateField)));
        }

        public string ConvertIncludeTypeField(NullableDataReader rdrSource)
        {
            // ContentType 0 maps to "1", and any other value, for example 2, maps to "3".
            int contentType = rdrSource.GetInt32("ContentType");
            if (contentType == 0)//资讯内容
            {
                return "1";
            }
            else
            {
                return "3";//产品内容
            }
        }

        public string TemplateField(NullableDataReader rdrSource)
        {
            // Returns the template InsertRecord converted for the current record, so this is valid
            // only while that insert is running.
            return m_Template;
        }

        /// <summary>
        /// 转换模板中的旧式标签
        /// </summary>
        public string ConvertTemplateField(NullableDataReader rdrSource)
        {
            // A null or empty Config is returned as it is, without a label.
            string jsParameter = rdrSource.GetString("Config");
            if (!string.IsNullOrEmpty(jsParameter))
            {
                // Pipe separators become commas, so with ModuleType 1 and JsType 0 the Config
                // "a|b|c" becomes "{$GetArticleList(a,b,c)}".
                jsParameter = jsParameter.Replace("|", ",");
                // A ModuleType outside 1 to 4 leaves the comma-separated text without any label
                // around it.
                switch (rdrSource.GetInt32("ModuleType"))
                {
                    case 1:
                        // In each module, JsType 0 selects the list label and any other JsType
                        // value selects the picture label.
                        if (rdrSource.GetInt32("JsType") == 0)
                        {
                             jsParameter = "{$GetArticleList(" + jsParameter + ")}";
                        }
                        else
                        {
                           jsParameter = "{$GetPicArticle(" + jsParameter + ")}";
                        }
                        break;
                    case 2:
                         if (rdrSource.GetInt32("JsType") == 0)
                        {
                            jsParameter = "{$GetSoftList(" + jsParameter + ")}";
                        }
                        else
                         {
                            jsParameter = "{$GetPicSoft(" + jsParameter + ")}";
                         }
                        break;
                    case 3:
                         if (rdrSource.GetInt32("JsType") == 0)
                         {
                            jsParameter = "{$GetPicPhoto(" + jsParameter + ")}";
                         }
                         else
                         {
                            jsParameter = "{$GetSlidePicPhoto(" + jsParameter + ")}";
                         }
                        break;
                    case 4:
                        if (rdrSource.GetInt32("JsType") == 0)
                        {
                            jsParameter = "{$GetProductList(" + jsParameter + ")}";
                        }
                        else
                        {
                           jsParameter = "{$GetPicProduct(" + jsParameter + ")}";
                        }
                        break;
                }
            }
            return jsParameter;
        }

        /// <summary>
        /// 新表名称
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_IncludeFile"; }
        }
    }
}
