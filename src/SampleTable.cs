/*
 * Maps PE_Sample onto PE_SampleChange, overriding the table names, the key, the select and count
 * command text, and the column relations. It sets up constant, same-name and renamed relations.
 * Both command text overrides return the base text unchanged.
 */
using System;

namespace UpgradeDatabase
{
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

        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_SampleChange"; }
        }
        #endregion


        

        protected override string SelectCommandText
        {
            get
            {
              return  base.SelectCommandText;
            }
        }

        protected override string CountCommandText
        {
            get
            {
              return base.CountCommandText;
            }
        }
        
        protected override void InitRelation()
        {
            // These four new columns get constant values given as text, with the string and date
            // values wrapped in single quotes.
            Relation.Add(new Relation("NewInt32", "123"));
            Relation.Add(new Relation("NewString", "'自定义'"));
            Relation.Add(new Relation("NewBoolean", "true"));
            // DateTime.Now is formatted once, when InitRelation runs, using the current culture.
            Relation.Add(new Relation("NewDateTime", "'"+DateTime.Now+"'"));


            Relation.Add(new Relation("SampleID", FieldType.Int32));
            Relation.Add(new Relation("SampleName", FieldType.String));
            Relation.Add(new Relation("IsDefault", FieldType.Boolean));
            Relation.Add(new Relation("UpdateTime", FieldType.DateTime));

            // The same four new columns are registered again here, this time read from old columns
            // prefixed with My.
            Relation.Add(new Relation("SampleID", "MySampleID", FieldType.Int32));
            Relation.Add(new Relation("SampleName", "MySampleName", FieldType.String));
            Relation.Add(new Relation("IsDefault", "MyIsDefault", FieldType.Boolean));
            Relation.Add(new Relation("UpdateTime", "MyUpdateTime", FieldType.DateTime));
        }


        #region 自定义字段规则
        /// <summary>
        /// Adds 100 before formatting, so 5 becomes "105".
        /// </summary>
        private string ConvertInt32(int fieldValue)
        {
            fieldValue += 100;
            return fieldValue.ToString();
        }
        private string ConvertString1(string fieldValue)
        {
            return fieldValue + "转变字符";
        }
        private string ConvertBoolean2(bool fieldValue)
        {
            // Returns the negation as text, so true gives "False".
            return (!fieldValue).ToString();
        }
        private string ConvertDateTime3(DateTime fieldValue)
        {
            return fieldValue.ToString();
        }
        #endregion




    }
}
