// Stand-in: a plain replacement for the accounting system's COM API (the host program, which is
// not rebuilt), so that the library's code runs. A company is the SQLite file <COMPANYID>.db in
// the folder named by the environment variable ACCPAC_DATA; its table USERS(USERID, PASSWORD)
// holds who may sign in. Every failure puts its text into Errors and throws a COMException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;

namespace AccpacCOMAPI
{
    public class AccpacSession
    {
        #region Properties

        public AccpacErrors Errors { get; } = new AccpacErrors();

        public bool IsOpened { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// The stand-in serves any application alike, so there is nothing to keep.
        /// </summary>
        public void Init(string objectHandle, string appID, string programName, string appVersion)
        {
        }

        /// <summary>
        /// Signs in to the company; the password is compared exactly.
        /// </summary>
        public void Open(string userID, string password, string databaseID, DateTime sessionDate, int flags, string reserved)
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("ACCPAC_DATA") ?? string.Empty, databaseID + ".db");
            if (!File.Exists(path))
            {
                throw Error(String.Format("Company {0} does not exist.", databaseID));
            }
            _path = path;
            if (Query("SELECT USERID FROM USERS WHERE USERID = @p0 AND PASSWORD = @p1", userID, password).Rows.Count == 0)
            {
                _path = null;
                throw Error("Invalid user ID or password.");
            }
            IsOpened = true;
        }

        public AccpacDBLink OpenDBLink(tagDBLinkTypeEnum linkType, tagDBLinkFlagsEnum flags)
        {
            if (!IsOpened)
            {
                throw Error("The session is not open.");
            }
            return new AccpacDBLink(this);
        }

        public void Close()
        {
            IsOpened = false;
            _path = null;
        }

        #endregion

        #region Database

        /// <summary>
        /// The columns and rows of a query on the company database, values given as parameters
        /// @p0, @p1, ...
        /// </summary>
        internal QueryResult Query(string sql, params object[] args)
        {
            return Run(sql, args, true);
        }

        internal void Execute(string sql, params object[] args)
        {
            Run(sql, args, false);
        }

        internal bool TableExists(string name)
        {
            return Query("SELECT name FROM sqlite_master WHERE type = 'table' AND name = @p0", name).Rows.Count > 0;
        }

        /// <summary>
        /// Puts the text into Errors and gives the exception to throw.
        /// </summary>
        internal COMException Error(string text)
        {
            Errors.Put(text, tagErrorPriority.ERRPRI_ERROR);
            return new COMException(text);
        }

        private QueryResult Run(string sql, object[] args, bool read)
        {
            if (_path == null)
            {
                throw Error("The session is not open.");
            }
            try
            {
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + _path + ";Version=3"))
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                {
                    connection.Open();
                    for (int i = 0; i < args.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, args[i]);
                    }
                    QueryResult result = new QueryResult();
                    if (!read)
                    {
                        command.ExecuteNonQuery();
                        return result;
                    }
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            result.Names.Add(reader.GetName(i));
                            result.Types.Add(reader.GetDataTypeName(i));
                        }
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            result.Rows.Add(row);
                        }
                    }
                    return result;
                }
            }
            catch (Exception ex) when (ex is SqliteException || ex is FormatException)
            {
                throw Error(ex.Message);
            }
        }

        #endregion

        private string _path;
    }

    /// <summary>
    /// Column names, declared column types and rows of one query.
    /// </summary>
    internal class QueryResult
    {
        internal List<string> Names { get; } = new List<string>();
        internal List<string> Types { get; } = new List<string>();
        internal List<object[]> Rows { get; } = new List<object[]>();
    }

    /// <summary>
    /// The session's errors, oldest first.
    /// </summary>
    public class AccpacErrors
    {
        public int Count
        {
            get { return _errors.Count; }
        }

        public string Item(int index)
        {
            return _errors[index].Key;
        }

        public void Get(int index, out string text, out tagErrorPriority priority, out string file, out string line, out string webWindow, out int winID)
        {
            text = _errors[index].Key;
            priority = _errors[index].Value;
            file = string.Empty;
            line = string.Empty;
            webWindow = string.Empty;
            winID = 0;
        }

        public void Put(string text, tagErrorPriority priority)
        {
            _errors.Add(new KeyValuePair<string, tagErrorPriority>(text, priority));
        }

        public void Clear()
        {
            _errors.Clear();
        }

        private readonly List<KeyValuePair<string, tagErrorPriority>> _errors = new List<KeyValuePair<string, tagErrorPriority>>();
    }
}
