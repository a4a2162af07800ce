using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JalreRia.ENTITIES;
using JalreRia.LIB;
using Xunit;

// The tests share the ini beside them: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalreRia.Tests
{
    public class LibTests
    {
        [Fact]
        public void Ini_RoundTrip_RefillsTheReusedBuilder()
        {
            Env.SetEnv("TEST", "FIRST", "old");
            Env.SetEnv("TEST", "FIRST", "value1");
            // 300 characters exceed the builder's capacity of 255, so GetEnv must cut the value to
            // exactly 255.
            Env.SetEnv("TEST", "LONG", new string('x', 300));
            StringBuilder lpstr = new StringBuilder(255);

            Env.GetEnv("TEST", "FIRST", lpstr);
            Assert.Equal("value1", lpstr.ToString());
            Env.GetEnv("TEST", "LONG", lpstr);
            Assert.Equal(255, lpstr.Length);
            Env.GetEnv("TEST", "MISSING", lpstr);
            Assert.Equal("", lpstr.ToString());
            // After MISSING emptied the builder, it must now hold only the ini's IP, which shows
            // each call refills rather than appends.
            Env.GetEnv("DATABASE", "IP", lpstr);
            Assert.Equal("127.0.0.1", lpstr.ToString());
        }

        [Fact]
        public void StoredRows_AreCopiedToProductionAndMarked_AsRunDoes()
        {
            DateTime rcvdt = DateTime.Now.AddDays(-1);
            // Truncates to whole seconds, for example 12:00:00.4 to 12:00:00, so that Stored's
            // exact comparison with the value read back can match.
            rcvdt = rcvdt.AddTicks(-(rcvdt.Ticks % TimeSpan.TicksPerSecond));
            PCOUNT reading = new PCOUNT { ip = "127.0.0.2", type = "IOT", cnt = 1, rcvdt = rcvdt };
            Assert.Equal(1, DXProc.Set<PCOUNT>(eSP.IOT_SET, reading));
            // Storing the same reading twice must give two rows, which the count of 2 below relies
            // on.
            Assert.Equal(1, DXProc.Set<PCOUNT>(eSP.IOT_SET, reading));

            List<PCOUNT> rows = Stored(rcvdt);
            Assert.Equal(2, rows.Count);
            foreach (PCOUNT row in rows)
            {
                Assert.Equal(1, row.cnt);
                // Copies each stored row into the production table with the same fields. IOT_SET2
                // then marks it, so that IOT_GET no longer returns it, as the empty check after
                // the loop requires.
                object obj = DbMySQL.mDML(string.Format("INSERT INTO selvozo_생산관리_P_IOTData (ip, type, cnt, val_temp, val_hum, cdt) VALUES ('{0}', '{1}', {2}, {3}, {4}, '{5}')",
                    row.ip, row.type, row.cnt, row.val_temp, row.val_hum, row.rcvdt.ToString("yyyy-MM-dd HH:mm:ss")), false, "");
                Assert.Equal(1, Convert.ToInt32(obj));
                Assert.Equal(1, DXProc.Set<PCOUNT>(eSP.IOT_SET2, row));
            }

            Assert.Empty(Stored(rcvdt));
            object copied = DbMySQL.mDML(string.Format("SELECT COUNT(*) FROM selvozo_생산관리_P_IOTData WHERE ip = '127.0.0.2' AND cdt = '{0:yyyy-MM-dd HH:mm:ss}'", rcvdt), true, "");
            Assert.Equal(2, Convert.ToInt32(copied));
        }

        [Fact]
        public void UnreachableDatabase_IsReportedAsFailure()
        {
            Env.SetEnv("DATABASE", "PORT", "1");
            try
            {
                // With the port set to 1 no server answers, so Get returns the exception instead
                // of a list, and Set and mDML return 0.
                Assert.IsNotType<List<PCOUNT>>(DXProc.Get<PCOUNT>(eSP.IOT_GET, new PCOUNT { rcvdt = DateTime.Now }));
                Assert.Equal(0, DXProc.Set<PCOUNT>(eSP.IOT_SET, new PCOUNT { ip = "127.0.0.2", type = "IOT", rcvdt = DateTime.Now }));
                Assert.Equal(0, Convert.ToInt32(DbMySQL.mDML("SELECT 1", false, "")));
            }
            finally
            {
                // The port is restored in finally because the other database tests read the same
                // ini and need a reachable server.
                Env.SetEnv("DATABASE", "PORT", "3306");
            }
        }

        [Fact]
        public void Packet_IsAppendedToTheDaysFile()
        {
            saveAsFile.Write("$time?#");
            string day = Path.Combine(@"C:\POPLog", DateTime.Now.ToString("yyyyMMdd") + ".log");
            Assert.EndsWith("$time?#", File.ReadAllLines(day).Last());
        }

        private static List<PCOUNT> Stored(DateTime rcvdt)
        {
            // IOT_GET gets the current time as p_rcvdt. The filter on ip and the exact rcvdt then
            // keeps only this test's rows.
            List<PCOUNT> rows = Assert.IsType<List<PCOUNT>>(DXProc.Get<PCOUNT>(eSP.IOT_GET, new PCOUNT { rcvdt = DateTime.Now }));
            return rows.Where(r => r.ip == "127.0.0.2" && r.rcvdt == rcvdt).ToList();
        }
    }
}
