/*
 * Holds the settings for one database connection and builds a matching ADO.NET connection from
 * them, choosing SQL Server or OLE DB by provider name. TestConnection uses that connection to
 * check whether the settings can be opened.
 */
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace UpgradeDatabase {
    public class DbConnectionInfo {
        private string m_ConnectionString;
        private string m_DataSourceName;
        private string m_DataProviderName;

        public string ConnectionString {
            get { return m_ConnectionString; }
            set { m_ConnectionString = value; }
        }

        public string DataSourceName {
            get { return m_DataSourceName; }
            set { m_DataSourceName = value; }
        }

        public string DataProviderName {
            get { return m_DataProviderName; }
            set { m_DataProviderName = value; }
        }

        /// <summary>
        /// Each read creates a new, unopened connection, which the caller owns and must dispose.
        /// </summary>
        public DbConnection Connection {
            get {
                DbConnection conn;

                // Only the exact string System.Data.SqlClient selects SqlConnection; any other
                // name, including null, falls back to OleDbConnection.
                if (DataProviderName == "System.Data.SqlClient")
                    conn = new SqlConnection(ConnectionString);
                else
                    conn = new OleDbConnection(ConnectionString);

                return conn;
            }
        }

        public bool TestConnection() {
            // Only exceptions from Open become false, because the connection is built before the
            // try block. Disposal at the end of the using block closes a connection that did open.
            using (DbConnection conn = Connection) {
                try {
                    conn.Open();
                }
                catch {
                    return false;
                }
            }

            return true;
        }
    }
}
