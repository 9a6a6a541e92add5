/*
 * Supplies SimpleTable with what the company-information upgrade needs: the old table PE_Company
 * keyed by CompanyID, the new table of the same name, and one column relation per copied field
 * with its value type. Upgrade adds a timestamped start line to the log and then returns the
 * result of the base upgrade.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace UpgradeDatabase
{
	public class CompanyTable : SimpleTable
    {
        #region override

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级企业信息....\r\n");
            return base.Upgrade();
        }

        /// <summary>
        /// 旧表名
        /// </summary>
        protected override string OldTableName { get { return "PE_Company"; } }

        /// <summary>
        /// 旧表主键名
        /// </summary>
        protected override string OldPrimaryKey { get { return "CompanyID"; } }

        /// <summary>
        /// 新表名
        /// </summary>
        public override string NewTableName { get { return "PE_Company"; } }

        /// <summary>
        /// 初始化新旧数据表字段对应关系
        /// </summary>
        protected override void InitRelation()
        {
            // Most entries pass one column name and a value type. CompanyIntro alone uses
            // UnHtmlDecodeString instead of plain String.
            Relation.Add(new Relation("CompanyID", FieldType.Int32));
            Relation.Add(new Relation("ClientID", FieldType.Int32));
            Relation.Add(new Relation("CompanyName", FieldType.String));
            Relation.Add(new Relation("Country", FieldType.String));
            Relation.Add(new Relation("Province", FieldType.String));
            Relation.Add(new Relation("City", FieldType.String));
            Relation.Add(new Relation("Address", FieldType.String));
            Relation.Add(new Relation("ZipCode", FieldType.String));
            Relation.Add(new Relation("Phone", FieldType.String));
            Relation.Add(new Relation("Fax", FieldType.String));
            Relation.Add(new Relation("Homepage", FieldType.String));
            Relation.Add(new Relation("BankOfDeposit", FieldType.String));
            Relation.Add(new Relation("BankAccount", FieldType.String));
            Relation.Add(new Relation("TaxNum", FieldType.String));
            Relation.Add(new Relation("StatusInField", FieldType.Int32));
            Relation.Add(new Relation("CompanySize", FieldType.Int32));
            Relation.Add(new Relation("BusinessScope", FieldType.String));
            Relation.Add(new Relation("AnnualSales", FieldType.String));
            Relation.Add(new Relation("ManagementForms", FieldType.Int32));
            Relation.Add(new Relation("RegisteredCapital", FieldType.String));
            Relation.Add(new Relation("CompanyIntro", FieldType.UnHtmlDecodeString));
            // Unlike the entries above, this one passes two column names, CompanyPic and
            // CompamyPic, along with its type.
            Relation.Add(new Relation("CompanyPic", "CompamyPic", FieldType.String));
        }

        #endregion
	}
}
