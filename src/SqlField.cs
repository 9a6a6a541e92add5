/*
 * Turns one mapped column of a source row into the text of a SQL literal for an insert.
 * GetSqlFromFieldValue first produces a raw string according to the relation type: copied from the
 * old field, taken from a fixed init value, passed through the relation's converter, or built from
 * the whole row. GetInsertValue then formats that string by the relation's field type, quoting
 * text and mapping booleans to 1 or 0. It is virtual, so a subclass can change the literal format
 * while keeping the value lookup.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace UpgradeDatabase
{
    /// <summary>
    /// SQL字符串处理器
    /// </summary>
    public class SqlField : IFieldStrategy
    {
        // 得到字段的SQL表达式
        public string GetSqlFromFieldValue(NullableDataReader rdrSource, Relation relation)
        {
            string value = string.Empty;

            // A relation type not listed here leaves value empty, which GetInsertValue turns into
            // N'' for text types, 0 for Boolean, and an empty literal for numbers.
            switch (relation.RelationType)
            {
                case RelationType.Copy:
                    value = GetFieldValue(rdrSource, relation.FieldType, relation.OldField);
                    break;
                case RelationType.Init:
                    value = relation.InitValue;
                    break;
                case RelationType.Convert:
                    value = ConvertFieldByFieldStrategy(rdrSource, relation);
                    break;
                case RelationType.Complex:
                    value = relation.ConvertField(rdrSource);
                    break;
            }
            // Every branch returns unformatted text, so init values and converter results must not
            // carry their own quotes: an Int32 value 3 stays 3, while a String value abc becomes
            // N'abc'.
            return GetInsertValue(value, relation.FieldType);
        }

        // 通过字段转换方式转换字段值到SQL表达式
        private static string ConvertFieldByFieldStrategy(NullableDataReader rdrSource,Relation relation)
        {
            string value = string.Empty;
            string oldField = relation.OldField;
            // The same FieldType picks both the typed getter on the old field and, later, the
            // literal format, so the old column must be readable as that type.
            switch (relation.FieldType)
            {
                case FieldType.Boolean:
                    value = relation.ConvertField(rdrSource.GetBoolean(oldField));
                    break;
                case FieldType.DateTime:
                    value = relation.ConvertField(rdrSource.GetDateTime(oldField));
                    break;
                case FieldType.Decimal:
                    value = relation.ConvertField(rdrSource.GetDecimal(oldField));
                    break;
                case FieldType.Double:
                    value = relation.ConvertField(rdrSource.GetDouble(oldField));
                    break;
                case FieldType.Byte:
                    value = relation.ConvertField(rdrSource.GetByte(oldField));
                    break;
                case FieldType.Int16:
                    value = relation.ConvertField(rdrSource.GetInt16(oldField));
                    break;
                case FieldType.Int32:
                    value = relation.ConvertField(rdrSource.GetInt32(oldField));
                    break;
                case FieldType.String:
                    value = relation.ConvertField(rdrSource.GetString(oldField));
                    break;
                case FieldType.UnHtmlDecodeString:
                    value = relation.ConvertField(rdrSource.GetUnHtmlDecodeString(oldField));
                    break;
                case FieldType.NullableDateTime:
                    value = relation.ConvertField(rdrSource.GetNullableDateTime(oldField));
                    break;
            }
            // A field type not matched above returns an empty string.
            return value;
        }

        // 得到所给的字段转变字段值
        private static string GetFieldValue(NullableDataReader rdrSource, FieldType oldFieldType, string oldField)
        {
            string value = string.Empty;
            // Numbers and dates go through parameterless ToString(), so their text follows the
            // current thread culture.
            switch (oldFieldType)
            {
                case FieldType.Boolean:
                    // bool.ToString() gives True or False; GetInsertValue lowercases before
                    // comparing with true, so these map to 1 and 0.
                    value = rdrSource.GetBoolean(oldField).ToString();
                    break;
                case FieldType.DateTime:
                    value = rdrSource.GetDateTime(oldField).ToString();
                    break;
                case FieldType.NullableDateTime:
                    DateTime? dt = rdrSource.GetNullableDateTime(oldField);
                    // A missing date becomes the word null, a marker that GetInsertValue
                    // recognises for NullableDateTime and emits unquoted as SQL NULL.
                    value = dt == null ? "null" :dt.Value.ToString();
                    break;
                case FieldType.Decimal:
                    value = rdrSource.GetDecimal(oldField).ToString();
                    break;
                case FieldType.Double:
                    value = rdrSource.GetDouble(oldField).ToString();
                    break;
                case FieldType.Byte:
                    value = rdrSource.GetByte(oldField).ToString();
                    break;
                case FieldType.Int16:
                    value = rdrSource.GetInt16(oldField).ToString();
                    break;
                case FieldType.Int32:
                    value = rdrSource.GetInt32(oldField).ToString();
                    break;
                case FieldType.String:
                    value = rdrSource.GetString(oldField);
                    break;
                case FieldType.UnHtmlDecodeString:
                    value = rdrSource.GetUnHtmlDecodeString(oldField);
                    break;
            }
            return value;
        }

        // 得到插入的字段值
        protected virtual string GetInsertValue(string fieldValue, FieldType fieldType)
        {
            string value = string.Empty;

            switch (fieldType)
            {
                // Numeric types pass through unquoted, so the value must already be valid numeric
                // SQL text.
                case FieldType.Byte:
                case FieldType.Decimal:
                case FieldType.Double:
                case FieldType.Int16:
                case FieldType.Int32:
                    value = fieldValue;
                    break;
                case FieldType.Boolean:
                    // The comparison is case-insensitive: True or TRUE gives 1; any other text,
                    // including False or an empty string, gives 0.
                    value = fieldValue.ToLower() == "true" ? "1" : "0";
                    break;
                case FieldType.DateTime:
                case FieldType.String:
                case FieldType.UnHtmlDecodeString:
                    // N marks a Unicode literal and each quote is doubled: it's becomes N'it''s'. A
                    // null string (DBNull in the old row) becomes N''.
                    value = "N'" + (fieldValue ?? string.Empty).Replace("'", "''") + "'";
                    break;
                case FieldType.NullableDateTime:
                    // Only the exact lowercase marker null becomes SQL NULL; any other text, such
                    // as a date string, is quoted and escaped like a string.
                    if (fieldValue == "null") {
                        value = "null";
                    }
                    else {
                        value = "N'" + fieldValue.Replace("'", "''") + "'";
                    }
                    break;
            }
            // Field types not listed leave the result empty.
            return value;
        }
    }
}
