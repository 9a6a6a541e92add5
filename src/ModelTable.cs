/*
 * Turns the old channel table PE_Channel into rows of PE_Model, one model per channel, keeping
 * ChannelID as ModelID. Upgrade logs a timestamped line and then runs the base upgrade.
 * InitRelation renames several channel columns and fills many new columns with constants. It
 * derives three values per row: GetIsEshop from ModuleType, GetTableName from ChannelDir, and
 * GetField from a query against PE_Field for the same channel.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using DradeZo.Upgrade;
using DradeZo.Common;
using DradeZo.Data;

namespace UpgradeDatabase
{
    public class ModelTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级内容模型....\r\n");
            return base.Upgrade();
        }
        protected override string OldTableName
        {
            get { return "PE_Channel"; }

        }
        protected override string OldPrimaryKey
        {
            get { return "ChannelID"; }
        }

        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_Model"; }
        }
        #endregion

        protected override void InitRelation()
        {
            Relation.Add(new Relation("ModelID", "ChannelID", FieldType.Int32));
            Relation.Add(new Relation("ModelName", "ChannelName", FieldType.String));
            Relation.Add(new Relation("IsEshop", FieldType.Boolean, new ConvertField(GetIsEshop)));
            Relation.Add(new Relation("Description", "ReadMe", FieldType.String));
            Relation.Add(new Relation("TableName", FieldType.String, new ConvertField(GetTableName)));
            Relation.Add(new Relation("ItemName", "ChannelShortName", FieldType.String));
            Relation.Add(new Relation("ItemUnit", "ChannelItemUnit", FieldType.String));
            // These are constant settings that every migrated model receives, including the four
            // page file paths and zero for Character and MaxPerUser.
            Relation.Add(new Relation("IsCountHits", true));
            Relation.Add(new Relation("Disabled", FieldType.Boolean));
            Relation.Add(new Relation("Field", FieldType.String, new ConvertField(GetField)));
            Relation.Add(new Relation("DefaultTemplateFile", ""));
            Relation.Add(new Relation("EnableCharge", true));
            Relation.Add(new Relation("EnableSignin", true));
            Relation.Add(new Relation("AddInfoFilePath", "Content.aspx"));
            Relation.Add(new Relation("ManageInfoFilePath", "ContentManage.aspx"));
            Relation.Add(new Relation("PreviewInfoFilePath", "ContentView.aspx"));
            Relation.Add(new Relation("BatchInfoFilePath", "ContentBatch.aspx"));
            Relation.Add(new Relation("Character", 0));
            Relation.Add(new Relation("MaxPerUser", 0));
        }


        #region 自定义字段规则

        /// <summary>
        /// Returns "true" only when ModuleType is exactly 5; any other value, such as 1, gives
        /// "false".
        /// </summary>
        public string GetIsEshop(NullableDataReader rdrSource)
        {
            if (rdrSource.GetInt32("ModuleType") != 5)
            {
                return "false";
            }
            else
            {
                return "true";
            }
        }
        /// <summary>
        /// Prefixes the channel directory, so ChannelDir "Article" yields "PE_U_Article".
        /// </summary>
        public string GetTableName(NullableDataReader rdrSource)
        {
             return "PE_U_" + rdrSource.GetString("ChannelDir");
            
        }

        /// <summary>
        /// Runs a second query on ConnSourceTemp for every channel row and appends each FieldID
        /// with no separator.
        /// </summary>
        public string GetField(NullableDataReader rdrSource)
        {
            string rt = string.Empty;
           
            DbCommand command=ConnSourceTemp.CreateCommand();
            command.CommandText = "select * from PE_Field where ChannelID=" + rdrSource.GetInt32("ChannelID");

            // The using block disposes the field reader before the value is returned.
            using (NullableDataReader rdrField = new NullableDataReader(command.ExecuteReader()))
            {
                while (rdrField.Read())
                {
                    // FieldIDs 3 and 12 produce "PE_U_312"; a channel with no PE_Field rows
                    // returns just "PE_U_".
                    rt += rdrField.GetInt32("FieldID").ToString();
                }
            }
            return "PE_U_" + rt;
        }
        #endregion
    }
}
