/*
 * Migrates invoice records from PE_InvoiceItem in the old database into the same-named table in
 * the new one. As a SimpleTable subclass it only supplies the table names, the old primary key and
 * a column map, and leaves the row copying to the base class. Upgrade writes a timestamped start
 * line to LogMessage and then hands over to base.Upgrade.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 网站升级程序：发票记录数据转换。
    /// <para>旧表：PE_InvoiceItem</para>
    /// <para>新表：PE_InvoiceItem</para>
    /// 
    /// </summary>
    public class InvoiceItemTable : SimpleTable
    {

        /// <summary>
        /// 升级一个数据库的数据到另一个数据库。
        /// </summary>
        public override bool Upgrade()
        {
            // The log line is appended before base.Upgrade runs, so it records the start of this
            // step whatever the copy then returns.
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级发票记录....\r\n");
            return base.Upgrade();
        }

        /// <summary>
        /// 设置旧数据库中表名
        /// </summary>
        protected override string OldTableName
        {
            get { return "PE_InvoiceItem"; }
        }

        /// <summary>
        /// 设置旧数据库表中主键名
        /// </summary>
        protected override string OldPrimaryKey
        {
            // The old table is keyed on InvoiceID, but no new column listed in InitRelation is
            // mapped from InvoiceID.
            get { return "InvoiceID"; }
        }


        /// <summary>
        /// 设置升级的新表的信息
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_InvoiceItem"; }
        }



        /// <summary>
        /// 初始化字段关系
        /// </summary>
        protected override void InitRelation()
        {
            Relation.Add(new Relation("ClientID", FieldType.Int32));//直接赋值
            Relation.Add(new Relation("UserName", FieldType.String));//直接赋值
            // The two-name form pairs a new column with a differently named old one, so the new
            // OrderID is filled from the old OrderFormID.
            Relation.Add(new Relation("OrderID", "OrderFormID", FieldType.Int32));//直接赋值
            Relation.Add(new Relation("InvoiceType", FieldType.Int32));//直接赋值
            Relation.Add(new Relation("InvoiceNum", FieldType.String));//直接赋值
            Relation.Add(new Relation("InvoiceTitle", FieldType.String));//直接赋值
            Relation.Add(new Relation("InvoiceContent", FieldType.UnHtmlDecodeString));//直接赋值
            Relation.Add(new Relation("InvoiceDate", FieldType.DateTime));//直接赋值
            Relation.Add(new Relation("TotalMoney", FieldType.Decimal));//直接赋值
            Relation.Add(new Relation("Drawer", FieldType.String));//直接赋值
            Relation.Add(new Relation("Inputer", FieldType.String));//直接赋值
            Relation.Add(new Relation("InputTime", FieldType.DateTime));//直接赋值
            Relation.Add(new Relation("Memo", ""));//直接赋值
        }
    }
}
