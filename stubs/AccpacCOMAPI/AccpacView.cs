// Stand-in: a view of the accounting system's COM API (see AccpacSession.cs). A view is the
// company table named by its ID; field ID n is the n-th column, and the first column is the key.
// Two optional tables describe views further: PRESENTS(VIEWID, FIELDID, MASK, LIST), where LIST
// reads "1=Open;2=Closed", and COMPOSITES(VIEWID, SEQ, COMPOSITE). View CS0120 runs the SQL that
// Browse is given on the company database instead.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace AccpacCOMAPI
{
    public class AccpacView
    {
        internal AccpacView(AccpacSession session, string viewID)
        {
            Session = session;
            ViewID = viewID;
            if (IsQuery)
            {
                Fields = new AccpacViewFields(this, new QueryResult());
                return;
            }
            QueryResult columns = session.Query("PRAGMA table_info(" + Quote(viewID) + ")");
            if (columns.Rows.Count == 0)
            {
                throw session.Error(String.Format("View {0} does not exist.", viewID));
            }
            QueryResult table = new QueryResult();
            table.Names.AddRange(columns.Rows.Select(c => Convert.ToString(c[1])));
            table.Types.AddRange(columns.Rows.Select(c => Convert.ToString(c[2])));
            Fields = new AccpacViewFields(this, table);
            if (session.TableExists("PRESENTS"))
            {
                foreach (object[] row in session.Query("SELECT FIELDID, MASK, LIST FROM PRESENTS WHERE VIEWID = @p0", viewID).Rows)
                {
                    Fields.get_FieldByID(Convert.ToInt32(row[0])).SetPresentation(Convert.ToString(row[1]), Convert.ToString(row[2]));
                }
            }
        }

        #region Properties

        public AccpacSession Session { get; }

        public string ViewID { get; }

        public AccpacViewFields Fields { get; private set; }

        /// <summary>
        /// The IDs of the views that this one is composed with, in order.
        /// </summary>
        public AccpacViewCompositeNames CompositeNames
        {
            get
            {
                AccpacViewCompositeNames names = new AccpacViewCompositeNames();
                if (!IsQuery && Session.TableExists("COMPOSITES"))
                {
                    names.AddRange(Session.Query("SELECT COMPOSITE FROM COMPOSITES WHERE VIEWID = @p0 ORDER BY SEQ", ViewID).Rows.Select(r => Convert.ToString(r[0])));
                }
                return names;
            }
        }

        public bool UnpostedRevisions
        {
            get { return false; }
        }

        /// <summary>
        /// The views handed to Compose, in the order of CompositeNames.
        /// </summary>
        public object ComposedViews { get; private set; }

        private bool IsQuery
        {
            get { return ViewID == "CS0120"; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Selects the rows that the filter, a WHERE clause as given, lets through, in key order.
        /// On view CS0120 the filter is the whole SQL statement, and its columns become the fields.
        /// </summary>
        public void Browse(string filter, bool ascending)
        {
            QueryResult result;
            if (IsQuery)
            {
                result = Session.Query(filter);
                Fields = new AccpacViewFields(this, result);
            }
            else
            {
                string where = String.IsNullOrWhiteSpace(filter) ? string.Empty : " WHERE " + filter;
                result = Session.Query("SELECT * FROM " + Quote(ViewID) + where + " ORDER BY 1" + (ascending ? " ASC" : " DESC"));
            }
            _rows = result.Rows;
            _row = -1;
        }

        /// <summary>
        /// Moves to the next browsed row; false after the last.
        /// </summary>
        public bool Fetch()
        {
            if (_rows == null || _row + 1 >= _rows.Count)
            {
                return false;
            }
            Fields.Load(_rows[++_row]);
            return true;
        }

        /// <summary>
        /// Reads the record whose key is in the buffer.
        /// </summary>
        public bool Read()
        {
            List<object[]> rows = Session.Query("SELECT * FROM " + Quote(ViewID) + " WHERE " + Quote(Fields[0].Name) + " = @p0", Fields[0].Value).Rows;
            if (rows.Count == 0)
            {
                return false;
            }
            Fields.Load(rows[0]);
            return true;
        }

        public void RecordClear()
        {
            for (int i = 0; i < Fields.Count; i++)
            {
                Fields[i].Value = Fields[i].Blank;
            }
        }

        public void Insert()
        {
            IEnumerable<int> ids = Enumerable.Range(0, Fields.Count);
            Session.Execute("INSERT INTO " + Quote(ViewID) + " (" + String.Join(", ", ids.Select(i => Quote(Fields[i].Name))) + ") VALUES (" + String.Join(", ", ids.Select(i => "@p" + i)) + ")", Fields.Values);
        }

        /// <summary>
        /// Writes the buffer over the record with the same key.
        /// </summary>
        public void Update()
        {
            IEnumerable<int> ids = Enumerable.Range(1, Fields.Count - 1);
            Session.Execute("UPDATE " + Quote(ViewID) + " SET " + String.Join(", ", ids.Select(i => Quote(Fields[i].Name) + " = @p" + i)) + " WHERE " + Quote(Fields[0].Name) + " = @p0", Fields.Values);
        }

        /// <summary>
        /// A table view has no processing of its own.
        /// </summary>
        public void Process()
        {
        }

        public void Compose(object views)
        {
            ComposedViews = views;
        }

        /// <summary>
        /// Browse already gives each row once, so the flag changes nothing here.
        /// </summary>
        public void InternalSet(int flags)
        {
        }

        public void Close()
        {
            _rows = null;
        }

        #endregion

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private List<object[]> _rows;
        private int _row;
    }

    public class AccpacViewFields
    {
        internal AccpacViewFields(AccpacView view, QueryResult columns)
        {
            _view = view;
            for (int i = 0; i < columns.Names.Count; i++)
            {
                _fields.Add(new AccpacViewField(columns.Names[i], columns.Types[i]));
            }
        }

        public int Count
        {
            get { return _fields.Count; }
        }

        /// <summary>
        /// The field at a position counted from 0.
        /// </summary>
        public AccpacViewField this[int index]
        {
            get { return _fields[index]; }
        }

        /// <summary>
        /// The field with an ID counted from 1.
        /// </summary>
        public AccpacViewField get_FieldByID(int id)
        {
            if (id < 1 || id > _fields.Count)
            {
                throw _view.Session.Error(String.Format("View {0} has no field {1}.", _view.ViewID, id));
            }
            return _fields[id - 1];
        }

        internal object[] Values
        {
            get { return _fields.Select(f => f.Value).ToArray(); }
        }

        internal void Load(object[] row)
        {
            for (int i = 0; i < _fields.Count; i++)
            {
                _fields[i].Value = (row[i] is DBNull) ? _fields[i].Blank : row[i];
            }
        }

        private readonly AccpacView _view;
        private readonly List<AccpacViewField> _fields = new List<AccpacViewField>();
    }

    /// <summary>
    /// One field, described by the declared SQLite type of its column: CHAR(n), TEXT (255),
    /// INTEGER, NUMERIC(p,s), REAL, DATE or BLOB.
    /// </summary>
    public class AccpacViewField
    {
        internal AccpacViewField(string name, string declaredType)
        {
            Name = name;
            Match match = Regex.Match(declaredType ?? string.Empty, @"^\s*(\w*)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?");
            string type = match.Groups[1].Value.ToUpperInvariant();
            int length = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0;
            int scale = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 0;
            if (type.Contains("INT"))
            {
                Set(tagFieldTypeEnum.FLD_LONG, 4, 0, 0L, int.MinValue, int.MaxValue);
            }
            else if (type == "NUMERIC" || type == "DECIMAL")
            {
                decimal max = 1m;
                for (int i = 0; i < (length > 0 ? length : 19) - scale; i++)
                {
                    max *= 10;
                }
                decimal step = 1m;
                for (int i = 0; i < scale; i++)
                {
                    step /= 10;
                }
                Set(tagFieldTypeEnum.FLD_BCD, length > 0 ? length : 19, scale, 0m, -(max - step), max - step);
            }
            else if (type == "REAL" || type == "FLOAT" || type == "DOUBLE")
            {
                Set(tagFieldTypeEnum.FLD_REAL, 8, 0, 0d, double.MinValue, double.MaxValue);
            }
            else if (type == "DATE")
            {
                Set(tagFieldTypeEnum.FLD_DATE, 4, 0, DateTime.MinValue, DateTime.MinValue, DateTime.MaxValue);
            }
            else if (type == "BLOB")
            {
                Set(tagFieldTypeEnum.FLD_BYTE, length, 0, new byte[0], null, null);
            }
            else
            {
                Set(tagFieldTypeEnum.FLD_CHAR, length > 0 ? length : 255, 0, string.Empty, string.Empty, string.Empty);
            }
            Value = Blank;
        }

        #region Properties

        public string Name { get; }

        public tagFieldTypeEnum Type { get; private set; }

        public int Size { get; private set; }

        public int Precision { get; private set; }

        public object MinValue { get; private set; }

        public object MaxValue { get; private set; }

        public object Value { get; set; }

        public tagFieldPresentationTypeEnum PresentationType { get; private set; }

        public AccpacViewFieldPresentsStrings PresentationStrings { get; private set; }

        /// <summary>
        /// The value that RecordClear puts in.
        /// </summary>
        internal object Blank { get; private set; }

        #endregion

        internal void SetPresentation(string mask, string list)
        {
            if (!String.IsNullOrEmpty(list))
            {
                PresentationType = tagFieldPresentationTypeEnum.FLD_PRESENTS_LIST;
                PresentationStrings = new AccpacViewFieldPresentsStrings(this, list);
            }
            else if (!String.IsNullOrEmpty(mask))
            {
                PresentationType = tagFieldPresentationTypeEnum.FLD_PRESENTS_MASK;
            }
        }

        private void Set(tagFieldTypeEnum type, int size, int precision, object blank, object min, object max)
        {
            Type = type;
            Size = size;
            Precision = precision;
            Blank = blank;
            MinValue = min;
            MaxValue = max;
        }
    }

    /// <summary>
    /// The strings that a list field shows for its values.
    /// </summary>
    public class AccpacViewFieldPresentsStrings
    {
        internal AccpacViewFieldPresentsStrings(AccpacViewField field, string list)
        {
            _field = field;
            foreach (string pair in list.Split(';'))
            {
                int eq = pair.IndexOf('=');
                _strings.Add(new KeyValuePair<string, string>(pair.Substring(0, Math.Max(eq, 0)).Trim(), pair.Substring(eq + 1)));
            }
        }

        public int Count
        {
            get { return _strings.Count; }
        }

        public string this[int index]
        {
            get { return _strings[index].Value; }
        }

        /// <summary>
        /// The string for the field's current value; empty when the list has none.
        /// </summary>
        public string FieldString
        {
            get { return _strings.FirstOrDefault(s => s.Key == Convert.ToString(_field.Value)).Value ?? string.Empty; }
        }

        private readonly AccpacViewField _field;
        private readonly List<KeyValuePair<string, string>> _strings = new List<KeyValuePair<string, string>>();
    }

    public class AccpacViewCompositeNames : List<string>
    {
        public string Item(int index)
        {
            return this[index];
        }
    }
}
