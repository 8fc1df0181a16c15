/*
 * Writes progress and error lines for a scheduler batch to an optional WinForms text box and to a
 * timestamped log file, and reports messages outside the log through message boxes or the Windows
 * event log. Append is the main entry point: it tags errors and warnings, indents by Nesting,
 * shows the line through Screen and then appends it to the file. The first file write creates a
 * uniquely named file and stores its path in LogFileName, so later writes reopen that same file.
 * The Errors and Warnings flags raised along the way decide ExitCode, and ViewRecord formats the
 * fields of a view record as aligned columns through Append.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using AccpacCOMAPI;

namespace XQScheduler
{
    public class Logging
    {
        /// <summary>
        /// Process exit codes for the batch, from best to worst outcome.
        /// </summary>
        public enum ExitCodes
        {
            // ReSharper disable InconsistentNaming
            Success = 0,    // the batch completed successfully
            Notes = 1,      // the batch completed successfully but there were non-fatal errors
            Fail = 2,       // the batch did not complete successfully due to one or more fatal errors
            // ReSharper restore InconsistentNaming
        }

        /// <summary>
        /// Starts with no file and no text box, so Append writes nothing until LogFilePath or
        /// TextBox is set.
        /// </summary>
        public Logging()
        {
            LogFileName = null;
            TextBox = null;
            Level = LogLevel.Detail;
            Canceled = false;
            Nesting = 0;
        }

        [Obfuscation(Exclude = true)]  // Obfuscation: Keep this name
        public enum LogLevel
        {
            Summary = 0,
            Detail = 1,
        }

        public LogLevel Level { get; set; }

        /// <summary>
        /// Depth of indentation for each line; each level adds one LogIndent of four spaces.
        /// </summary>
        public int Nesting { get; set; }
        /// <summary>
        /// Stays null until the first file write creates a file. After that it holds the full path,
        /// and every later Append reopens it in append mode.
        /// </summary>
        public string LogFileName { get; set; }
        /// <summary>
        /// Folder where a new log file is created. When it is empty or null, Append skips the file
        /// and only updates the screen.
        /// </summary>
        public string LogFilePath { get; set; }

        public const string LogIndent = "    ";

        /// <summary>
        /// Set from outside, typically by a Cancel handler, and read through CancelButtonPressed.
        /// </summary>
        public bool Canceled { get; set; }

        TextBox _textBox;

        public TextBox TextBox
        {
            get { return _textBox; }
            // Assigning a box clears its earlier text, so each run starts with an empty display.
            set
            {
                _textBox = value;
                if (_textBox != null)
                {
                    _textBox.Clear();
                }
            }
        }

        public bool Errors { get; set; }
        public bool Warnings { get; set; }

        /// <summary>
        /// Errors takes priority over Warnings, so a batch with both returns Fail (2). With neither
        /// it returns Success (0).
        /// </summary>
        public ExitCodes ExitCode 
        {
            get
            {
                if (Errors)
                {
                    return ExitCodes.Fail;
                }
                if (Warnings)
                {
                    return ExitCodes.Notes;
                }
                return ExitCodes.Success;
            }
        }

        /// <summary>
        /// Builds the prefix by repeating LogIndent Nesting times; for example, Nesting 2 gives
        /// eight spaces.
        /// </summary>
        string Indent
        {
            get
            {
                string s = string.Empty;
                for (int i = 0; i < Nesting; i++)
                {
                    s += LogIndent;
                }
                return s;
            }
        }

        /// <summary>
        /// Error and Warning entries get a localized status prefix, pass through MapMessage and
        /// raise the flag that ExitCode reads. Every other entry type keeps its text unchanged.
        /// </summary>
        public void Append(string line, EventLogEntryType entryType)
        {
            switch (entryType)
            {
                case EventLogEntryType.Error:
                    line = string.Format("{0}: {1}", Properties.Resources.STATUS_FAIL, MapMessage(line));
                    Errors = true;
                    break;
                case EventLogEntryType.Warning:
                    line = string.Format("{0}: {1}", Properties.Resources.STATUS_WARNING, MapMessage(line));
                    Warnings = true;
                    break;
            }

            // The indent goes on after the status prefix, so the prefix lines up with the
            // surrounding lines.
            line = Indent + line;

            Screen(line);

            if (!string.IsNullOrEmpty(LogFilePath))
            {
                // A new stream is opened and disposed for each line, so the file holds no open
                // handle between calls and each line is on disk once Append returns.
                using (FileStream fs = CreateFileWithUniqueName())
                {
                    if (fs != null) 
                    {
                        using (StreamWriter sw = new StreamWriter(fs))
                        {
                            // Each file line starts with a local timestamp in year-month-day
                            // hour:minute:second form, then a separator and the indented text.
                            sw.WriteLine("{0:yyyy-MM-dd HH:mm:ss} -  {1}", DateTime.Now, line);
                            sw.Flush();
                        }
                    }
                }
            }
        }

        public void Append(string line)
        {
            Append(line, EventLogEntryType.Information);
        }

        /// <summary>
        /// Formats the method name and the mapped exception message with the ERROR_EXCEPTION
        /// resource and records the result as an error, which sets Errors.
        /// </summary>
        public void Append(string method, Exception ex)
        {
            Append(string.Format(Properties.Resources.ERROR_EXCEPTION, method, MapMessage(ex.Message)), EventLogEntryType.Error);
        }

        /// <summary>
        /// Copies each queued session error into the log, then clears the queue so the same errors
        /// are not reported twice.
        /// </summary>
        public void AppendSessionErrors(AccpacSession session)
        {
            for (int i = 0; i < session.Errors.Count; i++)
            {
                session.Errors.Get(i, out string errorText, out tagErrorPriority priority, out string file, out string lineNo, out string webWindow, out int winID);
                // Severe, ordinary and security errors count as errors, and so does any priority
                // not listed here. Only warnings and plain messages escape the Errors flag.
                switch (priority)
                {
                    case tagErrorPriority.ERRPRI_SEVERROR:
                    case tagErrorPriority.ERRPRI_ERROR:
                    case tagErrorPriority.ERRPRI_SECURITY:
                        Append(errorText, EventLogEntryType.Error);
                        break;
                    case tagErrorPriority.ERRPRI_MESSAGE:
                        Append(errorText, EventLogEntryType.Information);
                        break;
                    case tagErrorPriority.ERRPRI_WARNING:
                        Append(errorText, EventLogEntryType.Warning);
                        break;
                    default:
                        Append(errorText, EventLogEntryType.Error);
                        break;
                }
            }
            session.Errors.Clear();
        }

        /// <summary>
        /// Shows a line only in the text box; the file is not touched.
        /// </summary>
        public void Screen(string line)
        {
            if (TextBox == null)
            {
                return;
            }
            // The first line goes in without a leading newline, so the box does not start with a
            // blank line.
            if (TextBox.TextLength == 0)
            {
                TextBox.Text = line;
                TextBox.Refresh();
                Application.DoEvents();
                return;
            }

            if (LogFileName == null)
            {
                line = Indent + line;
            }
            string screenLine = line;
            line = Environment.NewLine + line;
            // Drops the oldest lines from the front until the new text fits within MaxLength. For
            // example, with MaxLength 10, box text "aaa\r\nbbb" and a new line "cc", the candidate
            // "\r\ncc" makes 12 characters, so "aaa\r\n" is removed, and appending gives
            // "bbb\r\ncc".
            while (line.Length + TextBox.Text.Length > TextBox.MaxLength)
            {
                int nlPos = TextBox.Text.IndexOf(Environment.NewLine, StringComparison.Ordinal);
                // When no newline is left to cut at, the box is emptied and the line goes in
                // without its leading newline. The loop stops here even if the line alone is
                // longer than MaxLength.
                if (nlPos < 0)
                {
                    TextBox.Text = string.Empty;
                    line = screenLine;
                    break;
                }
                TextBox.Text = TextBox.Text.Substring(nlPos + Environment.NewLine.Length);
            }
            TextBox.AppendText(line);
            TextBox.Refresh();
            // Repainting and pumping messages keep the box up to date while a long batch runs on
            // the UI thread.
            Application.DoEvents();
        }

        public void Screen(string method, Exception ex)
        {
            Screen(string.Format(Properties.Resources.ERROR_EXCEPTION, method, MapMessage(ex.Message)));
        }

        public void Screen(AccpacSession session)
        {
            Screen(session, null, null);
        }

        /// <summary>
        /// Queued session errors take priority: when any exist, the exception is not shown. Each
        /// error is screened, then the queue is cleared.
        /// </summary>
        public void Screen(AccpacSession session, string method, Exception exception)
        {
            try
            {
                if ((session != null) && (session.Errors.Count > 0))
                {
                    for (int idx = 0; idx < session.Errors.Count; idx++)
                    {
                        Screen(session.Errors.Item(idx));
                    }
                    session.Errors.Clear();
                }
                else
                {
                    if ((exception != null) && (method != null))
                    {
                        Screen(method, exception);
                    }
                    else if (exception != null)
                    {
                        Screen(exception.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Screen("Screen", ex);
            }
        }

        /// <summary>
        /// Reuses the file already chosen when there is one. Otherwise it creates the folder if
        /// needed and tries "Scheduler-" plus a timestamp, then the same name with " (1)", " (2)"
        /// and so on up to maxAttempts. It throws when every name is taken.
        /// </summary>
        private FileStream CreateFileWithUniqueName(int maxAttempts = 1024)
        {
            if (string.IsNullOrEmpty(LogFilePath))
            {
                throw new Exception("LogFilePath cannot be null or blank.");
            }
            if (LogFileName != null)
            {
                return new FileStream(LogFileName, FileMode.Append, FileAccess.Write);
            }
            if (!Directory.Exists(LogFilePath))
            {
                Directory.CreateDirectory(LogFilePath);
            }
            const string logFileTemplate = "Scheduler-{0}.log";
            string allFilename = string.Format(logFileTemplate, DateTime.Now.ToString("yyyyMMdd-HHmmss"));
            string filenameRoot = Path.GetFileNameWithoutExtension(allFilename);
            string fileExtension = Path.GetExtension(allFilename);

            // http://stackoverflow.com/questions/5576647/how-to-have-filestream-only-create-new-file-if-it-doesnt-exist-and-otherwise-op
            // https://msdn.microsoft.com/en-us/library/system.io.filestream.aspx

            HashSet<string> files = new HashSet<string>(Directory.GetFiles(LogFilePath));

            for (int i = 0; i < maxAttempts; i++)
            {
                string attemptFilename = (i == 0) ? allFilename : $@"{filenameRoot} ({i}){fileExtension}";
                string attemptFilepath = Path.Combine(LogFilePath, attemptFilename);
                if (files.Contains(attemptFilepath))
                {
                    continue;
                }
                try
                {
                    // CreateNew fails when the file already exists. That closes the gap between
                    // the snapshot check and creation when another process makes the same name
                    // first.
                    FileStream fs = new FileStream(attemptFilepath, FileMode.CreateNew, FileAccess.Write);
                    LogFileName = attemptFilepath;
                    return fs;
                }
                catch (DirectoryNotFoundException)
                {
                    throw; // directory does not exist
                }
                catch (DriveNotFoundException)
                {
                    throw; // invalid drive specified
                }
                catch (IOException)
                {
                    // Already exists! Continue.
                }
            }
            throw new Exception("Could not create unique filename in " + maxAttempts + " attempts"); // Could not find a unique name after maxAttempts
        }

        /// <summary>
        /// True unless the command line holds exactly one argument after the program path. With
        /// that single argument, messages go to the event log instead of dialogs.
        /// </summary>
        public static bool Interactive
        {
            get { return (Environment.GetCommandLineArgs().Length != 2); }
        }

        public static void DisplayMessage(string message)
        {
            if (Interactive)
            {
                MessageBox.Show(MapMessage(message), Properties.Resources.MSG_TITLE_INFORMATION, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                WriteToEventLog(message, EventLogEntryType.Information);
            }
        }

        public static void DisplayError(string error)
        {
            if (Interactive)
            {
                MessageBox.Show(MapMessage(error), Properties.Resources.MSG_TITLE_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                WriteToEventLog(error, EventLogEntryType.Error);
            }
        }

        public static void DisplayException(string method, Exception ex)
        {
            DisplayError(string.Format(Properties.Resources.ERROR_EXCEPTION, method, MapMessage(ex.Message)));
        }

        /// <summary>
        /// Checks, ignoring case, whether the message mentions protected memory. If so, it swaps in
        /// a resource message formatted with the product name; any other message passes through
        /// unchanged.
        /// </summary>
        public static string MapMessage(string sMessage)
        {
            if (sMessage.ToLowerInvariant().Contains("Protected memory".ToLowerInvariant()))
            {
                return string.Format(Properties.Resources.MSG_PROTECT_THE_INNOCENT, Application.ProductName);
            }
            return sMessage;
        }

        /// <summary>
        /// When interactive, the entry becomes a dialog instead: Information shows as a message and
        /// every other type as an error. Otherwise it is written under the "Application Error"
        /// source, prefixed with the product name.
        /// </summary>
        public static void WriteToEventLog(string sEntry, EventLogEntryType entryType)
        {
            if (Interactive)
            {
                if (entryType == EventLogEntryType.Information)
                {
                    DisplayMessage(sEntry);
                }
                else
                {
                    DisplayError(sEntry);
                }
                return;
            }
            try
            {
                EventLog eventLog = new EventLog { Source = "Application Error" };
                eventLog.WriteEntry(Application.ProductName + " : " + sEntry, entryType);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Pumping messages first lets a pending Cancel click run its handler and set Canceled
        /// before the value is read.
        /// </summary>
        public bool CancelButtonPressed            // Called during a loop
        {
            get
            {
                Application.DoEvents();    // Yield to the system in case Cancel or logoff was requested
                return Canceled;
            }
        }

        /// <summary>
        /// Measures a width for each column from the field metadata, optionally writes a title row
        /// with an underline, then writes the current record's values as one padded line. A width
        /// of zero hides the column.
        /// </summary>
        public void ViewRecord(AccpacView v, string[] titles, int[] idxs, bool bTitle)
        {
            // titles and idxs are matched by position, so they must be the same length.
            int[] lens = new int[titles.Length];
            if (titles.Length != idxs.Length)
            {
                throw new Exception("The number of title columns is not equal to the number of view indexes.");
            }
            try
            {
                for (int i = 0; i < lens.Length; i++)
                {
                    switch (v.Fields.get_FieldByID(idxs[i]).PresentationType)
                    {
                        // Unformatted text fields use their declared size, and byte fields are
                        // hidden. Other types use the longer of their max and min values as
                        // strings; for example, 9999 and -9999 give 5.
                        case tagFieldPresentationTypeEnum.FLD_PRESENTS_NONE:
                            switch (v.Fields.get_FieldByID(idxs[i]).Type)
                            {
                                case tagFieldTypeEnum.FLD_CHAR:
                                    lens[i] = v.Fields.get_FieldByID(idxs[i]).Size;
                                    break;
                                case tagFieldTypeEnum.FLD_BYTE:
                                    lens[i] = 0;
                                    break;
                                default:
                                    lens[i] = (v.Fields.get_FieldByID(idxs[i]).MaxValue.ToString().Length > v.Fields.get_FieldByID(idxs[i]).MinValue.ToString().Length) ?
                                                v.Fields.get_FieldByID(idxs[i]).MaxValue.ToString().Length :
                                                v.Fields.get_FieldByID(idxs[i]).MinValue.ToString().Length;
                                    break;
                            }
                            break;
                        // Masked fields show only when they are character fields, at their
                        // declared size.
                        case tagFieldPresentationTypeEnum.FLD_PRESENTS_MASK:
                            lens[i] = (v.Fields.get_FieldByID(idxs[i]).Type == tagFieldTypeEnum.FLD_CHAR) ?
                                        v.Fields.get_FieldByID(idxs[i]).Size :
                                        0;
                            break;
                        // List fields are as wide as their longest presentation string.
                        case tagFieldPresentationTypeEnum.FLD_PRESENTS_LIST:
                            AccpacViewFieldPresentsStrings olStrs = v.Fields.get_FieldByID(idxs[i]).PresentationStrings;
                            for (int j = 0; j < olStrs.Count; j++)
                            {
                                if (olStrs[j].Length > lens[i])
                                {
                                    lens[i] = olStrs[j].Length;
                                }
                            }
                            break;
                    }
                    // A title wider than its data widens the column, but hidden columns stay at
                    // zero; for example, a 6-character field titled "Customer" becomes 8 wide.
                    if ((lens[i] > 0) && (titles[i].Length > lens[i]))
                    {
                        lens[i] = titles[i].Length;
                    }
                }
                if (bTitle == true)
                {
                    StringBuilder sbt = new StringBuilder();
                    StringBuilder sbd = new StringBuilder();
                    for (int i = 0; i < titles.Length; i++)
                    {
                        if (lens[i] > 0)
                        {
                            if (sbt.Length > 0)
                            {
                                sbt.Append("  ");
                                sbd.Append("  ");
                            }
                            sbt.Append(titles[i].PadRight(lens[i]));
                            sbd.Append(new string('_', lens[i]));
                        }
                    }
                    Append(sbt.ToString());
                    Append(sbd.ToString());
                }
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < idxs.Length; i++)
                {
                    if (lens[i] > 0)
                    {
                        string s = string.Empty;
                        // List fields print their display string instead of the raw value.
                        switch (v.Fields.get_FieldByID(idxs[i]).PresentationType)
                        {
                            case tagFieldPresentationTypeEnum.FLD_PRESENTS_NONE:
                            case tagFieldPresentationTypeEnum.FLD_PRESENTS_MASK:
                                s = v.Fields.get_FieldByID(idxs[i]).Value.ToString();
                                break;
                            case tagFieldPresentationTypeEnum.FLD_PRESENTS_LIST:
                                s = v.Fields.get_FieldByID(idxs[i]).PresentationStrings.FieldString;
                                break;
                        }
                        if (sb.Length > 0)
                        {
                            sb.Append("  ");
                        }
                        sb.Append(s.PadRight(lens[i]));
                    }
                }
                if (sb.Length > 0)
                {
                    Append(sb.ToString());
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                AppendSessionErrors(v.Session);
            }
            catch (Exception ex)
            {
                Append("ViewRecord", ex);
            }
        }

        /// <summary>
        /// Returns an empty string until a file exists. Otherwise it reads the whole file again,
        /// and AppendLine ends every line with the environment's newline.
        /// </summary>
        public string LogFileContents
        {
            get
            {
                if (string.IsNullOrEmpty(LogFileName))
                {
                    return string.Empty;
                }
                StringBuilder logText = new StringBuilder();
                using (StreamReader sr = new StreamReader(LogFileName))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        logText.AppendLine(line);
                    }
                }
                return logText.ToString();
            }
        }
    }
}
