// Part of the stand-in for SQL Server: one catalog, a SQLite file, that runs translated statements.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// The outcome of one statement: its columns and rows when it returned any, else the rows it
    /// changed (-1 for none counted).
    /// </summary>
    public class Result
    {
        public List<string> Names = new List<string>();
        public List<string> Types = new List<string>();
        public List<object[]> Rows = new List<object[]>();
        public int RowsAffected = -1;
    }

    public class Catalog : IDisposable
    {
        private SqliteConnection m_Connection;

        public Catalog(string path)
        {
            m_Connection = new SqliteConnection("Data Source=" + path + ";Version=3;Default Timeout=60");
            m_Connection.Open();
        }

        /// <summary>
        /// Makes the catalog's file from its script when the file is missing.
        /// </summary>
        public static void Create(string path, string script)
        {
            if (File.Exists(path))
            {
                return;
            }
            using (Catalog catalog = new Catalog(path))
            {
                catalog.Execute("PRAGMA journal_mode=WAL", null);
                foreach (Result result in catalog.Execute(script, null))
                {
                }
            }
        }

        /// <summary>
        /// Runs each statement of the batch in turn. A failing statement throws; the results of
        /// the statements before it are in done.
        /// </summary>
        public List<Result> Execute(string sql, Dictionary<string, object> parameters, List<Result> done = null)
        {
            done = done ?? new List<Result>();
            foreach (Statement statement in Translator.Translate(sql))
            {
                Run(statement, parameters, done);
            }
            return done;
        }

        private void Run(Statement statement, Dictionary<string, object> parameters, List<Result> done)
        {
            if (statement.Condition != null)
            {
                Result test = Query(statement.Condition, parameters);
                if (Convert.ToInt64(test.Rows[0][0]) == 1)
                {
                    foreach (Statement inner in statement.Body)
                    {
                        Run(inner, parameters, done);
                    }
                }
                return;
            }
            done.Add(Query(statement.Sql, parameters));
        }

        private Result Query(string sql, Dictionary<string, object> parameters)
        {
            Result result = new Result();
            using (SqliteCommand command = m_Connection.CreateCommand())
            {
                command.CommandText = sql;
                if (parameters != null)
                {
                    foreach (KeyValuePair<string, object> parameter in parameters)
                    {
                        // Parameters are bound by a case-insensitive search for their names in the
                        // statement text, not from the sp_executesql declarations that SQL Server
                        // binds by.
                        if (sql.IndexOf(parameter.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            command.Parameters.Add(new SqliteParameter(parameter.Key, parameter.Value));
                        }
                    }
                }
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        result.RowsAffected = reader.RecordsAffected;
                        return result;
                    }
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        result.Names.Add(reader.GetName(i));
                        result.Types.Add(SqlType(reader.GetDataTypeName(i)));
                    }
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        result.Rows.Add(row);
                    }
                }
            }
            for (int i = 0; i < result.Types.Count; i++)
            {
                if (result.Types[i] == "")
                {
                    // A column with no declared type is typed from its values, so one with no rows
                    // or only nulls comes out nvarchar. SQL Server instead types it from the
                    // expression itself.
                    result.Types[i] = TypeOfValues(result.Rows, i);
                }
                foreach (object[] row in result.Rows)
                {
                    row[i] = ToSqlValue(row[i], result.Types[i]);
                }
            }
            result.RowsAffected = result.Rows.Count;
            return result;
        }

        /// <summary>
        /// The SQL Server type of a column from its declared type: int, smallint, tinyint, bit,
        /// datetime, money, float or nvarchar; "" for an expression, typed from its values.
        /// </summary>
        private static string SqlType(string declared)
        {
            string name = (declared ?? "").Trim().ToLowerInvariant();
            if (name.StartsWith(Translator.TypePrefix))
            {
                name = name.Substring(Translator.TypePrefix.Length);
            }
            int paren = name.IndexOf('(');
            name = (paren >= 0 ? name.Substring(0, paren) : name).Trim();
            switch (name)
            {
                case "":
                    return "";
                case "int":
                case "integer":
                    return "int";
                case "smallint":
                case "tinyint":
                case "bit":
                case "money":
                case "float":
                case "datetime":
                    return name;
            }
            return "nvarchar";
        }

        private static string TypeOfValues(List<object[]> rows, int column)
        {
            string type = "nvarchar";
            foreach (object[] row in rows)
            {
                object value = row[column];
                if (value is long)
                {
                    long number = (long)value;
                    if (number > int.MaxValue || number < int.MinValue)
                    {
                        return "bigint";
                    }
                    type = "int";
                }
                else if (value is double)
                {
                    return "float";
                }
                else if (value is string)
                {
                    return "nvarchar";
                }
            }
            return type;
        }

        private static object ToSqlValue(object value, string type)
        {
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            CultureInfo invariant = CultureInfo.InvariantCulture;
            string text = Convert.ToString(value, invariant);
            switch (type)
            {
                case "int":
                case "smallint":
                case "tinyint":
                case "bigint":
                    double number;
                    double.TryParse(text, NumberStyles.Float, invariant, out number);
                    return (long)number;
                case "bit":
                    bool flag;
                    if (bool.TryParse(text, out flag))
                    {
                        return flag;
                    }
                    double.TryParse(text, NumberStyles.Float, invariant, out number);
                    return number != 0;
                case "money":
                    decimal money;
                    decimal.TryParse(text, NumberStyles.Float, invariant, out money);
                    return money;
                case "float":
                    double.TryParse(text, NumberStyles.Float, invariant, out number);
                    return number;
                case "datetime":
                    DateTime date;
                    if (text.Trim() == "")
                    {
                        return new DateTime(1900, 1, 1);
                    }
                    if (DateTime.TryParse(text, invariant, DateTimeStyles.None, out date) || DateTime.TryParse(text, out date))
                    {
                        return date;
                    }
                    return DBNull.Value;
            }
            return text;
        }

        public void Dispose()
        {
            m_Connection.Dispose();
        }
    }
}
