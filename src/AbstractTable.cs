/*
 * Copies the rows of one table from a source connection to a target connection, with derived
 * classes supplying the count and select SQL and the per-row insert. A caller sets the three
 * connections and may read NumberToUpgrade to size its progress. It then calls Upgrade, which
 * streams the select result through a NullableDataReader and passes each row to InsertRecord along
 * with one shared target command. A failed row is logged to LogMessage instead of being thrown.
 * RecordInserted fires after each row, RecordFinished fires once at the end, and CancelUpgrade
 * stops the loop between rows. WriteLog separately appends exception details to a file.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.Common;

namespace UpgradeDatabase
{
    public abstract partial class AbstractTable
    {
        public abstract string NewTableName{ get; }
        
        private string m_OldDataBaseVersion;
        public string OldDataBaseVersion
        {
            get { return m_OldDataBaseVersion; }
            set {m_OldDataBaseVersion = value;}
        }

        public event EventHandler RecordInserted;
        public event EventHandler RecordFinished;

        /// <summary>
        /// Upgrade checks this only after a row and its RecordInserted event, so a handler that
        /// sets it stops the loop after the current row. Upgrade never resets it, so a later call
        /// on the same instance stops after its first row.
        /// </summary>
        private bool m_CancelUpgrade;
        public bool CancelUpgrade
        {
            get { return m_CancelUpgrade; }
            set { m_CancelUpgrade = value; }
        }

        /// <summary>
        /// Upgrade appends row errors here and never clears them, so messages from repeated calls
        /// pile up in this one instance.
        /// </summary>
        StringBuilder m_LogMessage = new StringBuilder();
        public StringBuilder LogMessage
        {
            get { return m_LogMessage; }
        } 

        protected virtual void OnRecordInserted(EventArgs e)
        {
            if (RecordInserted != null)
            {
                RecordInserted(this, e);               
            }
        }

        protected virtual void OnRecordFinished(EventArgs e)
        {
            if (RecordFinished != null)
            {
                RecordFinished(this, e);
            }
        } 
        #region Property
        
        protected abstract string CountCommandText { get; }

        protected abstract string SelectCommandText { get; }

        private string m_TargetProvider;
        public string TargetProvider
        {
            get { return m_TargetProvider; }
            set { m_TargetProvider = value; }
        }

        private string m_SourceProvider;
        public string SourceProvider
        {
            get { return m_SourceProvider; }
            set { m_SourceProvider = value; }
        }

        private DbConnection m_ConnSource;
        public DbConnection ConnSource
        {
            get {return m_ConnSource;}
            set {m_ConnSource = value;}
        }


        private DbConnection m_ConnTarget;
        public DbConnection ConnTarget
        {
            get {return m_ConnTarget;}
            set {m_ConnTarget = value;}
        }


        private DbConnection m_ConnSourceTemp;
        public DbConnection ConnSourceTemp
        {
            get { return m_ConnSourceTemp; }
            set { m_ConnSourceTemp = value; }
        }
        #endregion

        protected abstract void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource);

        //用来统计需要升级的记录数 
        public virtual int NumberToUpgrade
        {
            // Any failure while opening the connection or running the count yields 0 instead of an
            // exception, and the source connection is closed afterwards in every case.
            get
            {
                int nRecordCount;

                DbCommand cmdSource = m_ConnSource.CreateCommand();
                cmdSource.CommandText = CountCommandText;
                try
                {
                    m_ConnSource.Open();
                    nRecordCount = CLng(cmdSource.ExecuteScalar());
                }
                catch
                {
                    nRecordCount = 0;
                }
                finally
                {
                    m_ConnSource.Close();
                }
                return nRecordCount;
            }
        }

        /// <summary>
        /// TryParse leaves 0 when it fails, so "abc" or "3000000000" (beyond int range) both return
        /// 0.
        /// </summary>
        protected static int CLng(string input)
        {
            int retValue;
            int.TryParse(input, out retValue);

            return retValue;
        }

        /// <summary>
        /// DBNull and null give 0. Other values go through their text, so a long 42 becomes "42"
        /// and then 42, while a decimal such as 12.5 gives 0.
        /// </summary>
        protected static int CLng(object input)
        {
            if (!Convert.IsDBNull(input) && !Object.Equals(input, null))
            {
                return CLng(input.ToString());
            }

            return 0;
        }

        /// <summary>
        /// 执行具体的升级工作
        /// </summary>
        public virtual bool Upgrade()
        {
            int EffectError = 0; //升级过程中产生异常的数量
            // All three connections must be closed before the call, because each is opened here.
            // ConnSourceTemp stays open for the whole of the InsertRecord loop.
            m_ConnSource.Open();
            m_ConnTarget.Open();
            m_ConnSourceTemp.Open();

            DbCommand cmdSource = m_ConnSource.CreateCommand();
            // This single command is passed to every InsertRecord call, so whatever one row sets
            // on it, such as text or parameters, is still there for the next row.
            DbCommand cmdTarget = m_ConnTarget.CreateCommand();

            cmdSource.CommandText = SelectCommandText;

            using (NullableDataReader nullableReader = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (nullableReader.Read())
                {
                    try
                    {
                        // Catching each row separately lets a bad row be logged and skipped
                        // without stopping the rest of the table.
                        InsertRecord(cmdTarget, nullableReader);
                    }
                    catch (Exception e)
                    {
                        EffectError++;
                        this.m_LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n" +
                            "/-----------------------异常信息---------------------\r\n" +
                            "升级表记录发生异常，异常详细信息：\r\n" + e.Message + "\r\n" +
                            "-----------------------------------------------------/\r\n");
                       // The count covers all failed rows in the table, not just consecutive ones.
                       // The break on the 1000th failure skips RecordInserted for that row.
                       if (EffectError >= 1000)
                        {
                            this.m_LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /---------升级表" +
                                this.NewTableName + "过程产生过多的异常，退出此表升级-----------------------/\r\n");
                            break;
                        }
                    }
                    // This fires for failed rows too, so handlers can count processed rows against
                    // NumberToUpgrade.
                    this.OnRecordInserted(new EventArgs());
                    if (CancelUpgrade)
                    {
                        break;
                    }
                }
                // Reached after the last row, on cancel, or at the error limit.
                OnRecordFinished(new EventArgs());
            }
            m_ConnSourceTemp.Close();
            m_ConnTarget.Close();
            m_ConnSource.Close();
            // True is returned in each of these cases, so row errors show only in LogMessage.
            return true;
        }

        public static void WriteLog(Exception ex)
        {
            string strErrorMessage = ex.Message + "        " + ex.Source + "           " + ex.StackTrace;
            string strFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Error.Log");
            FileInfo fioLogFile = new FileInfo(strFilePath);
            if (!Directory.Exists(fioLogFile.DirectoryName))
            {
                Directory.CreateDirectory(fioLogFile.DirectoryName);
            }
            string strStart = "";
            // The column header is written only when the file is first created.
            if (!fioLogFile.Exists)
            {
                fioLogFile.Create().Close();
                strStart = "ErrorMessage        Source           StackTrace";
            }
            StreamWriter sw = new StreamWriter(strFilePath, true, Encoding.GetEncoding("utf-8"));

            try
            {
                sw.Write(strStart);
                sw.WriteLine(strErrorMessage);
                sw.WriteLine();
            }
            catch (Exception e)
            {
                // A write failure is rethrown as FileNotFoundException carrying the original
                // exception text, and the finally block still flushes and closes the writer.
                throw new FileNotFoundException(e.ToString());
            }
            finally
            {
                sw.Flush();
                sw.Close();
            }
        }
    }
}
