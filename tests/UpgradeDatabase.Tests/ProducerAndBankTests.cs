/*
 * Upgrades producers with their trademarks, and banks with their payment platforms. Platforms take
 * one of two paths, chosen by the version text passed to Upgrade. With an empty version they are
 * rebuilt from the old configuration; with the version PayPlatformTable compares against, they are
 * read from the old platform table. The test reads that version text from PayPlatformTable itself,
 * so the two stay in step.
 */
using System;
using System.Data;
using System.Reflection;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class ProducerAndBankTests
    {
        [Fact]
        public void UpgradesProducersAndTrademarks()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "Producer");

                Assert.DoesNotContain("异常", log);
                DataTable producers = db.Query("NewSite", "select * from PE_Producer order by ProducerID");
                Assert.Equal("通信&设备", producers.Rows[0]["ProducerIntro"]);
                // OnTop must come back as bool for Equals to hold.
                Assert.Equal(true, producers.Rows[0]["OnTop"]);
                DataTable trademarks = db.Query("NewSite", "select ProducerID, TrademarkName from PE_Trademark order by TrademarkID");
                Assert.Equal(new object[] { 2, "ThinkPad" }, trademarks.Rows[1].ItemArray);
            }
        }

        [Fact]
        public void UpgradesBanksAndRebuildsPayPlatformsFromTheOldConfig()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "Bank");

                Assert.DoesNotContain("异常", log);
                Assert.Equal("O'Bank", db.Query("NewSite", "select BankShortName from PE_Bank where BankID = 2").Rows[0][0]);
                DataTable platforms = db.Query("NewSite", "select PayPlatformID, AccountsID, MD5, Rate, IsDefault from PE_PayPlatForm order by PayPlatformID");
                // The rebuild path writes eleven platform rows.
                Assert.Equal(11, platforms.Rows.Count);
                // PE_Config's provider 2 becomes the default platform with the shop's account.
                Assert.Equal(new object[] { 2, "shop001", "key001", 1.5, true }, platforms.Rows[1].ItemArray);
            }
        }

        [Fact]
        public void CopiesTheOldPayPlatformsOfTheVersionThatHasThem()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade(VersionWithPayPlatforms(), "Bank");

                Assert.DoesNotContain("异常", log);
                DataTable platforms = db.Query("NewSite", "select PayPlatformID, AccountsID, MD5, Rate, IsDefault from PE_PayPlatForm order by PayPlatformID");
                Assert.Equal(2, platforms.Rows.Count);
                // The first row is platform 8, and the quote in md5'key survives. Rate must
                // compare as double and IsDefault as bool.
                Assert.Equal(new object[] { 8, "alipay001", "md5'key", 2.5, true }, platforms.Rows[0].ItemArray);
            }
        }

        /// <summary>
        /// The version text that PayPlatformTable compares OldDataBaseVersion with: the first
        /// string its SelectCommandText loads.
        /// </summary>
        private static string VersionWithPayPlatforms()
        {
            // Gets the IL bytes of the non-public SelectCommandText getter.
            MethodInfo getter = typeof(PayPlatformTable).GetProperty("SelectCommandText", BindingFlags.Instance | BindingFlags.NonPublic).GetGetMethod(true);
            byte[] il = getter.GetMethodBody().GetILAsByteArray();
            // 0x72 is the IL ldstr opcode. The four bytes after it are the metadata token of the
            // string it loads, which ResolveString turns into text.
            int ldstr = Array.IndexOf(il, (byte)0x72);
            return getter.Module.ResolveString(BitConverter.ToInt32(il, ldstr + 1));
        }
    }
}
