using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// The type of a new table's field, which picks the reader's getter and the SQL literal.
    /// </summary>
    public enum FieldType
    {
        Boolean,
        Byte,
        DateTime,
        Decimal,
        Double,
        Int16,
        Int32,
        NullableDateTime,
        String,
        UnHtmlDecodeString
    }

    /// <summary>
    /// How a new field gets its value: copied, fixed, converted from one old field, or built from
    /// the whole old row.
    /// </summary>
    public enum RelationType
    {
        Copy,
        Init,
        Convert,
        Complex
    }

    /// <summary>
    /// Gives the SQL literal of one new field from the old row, in the target database's form.
    /// </summary>
    public interface IFieldStrategy
    {
        string GetSqlFromFieldValue(NullableDataReader rdrSource, Relation relation);
    }

    public delegate string ConvertStringField(string fieldValue);
    public delegate string ConvertIntField(int fieldValue);
    public delegate string ConvertBooleanField(bool fieldValue);
    public delegate string ConvertDateTimeField(DateTime fieldValue);
    public delegate string ConvertNullableDateTimeField(DateTime? fieldValue);
    public delegate string ConvertDecimalField(decimal fieldValue);
    public delegate string ConvertDoubleField(double fieldValue);
    public delegate string ConvertField(NullableDataReader rdrSource);
}
