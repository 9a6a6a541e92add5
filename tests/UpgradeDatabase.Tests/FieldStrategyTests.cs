/*
 * Tests the field strategies that turn one value of a source row into a SQL literal, SqlField for
 * SQL Server and AccessField for Jet, together with the NullableDataReader getters. Each test
 * builds a one-row reader with Row and asks for literals under different Relation forms: a column
 * copied by its own name, a column renamed, a constant, or a value computed by a delegate. The
 * DBNull cases check that strings become empty literals while nullable dates become null.
 */
using System;
using System.Data;
using UpgradeDatabase;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class FieldStrategyTests
    {
        /// <summary>
        /// Takes alternating column names and values. A DBNull column is typed string because
        /// DBNull gives no type of its own. The reader is already moved onto the single row, so its
        /// getters can be called at once.
        /// </summary>
        private static NullableDataReader Row(params object[] nameValues)
        {
            DataTable table = new DataTable();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                table.Columns.Add((string)nameValues[i], nameValues[i + 1] == DBNull.Value ? typeof(string) : nameValues[i + 1].GetType());
            }
            DataRow row = table.NewRow();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                row[(string)nameValues[i]] = nameValues[i + 1];
            }
            table.Rows.Add(row);
            NullableDataReader reader = new NullableDataReader(table.CreateDataReader());
            reader.Read();
            return reader;
        }

        [Fact]
        public void SqlFieldGivesTheLiteralOfEachRelationType()
        {
            NullableDataReader rdr = Row("Name", "it's", "Passed", true, "Hits", 7, "Old", "&lt;b&gt;", "Gone", DBNull.Value);
            SqlField sql = new SqlField();

            // The quote in it's is doubled, and the N prefix marks a Unicode literal.
            Assert.Equal("N'it''s'", sql.GetSqlFromFieldValue(rdr, new Relation("Name", FieldType.String)));
            Assert.Equal("1", sql.GetSqlFromFieldValue(rdr, new Relation("IsPassed", "Passed", FieldType.Boolean)));
            Assert.Equal("0", sql.GetSqlFromFieldValue(rdr, new Relation("IsLock", false)));
            Assert.Equal("5", sql.GetSqlFromFieldValue(rdr, new Relation("Priority", 5)));
            // The entities of the old column are decoded, so &lt;b&gt; becomes <b> inside the
            // literal.
            Assert.Equal("N'<b>'", sql.GetSqlFromFieldValue(rdr, new Relation("New", "Old", FieldType.UnHtmlDecodeString)));
            // The converter gets the Int32 value of Hits, 7, and its text, 14, is used as the
            // literal unquoted.
            Assert.Equal("14", sql.GetSqlFromFieldValue(rdr, new Relation("Hits", "Hits", FieldType.Int32, delegate (int hits) { return (hits * 2).ToString(); })));
            // The reader delegate's result is treated as a string, so x7 is quoted with N.
            Assert.Equal("N'x7'", sql.GetSqlFromFieldValue(rdr, new Relation("Text", FieldType.String, delegate (NullableDataReader r) { return "x" + r.GetInt32("Hits"); })));
            Assert.Equal("null", sql.GetSqlFromFieldValue(rdr, new Relation("EndTime", "Gone", FieldType.NullableDateTime)));
            Assert.Equal("null", sql.GetSqlFromFieldValue(rdr, new Relation("EndTime", (DateTime?)null)));
            // A DBNull string column gives an empty literal, not null.
            Assert.Equal("N''", sql.GetSqlFromFieldValue(rdr, new Relation("Gone", FieldType.String)));
        }

        [Fact]
        public void AccessFieldGivesJetLiterals()
        {
            DateTime when = new DateTime(2008, 5, 6, 7, 8, 9);
            NullableDataReader rdr = Row("Name", "it's", "Passed", true, "Time", when, "Gone", DBNull.Value);
            AccessField access = new AccessField();

            Assert.Equal("'it''s'", access.GetSqlFromFieldValue(rdr, new Relation("Name", FieldType.String)));
            Assert.Equal("True", access.GetSqlFromFieldValue(rdr, new Relation("Passed", FieldType.Boolean)));
            // Jet dates sit between # signs; the expected side also uses DateTime.ToString in the
            // current culture, so both sides format alike.
            Assert.Equal("#" + when + "#", access.GetSqlFromFieldValue(rdr, new Relation("Time", FieldType.DateTime)));
            Assert.Equal("null", access.GetSqlFromFieldValue(rdr, new Relation("Gone", FieldType.NullableDateTime)));
        }

        [Fact]
        public void ReaderGivesDefaultsAndLiteralsForDBNull()
        {
            NullableDataReader rdr = Row("Gone", DBNull.Value, "Name", "a'b", "Time", new DateTime(2008, 5, 6, 7, 8, 9));

            Assert.Null(rdr.GetString("Gone"));
            Assert.Null(rdr.GetNullableDateTime("Gone"));
            Assert.Equal("", rdr.GetUnHtmlDecodeString("Gone"));
            Assert.Equal(0, rdr.GetInt32("Gone"));
            Assert.False(rdr.GetBoolean("Gone"));
            Assert.Equal("''", rdr.GetInsertString("Gone"));
            // A DBNull string gives '' but a DBNull date gives upper-case NULL, unlike SqlField's
            // lower-case null.
            Assert.Equal("NULL", rdr.GetInsertNullableDateTime("Gone"));
            Assert.Equal("0", rdr.GetInsertBoolean("Gone"));
            Assert.Equal("'a''b'", rdr.GetInsertString("Name"));
            // The date is written year first with a 24-hour time, 2008-05-06 07:08:09, in quotes.
            Assert.Equal("'2008-05-06 07:08:09'", rdr.GetInsertDateTime("Time"));
        }
    }
}
