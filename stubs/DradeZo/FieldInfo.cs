// Stand-in for the outside library DradeZo.Model.CommonModel and DradeZo.SqlServerDal.Contents:
// only the members that the upgrade program calls.
using System.Collections.ObjectModel;
using DradeZo.Enumerations;
using DradeZo.Model.CommonModel;

namespace DradeZo.Model.CommonModel
{
    /// <summary>
    /// One field of a content model, as the model's Field XML holds it.
    /// </summary>
    public class FieldInfo
    {
        public string Id;
        public string FieldName;
        public string FieldAlias;
        public string Tips;
        public string DefaultValue;
        public bool EnableNull;
        public FieldType FieldType;
        public int FieldLevel;
        public int OrderId;
        public Collection<string> Settings = new Collection<string>();

        /// <summary>
        /// Takes the field type's settings in the order that type reads them.
        /// </summary>
        public void CopyToSettings(Collection<string> settings)
        {
            Settings = new Collection<string>();
            foreach (string setting in settings)
            {
                Settings.Add(setting);
            }
        }
    }
}

namespace DradeZo.SqlServerDal.Contents
{
    public static class Query
    {
        /// <summary>
        /// The DDL that adds the field's column to a model's table, typed from its FieldType.
        /// </summary>
        public static string GetAddColumnToTableSql(FieldInfo field, string tableName)
        {
            string columnType;
            switch (field.FieldType)
            {
                case FieldType.MultipleTextType:
                    columnType = "ntext";
                    break;
                case FieldType.DateTimeType:
                    columnType = "datetime";
                    break;
                default:
                    columnType = "nvarchar(255)";
                    break;
            }
            return "ALTER TABLE [" + tableName + "] ADD [" + field.Id + "] " + columnType + " NULL";
        }
    }
}
