/*
 * Copies administrators whose Purview is 1 from PE_Admin into PE_Admin_Roles, writing each ID as
 * AdminID and the Purview, passed through ConvertPurviewField, as RoleID. Clearing first empties
 * PE_AdminProfile and then, through the base class, PE_Admin_Roles.
 */
using System;
using System.Data.Common;
namespace UpgradeDatabase
{
	public class AdminRolesTable : SimpleTable
	{
		protected override string OldTableName
		{
			get
			{
				return "PE_Admin";
			}
		}
		protected override string OldPrimaryKey
		{
			get
			{
				return "ID";
			}
		}
		protected override string CountCommandText
		{
			get
			{
				return "SELECT COUNT(*) FROM PE_Admin WHERE Purview=1";
			}
		}
		protected override string SelectCommandText
		{
			get
			{
				return "SELECT * FROM PE_Admin WHERE Purview=1 ORDER BY ID ASC";
			}
		}
		protected override void ClearTable()
		{
			base.ConnTarget.Open();
			DbCommand dbCommand = base.ConnTarget.CreateCommand();
			// PE_AdminProfile is emptied here because the base clear only deletes from
			// NewTableName.
			dbCommand.CommandText = "delete from PE_AdminProfile";
			dbCommand.ExecuteNonQuery();
			base.ConnTarget.Close();
			base.ClearTable();
			base.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + "/***升级超级管理员角色与管理员关系\r\n");
		}
		protected override void InitRelation()
		{
			base.Relation.Add(new Relation("AdminID", "ID", FieldType.Int32));
			base.Relation.Add(new Relation("RoleID", "Purview", FieldType.Int32, new ConvertIntField(this.ConvertPurviewField)));
		}
		public override string NewTableName
		{
			get
			{
				return "PE_Admin_Roles";
			}
		}
		/// <summary>
		/// Maps 1 to "0" and any other value to its own text, e.g. 5 gives "5"; since only
		/// Purview=1 rows are selected, RoleID comes out as 0.
		/// </summary>
		public string ConvertPurviewField(int fieldValue)
		{
			if (fieldValue == 1)
			{
				return "0";
			}
			return fieldValue.ToString();
		}
	}
}
