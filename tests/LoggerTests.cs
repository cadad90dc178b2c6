/*
 * Checks three Logger behaviours in one sequence, each step starting from the log file the
 * previous one left. At IndentLevel 2, an entry follows "> " with eight spaces, so four per level.
 * LogError leaves the old file gone, with the log now ending "_Error.log" and holding the message.
 * A log pushed past one megabyte gets a _PART1 copy while logging goes on in another file.
 */
using System;
using System.IO;
using Xunit;

namespace WebDBUpdate2.Tests
{
    public class LoggerTests
    {
        public LoggerTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void EntriesAreIndentedAndTheLogMovesOnErrorAndPastOneMegabyte()
        {
            Logger.IndentLevel = 2;
            Logger.LogToFile("indented entry");
            Logger.IndentLevel = 0;
            string[] lines = File.ReadAllLines(Logger.LogFilePath);
            Assert.EndsWith("> " + new string(' ', 8) + "indented entry", lines[lines.Length - 1]);

            string beforeError = Logger.LogFilePath;
            Logger.LogError(new InvalidOperationException("boom"));
            Assert.False(File.Exists(beforeError));
            Assert.EndsWith("_Error.log", Logger.LogFilePath);
            Assert.Contains("Message: boom", File.ReadAllText(Logger.LogFilePath));

            string full = Logger.LogFilePath;
            // 1048577 is one byte over 1,048,576, so the file is past the limit whatever it
            // already held.
            File.AppendAllText(full, new string('x', 1048577));
            Logger.LogToFile("after the limit");
            string part = Path.Combine(Path.GetDirectoryName(full), Path.GetFileNameWithoutExtension(full) + "_PART1.log");
            Assert.True(File.Exists(part));
            Assert.NotEqual(full, Logger.LogFilePath);
            Assert.Contains("after the limit", File.ReadAllText(Logger.LogFilePath));
        }
    }
}
