/*
 * Wraps one COM session with the accounting system. Callers set CompanyId, UserId and Password,
 * and optionally SystemDate, which defaults to construction time, before calling Login. After a
 * successful login, CompanyDbLink and SystemDbLink open their database links on first read and
 * cache them. IsAppActive reads through the company link. Logoff, a failed Login and the finalizer
 * all call Release, which closes the links, then the session, and frees their COM references.
 */
using System;
using System.Runtime.InteropServices;
using AccpacCOMAPI;

namespace XQScheduler
{
    /// <summary>
    /// Object to Accpac.
    /// </summary>
    public class AccpacLink
    {
        private AccpacDBLink _companyDbLink;
        private AccpacDBLink _systemDbLink;

        public AccpacLink()
        {
            _companyDbLink = null;
            _systemDbLink = null;
            SystemDate = DateTime.Now;
        }

        #region Properties

        /// <summary>
        /// Get or set Company Id to process.
        /// </summary>
        public string CompanyId 
        { 
            get; 
            set; 
        }

        public string UserId 
        { 
            get; 
            set; 
        }

        public string Password 
        { 
            get; 
            set; 
        }

        public AccpacSession Session 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// System date.
        /// </summary>
        public DateTime SystemDate 
        { 
            get; 
            set; 
        }

        #endregion

        #region Methods

        /// <summary>
        /// Login to Accpac database.
        /// </summary>
        /// <param name="log">Logging object.</param>
        public bool Login(Logging log)
        {
            // With bTest false, a failure is written through log.Append as an Error entry instead
            // of to the screen.
            return (Login(log, false));
        }

        /// <summary>
        /// Login to Accpac database.
        /// </summary>
        public bool Login(Logging log, bool bTest)
        {
            try
            {
                Session = new AccpacSession();
                Session.Init("", "XQ", "XQ9999", "61A");

                // Without increased password complexity the password is upper-cased before
                // opening, so "Abc1" is sent as "ABC1".
                if (TaiRox.AccpacAPI.AccpacConfig.GetInstance().SupportsIncreasedPasswordComplexity)
                {
                    Session.Open(UserId, Password, CompanyId, SystemDate, 1, "");
                }
                else
                {
                    Session.Open(UserId, Password.ToUpper(), CompanyId, SystemDate, 1, "");
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure in Init or Open tears down the partial session, so Session is null
                // after a false return.
                Release();
                // With no log, a failure just returns false and reports nothing.
                if (log == null)
                {
                    return false;
                }

                // Test mode shows the error on screen instead of recording a log entry.
                if (!bTest)
                {
                    log.Append(String.Format(Properties.Resources.ERROR_CONNECT_FAILED, CompanyId, ex.Message), System.Diagnostics.EventLogEntryType.Error);
                }
                else
                {
                    log.Screen(String.Format(Properties.Resources.ERROR_CONNECT_FAILED, CompanyId, ex.Message));
                }
                return false;

            }
        }

        /// <summary>
        /// Logoff. Release session.
        /// </summary>
        public void Logoff()
        {
            Release();
        }

        /// <summary>
        /// Gets company database link.
        /// </summary>
        public AccpacDBLink CompanyDbLink
        {
            get 
            {
                // The link is opened on the first read after a session opens and reused until
                // Release clears it; with no open session this returns null.
                if (_companyDbLink == null)
                {
                    if (Session != null && Session.IsOpened)
                    {
                        _companyDbLink = Session.OpenDBLink(tagDBLinkTypeEnum.DBLINK_COMPANY, tagDBLinkFlagsEnum.DBLINK_FLG_READWRITE);
                    }
                }
                return _companyDbLink;
            }
        }

        /// <summary>
        /// Gets system database link.
        /// </summary>
        public AccpacDBLink SystemDbLink
        {
            get 
            { 
                if (_systemDbLink == null)
                {
                    if (Session != null && Session.IsOpened)
                    {
                        _systemDbLink = Session.OpenDBLink(tagDBLinkTypeEnum.DBLINK_SYSTEM, tagDBLinkFlagsEnum.DBLINK_FLG_READWRITE);
                    }
                }
                return _systemDbLink;
            }
        }


        /// <summary>
        /// Dispose AccpacSession.
        /// </summary>
        private void Release()
        {
            // Links are closed before the session that owns them; Session is set to null even when
            // it was never opened.
            if (Session != null)
            {
                if (Session.IsOpened)
                {
                    if (_companyDbLink != null)
                    {
                        _companyDbLink.Close();
                        // FinalReleaseComObject drops every runtime wrapper reference at once, so
                        // the COM object is freed now instead of at a later garbage collection.
                        if (Marshal.IsComObject(_companyDbLink))
                        {
                            Marshal.FinalReleaseComObject(_companyDbLink);
                        }
                        _companyDbLink = null;
                    }
                    if (_systemDbLink != null)
                    {
                        _systemDbLink.Close();
                        if (Marshal.IsComObject(_systemDbLink))
                        {
                            Marshal.FinalReleaseComObject(_systemDbLink);
                        }
                        _systemDbLink = null;
                    }
                    Session.Close();
                    if (Marshal.IsComObject(Session))
                    {
                        Marshal.FinalReleaseComObject(Session);
                    }
                }
            }
            Session = null;
        }

        #endregion
        
        #region Destructor

        /// <summary>
        /// Runs Release during finalization so an undisposed instance still closes its session.
        /// </summary>
        ~AccpacLink()
        {
            Release();
        }

        #endregion

        /// <summary>
        /// Returns true for the first entry whose PgmID equals appid exactly and that is installed,
        /// and whose PgmVer is at least appVer by invariant, case-insensitive string order. For
        /// example, PgmVer "62A" against appVer "61A" compares positive, so the result is true. An
        /// empty appVer skips the version check.
        /// </summary>
        public bool IsAppActive(string appid, string appVer="")
        {
            if (Session == null)
            {
                return false;
            }
            // Reading CompanyDbLink here opens the company link if this session has not opened it
            // yet.
            AccpacActiveApp accpacActiveApp = CompanyDbLink.GetActiveApp();
            for (int idx = 0; idx < accpacActiveApp.Count; idx++)
            {
                AccpacApplication accpacApplication = accpacActiveApp.Item(idx);
                if (accpacApplication.PgmID.Equals(appid))
                {
                    // A matching entry that is not installed does not end the scan; later entries
                    // are still checked.
                    if (accpacApplication.IsInstalled)
                    {
                        if (string.IsNullOrEmpty(appVer))
                        {
                            return true;
                        }

                        return String.Compare(accpacApplication.PgmVer, appVer, StringComparison.InvariantCultureIgnoreCase) >= 0;
                    }
                }
            }
            return false;
        }

    }
}
