using System;
using System.Windows.Forms;

namespace UpgradeDatabase
{
    /// <summary>
    /// 采编范本
    /// </summary>
    public class SampleTable:SimpleTable
    {
        protected override string OldTableName
        {
            get { return "PE_Sample"; }
        }

        protected override string OldPrimaryKey
        {
            get { return "SampleID"; }
        }

        public override string NewTableName
        {
            get { return "PE_SampleChange"; }
        }
        
        protected override string SelectCommandText
        {
            get { return base.SelectCommandText; }
        }

        protected override string CountCommandText
        {
            get { return base.CountCommandText; }
        }

        protected override void InitRelation()
        {
            // 常量
            Relation.Add(new Relation("NewInt32", "123"));
            // Constants are SQL text used as they stand. The string and date values carry their
            // own single quotes; the number and boolean have none.
            Relation.Add(new Relation("NewString", "'自定义'"));
            Relation.Add(new Relation("NewBoolean", "true"));
            // DateTime.Now is fixed when InitRelation runs, not per row, and is formatted with the
            // current culture.
            Relation.Add(new Relation("NewDateTime", "'" + DateTime.Now + "'"));

            // 简单拷贝
            Relation.Add(new Relation("SampleID", FieldType.Int32));
            Relation.Add(new Relation("SampleName", FieldType.String));
            Relation.Add(new Relation("IsDefault", FieldType.Boolean));
            Relation.Add(new Relation("UpdateTime", FieldType.DateTime));

            // 变为另外字段名
            Relation.Add(new Relation("SampleID", "MySampleID", FieldType.Int32));
            // The same four source columns are copied a second time, into the My-prefixed target
            // columns.
            Relation.Add(new Relation("SampleName", "MySampleName", FieldType.String));
            Relation.Add(new Relation("IsDefault", "MyIsDefault", FieldType.Boolean));
            Relation.Add(new Relation("UpdateTime", "MyUpdateTime", FieldType.DateTime));
        }

        // 在int上再加100，然后转为字符串
        private string ConvertInt32(int fieldValue)
        {
            // Example: 5 becomes "105".
            fieldValue = fieldValue + 100;
            return fieldValue.ToString();
        }

        // 加上一段字符串
        private string ConvertString1(string fieldValue)
        {
            return fieldValue + "转变字符";
        }

        // 布尔值颠倒下
        private string ConvertBoolean2(bool fieldValue)
        {
            // Example: true becomes "False", because bool.ToString gives capitalised text.
            return (!fieldValue).ToString();
        }

        // 时间转为字符串
        private string ConvertDateTime3(DateTime fieldValue)
        {
            // Uses the current culture's date format.
            return fieldValue.ToString();
        }
    }
}
