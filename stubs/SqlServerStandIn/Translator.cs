// Part of the stand-in for SQL Server: turns the T-SQL that the upgrade program sends into
// statements that SQLite runs.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// One statement of a batch, or an IF [NOT] EXISTS test with the statements it guards.
    /// </summary>
    public class Statement
    {
        public string Sql;
        public string Condition;
        public List<Statement> Body;
    }

    public static class Translator
    {
        /// <summary>
        /// Prefix of every column type in the SQLite files, so that the type SQL Server would give
        /// can be read back from the declared type while SQLite keeps the value as stored.
        /// </summary>
        public const string TypePrefix = "sql_";

        private static readonly HashSet<string> m_Types = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "int", "smallint", "tinyint", "bit", "datetime", "money", "float", "nvarchar", "ntext"
        };

        private static readonly HashSet<string> m_StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "IF", "BEGIN", "END", "SELECT"
        };

        private static readonly HashSet<string> m_NotColumnNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "TABLE", "ADD", "COLUMN", "CONSTRAINT", "KEY", "ALTER", "DROP", "CREATE"
        };

        public static List<Statement> Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bsys\.objects\b", "sqlite_master", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bobject_id\s*=\s*OBJECT_ID\s*\(\s*N?'(?:\[?dbo\]?\.)?\[?([^'\]]+)\]?'\s*\)", "name = '$1'", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\btype\s+in\s*\(\s*N?'U'\s*\)", "type = 'table'", RegexOptions.IgnoreCase);
            List<string> tokens = Tokenize(sql);
            int position = 0;
            List<Statement> statements = new List<Statement>();
            while (position < tokens.Count)
            {
                Statement statement = ReadStatement(tokens, ref position);
                if (statement != null)
                {
                    statements.Add(statement);
                }
            }
            return statements;
        }

        private static Statement ReadStatement(List<string> tokens, ref int position)
        {
            string first = tokens[position];
            if (Is(first, "IF"))
            {
                position++;
                List<string> condition = ReadTokens(tokens, ref position, true);
                Statement test = new Statement { Condition = "SELECT CASE WHEN " + Rewrite(condition) + " THEN 1 ELSE 0 END", Body = new List<Statement>() };
                if (position < tokens.Count && Is(tokens[position], "BEGIN"))
                {
                    position++;
                    while (position < tokens.Count && !Is(tokens[position], "END"))
                    {
                        Statement inner = ReadStatement(tokens, ref position);
                        if (inner != null)
                        {
                            test.Body.Add(inner);
                        }
                    }
                    position++;
                }
                else if (position < tokens.Count)
                {
                    test.Body.Add(ReadStatement(tokens, ref position));
                }
                return test;
            }
            if (first == ";")
            {
                position++;
                return null;
            }
            List<string> statementTokens = ReadTokens(tokens, ref position, false);
            return statementTokens.Count == 0 ? null : new Statement { Sql = Rewrite(statementTokens) };
        }

        /// <summary>
        /// Reads up to the end of one statement: a ';' or a word that starts another statement,
        /// outside parentheses. A condition also ends where its guarded statement starts.
        /// </summary>
        private static List<string> ReadTokens(List<string> tokens, ref int position, bool condition)
        {
            List<string> result = new List<string>();
            int depth = 0;
            int caseDepth = 0;
            while (position < tokens.Count)
            {
                string token = tokens[position];
                if (depth == 0 && token == ";")
                {
                    break;
                }
                if (depth == 0 && result.Count > 0 && m_StatementStarts.Contains(token) && caseDepth == 0 && !ContinuesStatement(result, token, condition))
                {
                    break;
                }
                if (token == "(") depth++;
                if (token == ")") depth--;
                if (Is(token, "CASE")) caseDepth++;
                if (Is(token, "END") && caseDepth > 0) caseDepth--;
                result.Add(token);
                position++;
            }
            return result;
        }

        /// <summary>
        /// A SELECT that feeds an INSERT, or follows UNION, belongs to the statement before it;
        /// so does the DROP of ALTER TABLE ... DROP COLUMN.
        /// </summary>
        private static bool ContinuesStatement(List<string> statement, string token, bool condition)
        {
            if (Is(token, "DROP") && Is(statement[0], "ALTER"))
            {
                return true;
            }
            if (!Is(token, "SELECT") || condition)
            {
                return false;
            }
            string last = statement[statement.Count - 1];
            if (Is(last, "UNION") || Is(last, "ALL"))
            {
                return true;
            }
            return Is(statement[0], "INSERT") && !statement.Exists(t => Is(t, "VALUES") || Is(t, "SELECT"));
        }

        private static string Rewrite(List<string> source)
        {
            List<string> tokens = new List<string>(source);
            bool ddl = tokens.Count > 1 && (Is(tokens[0], "CREATE") || Is(tokens[0], "ALTER"));
            for (int i = 0; i < tokens.Count; i++)
            {
                string token = tokens[i];
                if ((Is(token, "[dbo]") || Is(token, "dbo")) && i + 1 < tokens.Count && tokens[i + 1] == ".")
                {
                    tokens.RemoveRange(i, 2);
                    i--;
                }
                else if (token.StartsWith("N'") || token.StartsWith("n'"))
                {
                    tokens[i] = token.Substring(1);
                }
                else if (Is(token, "DataLength"))
                {
                    // SQL Server's DATALENGTH counts bytes, two per character for nvarchar, while
                    // SQLite's length counts characters of text, so a three-character nvarchar
                    // value gives 6 on SQL Server and 3 in this stub.
                    tokens[i] = "length";
                }
                else if (i == 0 && Is(token, "INSERT") && tokens.Count > 1 && !Is(tokens[1], "INTO"))
                {
                    tokens.Insert(1, "INTO");
                }
                else if (Is(token, "SELECT") && i + 2 < tokens.Count && Is(tokens[i + 1], "TOP"))
                {
                    MoveTopToLimit(tokens, i);
                }
                else if (ddl && (Is(token, "CLUSTERED") || Is(token, "NONCLUSTERED")))
                {
                    tokens.RemoveAt(i);
                    i--;
                }
                else if (ddl && m_Types.Contains(Unbracket(token)) && i > 0 && IsName(tokens[i - 1]))
                {
                    tokens[i] = TypePrefix + Unbracket(token).ToLowerInvariant();
                }
                else if (ddl && Is(token, "IDENTITY"))
                {
                    // Any (seed, increment) after IDENTITY is dropped, so the column counts from 1
                    // by 1 as SQLite's AUTOINCREMENT does, where SQL Server would start at the
                    // seed and step by the increment.
                    int end = i + 1;
                    if (end < tokens.Count && tokens[end] == "(")
                    {
                        end = tokens.IndexOf(")", end) + 1;
                    }
                    tokens.RemoveRange(i, end - i);
                    // Unlike SQL Server, where an IDENTITY column need not be a key, the type
                    // before IDENTITY always becomes the table's INTEGER PRIMARY KEY here, and any
                    // NOT, NULL, PRIMARY or KEY words after it are removed.
                    tokens[i - 1] = "INTEGER PRIMARY KEY AUTOINCREMENT";
                    while (i < tokens.Count && (Is(tokens[i], "NOT") || Is(tokens[i], "NULL") || Is(tokens[i], "PRIMARY") || Is(tokens[i], "KEY")))
                    {
                        tokens.RemoveAt(i);
                    }
                    i--;
                }
            }
            StringBuilder text = new StringBuilder();
            foreach (string token in tokens)
            {
                text.Append(token).Append(' ');
            }
            return text.ToString().Trim();
        }

        /// <summary>
        /// SELECT TOP n ... becomes SELECT ... LIMIT n, the LIMIT closing that SELECT.
        /// </summary>
        private static void MoveTopToLimit(List<string> tokens, int select)
        {
            int count = 2;
            string limit = tokens[select + 2];
            if (limit == "(")
            {
                limit = tokens[select + 3];
                count = 4;
            }
            tokens.RemoveRange(select + 1, count);
            int depth = 0;
            int end = select + 1;
            for (; end < tokens.Count; end++)
            {
                if (tokens[end] == "(") depth++;
                if (tokens[end] == ")")
                {
                    if (depth == 0) break;
                    depth--;
                }
            }
            tokens.Insert(end, "LIMIT " + limit);
        }

        private static bool IsName(string token)
        {
            return (token.StartsWith("[") || char.IsLetter(token[0]) || token[0] == '_') && !m_NotColumnNames.Contains(token);
        }

        private static string Unbracket(string token)
        {
            return token.StartsWith("[") ? token.Substring(1, token.Length - 2) : token;
        }

        private static bool Is(string token, string word)
        {
            return string.Equals(token, word, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Words, numbers, 'strings' (N'strings'), [names], symbols; spaces and comments go.
        /// </summary>
        private static List<string> Tokenize(string sql)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int close = sql.IndexOf("*/", i + 2);
                    i = close < 0 ? sql.Length : close + 2;
                    continue;
                }
                if ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\'')
                {
                    i++;
                    c = '\'';
                }
                if (c == '\'')
                {
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == '\'')
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == '\'')
                            {
                                i += 2;
                                continue;
                            }
                            break;
                        }
                        i++;
                    }
                    i++;
                }
                else if (c == '[')
                {
                    i = sql.IndexOf(']', i) + 1;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$' || (sql[i] == '.' && char.IsDigit(sql[start]))))
                    {
                        i++;
                    }
                }
                else if ((c == '<' || c == '>' || c == '!') && i + 1 < sql.Length && (sql[i + 1] == '=' || sql[i + 1] == '>'))
                {
                    i += 2;
                }
                else
                {
                    i++;
                }
                tokens.Add(sql.Substring(start, Math.Min(i, sql.Length) - start));
            }
            return tokens;
        }
    }
}
