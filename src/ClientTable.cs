/*
 * Describes how the PE_Client table is upgraded. Upgrade writes a timestamped progress line to the
 * shared LogMessage buffer and then hands over to SimpleTable's upgrade. The property overrides
 * give the source table, its ClientID key column and the target table, and InitRelation lists the
 * columns with the FieldType each is handled as. Source and target are both named PE_Client, so
 * the table keeps its name.
 */
using System;

namespace UpgradeDatabase {
    public class ClientTable : SimpleTable {
        public override bool Upgrade() {
            // The log line is appended before base.Upgrade runs, so it marks the start of this
            // table's work whether or not the base step succeeds.
            this.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级客户信息....\r\n");
            return base.Upgrade();
        }

        protected override string OldTableName {
            get { return "PE_Client"; }
        }

        protected override string OldPrimaryKey {
            get { return "ClientID"; }
        }

        public override string NewTableName {
            get { return "PE_Client"; }
        }


        /// <summary>
        /// Each entry pairs a column name with a FieldType. Remark alone is marked
        /// UnHtmlDecodeString. The three Last...Time columns are NullableDateTime, while CreateTime
        /// and UpdateTime use plain DateTime, and Balance is the only Decimal column.
        /// </summary>
        protected override void InitRelation() {
            this.Relation.Add(new Relation("ClientID", FieldType.Int32));
            this.Relation.Add(new Relation("ParentID", FieldType.Int32));
            this.Relation.Add(new Relation("ClientNum", FieldType.String));
            this.Relation.Add(new Relation("ClientType", FieldType.Int32));
            this.Relation.Add(new Relation("ClientName", FieldType.String));
            this.Relation.Add(new Relation("ShortedForm", FieldType.String));
            this.Relation.Add(new Relation("Area", FieldType.Int32));
            this.Relation.Add(new Relation("ClientField", FieldType.Int32));
            this.Relation.Add(new Relation("ValueLevel", FieldType.Int32));
            this.Relation.Add(new Relation("CreditLevel", FieldType.Int32));
            this.Relation.Add(new Relation("Importance", FieldType.Int32));
            this.Relation.Add(new Relation("ConnectionLevel", FieldType.Int32));
            this.Relation.Add(new Relation("GroupID", FieldType.Int32));
            this.Relation.Add(new Relation("SourceType", FieldType.Int32));
            this.Relation.Add(new Relation("PhaseType", FieldType.Int32));
            this.Relation.Add(new Relation("Remark", FieldType.UnHtmlDecodeString));
            this.Relation.Add(new Relation("VisitTimes", FieldType.Int32));
            this.Relation.Add(new Relation("ServiceTimes", FieldType.Int32));
            this.Relation.Add(new Relation("ComplainTimes", FieldType.Int32));
            this.Relation.Add(new Relation("LastVisitTime", FieldType.NullableDateTime));
            this.Relation.Add(new Relation("LastServiceTime", FieldType.NullableDateTime));
            this.Relation.Add(new Relation("LastComplainTime", FieldType.NullableDateTime));
            this.Relation.Add(new Relation("CreateTime", FieldType.DateTime));
            this.Relation.Add(new Relation("UpdateTime", FieldType.DateTime));
            this.Relation.Add(new Relation("Owner", FieldType.String));
            this.Relation.Add(new Relation("Balance", FieldType.Decimal));
        }
    }
}
