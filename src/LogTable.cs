/*
 * Converts old site log rows from PE_Log into the new PE_Log layout. Upgrade records a timestamped
 * progress line and then calls the base upgrade. InitRelation renames LogTime to Timestamp and
 * LogContent to Message and sets fixed Priority and Source values. It also uses two converters:
 * GetCategory translates the numeric LogType into a LogCategory value, and GetTitle reuses the log
 * text as the title.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using DradeZo.Upgrade;
using DradeZo.Common;
using DradeZo.Data;
using UpgradeDatabase;

namespace UpgradeDatabase
{
    public class LogTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级网站日志....\r\n");
            
            return base.Upgrade();
        }

        protected override string OldTableName
        {
            get { return "PE_Log"; }

        }

        protected override string OldPrimaryKey 
        {
            get { return "LogID"; }
        }
        
        protected override void InitRelation()
        {
            Relation.Add(new Relation("PostString", FieldType.String));
            Relation.Add(new Relation("ScriptName", FieldType.String));

            Relation.Add(new Relation("UserName", FieldType.String));
            Relation.Add(new Relation("UserIP", FieldType.String));
            // The old LogTime becomes the new Timestamp column; in the three-argument form the new
            // column name comes first and the old one second.
            Relation.Add(new Relation("Timestamp", "LogTime", FieldType.DateTime));

            Relation.Add(new Relation("Message", "LogContent", FieldType.String));
            Relation.Add(new Relation("Category", FieldType.Int32, new ConvertField(GetCategory)));

            // Every migrated entry receives priority 3 and an empty Source.
            Relation.Add(new Relation("Priority", 3));
            Relation.Add(new Relation("Source", ""));
            Relation.Add(new Relation("Title", FieldType.String, new ConvertField(GetTitle)));
        }


        #region  自定义字段规则

        /// <summary>
        /// Maps LogType 1, 2, 4, 5 and 6 to their own categories. A value of 3, or any other value
        /// such as 0 or 9, becomes LogCategory.None. The result is the enum's integer value written
        /// as text.
        /// </summary>
        public string GetCategory(NullableDataReader rdrSource)
        {
            LogCategory category;
            int logType = rdrSource.GetInt32("LogType");
            switch (logType)
            {
                case 1:
                    category = LogCategory.ImportantAction;
                    break;              
                case 2:
                    category = LogCategory.SystemAction;
                    break;
                case 3:
                    category = LogCategory.None;
                    break;
                case 4:
                    category = LogCategory.LoginFailure;
                    break;
                case 5:
                    category = LogCategory.AdminErr;
                    break;
                case 6:
                    category = LogCategory.ExceedAuthority;
                    break;
                default:
                    category = LogCategory.None;
                    break;
            }

            return ((int)category).ToString();
        }

        /// <summary>
        /// Title duplicates the LogContent text that also fills Message.
        /// </summary>
        public string GetTitle(NullableDataReader rdrSource)
        {
            return rdrSource.GetString("LogContent");
        }
        #endregion

        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_Log"; }
        }

        #endregion
    }
}
