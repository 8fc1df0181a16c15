/*
 * Runs one saved task from the command line: it loads or creates the task XML, signs in to the
 * company through AccpacLink, optionally logs the result of one SQL query, signs off, then mails
 * and reports the outcome. A single Logging instance is shared by every step, so the exit code it
 * builds up decides the mail subject's status, the event log entry type and the process exit code.
 * The query runs only after a successful Login, and Logoff is called only in that case.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using XQScheduler.Properties;

namespace XQScheduler.Example
{
    /// <summary>
    /// Runs one task as the scheduler does: Example &lt;task.xml&gt; [&lt;sql&gt;], or Example --about.
    /// With exactly one argument the run counts as scheduled, and its result goes to the event log.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // Without a task file nothing can run, so the usage text goes to standard error and
            // the process exits with the Fail code.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: Example <task.xml> [<sql>] | Example --about");
                return (int)Logging.ExitCodes.Fail;
            }
            // --about is recognised only as the first argument; it opens the About box modally and
            // exits with Success without touching any task or log.
            if (args[0] == "--about")
            {
                using (AboutBox about = new AboutBox("Example"))
                {
                    about.ShowDialog();
                }
                return (int)Logging.ExitCodes.Success;
            }

            // The full path matters because the Logs folder is derived from the task file's
            // directory; a relative task.xml run from /jobs gives /jobs/Logs.
            string taskFile = Path.GetFullPath(args[0]);
            // A missing task file is created with default values before loading, so a run with a
            // new file name still proceeds.
            Settings task = LoadTask(taskFile);
            Logging log = new Logging
            {
                Level = task.Loglevel,
                LogFilePath = Path.Combine(Path.GetDirectoryName(taskFile), "Logs"),
            };
            // The job name is the first logged line, so the console output and any mailed log
            // start with it.
            log.Append(task.JobName);

            AccpacLink link = new AccpacLink
            {
                CompanyId = task.Accpac.CompanyId,
                UserId = task.Accpac.Userid,
                Password = task.Accpac.ClearPassword,
            };
            // Login records its own failure in the log and sets Fail, so on a bad sign-in the
            // query is skipped and the run still goes on to mail and reporting.
            if (link.Login(log))
            {
                // The second argument, when present, is the SQL text; any further arguments are
                // ignored.
                if (args.Length > 1)
                {
                    RunQuery(link, args[1], log);
                }
                link.Logoff();
            }

            if (task.Email.Notification)
            {
                // Each resource placeholder in the subject template is replaced in turn with the
                // job name, the current time as yyyy-MM-dd HH:mm, and the exit code name such as
                // Fail. The status is taken before the mail is sent, so a mail failure does not
                // show in its own subject.
                string subject = task.Email.Subject
                    .Replace(Resources.MAIL_SUBJECT_TASK, task.JobName)
                    .Replace(Resources.MAIL_SUBJECT_DATETIME, DateTime.Now.ToString("yyyy-MM-dd HH:mm"))
                    .Replace(Resources.MAIL_SUBJECT_STATUS, log.ExitCode.ToString());
                // false marks a real notification rather than a test message, so the task's
                // attachments go out; the insecure-retry flag is discarded.
                task.Email.Send(log, false, out _, subject);
            }

            // The event log entry is an Error only when the final code is Fail, so a Notes result
            // is still written as Information.
            if (!Logging.Interactive)
            {
                Logging.WriteToEventLog(String.Format("{0}: {1}", task.JobName, log.ExitCode),
                    (log.ExitCode == Logging.ExitCodes.Fail) ? System.Diagnostics.EventLogEntryType.Error : System.Diagnostics.EventLogEntryType.Information);
            }
            // The whole log is echoed to standard output, and the process exit code is the
            // accumulated Logging.ExitCodes value cast to int.
            Console.Write(log.LogFileContents);
            return (int)log.ExitCode;
        }

        #region Helper Functions

        /// <summary>
        /// Loads the task, or writes a new one with the defaults when the file is missing.
        /// </summary>
        private static Settings LoadTask(string taskFile)
        {
            // A new file is written from a default Settings and then read back through the same
            // path as an existing file, so both cases return a deserialized object.
            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            if (!File.Exists(taskFile))
            {
                using (StreamWriter writer = new StreamWriter(taskFile))
                {
                    serializer.Serialize(writer, new Settings());
                }
            }
            using (StreamReader reader = new StreamReader(taskFile))
            {
                return (Settings)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Logs the query's columns (name, type, length, decimals), then its rows.
        /// </summary>
        private static void RunQuery(AccpacLink link, string sql, Logging log)
        {
            try
            {
                // The query runs on the company database link, which exists only after a
                // successful Login.
                using (CSQuery query = new CSQuery(link.CompanyDbLink, sql))
                {
                    // One buffer sized to the column count is reused, first for the header
                    // descriptions and then for every fetched row.
                    string[] cells = new string[query.QueryFields()];
                    for (int i = 0; i < cells.Length; i++)
                    {
                        CSQueryField field = query.QueryField(i);
                        // A CHAR(8) column named USERID is described as "USERID (FLD_CHAR 8.0)".
                        cells[i] = String.Format("{0} ({1} {2}.{3})", field.ColumnName, field.Type, field.Length, field.Decimals);
                    }
                    log.Append(String.Join("  ", cells));
                    // Rows are nested one level below the header line, which indents them in the
                    // log.
                    log.Nesting++;
                    while (query.QueryFetch())
                    {
                        for (int i = 0; i < cells.Length; i++)
                        {
                            cells[i] = query.QueryFieldValue(i);
                        }
                        log.Append(String.Join("  ", cells));
                    }
                    log.Nesting--;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged under the RunQuery label, followed by the session's own
                // error messages, so the caller still signs off and reports.
                log.Append("RunQuery", ex);
                log.AppendSessionErrors(link.Session);
            }
        }

        #endregion
    }
}
