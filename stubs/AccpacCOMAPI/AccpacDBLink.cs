// Stand-in: a link to the company database of the accounting system's COM API (see
// AccpacSession.cs). Company and system links both work on the company's SQLite file.
using System;
using System.Collections.Generic;

namespace AccpacCOMAPI
{
    public class AccpacDBLink
    {
        internal AccpacDBLink(AccpacSession session)
        {
            _session = session;
        }

        /// <summary>
        /// The applications of table APPS(PGMID, PGMVER, INSTALLED).
        /// </summary>
        public AccpacActiveApp GetActiveApp()
        {
            AccpacActiveApp apps = new AccpacActiveApp();
            foreach (object[] row in _session.Query("SELECT PGMID, PGMVER, INSTALLED FROM APPS").Rows)
            {
                apps.Add(new AccpacApplication(Convert.ToString(row[0]), Convert.ToString(row[1]), Convert.ToInt32(row[2]) != 0));
            }
            return apps;
        }

        /// <summary>
        /// The view named by the trimmed view ID: a table of the company database, or the SQL
        /// query view CS0120.
        /// </summary>
        public void OpenView(string viewID, out AccpacView view)
        {
            view = new AccpacView(_session, viewID.Trim());
        }

        public void Close()
        {
        }

        private readonly AccpacSession _session;
    }

    public class AccpacActiveApp : List<AccpacApplication>
    {
        public AccpacApplication Item(int index)
        {
            return this[index];
        }
    }

    public class AccpacApplication
    {
        internal AccpacApplication(string pgmID, string pgmVer, bool installed)
        {
            PgmID = pgmID;
            PgmVer = pgmVer;
            IsInstalled = installed;
        }

        public string PgmID { get; }

        public string PgmVer { get; }

        public bool IsInstalled { get; }
    }
}
