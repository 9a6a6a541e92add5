/*
 * Carries the dictionary over by updating target rows instead of inserting them. For each source
 * row, InsertRecord sets FieldValue on the target row that has the same TableName and FieldName. A
 * source row with no match changes nothing.
 */
using System;
using System.Data.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 系统字典
    /// </summary>
    public class DictionaryTable : AbstractTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级数据字典....\r\n");
            return base.Upgrade();
        }

        public override string NewTableName
        {
            get { return "PE_Dictionary"; }
        }


        protected string ConvertFieldValue(NullableDataReader rdrSource)
        {
            // The value comes back already prepared for the SQL text and is embedded directly in
            // the UPDATE.
            string fieldValue = rdrSource.GetUnHtmlDecodeInsertString("FieldValue");
            if (!string.IsNullOrEmpty(fieldValue))
            {
                // Collapses each triple dollar sign into one, so "a$$$b" becomes "a$b". Null or
                // empty values pass through unchanged.
                fieldValue = fieldValue.Replace("$$$", "$");
            }
            return fieldValue;
        }

        protected override string CountCommandText
        {
            get
            {
                return "SELECT COUNT(*) FROM PE_Dictionary";
            }
        }

        protected override string SelectCommandText
        {
            get
            {
                return "SELECT * FROM PE_Dictionary ORDER BY FieldID DESC";
            }
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            cmdTarget.CommandText = "UPDATE PE_Dictionary SET FieldValue=" + ConvertFieldValue(rdrSource) + " WHERE TableName=" + rdrSource.GetInsertString("TableName") + " AND FieldName=" + rdrSource.GetInsertString("FieldName");
            cmdTarget.ExecuteNonQuery();
        }
    }
}
