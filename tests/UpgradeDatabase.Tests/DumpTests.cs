using System;
using System.Data;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class DumpTests
    {
        [Fact]
        public void Dump()
        {
            string spec = Environment.GetEnvironmentVariable("DUMP");
            if (spec == null) return;
            string[] parts = spec.Split(':');
            using (StandIn db = new StandIn())
            {
                Console.WriteLine(db.Upgrade(parts.Length > 2 ? parts[2] : "", parts[0].Split(',')));
                foreach (string t in parts[1].Split(','))
                {
                    Console.WriteLine("== " + t);
                    foreach (DataRow r in db.Query("NewSite", "select * from " + t).Rows) Console.WriteLine(string.Join(" | ", Array.ConvertAll(r.ItemArray, x => x is string && ((string)x).Length > 80 ? ((string)x).Substring(0, 80) : Convert.ToString(x))));
                }
            }
        }
    }
}
