/*
 * Runs the built Example.exe under mono as a child process against a temporary company and checks
 * its output, exit codes, log folder and event log. The first run uses a task file that does not
 * yet exist, plus a query. The second run changes the stored passwords so that sign-in fails.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace XQScheduler.Tests
{
    public class ExampleTests
    {
        private static int Run(Company company, string arguments, out string output)
        {
            // Standard output is read to the end before WaitForExit, so a full output pipe cannot
            // stall the child.
            ProcessStartInfo start = new ProcessStartInfo("mono", "Example.exe " + arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            // Mono's local event log is written inside the company folder, so the test can see
            // whether an entry appeared and Company's cleanup removes it.
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(company.Folder, "events");
            using (Process example = Process.Start(start))
            {
                output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();
                return example.ExitCode;
            }
        }

        [Fact]
        public void RunsATaskQueryAndReportsAScheduledFailureToTheEventLog()
        {
            using (Company company = new Company())
            {
                string task = Path.Combine(company.Folder, "task.xml");
                // Exit code 0 is Success; the USERID header and the indented ADMIN row come from
                // the query.
                Assert.Equal(0, Run(company, "\"" + task + "\" \"SELECT USERID FROM USERS ORDER BY 1\"", out string output));
                Assert.Contains("USERID (FLD_CHAR 8.0)", output);
                Assert.Contains("    ADMIN" + System.Environment.NewLine, output);
                Assert.True(File.Exists(task));
                Assert.Single(Directory.GetFiles(Path.Combine(company.Folder, "Logs")));
                // The two-argument run writes nothing to the event log, while the one-argument run
                // below does.
                Assert.False(Directory.Exists(Path.Combine(company.Folder, "events")));

                // Changing every stored password makes the default ADMIN sign-in fail; exit code 2
                // is Fail, and the event entry pairs the default job name with that status.
                company.Execute("UPDATE USERS SET PASSWORD = 'OTHER'");
                Assert.Equal(2, Run(company, "\"" + task + "\"", out output));
                Assert.Contains("Fail: Unable to sign in to company SAMLTD.", output);
                string entry = File.ReadAllText(Directory.GetFiles(Path.Combine(company.Folder, "events"), "*.log", SearchOption.AllDirectories)[0]);
                Assert.Contains("New Task: Fail", entry);
            }
        }
    }
}
