// Stand-in of Android.Views.ViewGroup (and its LayoutParams) for the device host.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.Views
{
    public abstract class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();
        private bool layoutPosted;

        protected ViewGroup(Context context) : base(context)
        {
        }

        public virtual void AddView(View child)
        {
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index)
        {
            // A child that already has a parent is quietly moved here; Android throws
            // IllegalStateException instead.
            child.ParentGroup?.RemoveView(child);
            // An index past the end appends the child here, where Android throws
            // IndexOutOfBoundsException.
            if (index < 0 || index > children.Count)
            {
                children.Add(child);
            }
            else
            {
                children.Insert(index, child);
            }
            child.ParentGroup = this;
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child);
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                view.ParentGroup = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (View child in children)
            {
                child.ParentGroup = null;
            }
            children.Clear();
        }

        public virtual void RemoveAllViewsInLayout()
        {
            RemoveAllViews();
        }

        internal override IEnumerable<View> Children
        {
            get { return children; }
        }

        // Android lays out (and asks a list's adapter for rows) after the current UI message.
        internal void RequestLayout()
        {
            if (layoutPosted)
            {
                return;
            }
            layoutPosted = true;
            Looper.MainLooper.Post(() =>
            {
                layoutPosted = false;
                Layout();
            });
        }

        internal virtual void Layout()
        {
        }

        internal override View FindView(int id)
        {
            if (id == 0)
            {
                return null;
            }
            if (Id == id)
            {
                return this;
            }
            foreach (View child in Children.ToList())
            {
                View found = child.FindView(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            /// <summary>
            /// Width and height are dropped, where Android stores them in the Width and Height
            /// fields.
            /// </summary>
            public LayoutParams(int width, int height)
            {
            }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                // Only the left margin is kept; top, right and bottom are discarded.
                LeftMargin = left;
            }
        }
    }
}
