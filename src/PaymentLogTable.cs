/*
 * Copies online payment records from PE_Payment into PE_PaymentLog, one INSERT per source row,
 * which the AbstractTable base drives through the count and select queries given here. Source
 * columns are renamed on the way, as the trailing comments show, and the old PaymentID is kept as
 * PaymentLogID.
 */
using System;
using System.Text;
using System.Data.Common;

namespace UpgradeDatabase
{
    public class PaymentLogTable : AbstractTable
    {
        public override string NewTableName
        {
            get { return "PE_Payment"; }
        }
        protected override string CountCommandText
        {
            get { return "select count(*) from PE_Payment "; }
        }
        protected override string SelectCommandText
        {
            // Rows are read in ascending PaymentID order, so log IDs are inserted in that same
            // order.
            get { return "Select * From PE_Payment order by PaymentID asc ";  }
        }

        public override bool Upgrade()
        {
            // Writes a timestamped progress line to the shared LogMessage before handing off to
            // the base upgrade.
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级在线支付记录....\r\n");
            return base.Upgrade();
        }
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            //初始化状态
            int status = rdrSource.GetInt32("Status");
            DateTime payTime=rdrSource.GetDateTime("PayTime");
            StringBuilder builderSql = new StringBuilder(64);
            //Primary
            builderSql.Append("INSERT INTO [PE_PaymentLog]");
            builderSql.Append("([PaymentLogID]");//"PaymentID"
            builderSql.Append(",[UserName]");//"UserName"
            builderSql.Append(",[OrderID]");//"OrderFormID"
            builderSql.Append(",[PaymentNum]");//"PaymentNum"
            builderSql.Append(",[PlatformID]");//"eBankID"
            builderSql.Append(",[MoneyPay]");//"MoneyPay"
            builderSql.Append(",[MoneyTrue]");//"MoneyTrue"
            builderSql.Append(",[PayTime]");//"PayTime"
            // The SuccessTime column and its value are added only when status equals
            // PaymentStatus.Success. The two checks must match so the column list and the VALUES
            // list stay the same length, and for any other status SuccessTime is left out of the
            // insert.
            if (status == (int)DradeZo.Enums.PaymentStatus.Success)
            {
                builderSql.Append(",[SuccessTime]");//"PayTime"
            }
            builderSql.Append(",[Status]");//"Status"
            builderSql.Append(",[PlatformInfo]");//"eBankInfo"
            builderSql.Append(",[Remark])");//"Remark"
            builderSql.Append("VALUES");
            builderSql.Append("(" + rdrSource.GetInt32("PaymentID"));
            builderSql.Append("," + rdrSource.GetInsertString("UserName"));
            builderSql.Append("," + rdrSource.GetInt32("OrderFormID"));
            builderSql.Append("," + rdrSource.GetInsertString("PaymentNum"));
            builderSql.Append("," + rdrSource.GetInt32("eBankID"));
            builderSql.Append("," + rdrSource.GetDecimal("MoneyPay"));
            builderSql.Append("," + rdrSource.GetDecimal("MoneyTrue"));
            // PayTime is written as a string literal from DateTime.ToString(), and a successful
            // payment reuses it as its SuccessTime.
            builderSql.Append(", N'"+payTime.ToString()+"'");
            if (status == (int)DradeZo.Enums.PaymentStatus.Success)
            {
                builderSql.Append(", N'" + payTime.ToString() + "'");
            }
            builderSql.Append("," + status);
            builderSql.Append("," + rdrSource.GetInsertString("eBankInfo"));
            builderSql.Append("," + rdrSource.GetInsertString("Remark")+")");


            cmdTarget.CommandText=builderSql.ToString();
            cmdTarget.ExecuteNonQuery();
        }
    }
}
