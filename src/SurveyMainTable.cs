/*
 * Defines the survey upgrade as a SimpleTable over the old and new PE_Survey, keyed by SurveyID;
 * after a log heading the base class copies eleven columns, one of them renamed.
 */
using System;

namespace UpgradeDatabase
{
    /// <summary>
    /// 问卷调查升级: copies the old PE_Survey into the new PE_Survey, keeping SurveyID.
    /// </summary>
    public class SurveyMainTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级问卷调查....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName { get { return "PE_Survey"; } }

        protected override string OldPrimaryKey { get { return "SurveyID"; } }

        public override string NewTableName { get { return "PE_Survey"; } }

        protected override void InitRelation()
        {
            this.Relation.Add(new Relation("SurveyID", FieldType.Int32));
            // The old column Survey is paired with SurveyName.
            this.Relation.Add(new Relation("SurveyName", "Survey", FieldType.String));
            // This is UnHtmlDecodeString, like the other description columns, and AccessField
            // quotes it like a string.
            this.Relation.Add(new Relation("Description", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("FileName", FieldType.String));
            this.Relation.Add(new Relation("CreateDate", FieldType.DateTime));
            // EndTime is a plain DateTime, so AccessField wraps it in # marks; only
            // NullableDateTime lets a null through.
            this.Relation.Add(new Relation("EndTime", FieldType.DateTime));
            this.Relation.Add(new Relation("IsOpen", FieldType.Boolean));
            this.Relation.Add(new Relation("NeedLogin", FieldType.Boolean));
            this.Relation.Add(new Relation("PresentPoint", FieldType.Int32));
            this.Relation.Add(new Relation("LockIPType", FieldType.Int32));
            this.Relation.Add(new Relation("LockUrl", FieldType.String));
        }
    }
}
