using System;
using System.Runtime.InteropServices;
using AccpacCOMAPI;
using TaiRox.AccpacAPI;

namespace XQScheduler
{
    /// <summary>
    /// Simple wrapper class for opening queries with a full set of fields
    /// </summary>
    public class CSQuery : IDisposable
    {
        #region constant declarations
        /// <summary>
        /// View ID for the multi-line custom SQL query view; each instance opens its own copy.
        /// </summary>
        private static readonly string CSQRY_VIEWID = "CS0120";
        #endregion

        #region instance variables
        private AccpacView _vCSQRY;       // a multi-line custom SQL query view
        private bool _disposed;
        #endregion

        #region constructor
        /// <summary>
        /// Open a Sage Accpac .NET API View object based on a supplied SQL
        /// </summary>
        /// <param name="dbLink"></param>
        /// <param name="sqlStatement"></param>
        public CSQuery(AccpacDBLink dbLink, string sqlStatement)
        {
            // Arguments are checked before any view is opened, so a rejected call leaves nothing
            // to release.
            if (dbLink == null)
            {
                throw new ArgumentException("dbLink is null");
            }
            if (String.IsNullOrWhiteSpace(sqlStatement))
            {
                throw new ArgumentException("sqlStatement is null or blank");
            }
            try
            {
                dbLink.OpenView(CSQRY_VIEWID, out _vCSQRY);
                // The view must be opened before Browse can attach the SQL statement to it.
                _vCSQRY.Browse(sqlStatement, true);
                // Applied after Browse, once the statement is attached.
                _vCSQRY.InternalSet((int)(tagAccpacInternal.accpacUnique));
            }
            catch (Exception ex)
            {
                // Drop the partly opened view before rethrowing; the original error is kept as the
                // inner exception.
                CloseQuery();
                throw new Exception("CSQuery: error executing stmt ", ex);
            }
        }

        /// <summary>
        /// The finalizer path does the same work as Dispose, because Dispose(bool) ignores its
        /// flag.
        /// </summary>
        ~CSQuery()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable members

        public void Dispose()
        {
            // Repeat calls to Dispose do nothing once the flag is set.
            if (!this._disposed)
            {
                // Call our helper method
                // Specifying "true" signifies that we want to clean up managed resources.
                Dispose(true);

                // Tell the garbage collector that Dispose has already done its work for this instance 
                // and that it does not need to run this instance's finalizer.
                GC.SuppressFinalize(this);
                this._disposed = true;
            }
        }

        protected void Dispose(bool disposing)
        {
            CloseQuery();
        }
        #endregion

        /// <summary>
        /// Close the object
        /// </summary>
        private void CloseQuery()
        {
            // Close and release the AccpacView object so Sage Accpac will release the record lock
            if (_vCSQRY != null)
            {
                _vCSQRY.Close();
                if (Marshal.IsComObject(_vCSQRY))
                {
                    Marshal.FinalReleaseComObject(_vCSQRY);
                }
            }
            _vCSQRY = null;
        }

        /// <summary>
        /// Return the number of fields in the query result set
        /// </summary>
        /// <returns></returns>
        public int QueryFields()
        {
            // Throws after Dispose, because the view reference is then null; this applies to every
            // query member.
            return _vCSQRY.Fields.Count;
        }

        /// <summary>
        /// Return a new CSQueryField object with the field definition
        /// </summary>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public CSQueryField QueryField(int fieldIndex)
        {
            AccpacViewField vField = _vCSQRY.Fields[fieldIndex];
            // Length comes from the field Size and Decimals from its Precision, so callers can
            // size and format columns.
            return new CSQueryField
            {
                ColumnName = vField.Name,
                Type = vField.Type,
                Length = vField.Size,
                Decimals = vField.Precision
            };
        }

        /// <summary>
        /// Fetch the next row from the query buffers. Returns true if successful.
        /// </summary>
        /// <returns></returns>
        public bool QueryFetch()
        {
            // Call before reading the first row's values; false ends the read loop.
            return _vCSQRY.Fetch();
        }

        /// <summary>
        /// Return a query value as a string. Caller needs to manage type conversion.
        /// </summary>
        /// <param name="fieldIndex"></param>
        /// <returns></returns>
        public string QueryFieldValue(int fieldIndex)
        {
            // The caller converts the text using the Type and Decimals from QueryField.
            return _vCSQRY.Fields[fieldIndex].Value.ToString();
        }

    }

    public class CSQueryField
    {
        public string ColumnName;
        public tagFieldTypeEnum Type;
        public int Length;
        public int Decimals;
    }
}
