/*
 * Wraps a DbDataReader so that callers read columns by name, with DBNull turned into a default,
 * and can also get each value as a SQL literal for INSERT text. Each typed getter checks IsNull
 * first and then converts the value with Convert. The GetInsert* methods build on those getters,
 * so their null rules carry through: DBNull text becomes '' and a DBNull nullable date becomes
 * NULL. Read, Close and Dispose pass straight to the wrapped reader.
 */
using System;
using System.Data.Common;
using System.Net;

namespace UpgradeDatabase
{
    /// <summary>
    /// Wraps the reader of a source or target query. The getters read a column by name and give
    /// the type's default when it holds DBNull (GetString and GetNullableDateTime give null); the
    /// GetInsert* getters give the value as a ready SQL literal.
    /// </summary>
    public class NullableDataReader : IDisposable
    {
        /// <summary>
        /// The wrapped reader; every member reads through it, and Dispose disposes it.
        /// </summary>
        private DbDataReader m_Reader;

        public NullableDataReader(DbDataReader reader)
        {
            m_Reader = reader;
        }

        public object this[int index]
        {
            get { return m_Reader[index]; }
        }

        public object this[string name]
        {
            get { return m_Reader[name]; }
        }

        /// <summary>
        /// Read must return true before any getter is used on a row.
        /// </summary>
        public bool Read()
        {
            return m_Reader.Read();
        }

        public void Close()
        {
            m_Reader.Close();
        }

        public void Dispose()
        {
            m_Reader.Dispose();
        }

        /// <summary>
        /// Each getter reads its column twice: once here to test for DBNull, then again to convert
        /// it.
        /// </summary>
        private bool IsNull(string name)
        {
            return Convert.IsDBNull(m_Reader[name]);
        }

        public object GetValue(string name)
        {
            return m_Reader[name];
        }

        public bool GetBoolean(string name)
        {
            // Convert.ToBoolean gives true for any nonzero numeric value.
            return IsNull(name) ? false : Convert.ToBoolean(m_Reader[name]);
        }

        public byte GetByte(string name)
        {
            return IsNull(name) ? (byte)0 : Convert.ToByte(m_Reader[name]);
        }

        public short GetInt16(string name)
        {
            return IsNull(name) ? (short)0 : Convert.ToInt16(m_Reader[name]);
        }

        public int GetInt32(string name)
        {
            return IsNull(name) ? 0 : Convert.ToInt32(m_Reader[name]);
        }

        public decimal GetDecimal(string name)
        {
            return IsNull(name) ? 0m : Convert.ToDecimal(m_Reader[name]);
        }

        public double GetDouble(string name)
        {
            return IsNull(name) ? 0d : Convert.ToDouble(m_Reader[name]);
        }

        public float GetFloat(string name)
        {
            return IsNull(name) ? 0f : Convert.ToSingle(m_Reader[name]);
        }

        public DateTime GetDateTime(string name)
        {
            // DBNull gives DateTime.MinValue, which GetInsertDateTime writes as a quoted date
            // rather than NULL.
            return IsNull(name) ? DateTime.MinValue : Convert.ToDateTime(m_Reader[name]);
        }

        public DateTime? GetNullableDateTime(string name)
        {
            return IsNull(name) ? (DateTime?)null : Convert.ToDateTime(m_Reader[name]);
        }

        public string GetString(string name)
        {
            return IsNull(name) ? null : Convert.ToString(m_Reader[name]);
        }

        /// <summary>
        /// The old database keeps some text HTML-encoded: "&amp;lt;b&amp;gt;" gives "&lt;b&gt;";
        /// DBNull gives "", the text of its callers' patterns and templates.
        /// </summary>
        public string GetUnHtmlDecodeString(string name)
        {
            string value = GetString(name);
            return value == null ? string.Empty : WebUtility.HtmlDecode(value);
        }

        /// <summary>
        /// 'text' with each quote doubled; DBNull gives ''.
        /// </summary>
        public string GetInsertString(string name)
        {
            return Quote(GetString(name));
        }

        public string GetUnHtmlDecodeInsertString(string name)
        {
            return Quote(GetUnHtmlDecodeString(name));
        }

        public string GetInsertBoolean(string name)
        {
            return GetBoolean(name) ? "1" : "0";
        }

        public string GetInsertDateTime(string name)
        {
            // The format has no fraction part, so milliseconds are dropped from the literal.
            return "'" + GetDateTime(name).ToString("yyyy-MM-dd HH:mm:ss") + "'";
        }

        public string GetInsertNullableDateTime(string name)
        {
            DateTime? value = GetNullableDateTime(name);
            // NULL is left unquoted so that the column gets SQL NULL.
            return value == null ? "NULL" : "'" + value.Value.ToString("yyyy-MM-dd HH:mm:ss") + "'";
        }

        private static string Quote(string value)
        {
            // Null becomes empty text, so DBNull gives '' and not NULL; for example, O'Neil
            // becomes 'O''Neil'.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }
    }
}
