/*
 * Describes how one column of a new table gets its value during the upgrade. Each constructor
 * picks one of four modes: Init stores a fixed value as text, Copy names an old column (the same
 * name when only the new one is given), Convert adds a typed delegate for an old column, and
 * Complex hands the whole source row to a delegate. The ConvertField overloads apply the matching
 * delegate to an old value and fall back to ToString when none was given, so callers always
 * receive text. The properties expose mode, names, type and fixed value, and all of them may be
 * reassigned after construction.
 */
using System;

namespace UpgradeDatabase
{
    // 代表不同表字段的映射关系
    public class Relation
    {
        /// <summary>
        /// Only the Init constructors set m_InitValue, and Init and Complex relations leave
        /// m_OldField null.
        /// </summary>
        private RelationType m_RelationType;
        private string m_NewField;
        private FieldType m_FieldType;
        private string m_OldField;
        private string m_InitValue;
        /// <summary>
        /// Each constructor sets at most one of these delegates; m_ConvertIntField serves Int32,
        /// Int16 and Byte columns alike, and m_ConvertField is set only by the Complex constructor.
        /// </summary>
        private ConvertStringField m_ConvertStringField;
        private ConvertIntField m_ConvertIntField;
        private ConvertBooleanField m_ConvertBooleanField;
        private ConvertDateTimeField m_ConvertDateTimeField;
        private ConvertNullableDateTimeField m_ConvertNullableDateTimeField;
        private ConvertDecimalField m_ConvertDecimalField;
        private ConvertDoubleField m_ConvertDoubleField;
        private ConvertField m_ConvertField;

        /// <summary>
        /// 初始化新表字段(固定值)
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="initValue">默认值</param>
        public Relation(string newField, string initValue)
        {
            m_RelationType = RelationType.Init;
            m_NewField = newField;
            m_FieldType = FieldType.String;
            // A string fixed value is kept verbatim; the other Init overloads convert theirs with
            // ToString.
            m_InitValue = initValue;
        }

        /// <summary>
        /// 初始化新表字段(固定值)
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="initValue">默认值</param>
        public Relation(string newField, int initValue)
        {
            m_RelationType = RelationType.Init;
            m_NewField = newField;
            m_FieldType = FieldType.Int32;
            // An int literal resolves here, e.g. Relation("Priority", 0) yields an Int32 field
            // with InitValue "0".
            m_InitValue = initValue.ToString();
        }

        /// <summary>
        /// 初始化新表字段(固定值)
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="initValue">默认值</param>
        public Relation(string newField, double initValue)
        {
            m_RelationType = RelationType.Init;
            m_NewField = newField;
            m_FieldType = FieldType.Double;
            // ToString uses the current culture, so the decimal separator of the stored text
            // follows the machine settings.
            m_InitValue = initValue.ToString();
        }

        /// <summary>
        /// 初始化新表字段(固定值)
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="initValue">默认值</param>
        public Relation(string newField, bool initValue)
        {
            m_RelationType = RelationType.Init;
            m_NewField = newField;
            m_FieldType = FieldType.Boolean;
            // Stored as the text "True" or "False".
            m_InitValue = initValue.ToString();
        }

        /// <summary>
        /// 初始化新表字段(固定值)
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="initValue">默认值</param>
        public Relation(string newField, DateTime initValue)
        {
            m_RelationType = RelationType.Init;
            m_NewField = newField;
            m_FieldType = FieldType.DateTime;
            // Formatted with the current culture's default date and time pattern.
            m_InitValue = initValue.ToString();
        }

        /// <summary>
        /// 初始化新表字段(固定值)
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="initValue">默认值</param>
        public Relation(string newField, DateTime? initValue)
        {
            m_RelationType = RelationType.Init;
            m_NewField = newField;
            m_FieldType = FieldType.NullableDateTime;
            // A null value is stored as the text null rather than as a null reference.
            m_InitValue = initValue == null?"null":initValue.Value.ToString();
        }

        /// <summary>
        /// 两表存在相同的字段名
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="newFieldType">新表字段类型</param>
        public Relation(string newField, FieldType newFieldType)
        {
            m_RelationType = RelationType.Copy;
            m_NewField = newField;
            // Old and new column share the given name.
            m_OldField = newField;
            m_FieldType = newFieldType;
        }

        /// <summary>
        /// 新旧两表存在字段对应关系,但字段名不同
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="oldField">旧表字段名</param>
        /// <param name="newFieldType">新表字段类型</param>
        public Relation(string newField, string oldField, FieldType newFieldType)
        {
            m_RelationType = RelationType.Copy;
            m_NewField = newField;
            m_OldField = oldField;
            m_FieldType = newFieldType;
        }

