/*
 * Migrates online payment platform settings into the target PE_PayPlatForm table by supplying the
 * count and select queries and a per-row InsertRecord that the AbstractTable base uses during
 * Upgrade. Every member branches on the same OldDataBaseVersion test. When it matches, source rows
 * come from PE_PayPlatform and each one updates the matching target platform. Otherwise the source
 * is the single-row pe_config settings: the target table is rebuilt with a fixed platform list,
 * and then the configured provider is filled in and made the default.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;

namespace UpgradeDatabase
{
    public class PayPlatformTable : AbstractTable 
    {
        public override string NewTableName
        {
            get { return ""; }
        }
        protected override string CountCommandText
        {
            get {
                if (OldDataBaseVersion == "DradeZo® SiteWeaver™ 6.5")
                {
                    return "select count(*) from PE_PayPlatform";
                }
                else
                {
                    return "select count(*) from pe_config";
                }
            }
        }

        protected override string SelectCommandText
        {
            get {
                if (OldDataBaseVersion == "DradeZo® SiteWeaver™ 6.5")
                {
                    return "select * from PE_PayPlatform";
                }
                else
                {
                    // top 1 limits the select to one config row, whose four PayOnline columns
                    // describe the single provider that schema holds.
                    return "select top 1 PayOnlineProvider,PayOnlineShopID,PayOnlineKey,PayOnlineRate from pe_config";
                }
            }
        }

        public override bool Upgrade()
        {
            // Adds a timestamped progress line to the shared LogMessage before the base class does
            // the work.
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级在线支付平台....\r\n");
            return base.Upgrade();
        }
        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            StringBuilder  builderSql=new StringBuilder(64);
            // This must be the same version test as in the query properties, because the columns
            // read below exist only in that branch's source table.
            if (OldDataBaseVersion == "DradeZo® SiteWeaver™ 6.5")
            {
                // Nothing is inserted here; the row is matched on PayPlatformID using the source
                // PlatformID, so a source ID with no target row changes nothing.
                builderSql.Append(" UPDATE PE_PayPlatForm SET AccountsID = " + rdrSource.GetInsertString("AccountsID") + ", ");
                builderSql.Append(" MD5 = N" + rdrSource.GetInsertString ("MD5Key") + ", ");
                builderSql.Append(" Rate=" + rdrSource.GetDouble("Rate") + ",");
                builderSql.Append(" IsDisabled=" + rdrSource.GetInsertBoolean("IsDisabled") + ", ");
                builderSql.Append(" OrderID=" + rdrSource.GetInt32("OrderID") + ", ");
                builderSql.Append(" IsDefault=" + rdrSource.GetInsertBoolean("IsDefault") + " ");
                builderSql.Append(" Where PayPlatformID=" + rdrSource.GetInt32("PlatformID"));
            }
            else
            {
                // The statements run as one batch in order: the delete empties the table, the
                // inserts seed eleven platforms, all disabled and not default with OrderID equal
                // to their ID, and only then can the trailing update find its row.
                builderSql.Append("delete from PE_PayPlatForm ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (1,'网银在线',1,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (2,'中国在线支付网',2,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (3,'上海环迅',3,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (5,'西部支付',5,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (6,'易付通',6,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (7,'云网支付',7,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (8,'支付宝',8,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (12,'支付宝即时到帐',12,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (9,'快钱支付',9,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (11,'快钱神州行',11,1,0) ");
                    builderSql.Append("INSERT INTO PE_PayPlatForm (PayPlatformID,PayPlatformName,OrderID,IsDisabled,IsDefault) ");
                    builderSql.Append(" VALUES (13,'财付通',13,1,0) ");
                // PayOnlineProvider picks which seeded row gets the settings. For example, 8
                // enables ID 8 and makes it the default, while an ID that was not seeded, such as
                // 4, updates no row and leaves every platform disabled.
                int PayOnlineProvider = rdrSource.GetInt32("PayOnlineProvider");
                string PayOnlineKey = rdrSource.GetString("PayOnlineKey");
                builderSql.Append(" UPDATE PE_PayPlatForm SET AccountsID = " + rdrSource.GetInsertString("PayOnlineShopID") + ", ");
                // A null key becomes empty, and single quotes are doubled to keep the N'...'
                // literal intact, so ab'c is written as N'ab''c'.
                builderSql.Append(" MD5 = N'" + (PayOnlineKey ?? string.Empty).Replace("'", "''") + "', ");
                builderSql.Append(" Rate=" + rdrSource.GetFloat("PayOnlineRate") + ",IsDisabled=0,IsDefault=1 Where PayPlatformID=" + PayOnlineProvider);
            }


            cmdTarget.CommandText=builderSql.ToString();
            cmdTarget.ExecuteNonQuery();
        }
    }
}
