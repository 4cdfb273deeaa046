// Stand-in of Android.Widget.AdapterView, ListView and Spinner for the device host: rows come from the app's adapter in a layout pass on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        internal readonly List<View> Headers = new List<View>();
        internal readonly List<bool> HeaderSelectable = new List<bool>();
        internal readonly List<View> Rows = new List<View>();
        private IAdapter adapter;
        private int selected = -1;

        protected AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal IAdapter RawAdapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                selected = value != null && value.Count > 0 ? 0 : -1;
                RequestLayout();
            }
        }

        public int Count
        {
            get { return Headers.Count + (adapter == null ? 0 : adapter.Count); }
        }

        public int SelectedItemPosition
        {
            get { return selected; }
        }

        public Java.Lang.Object SelectedItem
        {
            get { return selected < 0 ? null : GetItemAtPosition(selected); }
        }

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            if (position < Headers.Count)
            {
                // A header always yields null here, because AddHeaderView drops its data argument,
                // while Android returns that data object for the header's position.
                return null;
            }
            return adapter?.GetItem(position - Headers.Count);
        }

        public virtual void SetSelection(int position)
        {
            selected = position;
            OnSelectionSet();
        }

        internal virtual void OnSelectionSet()
        {
        }

        internal override void Layout()
        {
            // A row view is made for every adapter item on each pass, where Android creates views
            // only for the rows on screen.
            int count = adapter == null ? 0 : adapter.Count;
            var old = Rows.ToList();
            Rows.Clear();
            for (int i = 0; i < count; i++)
            {
                View convert = i < old.Count ? old[i] : null;
                View row = adapter.GetView(i, convert, this);
                if (row != null)
                {
                    row.ParentGroup?.RemoveView(row);
                    row.ParentGroup = this;
                    Rows.Add(row);
                }
            }
            foreach (View gone in old.Where(v => !Rows.Contains(v)))
            {
                if (gone.ParentGroup == this)
                {
                    gone.ParentGroup = null;
                }
            }
        }

        internal override IEnumerable<View> Children
        {
            get { return Headers.Concat(Rows).ToList(); }
        }

        /// <summary>
        /// Android's AdapterView throws UnsupportedOperationException from RemoveView; here the row
        /// or header is taken out and detached.
        /// </summary>
        public override void RemoveView(View view)
        {
            if (Rows.Remove(view) || Headers.Remove(view))
            {
                view.ParentGroup = null;
            }
        }

        // Position of a row (headers count), or -1.
        internal int PositionOfRow(View row)
        {
            int header = Headers.IndexOf(row);
            if (header >= 0)
            {
                return header;
            }
            int index = Rows.IndexOf(row);
            return index < 0 ? -1 : Headers.Count + index;
        }

        // The user taps row `position` (headers count, as ItemClick reports it).
        internal virtual void UserItemClick(int position)
        {
            if (position < Headers.Count)
            {
                if (!HeaderSelectable[position])
                {
                    return;
                }
            }
            else
            {
                var list = adapter as IListAdapter;
                if (list != null && !list.IsEnabled(position - Headers.Count))
                {
                    return;
                }
            }
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        }

        internal void RaiseItemSelected()
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs());
        }

        internal override string Describe()
        {
            return "(" + Count + " rows)";
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; private set; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
        }

    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter
        {
            get { return (IListAdapter)RawAdapter; }
            set { RawAdapter = value; }
        }

        public virtual bool FastScrollEnabled { get; set; }

        public Drawable Divider { get; set; }

        public int DividerHeight { get; set; }

        public virtual void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable)
        {
            v.ParentGroup?.RemoveView(v);
            v.ParentGroup = this;
            Headers.Add(v);
            HeaderSelectable.Add(isSelectable);
        }

        /// <summary>
        /// Ignored, where Android records the checked state when a choice mode is set.
        /// </summary>
        public virtual void SetItemChecked(int position, bool value)
        {
        }
    }

    public class Spinner : AdapterView
    {
        private int notified = -1;
        private bool checkPosted;

        public Spinner(Context context) : base(context)
        {
        }

        public ISpinnerAdapter Adapter
        {
            get { return (ISpinnerAdapter)RawAdapter; }
            set
            {
                RawAdapter = value;
                notified = -1;
                PostSelectionCheck();
            }
        }

        internal override void OnSelectionSet()
        {
            PostSelectionCheck();
        }

        // Android tells the listener about a new selection after layout, not inside SetSelection.
        private void PostSelectionCheck()
        {
            if (checkPosted)
            {
                return;
            }
            checkPosted = true;
            Looper.MainLooper.Post(() =>
            {
                checkPosted = false;
                int position = SelectedItemPosition;
                if (position >= 0 && position < Count && position != notified)
                {
                    notified = position;
                    RaiseItemSelected();
                }
            });
        }

        // The host prints a spinner's items from its adapter, so it needs no row views.
        internal override void Layout()
        {
        }

        internal override IEnumerable<View> Children
        {
            get { return Enumerable.Empty<View>(); }
        }

        internal override string Describe()
        {
            var items = new List<string>();
            for (int i = 0; i < Count; i++)
            {
                items.Add(Convert.ToString(GetItemAtPosition(i)) + (i == SelectedItemPosition ? "*" : ""));
            }
            object current = SelectedItem;
            return Quote(current == null ? "" : current.ToString()) + " [" + string.Join(" | ", items) + "]";
        }
    }
}