        /// <summary>
        /// 新旧两表存在字段对应关系,但字段名不同,可通过函数变换
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="oldField">旧表字段名</param>
        /// <param name="newFieldType">新表字段</param>
        public Relation(string newField, string oldField, FieldType newFieldType, ConvertStringField convertStringField)
        {
            // Each Convert constructor throws ArgumentException when the FieldType does not fit
            // its delegate; the string delegate accepts String or UnHtmlDecodeString.
            if (newFieldType != FieldType.String && newFieldType != FieldType.UnHtmlDecodeString)
            {
                throw new ArgumentException("Argument convertStringField is wrong!");
            }
            m_RelationType = RelationType.Convert;
            m_NewField = newField;
            m_OldField = oldField;
            m_FieldType = newFieldType;
            m_ConvertStringField = convertStringField;
        }

        /// <summary>
        /// 新旧两表存在字段对应关系,但字段名不同,可通过函数变换
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="oldField">旧表字段名</param>
        /// <param name="newFieldType">新表字段</param>
        public Relation(string newField, string oldField, FieldType newFieldType, ConvertIntField convertIntField)
        {
            // The int delegate is shared by Int32, Int16 and Byte columns, matching the int, short
            // and byte ConvertField overloads that all call it.
            if (newFieldType != FieldType.Int32 && newFieldType != FieldType.Int16 && newFieldType != FieldType.Byte)
            {
                throw new ArgumentException("Argument convertInt32Field is wrong!");
            }
            m_RelationType = RelationType.Convert;
            m_NewField = newField;
            m_OldField = oldField;
            m_FieldType = newFieldType;
            m_ConvertIntField = convertIntField;
        }

        /// <summary>
        /// 新旧两表存在字段对应关系,但字段名不同,可通过函数变换
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="oldField">旧表字段名</param>
        /// <param name="newFieldType">新表字段</param>
        public Relation(string newField, string oldField, FieldType newFieldType, ConvertBooleanField convertBooleanField)
        {
            if (newFieldType != FieldType.Boolean)
            {
                throw new ArgumentException("Argument convertBooleanField is wrong!");
            }
            m_RelationType = RelationType.Convert;
            m_NewField = newField;
            m_OldField = oldField;
            m_FieldType = newFieldType;
            m_ConvertBooleanField = convertBooleanField;
        }

        /// <summary>
        /// 新旧两表存在字段对应关系,但字段名不同,可通过函数变换
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="oldField">旧表字段名</param>
        /// <param name="newFieldType">新表字段</param>
        public Relation(string newField, string oldField, FieldType newFieldType, ConvertDateTimeField convertDateTimeField)
        {
            if (newFieldType != FieldType.DateTime)
            {
                throw new ArgumentException("Argument convertDateTimeField is wrong!");
            }
            m_RelationType = RelationType.Convert;
            m_NewField = newField;
            m_OldField = oldField;
            m_FieldType = newFieldType;
            m_ConvertDateTimeField = convertDateTimeField;
        }

        /// <summary>
        /// 新旧两表存在字段对应关系,但字段名不同,可通过函数变换
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="oldField">旧表字段名</param>
        /// <param name="newFieldType">新表字段</param>
        public Relation(string newField, string oldField, FieldType newFieldType, ConvertNullableDateTimeField convertNullableDateTimeField)
        {
            // NullableDateTime columns take the nullable delegate; a plain DateTime column must
            // use the constructor above.
            if (newFieldType != FieldType.NullableDateTime)
            {
                throw new ArgumentException("Argument convertDateTimeField is wrong!");
            }
            m_RelationType = RelationType.Convert;
            m_NewField = newField;
            m_OldField = oldField;
            m_FieldType = newFieldType;
            m_ConvertNullableDateTimeField = convertNullableDateTimeField;
        }

        /// <summary>
        /// 新旧两表存在字段对应关系,但字段名不同,可通过函数变换
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="oldField">旧表字段名</param>
        /// <param name="newFieldType">新表字段</param>
        public Relation(string newField, string oldField, FieldType newFieldType, ConvertDecimalField convertDecimalField)
        {
            if (newFieldType != FieldType.Decimal)
            {
                throw new ArgumentException("Argument convertDateTimeField is wrong!");
            }
            m_RelationType = RelationType.Convert;
            m_NewField = newField;
            m_OldField = oldField;
            m_FieldType = newFieldType;
            m_ConvertDecimalField = convertDecimalField;
        }

        /// <summary>
        /// 新旧两表存在字段对应关系,但字段名不同,可通过函数变换
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="oldField">旧表字段名</param>
        /// <param name="newFieldType">新表字段</param>
        public Relation(string newField, string oldField, FieldType newFieldType, ConvertDoubleField convertDoubleField)
        {
            if (newFieldType != FieldType.Double)
            {
                throw new ArgumentException("Argument convertDateTimeField is wrong!");
            }
            m_RelationType = RelationType.Convert;
            m_NewField = newField;
            m_OldField = oldField;
            m_FieldType = newFieldType;
            m_ConvertDoubleField = convertDoubleField;
        }

