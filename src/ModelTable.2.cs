using System;
using System.Text;
using System.Data.Common;

namespace UpgradeDatabase {
    /// <summary>
    /// Turns each old channel row in PE_Channel into one content model row in PE_Model.
    /// </summary>
    public class ModelTable : SimpleTable {
        public override bool Upgrade() {
            this.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级内容模型....\r\n");
            return base.Upgrade();
        }
        protected override string OldTableName {
            get { return "PE_Channel"; }
        }

        protected override string OldPrimaryKey {
            get { return "ChannelID"; }
        }

        public override string NewTableName {
            get { return "PE_Model"; }
        }

        /// <summary>
        /// 初始化Relation
        /// </summary>
        protected override void InitRelation() {
            // Two-name entries pair a new column with a differently named old one; ModelID takes
            // ChannelID, which is also the old primary key.
            this.Relation.Add(new Relation("ModelID", "ChannelID", FieldType.Int32));
            this.Relation.Add(new Relation("ModelName", "ChannelName", FieldType.String));
            // ConvertField entries compute the value from the whole source row instead of copying
            // one column.
            this.Relation.Add(new Relation("IsEshop", FieldType.Boolean, new ConvertField(this.GetIsEshop)));
            this.Relation.Add(new Relation("Description", "ReadMe", FieldType.String));
            this.Relation.Add(new Relation("TableName", FieldType.String, new ConvertField(GetTableName)));
            this.Relation.Add(new Relation("ItemName", "ChannelShortName", FieldType.String));
            this.Relation.Add(new Relation("ItemUnit", "ChannelItemUnit", FieldType.String));
            this.Relation.Add(new Relation("IsCountHits", true));
            this.Relation.Add(new Relation("Disabled", FieldType.Boolean));
            this.Relation.Add(new Relation("Field", FieldType.String, new ConvertField(GetField)));
            this.Relation.Add(new Relation("DefaultTemplateFile", ""));
            this.Relation.Add(new Relation("EnableCharge", true));
            this.Relation.Add(new Relation("EnableSignin", true));
            this.Relation.Add(new Relation("AddInfoFilePath", "Content.aspx"));
            this.Relation.Add(new Relation("ManageInfoFilePath", "ContentManage.aspx"));
            this.Relation.Add(new Relation("PreviewInfoFilePath", "ContentView.aspx"));
            this.Relation.Add(new Relation("BatchInfoFilePath", "ContentBatch.aspx"));
            this.Relation.Add(new Relation("Character", 0));
            this.Relation.Add(new Relation("MaxPerUser", 0));
        }

        /// <summary>
        /// Only ModuleType 5 gives "true"; any other value gives "false". The result is text, like
        /// every ConvertField here.
        /// </summary>
        public string GetIsEshop(NullableDataReader rdrSource) {
            return rdrSource.GetInt32("ModuleType") == 5 ? "true" : "false";
        }

        /// <summary>
        /// Example: ChannelDir "Article" gives "PE_U_Article".
        /// </summary>
        public string GetTableName(NullableDataReader rdrSource) {
            return "PE_U_" + rdrSource.GetString("ChannelDir");
        }

        /// <summary>
        /// Field IDs are joined with no separator, in the order the reader returns them. Example:
        /// IDs 3 and 12 give "PE_U_312". A channel with no fields gives "PE_U_".
        /// </summary>
        public string GetField(NullableDataReader rdrSource) {
            string result = string.Empty;
            DbCommand sb = this.ConnSourceTemp.CreateCommand();
            sb.CommandText = "select * from PE_Field where ChannelID=" + rdrSource.GetInt32("ChannelID");

            using (NullableDataReader reader = new NullableDataReader(sb.ExecuteReader())) {
                while (reader.Read()) {
                    result += reader.GetInt32("FieldID").ToString();
                }
            }

            return "PE_U_" + result;
        }
    }
}
