/*
 * Copies old PE_NewKeys rows, keyed by ID, into PE_Keywords through the SimpleTable mapping
 * mechanism. Upgrade writes a timestamped log line and defers to the base class, and InitRelation
 * lists how each new column is filled.
 */
using System;
using System.Linq;

namespace UpgradeDatabase
{
    public class KeywordsTable : SimpleTable
    {
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级关键字....\r\n");

            return base.Upgrade();
        }

        public override string NewTableName
        {
            get
            {
                return "PE_Keywords";
            }
        }

        protected override string OldTableName
        {
            get
            {
                return "PE_NewKeys";
            }
        }

        protected override string OldPrimaryKey
        {
            get
            {
                return "ID";
            }
        } 

        protected override void InitRelation()
        {
            base.Relation.Add(new Relation("KeywordText", "KeyText", FieldType.String));
            // Overload resolution sends these int literals to the Init constructor, so KeywordType
            // and Priority become fixed Int32 values with InitValue "0", while KeyText is renamed
            // to KeywordText and Hits and LastUseTime are copied under their own names.
            base.Relation.Add(new Relation("KeywordType", 0));
            base.Relation.Add(new Relation("Priority", 0));
            base.Relation.Add(new Relation("Hits", FieldType.Int32));
            base.Relation.Add(new Relation("LastUseTime", FieldType.DateTime));
        } 
    }
}
