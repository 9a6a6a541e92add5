// Stand-in for the outside library DradeZo.Enumerations and DradeZo.Enums: only the members that
// the upgrade program calls.
namespace DradeZo.Enumerations
{
    public enum FieldType
    {
        TextType,
        MultipleTextType,
        ListBoxType,
        PictureType,
        FileType,
        DateTimeType
    }

    public static class FieldLevel
    {
        /// <summary>
        /// A field that the model declares itself; 0 would be a built-in field with no column.
        /// </summary>
        public const int System = 1;
    }
}

namespace DradeZo.Enums
{
    public enum PaymentStatus
    {
        Success = 3
    }
}
