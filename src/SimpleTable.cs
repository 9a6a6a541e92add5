/*
 * Base for one-table copies, where a subclass names the source table and its key and lists field
 * relations. Upgrade clears the target table unless IsClearTable is false, picks a field strategy
 * from the target provider, fills the relation list, builds an INSERT template and then hands over
 * to the base Upgrade. InsertRecord turns that template into a literal INSERT for the reader's
 * current row by swapping each placeholder for the strategy's SQL text of that field.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
namespace UpgradeDatabase
{
	public abstract class SimpleTable : AbstractTable
	{
		private IFieldStrategy m_FieldStrategy;
		public IFieldStrategy FieldStrategy
		{
			get
			{
				return this.m_FieldStrategy;
			}
			set
			{
				this.m_FieldStrategy = value;
			}
		}
		protected abstract string OldTableName
		{
			get;
		}
		private IList<Relation> m_Relation = new List<Relation>();
		private string m_InsertCommandText;
		protected abstract string OldPrimaryKey
		{
			get;
		}
		protected virtual IList<Relation> Relation
		{
			get
			{
				return this.m_Relation;
			}
			set
			{
				this.m_Relation = value;
			}
		}
		protected virtual bool IsClearTable
		{
			get
			{
				return true;
			}
		}
		protected override string CountCommandText
		{
			get
			{
				return "select count(*) from " + this.OldTableName;
			}
		}
		protected override string SelectCommandText
		{
			get
			{
				return "select * from " + this.OldTableName + " order by " + this.OldPrimaryKey + " asc";
			}
		}
		private string InsertCommandText
		{
			get
			{
				return this.m_InsertCommandText;
			}
			set
			{
				this.m_InsertCommandText = value;
			}
		}
		protected abstract void InitRelation();
		private void InitInsertCommandText()
		{
			// For relations AdminID and RoleID into PE_Admin_Roles this builds INSERT INTO
			// PE_Admin_Roles ([AdminID],[RoleID]) VALUES (@AdminID ,@RoleID ).
			string sql = "INSERT INTO " + this.NewTableName + " (";
			foreach (Relation relation in this.Relation)
			{
				sql = sql + "[" + relation.NewField + "],";
			}
			sql = SimpleTable.RemoveCommaFromSql(sql);
			sql += ") VALUES (";
			foreach (Relation relation in this.Relation)
			{
				// Each placeholder is followed by a space, which stays after the last comma is
				// cut, so InsertRecord can match "@Name " without hitting a longer name with the
				// same prefix.
				sql = sql + "@" + relation.NewField + " ,";
			}
			sql = SimpleTable.RemoveCommaFromSql(sql);
			sql += ")";
			this.m_InsertCommandText = sql;
		}
		public override bool Upgrade()
		{
			if (this.IsClearTable)
			{
				this.ClearTable();
			}
			this.InitFieldStrategy();
			// InitInsertCommandText reads Relation, so InitRelation must run before it.
			this.InitRelation();
			this.InitInsertCommandText();
			return base.Upgrade();
		}
		protected virtual void ClearTable()
		{
			base.ConnTarget.Open();
			DbCommand dbCommand = base.ConnTarget.CreateCommand();
			dbCommand.CommandText = "delete from " + this.NewTableName;
			dbCommand.ExecuteNonQuery();
			base.ConnTarget.Close();
		}
		private void InitFieldStrategy()
		{
			// Only the SqlClient provider name gets SqlField; any other provider gets AccessField.
			if (base.TargetProvider == "System.Data.SqlClient")
			{
				this.m_FieldStrategy = new SqlField();
			}
			else
			{
				this.m_FieldStrategy = new AccessField();
			}
		}
		protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
		{
			string sql = this.InsertCommandText;
			foreach (Relation relation in this.Relation)
			{
				sql = sql.Replace("@" + relation.NewField + " ", this.FieldStrategy.GetSqlFromFieldValue(rdrSource, relation));
			}
			cmdTarget.CommandText = sql;
			cmdTarget.ExecuteNonQuery();
		}
		private static string RemoveCommaFromSql(string sql)
		{
			if (string.IsNullOrEmpty(sql))
			{
				return string.Empty;
			}
			int length = sql.Length;
			char c = sql[length - 1];
			// Cuts one trailing comma, and only when the string is longer than one character.
			if (length > 1 && c == ',')
			{
				return sql.Substring(0, length - 1);
			}
			return sql;
		}
	}
}