        /// <summary>
        /// 复杂转换方式(两表之间不存在简单对应关系)
        /// </summary>
        /// <param name="newField">新表字段名</param>
        /// <param name="newFieldType">新表字段</param>
        public Relation(string newField, FieldType newFieldType,ConvertField convertField)
       {
            // Complex relations name no old column; the value comes only from the reader passed to
            // ConvertField(NullableDataReader).
            m_RelationType = RelationType.Complex;
            m_NewField = newField;
            m_FieldType = newFieldType;
            m_ConvertField = convertField;
        }

        /// <summary>
        /// 新旧两表的关联类型
        /// </summary>
        public RelationType RelationType
        {
            get
            {
                return m_RelationType;
            }
            set
            {
                this.m_RelationType = value;
            }
        }

        /// <summary>
        /// 新表的字段名
        /// </summary>
        public string NewField
        {
            get
            {
                return m_NewField;
            }
            set
            {
                m_NewField = value;
            }
        }

        /// <summary>
        /// 新表字段的类型
        /// </summary>
        public FieldType FieldType
        {
            get
            {
                return m_FieldType;
            }
            set
            {
                m_FieldType = value;
            }
        }

        /// <summary>
        /// 旧表的字段名
        /// </summary>
        public string OldField
        {
            get
            {
                return m_OldField;
            }
            set
            {
                m_OldField = value;
            }
        }

        /// <summary>
        /// 新表字段的默认值
        /// </summary>
        public string InitValue
        {
            get
            {
                return m_InitValue;
            }
            set
            {
                m_InitValue = value;
            }
        }

        /// <summary>
        /// 转换原旧表字段的值为新表
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string ConvertField(string fieldValue)
        {
            // A null delegate, whether never set or passed as null to a Convert constructor,
            // returns the old text unchanged.
            if (m_ConvertStringField != null)
            {
                return m_ConvertStringField(fieldValue);
            }
            else
            {
                return fieldValue;
            }
        }

        /// <summary>
        /// 转换原旧表字段的值为新表
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string ConvertField(int fieldValue)
        {
            // Without a delegate the number is returned through ToString, e.g. 5 becomes "5".
            if (m_ConvertIntField != null)
            {
                return m_ConvertIntField(fieldValue);
            }
            else
            {
                return fieldValue.ToString();
            }
        }

        /// <summary>
        /// 转换原旧表字段的值为新表
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string ConvertField(bool fieldValue)
        {
            if (m_ConvertBooleanField != null)
            {
                return m_ConvertBooleanField(fieldValue);
            }
            else
            {
                return fieldValue.ToString();
            }
        }

        /// <summary>
        /// 转换原旧表字段的值为新表
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string ConvertField(DateTime fieldValue)
        {
            if (m_ConvertDateTimeField != null)
            {
                return m_ConvertDateTimeField(fieldValue);
            }
            else
            {
                return fieldValue.ToString();
            }
        }

        /// <summary>
        /// 转换原旧表字段的值为新表
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string ConvertField(DateTime? fieldValue)
        {
            if (m_ConvertNullableDateTimeField != null)
            {
                return m_ConvertNullableDateTimeField(fieldValue);
            }
            else
            {
                // Without a delegate a null date becomes the text null, matching the nullable Init
                // constructor.
                return fieldValue == null ? "null" : fieldValue.Value.ToString();
            }
        }

        /// <summary>
        /// 转换原旧表字段的值为新表
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string ConvertField(byte fieldValue)
        {
            // The byte widens to int for the shared int delegate; the short overload below does
            // the same.
            if (m_ConvertIntField != null)
            {
                return m_ConvertIntField(fieldValue);
            }
            else
            {
                return fieldValue.ToString();
            }
        }

        /// <summary>
        /// 转换原旧表字段的值为新表
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string ConvertField(decimal fieldValue)
        {
            if (m_ConvertDecimalField != null)
            {
                return m_ConvertDecimalField(fieldValue);
            }
            else
            {
                return fieldValue.ToString();
            }
        }

        /// <summary>
        /// 转换原旧表字段的值为新表
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string ConvertField(double fieldValue)
        {
            if (m_ConvertDoubleField != null)
            {
                return m_ConvertDoubleField(fieldValue);
            }
            else
            {
                return fieldValue.ToString();
            }
        }

        /// <summary>
        ///  转换原旧表字段的值为新表
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public string ConvertField(short fieldValue)
        {
            if (m_ConvertIntField != null)
            {
                return m_ConvertIntField(fieldValue);
            }
            else
            {
                return fieldValue.ToString();
            }
        }

        /// <summary>
        /// Invokes the Complex delegate; relations built by any other constructor have
        /// m_ConvertField null, so calling this on them throws NullReferenceException.
        /// </summary>
        public string ConvertField(NullableDataReader rdrSource)
        {
            return m_ConvertField(rdrSource);
        }
    }
}
