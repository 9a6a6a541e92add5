/*
 * Copies contact records into the target PE_Contacter table as a table step built on
 * AbstractTable. Upgrade first empties the target table on ConnTarget and then returns whatever
 * base.Upgrade returns. InsertRecord receives a reader on one source contact row. It looks up the
 * owning user's name on ConnSourceTemp and writes the row with a single INSERT statement built as
 * text.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;

namespace UpgradeDatabase
{
	public class ContacterTable:AbstractTable
	{
		public override string NewTableName
		{
			get
			{
				return "PE_Contacter";
			}
		}
		protected override string CountCommandText
		{
			get
			{
				return "select count(*) from PE_Contacter";
			}
		}
		/// <summary>
		/// Rows are read in ascending ContacterID order, so contacts reach InsertRecord in a fixed
		/// order.
		/// </summary>
		protected override string SelectCommandText
		{
			get
			{
				return "select * from PE_Contacter order by ContacterID asc";
			}
		}
		public override bool Upgrade()
		{
			LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @" /***升级联系人信息....
");

			// The target connection is opened only for the delete and closed again before
			// base.Upgrade runs.
			ConnTarget.Open();
			DbCommand cmdTarget = ConnTarget.CreateCommand();

			//升级前清除新库里的数据
			cmdTarget.CommandText = "delete from PE_Contacter";
			cmdTarget.ExecuteNonQuery();

			ConnTarget.Close();

			// The delete has already run at this point, so every row inserted afterwards lands in
			// an emptied table.
			return base.Upgrade();
		}

		protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
		{
			// The ID is read once because both the user lookup and the VALUES list use it.
			int ContacterID = rdrSource.GetInt32("ContacterID");

			//从老库中获取所属会员的用户名
			DbCommand cmdSource = ConnSourceTemp.CreateCommand();
			// TOP 1 means that if several users share this ContacterID, only one name is used.
			cmdSource.CommandText = "Select top 1 UserName from PE_User where ContacterID = " + ContacterID;
			object oResult = cmdSource.ExecuteScalar();
			// ExecuteScalar returns null when no user matches, and that gives "". A DBNull name
			// also ends up as "", because DBNull.ToString returns an empty string.
			string UserName = (oResult == null) ? "" : oResult.ToString();

			StringBuilder sbSql = new StringBuilder();

			sbSql.Append("INSERT INTO [PE_Contacter]");

			// The column list is matched to the VALUES list by position, so a column added or
			// moved here must be added or moved at the same place below.
			sbSql.Append("([ContacterID]");
			sbSql.Append(",[UserName]");
			sbSql.Append(",[ClientID]");
			sbSql.Append(",[ParentID]");
			sbSql.Append(",[UserType]");
			sbSql.Append(",[TrueName]");
			sbSql.Append(",[Sex]");
			sbSql.Append(",[Title]");
			sbSql.Append(",[Company]");
			sbSql.Append(",[Department]");
			sbSql.Append(",[Position]");
			sbSql.Append(",[Operation]");
			sbSql.Append(",[CompanyAddress]");
			sbSql.Append(",[Email]");
			sbSql.Append(",[Homepage]");
			sbSql.Append(",[QQ]");
			sbSql.Append(",[ICQ]");
			sbSql.Append(",[MSN]");
			sbSql.Append(",[Yahoo]");
			sbSql.Append(",[UC]");
			sbSql.Append(",[Aim]");
			sbSql.Append(",[OfficePhone]");
			sbSql.Append(",[PHS]");
			sbSql.Append(",[Fax]");
			sbSql.Append(",[NativePlace]");
			sbSql.Append(",[Nation]");
			sbSql.Append(",[Birthday]");
			sbSql.Append(",[IDCard]");
			sbSql.Append(",[Marriage]");
			sbSql.Append(",[Family]");
			sbSql.Append(",[Income]");
			sbSql.Append(",[Education]");
			sbSql.Append(",[GraduateFrom]");
			sbSql.Append(",[InterestsOfLife]");
			sbSql.Append(",[InterestsOfCulture]");
			sbSql.Append(",[InterestsOfAmusement]");
			sbSql.Append(",[InterestsOfSport]");
			sbSql.Append(",[InterestsOfOther]");
			sbSql.Append(",[CreateTime]");
			sbSql.Append(",[UpdateTime]");
			sbSql.Append(",[Owner])");

			sbSql.Append("VALUES");
			// ContacterID is taken from the source rather than generated, so the target keeps the
			// old IDs.
			sbSql.Append("(" + ContacterID);
			// Single quotes are doubled so the name stays one SQL literal, for example O'Neil
			// becomes 'O''Neil'.
			sbSql.Append(",'" + UserName.Replace("'", "''") + "'");
			// Numeric getters are concatenated bare. Whatever text the GetInsert… helpers return
			// is placed as-is, so those helpers must supply their own quotes or NULL.
			sbSql.Append("," + rdrSource.GetInt32("ClientID"));
			sbSql.Append("," + rdrSource.GetInt32("ParentID"));
			sbSql.Append("," + rdrSource.GetByte("UserType"));
			sbSql.Append("," + rdrSource.GetInsertString("TrueName"));
			sbSql.Append("," + rdrSource.GetInt16("Sex"));
			sbSql.Append("," + rdrSource.GetInsertString("Title"));
			sbSql.Append("," + rdrSource.GetInsertString("Company"));
			sbSql.Append("," + rdrSource.GetInsertString("Department"));
			sbSql.Append("," + rdrSource.GetInsertString("Position"));
			sbSql.Append("," + rdrSource.GetInsertString("Operation"));
			sbSql.Append("," + rdrSource.GetInsertString("CompanyAddress"));
			sbSql.Append("," + rdrSource.GetInsertString("Email"));
			sbSql.Append("," + rdrSource.GetInsertString("Homepage"));
			sbSql.Append("," + rdrSource.GetInsertString("QQ"));
			sbSql.Append("," + rdrSource.GetInsertString("ICQ"));
			sbSql.Append("," + rdrSource.GetInsertString("MSN"));
			sbSql.Append("," + rdrSource.GetInsertString("Yahoo"));
			sbSql.Append("," + rdrSource.GetInsertString("UC"));
			sbSql.Append("," + rdrSource.GetInsertString("Aim"));
			sbSql.Append("," + rdrSource.GetInsertString("OfficePhone"));
			sbSql.Append("," + rdrSource.GetInsertString("PHS"));
			sbSql.Append("," + rdrSource.GetInsertString("Fax"));
			sbSql.Append("," + rdrSource.GetInsertString("NativePlace"));
			sbSql.Append("," + rdrSource.GetInsertString("Nation"));
			sbSql.Append("," + rdrSource.GetInsertDateTime("Birthday"));
			sbSql.Append("," + rdrSource.GetInsertString("IDCard"));
			sbSql.Append("," + rdrSource.GetByte("Marriage"));
			// Family is the only column read through GetUnHtmlDecodeInsertString; every other text
			// column uses GetInsertString.
			sbSql.Append("," + rdrSource.GetUnHtmlDecodeInsertString("Family"));
			sbSql.Append("," + rdrSource.GetInt32("Income"));
			sbSql.Append("," + rdrSource.GetInt32("Education"));
			sbSql.Append("," + rdrSource.GetInsertString("GraduateFrom"));
			sbSql.Append("," + rdrSource.GetInsertString("InterestsOfLife"));
			sbSql.Append("," + rdrSource.GetInsertString("InterestsOfCulture"));
			sbSql.Append("," + rdrSource.GetInsertString("InterestsOfAmusement"));
			sbSql.Append("," + rdrSource.GetInsertString("InterestsOfSport"));
			sbSql.Append("," + rdrSource.GetInsertString("InterestsOfOther"));
			// CreateTime and UpdateTime use the nullable date helper, while Birthday uses
			// GetInsertDateTime.
			sbSql.Append("," + rdrSource.GetInsertNullableDateTime("CreateTime"));
			sbSql.Append("," + rdrSource.GetInsertNullableDateTime("UpdateTime"));
			sbSql.Append("," + rdrSource.GetInsertString("Owner"));
			sbSql.Append(")");

			cmdTarget.CommandText = sbSql.ToString();
			cmdTarget.ExecuteNonQuery();
		}
	}
}
