using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace UpgradeDatabase
{
    public class LogTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级网站日志....\r\n");

            return base.Upgrade();

        }

        #region 成员属性

        /// <summary>
        /// 原始表名称
        /// </summary>
        protected override string OldTableName
        {
            get
            {
                return "PE_Log";
            }
        }

        /// <summary>
        /// 原始表主键字段
        /// </summary>
        protected override string OldPrimaryKey
        {
            get
            {
                return "LogID";
            }
        }

        #endregion

        #region 构建新旧表间的对应关系

        /// <summary>
        /// 构建新旧表间的对应关系
        /// </summary>
        protected override void InitRelation()
        {
            // Each Relation fills one column of the new PE_Log table.
            this.Relation.Add(new Relation("PostString", FieldType.String));
            this.Relation.Add(new Relation("ScriptName", FieldType.String));
            this.Relation.Add(new Relation("UserName", FieldType.String));
            this.Relation.Add(new Relation("UserIP", FieldType.String));
            this.Relation.Add(new Relation("Timestamp", "LogTime", FieldType.DateTime));
            this.Relation.Add(new Relation("Message", "LogContent", FieldType.String));
            // Category is computed per row from the old LogType rather than copied.
            this.Relation.Add(new Relation("Category", FieldType.Int32, new ConvertField(GetCategory)));
            // Priority and Source are given constant values, not read from a column.
            this.Relation.Add(new Relation("Priority", 3));
            this.Relation.Add(new Relation("Source", ""));
            // Title repeats the old LogContent text through GetTitle.
            this.Relation.Add(new Relation("Title", FieldType.String, new ConvertField(GetTitle)));
        }

        

        /// <summary>
        /// 计算category的值
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string GetCategory(NullableDataReader rdrSource)
        {
            LogCategory category;
            //1重要操作;2系统操作;3(作废);4登录失败;5后台错误;6越权操作"
            switch (rdrSource.GetInt32("LogType"))
            {
                case 1: category = LogCategory.ImportantAction; break;
                case 2: category = LogCategory.SystemAction; break;
                case 3: category = LogCategory.None; break;
                case 4: category = LogCategory.LoginFailure; break;
                case 5: category = LogCategory.AdminErr; break;
                case 6: category = LogCategory.ExceedAuthority; break;
                default: category = LogCategory.None;
                    break;
            }

            // ConvertField returns text, so the enum's integer value is passed as a string for the
            // Int32 column.
            return ((int)category).ToString();
        }


        /// <summary>
        /// 计算Title的值
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        public string GetTitle(NullableDataReader rdrSource)
        {
            return rdrSource.GetString("LogContent");
        }
        #endregion

        #region 辅助功能
        /// <summary>
        /// The table keeps the same name, PE_Log, in both the old and new databases.
        /// </summary>
        public override string NewTableName
        {
            get
            {
                return "PE_Log";
            }
        }

       
        #endregion

    }
}
