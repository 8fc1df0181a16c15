/*
 * Exercises view handles, SQL queries and the logger's session-error and record output against a
 * company database that the constructor fills with promise rows and composite and presentation
 * tables, then signs in to. xUnit builds a fresh instance for each test, so every test starts from
 * the same three XQ0334 rows and an empty log TextBox. Dispose undoes the per-test state: culture,
 * session, then the company itself. Most assertions read the logger's TextBox text.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AccpacCOMAPI;
using XQScheduler.Properties;
using Xunit;

namespace XQScheduler.Tests
{
    /// <summary>
    /// Views, SQL queries and session errors on a signed-in stand-in company with XQ0334 (XQPROM).
    /// </summary>
    public sealed class ViewTests : IDisposable
    {
        private readonly Company _company = new Company();
        private readonly AccpacLink _link = new AccpacLink { CompanyId = Company.ID, UserId = "ADMIN", Password = "ADMIN" };
        private readonly Logging _log = new Logging { TextBox = new TextBox() };
        /// <summary>
        /// Captured at construction so Dispose can restore it after a test switches the thread to
        /// en-US.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public ViewTests()
        {
            // Seeds IDs 1 and 3 for customer 1100 and ID 2 for 1200, with IDs 2 and 3 at status 1.
            // COMPOSITES lists XQ0334's composites out of SEQ order and includes XQ0999, which no
            // test opens. PRESENTS gives one field a mask and another the list 0=Open;1=Closed.
            _company.Execute(
                "CREATE TABLE XQ0334 (ID INTEGER PRIMARY KEY, DELETED INTEGER, CREATEDON DATE, CREATEDBY CHAR(8), MODIFIEDON DATE, MODIFIEDBY CHAR(8), " +
                "IDCOMP CHAR(6), IDCUST CHAR(12), CODECURN CHAR(3), DATEPROM DATE, AMTPROM NUMERIC(19,3), AMTPAID NUMERIC(19,3), REVISITON DATE, " +
                "REVISITAT INTEGER, ASSIGNEDTO CHAR(8), STATUS INTEGER, NOTES BLOB, ENTITYNAME CHAR(60), NAME CHAR(60), NAMECOMP CHAR(60), PROCESSCMD INTEGER);" +
                "INSERT INTO XQ0334 (ID, IDCUST, DATEPROM, AMTPROM, STATUS) VALUES (1, '1100', '2026-01-05', 100.5, 0), (2, '1200', '2026-02-01', 20, 1), (3, '1100', '2026-03-01', 7.25, 1);" +
                "CREATE TABLE XQ0332 (ID INTEGER); CREATE TABLE XQ0525 (ID INTEGER);" +
                "CREATE TABLE COMPOSITES (VIEWID CHAR(8), SEQ INTEGER, COMPOSITE CHAR(8));" +
                "INSERT INTO COMPOSITES VALUES ('XQ0334', 2, 'XQ0999'), ('XQ0334', 1, 'XQ0525'), ('XQ0334', 3, 'XQ0332');" +
                "CREATE TABLE PRESENTS (VIEWID CHAR(8), FIELDID INTEGER, MASK CHAR(20), LIST CHAR(60));" +
                "INSERT INTO PRESENTS VALUES ('XQ0334', 8, '%-12C', NULL), ('XQ0334', 16, NULL, '0=Open;1=Closed');");
            // Every test needs a signed-in session, so a failed login fails the test here in the
            // constructor.
            Assert.True(_link.Login(_log));
        }

        /// <summary>
        /// Logs off before disposing the company, so the session is ended while its database still
        /// exists.
        /// </summary>
        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            _link.Logoff();
            _company.Dispose();
        }

        /// <summary>
        /// Each call makes a new handle opened on the company link; closing it is left to the
        /// caller.
        /// </summary>
        private AccpacViewHandle Open(string viewId)
        {
            AccpacViewHandle view = new AccpacViewHandle(viewId);
            view.Open(_link.CompanyDbLink);
            return view;
        }

        [Fact]
        public void WorksATableView()
        {
            AccpacViewHandle view = Open(XQPROM.ROTOID);
            // With false the filtered rows come back by descending key: ID 3, then ID 1, then
            // Fetch returns false.
            view.Browse("IDCUST = '1100'", false);
            Assert.True(view.Fetch());
            // The INTEGER key reads back as a long and the NUMERIC amount as a decimal.
            Assert.Equal(3L, view.GetValue(XQPROM.IDX_ID));
            Assert.Equal(7.25m, view.GetValue(XQPROM.IDX_AMTPROM));
            Assert.True(view.Fetch());
            Assert.Equal(1L, view.GetValue(XQPROM.IDX_ID));
            Assert.False(view.Fetch());

            view.RecordClear();
            // After RecordClear a character field reads as an empty string, not null.
            Assert.Equal(string.Empty, view.GetValue(XQPROM.IDX_IDCUST));
            view.Field(XQPROM.IDX_ID).Value = 10;
            view.Field(XQPROM.IDX_IDCUST).Value = "1300";
            view.Insert();
            // Clearing and re-reading by key shows the Insert reached the table rather than just
            // staying in the record buffer.
            view.RecordClear();
            view.Field(XQPROM.IDX_ID).Value = 10;
            Assert.True(view.Read());
            Assert.Equal("1300", view.GetValue(XQPROM.IDX_IDCUST));
            view.Field(XQPROM.IDX_AMTPROM).Value = 55.5m;
            view.Update();
            // Update then Process; the re-read below shows 55.5 was stored.
            view.Process();
            view.RecordClear();
            view.Field(XQPROM.IDX_ID).Value = 10;
            Assert.True(view.Read());
            Assert.Equal(55.5m, view.GetValue(XQPROM.IDX_AMTPROM));
            view.Field(XQPROM.IDX_ID).Value = 99;
            // A key with no row makes Read return false instead of throwing.
            Assert.False(view.Read());
            Assert.False(view.UnpostedRevisions);

            view.Close();
            // A second Close is harmless, and the handle's View is null afterwards.
            view.Close();
            Assert.Null(view.View);
        }

        [Fact]
        public void ComposeOrdersViewsByCompositeNames()
        {
            AccpacViewHandle promises = Open(XQPROM.ROTOID);
            AccpacViewHandle disputes = Open(XQDSPINV.ROTOID);
            AccpacViewHandle invoices = Open(XQARINV.ROTOID);
            promises.Compose(disputes, invoices);
            // Slots follow COMPOSITES SEQ 1, 2, 3 regardless of argument order: SEQ 1 holds
            // invoices, SEQ 2 names XQ0999, which no view passed matches, so it stays null, and
            // SEQ 3 holds disputes.
            Assert.Equal(new object[] { invoices.View, null, disputes.View }, (object[])promises.View.ComposedViews);

            // A view without composite names is composed with nothing.
            disputes.Compose(promises);
            Assert.Null(disputes.View.ComposedViews);
        }

        [Fact]
        public void QueryGivesColumnsAndRowsAsText()
        {
            using (CSQuery query = new CSQuery(_link.CompanyDbLink, "SELECT IDCUST, AMTPROM, DATEPROM FROM XQ0334 WHERE STATUS = 1 ORDER BY ID"))
            {
                // Counts result columns, not rows.
                Assert.Equal(3, query.QueryFields());
                CSQueryField customer = query.QueryField(0);
                // Column metadata comes from the table definitions: CHAR(12) gives FLD_CHAR of
                // length 12 and NUMERIC(19,3) gives FLD_BCD 19 with 3 decimals.
                Assert.Equal(("IDCUST", tagFieldTypeEnum.FLD_CHAR, 12, 0), (customer.ColumnName, customer.Type, customer.Length, customer.Decimals));
                CSQueryField amount = query.QueryField(1);
                Assert.Equal(("AMTPROM", tagFieldTypeEnum.FLD_BCD, 19, 3), (amount.ColumnName, amount.Type, amount.Length, amount.Decimals));
                Assert.Equal(tagFieldTypeEnum.FLD_DATE, query.QueryField(2).Type);

                Assert.True(query.QueryFetch());
                // Status-1 rows in ID order are ID 2 then ID 3; values come back as text without
                // padded decimals, so 20 reads "20" and not "20.000".
                Assert.Equal("1200", query.QueryFieldValue(0));
                Assert.Equal("20", query.QueryFieldValue(1));
                Assert.True(query.QueryFetch());
                Assert.Equal("7.25", query.QueryFieldValue(1));
                Assert.False(query.QueryFetch());
            }
        }

        [Fact]
        public void QueryRefusesMissingLinkBlankAndBadSql()
        {
            // A null link and whitespace-only SQL are refused with ArgumentException before
            // anything runs.
            Assert.Throws<ArgumentException>(() => new CSQuery(null, "SELECT 1"));
            Assert.Throws<ArgumentException>(() => new CSQuery(_link.CompanyDbLink, "  "));
            Exception ex = Assert.Throws<Exception>(() => new CSQuery(_link.CompanyDbLink, "SELECT * FROM NOSUCHTABLE"));
            // Failed SQL is wrapped in a plain Exception whose message ends in a space, with the
            // COMException naming the table as its inner exception.
            Assert.Equal("CSQuery: error executing stmt ", ex.Message);
            Assert.Contains("NOSUCHTABLE", Assert.IsType<COMException>(ex.InnerException).Message);
        }

        [Fact]
        public void SessionErrorsAreLoggedByPriorityAndCleared()
        {
            AccpacErrors errors = _link.Session.Errors;
            errors.Put("note", tagErrorPriority.ERRPRI_MESSAGE);
            errors.Put("careful", tagErrorPriority.ERRPRI_WARNING);
            errors.Put("bad", tagErrorPriority.ERRPRI_ERROR);
            errors.Put("worse", tagErrorPriority.ERRPRI_SEVERROR);
            errors.Put("denied", tagErrorPriority.ERRPRI_SECURITY);
            // An undefined priority is logged the same way as the error priorities.
            errors.Put("odd", (tagErrorPriority)99);
            _log.AppendSessionErrors(_link.Session);
            // Plain messages get no prefix, warnings get "Warning: ", and error, severe, security
            // and unknown priorities all get "Fail: ", one per line in the order put.
            Assert.Equal(string.Join(Environment.NewLine, "note", "Warning: careful", "Fail: bad", "Fail: worse", "Fail: denied", "Fail: odd"), _log.TextBox.Text);
            Assert.Equal(0, errors.Count);
            // Any Fail line sets the log's exit code to Fail.
            Assert.Equal(Logging.ExitCodes.Fail, _log.ExitCode);
        }

        [Fact]
        public void ScreenShowsSessionErrorsBeforeAnException()
        {
            Exception ex = new Exception("boom");
            _link.Session.Errors.Put("session says no", tagErrorPriority.ERRPRI_ERROR);
            // With session errors pending, Screen logs only those and clears them; the exception
            // text is not written on this call.
            _log.Screen(_link.Session, "Run", ex);
            Assert.Equal("session says no", _log.TextBox.Text);
            Assert.Equal(0, _link.Session.Errors.Count);

            // With no session errors left, the same call now logs the exception through
            // ERROR_EXCEPTION.
            _log.Screen(_link.Session, "Run", ex);
            Assert.EndsWith(string.Format(Resources.ERROR_EXCEPTION, "Run", "boom"), _log.TextBox.Text);
        }

        [Fact]
        public void ViewRecordPrintsTitledTableWithWidthsFromFieldDefinitions()
        {
            // In en-US the latest date's text is longer than the earliest's.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            AccpacViewHandle view = Open(XQPROM.ROTOID);
            // Unlike the other tests, Browse is called with true here.
            view.Browse("ID = 1", true);
            Assert.True(view.Fetch());
            string[] titles = { "ID", "Customer", "Amount", "Promised", "Promise Status", "Notes" };
            int[] idxs = { XQPROM.IDX_ID, XQPROM.IDX_IDCUST, XQPROM.IDX_AMTPROM, XQPROM.IDX_DATEPROM, XQPROM.IDX_STATUS, XQPROM.IDX_NOTES };
            _log.ViewRecord(view.View, titles, idxs, true);

            // ID: int.MinValue's text; Customer: CHAR(12) with a mask; Amount: -9999999999999999.999;
            // Promised: "12/31/9999 11:59:59 PM"; Promise Status: its title, longer than "Closed".
            int[] widths = { 11, 12, 21, 22, 14 };
            string[] lines = _log.TextBox.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // Three lines: titles, underscores, and the one fetched row.
            Assert.Equal(3, lines.Length);
            // Five segments for six titles, so the Notes BLOB column adds none; columns are joined
            // by two spaces, so "ID" is padded to 11 and followed by two spaces before "Customer".
            Assert.Equal(string.Join("  ", Array.ConvertAll(widths, w => new string('_', w))), lines[1]);
            Assert.StartsWith("ID           Customer      Amount", lines[0]);
            Assert.StartsWith("1            1100          100.5", lines[2]);
            // The last printed column is still padded to its width: "Open" plus ten spaces makes
            // 14.
            Assert.EndsWith("Open          ", lines[2]);

            view.Close();
            view.Open(_link.CompanyDbLink);
            // An unknown field index is logged as a Fail line instead of throwing.
            _log.ViewRecord(view.View, new[] { "Missing" }, new[] { 99 }, false);
            Assert.EndsWith("Fail: View XQ0334 has no field 99.", _log.TextBox.Text);
            // Six titles with one index throws instead of logging.
            Assert.Throws<Exception>(() => _log.ViewRecord(view.View, titles, new[] { 1 }, false));
        }
    }
}
