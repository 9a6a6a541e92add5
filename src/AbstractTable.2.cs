using System;
using System.Data;
using System.Data.Common;
using System.Text;
namespace UpgradeDatabase
{
	/// <summary>
	/// Base for one table's migration. It counts the source rows, reads them in order, and hands
	/// each row to InsertRecord along with a command on the target connection.
	/// </summary>
	public abstract class AbstractTable
	{
		private StringBuilder m_LogMessage = new StringBuilder();
		protected abstract string CountCommandText
		{
			get;
		}
		protected abstract string SelectCommandText
		{
			get;
		}
		public abstract string NewTableName
		{
			get;
		}
		private bool m_CancelUpgrade;
		private string m_TargetProvider;
		private string m_SourceProvider;
		private DbConnection m_ConnSource;
		private DbConnection m_ConnTarget;
		private DbConnection m_ConnSourceTemp;
		private string m_OldDataBaseVersion;
		public string OldDataBaseVersion
		{
			get
			{
				return this.m_OldDataBaseVersion;
			}
			set
			{
				this.m_OldDataBaseVersion = value;
			}
		}
		public bool CancelUpgrade
		{
			get
			{
				return this.m_CancelUpgrade;
			}
			set
			{
				this.m_CancelUpgrade = value;
			}
		}
		public StringBuilder LogMessage
		{
			get
			{
				return this.m_LogMessage;
			}
		}
		public string TargetProvider
		{
			get
			{
				return this.m_TargetProvider;
			}
			set
			{
				this.m_TargetProvider = value;
			}
		}
		public string SourceProvider
		{
			get
			{
				return this.m_SourceProvider;
			}
			set
			{
				this.m_SourceProvider = value;
			}
		}
		public DbConnection ConnSource
		{
			get
			{
				return this.m_ConnSource;
			}
			set
			{
				this.m_ConnSource = value;
			}
		}
		public DbConnection ConnTarget
		{
			get
			{
				return this.m_ConnTarget;
			}
			set
			{
				this.m_ConnTarget = value;
			}
		}
		public DbConnection ConnSourceTemp
		{
			get
			{
				return this.m_ConnSourceTemp;
			}
			set
			{
				this.m_ConnSourceTemp = value;
			}
		}
		/// <summary>
		/// Row count that drives progress. Any failure to open or run the count query gives 0
		/// instead of an exception, and the source connection is closed again either way.
		/// </summary>
		public virtual int NumberToUpgrade
		{
			get
			{
				int result;
				DbCommand dbCommand = this.m_ConnSource.CreateCommand();
				dbCommand.CommandText = this.CountCommandText;
				try
				{
					this.m_ConnSource.Open();
					result = AbstractTable.CLng(dbCommand.ExecuteScalar());
				}
				catch
				{
					result = 0;
				}
				finally
				{
					this.m_ConnSource.Close();
				}
				return result;
			}
		}
		public event EventHandler RecordInserted;
		public event EventHandler RecordFinished;
		protected virtual void OnRecordInserted(EventArgs e)
		{
			if (this.RecordInserted != null)
			{
				this.RecordInserted(this, e);
			}
		}
		protected virtual void OnRecordFinished(EventArgs e)
		{
			if (this.RecordFinished != null)
			{
				this.RecordFinished(this, e);
			}
		}
		/// <summary>
		/// ConnSourceTemp is opened as well, so subclasses have a second source connection while
		/// the reader holds ConnSource.
		/// </summary>
		public virtual bool Upgrade()
		{
			int num = 0;
			this.m_ConnSource.Open();
			this.m_ConnTarget.Open();
			this.m_ConnSourceTemp.Open();
			DbCommand cmdSource = this.m_ConnSource.CreateCommand();
			DbCommand cmdTarget = this.m_ConnTarget.CreateCommand();
			cmdSource.CommandText = this.SelectCommandText;
			using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
			{
				while (rdrSource.Read())
				{
					// A failing row is logged and skipped, and the loop moves on to the next row.
					try
					{
						this.InsertRecord(cmdTarget, rdrSource);
					}
					catch (Exception ex)
					{
						num++;
						this.LogMessage.Append(string.Concat(new string[]
						{
							DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
							"\r\n",
							"/-----------------------异常信息---------------------\r\n",
							"升级表记录发生异常，异常详细信息：\r\n",
							ex.Message,
							"\r\n-----------------------------------------------------/\r\n"
						}));
						// After 1000 failed rows the rest of this table is abandoned. Upgrade
						// still returns true.
						if (num >= 1000)
						{
							this.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + "/---------升级表" + this.NewTableName + "过程产生过多的异常，退出此表升级-----------------------/\r\n");
							break;
						}
					}
					// Raised for every row read, whether it failed or not, so progress advances
					// once per source row.
					this.OnRecordInserted(new EventArgs());
					// Cancellation is only seen between rows.
					if (this.CancelUpgrade)
					{
						break;
					}
				}
				// Raised once per table, also after cancellation or the error limit.
				this.OnRecordFinished(new EventArgs());
			}
			this.m_ConnSourceTemp.Close();
			this.m_ConnTarget.Close();
			this.m_ConnSource.Close();
			return true;
		}
		protected abstract void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource);
		/// <summary>
		/// Empty, non-numeric or out-of-range text gives 0, because a failed TryParse leaves the
		/// result at 0.
		/// </summary>
		protected static int CLng(string input)
		{
			int result;
			int.TryParse(input, out result);
			return result;
		}
		/// <summary>
		/// DBNull and null give 0. Other values go through their string form, so 12.5 also gives 0.
		/// </summary>
		protected static int CLng(object input)
		{
			if (Convert.IsDBNull(input) || object.Equals(input, null))
			{
				return 0;
			}
			return AbstractTable.CLng(input.ToString());
		}
		/// <summary>
		/// Doubles single quotes so the value can sit inside a '...' literal. Null and empty come
		/// back unchanged.
		/// </summary>
		protected static string EscapeSql(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return input;
			}
			return input.Replace("'", "''");
		}
		/// <summary>
		/// Appends to Error.Log beside the executable. The column header is written only when the
		/// file is new.
		/// </summary>
		public static void WriteLog(Exception ex)
		{
			string s = ex.Message + "        " + ex.Source + "           " + ex.StackTrace;
			string text = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Error.Log");
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(text);
			if (!System.IO.Directory.Exists(fileInfo.DirectoryName))
				System.IO.Directory.CreateDirectory(fileInfo.DirectoryName);
			string text2 = "";
			if (!fileInfo.Exists)
			{
				fileInfo.Create().Close();
				text2 = "ErrorMessage        Source           StackTrace";
			}
			System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(text, true, System.Text.Encoding.GetEncoding("utf-8"));
			try
			{
				streamWriter.Write(text2);
				streamWriter.WriteLine(s);
				streamWriter.WriteLine();
			}
			catch (Exception ex2)
			{
				throw new System.IO.FileNotFoundException(ex2.ToString());
			}
			finally
			{
				streamWriter.Flush();
				streamWriter.Close();
			}
		}
	}
}
