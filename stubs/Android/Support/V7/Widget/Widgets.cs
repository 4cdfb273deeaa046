// Stand-in of Android.Support.V7.Widget (Toolbar, RecyclerView, LinearLayoutManager, CardView) for the device host.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        internal Android.Support.V7.App.ActionBarDrawerToggle NavigationToggle { get; set; }

        public virtual void SetNavigationIcon(int resId)
        {
        }

        // A tap on the toolbar presses its navigation button (the drawer toggle).
        internal override void UserTap()
        {
            if (NavigationToggle != null)
            {
                NavigationToggle.Toggle();
            }
            else
            {
                base.UserTap();
            }
        }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }
    }

    public class RecyclerView : ViewGroup
    {
        private readonly List<ViewHolder> holders = new List<ViewHolder>();
        private Adapter adapter;

        public RecyclerView(Context context) : base(context)
        {
        }

        internal List<View> Rows
        {
            get { return holders.Select(h => h.ItemView).ToList(); }
        }

        /// <summary>
        /// The layout manager is ignored; rows are kept in adapter order.
        /// </summary>
        public virtual void SetLayoutManager(LayoutManager layout)
        {
        }

        public virtual void SetAdapter(Adapter adapter)
        {
            this.adapter = adapter;
            foreach (ViewHolder h in holders)
            {
                h.ItemView.ParentGroup = null;
            }
            holders.Clear();
            RequestLayout();
        }

        // Creates a holder per item (reusing those there are) and binds it, as scrolling through the whole list would.
        internal override void Layout()
        {
            int count = adapter == null ? 0 : adapter.ItemCount;
            while (holders.Count > count)
            {
                holders[holders.Count - 1].ItemView.ParentGroup = null;
                holders.RemoveAt(holders.Count - 1);
            }
            for (int i = 0; i < count; i++)
            {
                if (i >= holders.Count)
                {
                    ViewHolder created = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                    created.ItemView.ParentGroup?.RemoveView(created.ItemView);
                    created.ItemView.ParentGroup = this;
                    holders.Add(created);
                }
                // Each layout pass rebinds every row, unlike Android, which binds only rows coming
                // into view or notified as changed.
                adapter.OnBindViewHolder(holders[i], i);
            }
        }

        internal override IEnumerable<View> Children
        {
            get { return Rows; }
        }

        public override void RemoveView(View view)
        {
            ViewHolder holder = holders.FirstOrDefault(h => h.ItemView == view);
            if (holder != null)
            {
                holders.Remove(holder);
                view.ParentGroup = null;
            }
        }

        internal override string Describe()
        {
            return "(" + holders.Count + " rows)";
        }

        public abstract class Adapter : Java.Lang.Object
        {
            protected Adapter()
            {
            }

            public abstract int ItemCount { get; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; set; }

        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }
}
