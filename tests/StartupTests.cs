/*
 * Tests that start the program and check its startup checks. The first test launches the built
 * executable as its own process and polls the log folder until the session's log shows that the
 * web database matches head office. The second calls the prerequisite check directly and reads
 * which checks failed from its message text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace WebDBUpdate2.Tests
{
    public class StartupTests
    {
        public StartupTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void TheProgramStartsLogsItsSessionAndShowsItsWindow()
        {
            // The folder that Program.Main logs to, for a host without CLIENTNAME.
            string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "TORDARIX", "Logs", "Web Database Updates", Environment.MachineName);
            // One second earlier than now, so that a log file written at almost the same instant
            // as the launch still passes the write-time filter below.
            DateTime started = DateTime.Now.AddSeconds(-1);
            var process = Process.Start(new ProcessStartInfo("mono", "WebDBUpdate2.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false
            });
            try
            {
                string log = "";
                // Polls at most 120 times at 500 ms, which is about 60 seconds, and stops as soon
                // as the match message appears.
                for (int i = 0; i < 120 && !log.Contains("The web database matches head office."); i++)
                {
                    Thread.Sleep(500);
                    // The folder may not exist until the program's first log write.
                    if (Directory.Exists(logPath))
                        log = string.Concat(Directory.GetFiles(logPath, "WebDBUpdater_*.log")
                            .Where(f => File.GetLastWriteTime(f) >= started).Select(File.ReadAllText));
                }
                // Only files written since the launch are read, so log lines from earlier runs
                // cannot satisfy these assertions.
                Assert.Contains("WebUpdate session started...", log);
                Assert.Contains("The web database matches head office.", log);
                Assert.False(process.HasExited);
            }
            finally
            {
                // The program keeps its window open, so it must be killed or it would outlive the
                // test run.
                process.Kill();
            }
        }

        [Fact]
        public void AFailedCheckGivesFalseAndNamesWhatFailed()
        {
            string errorMessages;
            bool passed = Helper.PerformPrerequisiteChecking(true, true, true, false, true, TordarixDBType.ORACLE, out errorMessages,
                true, true, true, true);

            Assert.False(passed);
            Assert.Contains("Unable to connect to the POS database: No Oracle server is here", errorMessages);
            Assert.Contains("Unable to connect to the system database", errorMessages);
            Assert.DoesNotContain("web database", errorMessages);
            // Each failed check adds one line, so the two lines here are exactly the two failures
            // asserted above.
            Assert.Equal(2, errorMessages.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);
        }
    }
}
