using System;
using System.Text;

namespace UpgradeDatabase {
    /// <summary>
    /// Turns old script files into PE_IncludeFile rows. Each stored Config is rewritten into a
    /// template tag and run through LabelConverter.
    /// </summary>
    public class JsFileTable : SimpleTable {
        private LabelConverter m_LabelConverter;
        private string m_Template;

        public override bool Upgrade() {
            this.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级JS文件....\r\n");
            // A fresh converter is created on each Upgrade and given ConnSourceTemp before any row
            // is read.
            m_LabelConverter = new LabelConverter();
            m_LabelConverter.ConnSourceTemp = this.ConnSourceTemp;
            return base.Upgrade();
        }

        protected override string OldTableName {
            get { return "PE_JsFile"; }
        }

        protected override string SelectCommandText {
            // The left join keeps script files whose ChannelID matches no channel, adding
            // ModuleType from the channel where there is one.
            get { return "SELECT PE_JsFile.*,PE_Channel.ModuleType FROM PE_JsFile Left Join PE_Channel ON PE_Channel.ChannelID = PE_JsFile.ChannelID"; }
        }

        protected override string OldPrimaryKey {
            get { return "ID"; }
        }

        /// <summary>
        /// m_Template must be set before base.InsertRecord, so that TemplateField returns this
        /// row's converted template and not the previous row's.
        /// </summary>
        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource) {
            m_LabelConverter.Template = ConvertTemplateField(rdrSource);
            m_LabelConverter.ModuleType = rdrSource.GetInt32("ModuleType");
            m_LabelConverter.TemplateType = 1;
            m_LabelConverter.ChannelId = rdrSource.GetInt32("ChannelID");
            m_LabelConverter.SkinId = 0;
            m_LabelConverter.Convert();
            m_Template = m_LabelConverter.Template;

            base.InsertRecord(cmdTarget, rdrSource);
        }

        protected override void InitRelation() {
            this.Relation.Add(new Relation("ID", FieldType.Int32));
            this.Relation.Add(new Relation("Name", "JsName", FieldType.String));
            this.Relation.Add(new Relation("Description", "JsReadme", FieldType.String));
            this.Relation.Add(new Relation("IncludeType", FieldType.Int32, new ConvertField(ConvertIncludeTypeField)));
            this.Relation.Add(new Relation("FileName", "JsFileName", FieldType.String));
            this.Relation.Add(new Relation("Template", FieldType.String, new ConvertField(TemplateField)));
        }

        /// <summary>
        /// ContentType 0 maps to IncludeType 1; any other value maps to 3.
        /// </summary>
        public string ConvertIncludeTypeField(NullableDataReader rdrSource) {
            int jsType = rdrSource.GetInt32("ContentType");

            if (jsType == 0) {
                return "1";
            }

            return "3";
        }

        public string TemplateField(NullableDataReader rdrSource) {
            return m_Template;
        }

        /// <summary>
        /// Example: Config "5|10|true" with ModuleType 1 and JsType 0 becomes
        /// "{$GetArticleList(5,10,true)}". An empty Config is returned unchanged. A ModuleType
        /// outside 1 to 4 gets the comma-replaced text with no tag.
        /// </summary>
        public string ConvertTemplateField(NullableDataReader rdrSource) {
            string config = rdrSource.GetString("Config");
            if (!string.IsNullOrEmpty(config)) {
                config = config.Replace("|",",");

                switch (rdrSource.GetInt32("ModuleType")) {
                            case 1:
                                //文章系统
                                if (rdrSource.GetInt32("JsType") == 0) {
                                    config = "{$GetArticleList(" + config + ")}";
                                } else {
                                    config = "{$GetPicArticle(" + config + ")}";
                                }
                                break;
                            case 2:
                                //下载系统
                                if (rdrSource.GetInt32("JsType") == 0) {
                                    config = "{$GetSoftList(" + config + ")}";
                                } else {
                                    config = "{$GetPicSoft(" + config + ")}";
                                }
                                break;
                            case 3:
                                //图片系统
                                if (rdrSource.GetInt32("JsType") == 0) {
                                    config = "{$GetPicPhoto(" + config + ")}";
                                } else {
                                    config = "{$GetSlidePicPhoto(" + config + ")}";
                                }
                                break;
                            case 4:
                                //产品系统
                                if (rdrSource.GetInt32("JsType") == 0) {
                                    config = "{$GetProductList(" + config + ")}";
                                } else {
                                    config = "{$GetPicProduct(" + config + ")}";
                                }
                                break;
                        }
            }
            
            return config; 
        }

        public override string NewTableName {
            get { return "PE_IncludeFile"; }
        }
    }
}
