/*
 * Turns field values into Access insert literals for booleans, dates and strings; every other type
 * falls through to SqlField.
 */
namespace UpgradeDatabase
{
    /// <summary>
    /// Access字符串处理器: the same rules as SqlField, with the literals that an Access (Jet)
    /// database takes.
    /// </summary>
    public class AccessField : SqlField
    {
        protected override string GetInsertValue(string fieldValue, FieldType fieldType)
        {
            switch (fieldType)
            {
                case FieldType.Boolean:
                    // Case is ignored, so TRUE gives True; any other text, even 1, gives False.
                    return fieldValue.ToLower() == "true" ? "True" : "False";
                case FieldType.DateTime:
                    return "#" + fieldValue + "#";
                case FieldType.NullableDateTime:
                    return fieldValue == "null" ? "null" : "#" + fieldValue + "#";
                case FieldType.String:
                case FieldType.UnHtmlDecodeString:
                    // Quotes are doubled, so it's becomes 'it''s', and a null value becomes ''.
                    return "'" + (fieldValue ?? string.Empty).Replace("'", "''") + "'";
            }
            return base.GetInsertValue(fieldValue, fieldType);
        }
    }
}
