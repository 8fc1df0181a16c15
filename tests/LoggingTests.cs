/*
 * Tests Logging: file naming and line layout, how entry types raise the exit code, the TextBox
 * length cap, and the replacement of protected-memory messages. Each test has its own temporary
 * folder, which Dispose removes only if the test created it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using XQScheduler.Properties;
using Xunit;

namespace XQScheduler.Tests
{
    public sealed class LoggingTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void WritesLinesToTheBoxAndToOneUniquelyNamedFile()
        {
            // The names of this second and the next are taken, so the log takes " (1)".
            Directory.CreateDirectory(_folder);
            DateTime now = DateTime.Now;
            foreach (DateTime stamp in new[] { now, now.AddSeconds(1) })
            {
                // Taking the second after "now" as well keeps the test stable if the clock ticks
                // before the log opens its file.
                File.WriteAllText(Path.Combine(_folder, string.Format("Scheduler-{0:yyyyMMdd-HHmmss}.log", stamp)), "taken");
            }

            Logging log = new Logging { LogFilePath = _folder, TextBox = new TextBox() };
            Assert.Equal(string.Empty, log.LogFileContents);
            log.Append("started");
            log.Nesting = 1;
            log.Append("careful", EventLogEntryType.Warning);
            log.Append("Run", new Exception("Attempted to read or write protected memory."));

            // The log took the " (1)" name, so the folder holds the two pre-made files and the
            // log.
            Assert.Matches(@"Scheduler-\d{8}-\d{6} \(1\)\.log$", log.LogFileName);
            Assert.Equal(3, Directory.GetFiles(_folder).Length);
            string[] lines = log.LogFileContents.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(3, lines.Length);
            // Each file line is a timestamp, " - ", one space, four spaces per Nesting level, then
            // the text, with a Warning: or Fail: prefix for those types; the box lines leave out
            // the timestamp and that extra space.
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2} -  started$", lines[0]);
            Assert.EndsWith(" -      Warning: careful", lines[1]);
            string mapped = string.Format(Resources.MSG_PROTECT_THE_INNOCENT, "XQScheduler");
            // The exception's message mentions protected memory, so it is replaced by the
            // MSG_PROTECT_THE_INNOCENT text, and an exception counts as Fail.
            Assert.EndsWith(" -      Fail: " + mapped, lines[2]);
            Assert.StartsWith("started" + Environment.NewLine + "    Warning: careful", log.TextBox.Text);
            Assert.Equal(Logging.ExitCodes.Fail, log.ExitCode);
        }

        [Fact]
        public void ExitCodeRanksErrorsAboveWarnings()
        {
            Logging log = new Logging();
            log.Append("plain", EventLogEntryType.Information);
            Assert.Equal(Logging.ExitCodes.Success, log.ExitCode);
            log.Append("careful", EventLogEntryType.Warning);
            Assert.Equal(Logging.ExitCodes.Notes, log.ExitCode);
            log.Append("bad", EventLogEntryType.Error);
            Assert.Equal(Logging.ExitCodes.Fail, log.ExitCode);
        }

        [Fact]
        public void BoxDropsOldestLinesToStayWithinMaxLength()
        {
            // Three four-letter lines plus two newlines exceed 12 characters, so the oldest line
            // is dropped, leaving 9 or 10 characters depending on the newline length.
            Logging log = new Logging { TextBox = new TextBox { MaxLength = 12 } };
            log.Append("aaaa");
            log.Append("bbbb");
            log.Append("cccc");
            Assert.Equal("bbbb" + Environment.NewLine + "cccc", log.TextBox.Text);

            // A line that cannot fit beside any other clears the box.
            log.Append("dddddddddddd");
            // Twelve characters fill the box exactly, so no earlier line can stay beside them.
            Assert.Equal("dddddddddddd", log.TextBox.Text);
        }

        [Fact]
        public void MapMessageReplacesProtectedMemoryMessagesOnly()
        {
            // The match ignores case, so upper-case PROTECTED MEMORY is still replaced, while
            // other text passes through unchanged.
            Assert.Equal(string.Format(Resources.MSG_PROTECT_THE_INNOCENT, "XQScheduler"), Logging.MapMessage("PROTECTED MEMORY was touched"));
            Assert.Equal("Disk full", Logging.MapMessage("Disk full"));
        }
    }
}
