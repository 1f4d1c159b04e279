/*
 * Checks what the logger entries of the configuration write: messages go out through named
 * loggers, then the daily file and the per-user files are read back. Daily reads today's daily
 * file while the listener may still hold it open. UserFiles finds files under the per-user
 * directories. Each test appends a fresh GUID to its messages, so only lines from this run are
 * matched in a file that keeps growing. Both tests join the "Cfg" collection, so xUnit runs them
 * one after another with the other tests of that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using OBVITIX.Auth;
using OBVITIX.Log;
using Xunit;

namespace Tests.Core
{
    // C2: the <log> entries cfg.* of App.config; cfgdaily is a LogTraceListener (logs/cfg.yyyyMMdd.log)
    [Collection("Cfg")]
    public class LogTest
    {
        /// <summary>
        /// The path uses today's local date as yyyyMMdd. FileShare.ReadWrite lets the read go ahead
        /// while the writer keeps the file open.
        /// </summary>
        internal static string Daily()
        {
            string path = Path.Combine("logs", "cfg." + DateTime.Now.ToString("yyyyMMdd") + ".log");
            for (int i = 0; ; i++)
            {
                // An IOException while i is below 20 is swallowed and retried after 50 ms. That
                // gives 21 attempts and about one second of waiting; the failure at i == 20 fails
                // the filter and reaches the test.
                try
                {
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        return new StreamReader(fs).ReadToEnd();
                }
                catch (IOException) when (i < 20)
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Looks recursively under logs/users for directories whose name matches userId, then
        /// gathers the files matching pattern from each one. An id with no directory gives an empty
        /// array.
        /// </summary>
        internal static string[] UserFiles(string userId, string pattern)
        {
            return Directory.GetDirectories("logs/users", userId, SearchOption.AllDirectories)
                .SelectMany(d => Directory.GetFiles(d, pattern)).ToArray();
        }

        [Fact]
        public void WritersOfTheLogSection()
        {
            // The "N" format is 32 hex digits with no hyphens.
            string run = Guid.NewGuid().ToString("N");
            Logger daily = LoggerFactory.GetLogger("cfg.daily", "Orders");
            daily.Info("Save", "order 1 saved " + run);
            daily.Warn("Save", "order 2 late " + run);
            daily.Debug("Save", "order 3 hidden " + run);
            LoggerFactory.GetLogger("cfg.null", "Orders").Fatal("Save", "nowhere " + run);
            string text = Daily();
            // Single also asserts that the message was written exactly once.
            Assert.Contains("\t[INFO]\t", text.Split('\n').Single(l => l.Contains("order 1 saved " + run)));
            // Each line holds tab-separated fields and ends with the category and method joined by
            // '#', then the message.
            Assert.Contains("\tOrders#Save\torder 2 late " + run, text);
            Assert.DoesNotContain("order 3 hidden " + run, text);
            Assert.DoesNotContain("nowhere " + run, text);

            User user = new User { Id = "u" + run };
            Logger perUser = LoggerFactory.GetLogger("cfg.user", "Orders");
            // A per-user entry lands under the user's directory, in a file named from the entry
            // prefix, the level, the category and the method. Each level therefore gets its own
            // file.
            perUser.Warn(user, "Ship", "parcel 1 late");
            perUser.Info(user, "Ship", "parcel 2 sent");
            Assert.Contains("parcel 1 late", File.ReadAllText(UserFiles(user.Id, "cfg.*-WARN-Orders-Ship.log").Single()));
            Assert.Contains("parcel 2 sent", File.ReadAllText(UserFiles(user.Id, "cfg.*-INFO-Orders-Ship.log").Single()));

            // a capture keeps its items and writes them together, to one file
            User capUser = new User { Id = "c" + run };
            using (LogCapture capture = LoggerFactory.getCapture("cfg.user"))
            {
                capture.log(LogLevel.INFO, capUser, MethodBase.GetCurrentMethod(), "step 1");
                capture.log(LogLevel.WARN, capUser, MethodBase.GetCurrentMethod(), "step 2");
                // The explicit capturedTime must appear as yyyy/MM/dd HH:mm:ss.fff ahead of the
                // level field.
                capture.addItem(new LogCaptureItem(LogLevel.INFO, capUser.Id, "Batch", "Run", "step 3") { capturedTime = new DateTime(2024, 5, 1, 9, 30, 0) });
                Assert.Empty(UserFiles(capUser.Id, "*"));
            }
            string captured = File.ReadAllText(UserFiles(capUser.Id, "cfg.*-INFO-LogTest-WritersOfTheLogSection.log").Single());
            Assert.Contains("step 1", captured);
            Assert.Contains("[WARN]", captured);
            Assert.Contains("step 2", captured);
            Assert.Contains("2024/05/01 09:30:00.000\t[INFO]", captured);
        }

        [Fact]
        public void LevelFiltersAndUnknownName()
        {
            string run = Guid.NewGuid().ToString("N");
            // The cfg.warn entry drops anything below WARN.
            Logger warn = LoggerFactory.GetLogger("cfg.warn", "Levels");
            warn.Debug("M", "1-debug " + run);
            warn.Info("M", "2-info " + run);
            warn.Warn("M", "3-warn " + run);
            warn.Error("M", "4-error " + run);
            warn.Log(LogLevel.FATAL, "M", "5-fatal " + run);
            // an unknown name takes "default", and without it the Trace writer at ERROR
            Logger unknown = LoggerFactory.GetLogger("cfg.nosuch", "Levels");
            unknown.Warn("M", "6-warn " + run);
            unknown.Error("M", "7-error " + run);
            // Counting the lines: cfg.warn writes 5 messages and keeps 3 (WARN, ERROR, FATAL). The
            // unknown name keeps 1 of its 2. That makes 4, in the order they were written.
            string[] lines = Daily().Split('\n').Where(l => l.Contains(run)).ToArray();
            Assert.Equal(4, lines.Length);
            Assert.Matches("\t\\[WARN\\]\t.*\tLevels#M\t3-warn ", lines[0]);
            Assert.Matches("\t\\[ERROR\\]\t.*\tLevels#M\t4-error ", lines[1]);
            Assert.Matches("\t\\[FATAL\\]\t.*\tLevels#M\t5-fatal ", lines[2]);
            Assert.Matches("\t\\[ERROR\\]\t.*\tLevels#M\t7-error ", lines[3]);
        }
    }
}
