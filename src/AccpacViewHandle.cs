/*
 * Wraps one AccpacView, opened by id through an AccpacDBLink, and passes record calls through to
 * it. Open must run first: until then View is null, so Read, Fetch, Field and the other
 * pass-through members throw, while Compose and Close do nothing. Compose links this view to other
 * opened handles, matched by view id. Close releases the COM object, and the finalizer calls Close
 * if the caller did not.
 */
using System;
using System.Runtime.InteropServices;

using AccpacCOMAPI;

namespace XQScheduler
{
    public class AccpacViewHandle
    {
        public AccpacViewHandle(String viewId)
        {
            // Trimming drops trailing padding such as that in the eight-character ROTOID strings;
            // a null id throws here.
            _viewId = viewId.Trim();
        }

        public AccpacView View
        {
            get { return _view; }
        }

        public void Open(AccpacDBLink link)
        {
            link.OpenView(_viewId, out _view);
        }

        public void Compose(params AccpacViewHandle[] views)
        {
            if (View != null && views != null)
            {
                View.Compose(Composites(views));
            }
        }

        public void Close()
        {
            if (View != null)
            {
                _view.Close();
                if (Marshal.IsComObject(_view))
                {
                    Marshal.FinalReleaseComObject(_view);
                }
                // Nulling the field makes any later Close, including the one from the finalizer,
                // do nothing.
                _view = null;
            }
        }

        /// <summary>
        /// Builds one slot per composite name of this view, holding the supplied view whose trimmed
        /// ViewID equals that name, or null if none does. With names A, B, C and handles for C and
        /// A, the result is [A's view, null, C's view]. Every supplied handle must already be open.
        /// Returns null when the view lists no composite names.
        /// </summary>
        private Object Composites(params AccpacViewHandle[] views)
        {
            AccpacViewCompositeNames names = View.CompositeNames;

            if (names == null) { return null; }
            if (names.Count < 1) { return null; }

            Object[] comps = new Object[names.Count];

            for (int i = 0; i < names.Count; i++)
            {
                comps[i] = null;

                foreach (AccpacViewHandle vh in views)
                {
                    String name = names.Item(i).Trim();

                    if (vh.View.ViewID.Trim().Equals(name))
                    {
                        comps[i] = vh.View;
                        break;
                    }
                }
            }

            if (Marshal.IsComObject(names))
            {
                Marshal.FinalReleaseComObject(names);
            }

            return comps;
        }

        public Object GetValue(int idx)
        {
            return Field(idx).Value;
        }

        public Boolean Read()
        {
            return View.Read();
        }

        public void Browse(String filter, Boolean ascending)
        {
            View.Browse(filter, ascending);
        }

        public Boolean Fetch()
        {
            return View.Fetch();
        }

        public void RecordClear()
        {
            View.RecordClear();
        }

        public void Insert()
        {
            View.Insert();
        }

        public void Update()
        {
            View.Update();
        }

        public void Process()
        {
            View.Process();
        }

        public Boolean UnpostedRevisions
        {
            get
            {
                return View.UnpostedRevisions;
            }
        }

        public AccpacViewField Field(int idx)
        {
            return View.Fields.get_FieldByID(idx);
        }

        ~AccpacViewHandle()
        {
            Close();
        }

        private AccpacView _view;

        private readonly String _viewId;
    }
}
