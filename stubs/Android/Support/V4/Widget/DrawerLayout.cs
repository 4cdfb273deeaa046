// Stand-in of Android.Support.V4.Widget.DrawerLayout for the device host: the first child is the content, the others (or those with layout_gravity) are drawers, shown only while open.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    public class DrawerLayout : ViewGroup
    {
        private readonly HashSet<View> open = new HashSet<View>();
        private IDrawerListener listener;

        public DrawerLayout(Context context) : base(context)
        {
        }

        internal List<View> Drawers
        {
            get
            {
                List<View> all = base.Children.ToList();
                List<View> marked = all.Where(v => v.DrawerGravity != null && v.DrawerGravity != "center").ToList();
                return marked.Count > 0 ? marked : all.Skip(1).ToList();
            }
        }

        // The children the user sees: the content and any open drawer.
        internal IEnumerable<View> ShownChildren
        {
            get
            {
                List<View> drawers = Drawers;
                return base.Children.Where(v => !drawers.Contains(v) || open.Contains(v)).ToList();
            }
        }

        internal bool AnyOpen
        {
            get { return open.Count > 0; }
        }

        public virtual void SetDrawerListener(IDrawerListener listener)
        {
            this.listener = listener;
        }

        public virtual void SetDrawerShadow(int resId, int gravity)
        {
        }

        public virtual bool IsDrawerOpen(int drawerGravity)
        {
            // Ignores the gravity: true while any drawer is open.
            return open.Count > 0;
        }

        public virtual void OpenDrawer(int gravity)
        {
            // Ignores the gravity and opens the first drawer, where Android opens the one at that
            // gravity.
            View drawer = Drawers.FirstOrDefault();
            if (drawer != null)
            {
                OpenDrawer(drawer);
            }
        }

        public virtual void OpenDrawer(View drawer)
        {
            if (open.Add(drawer))
            {
                // Callbacks fire at once as settling (2), slide 1, opened, idle (0), with no
                // animation.
                listener?.OnDrawerStateChanged(2);
                listener?.OnDrawerSlide(drawer, 1f);
                listener?.OnDrawerOpened(drawer);
                listener?.OnDrawerStateChanged(0);
            }
        }

        public virtual void CloseDrawer(View drawer)
        {
            if (open.Remove(drawer))
            {
                listener?.OnDrawerStateChanged(2);
                listener?.OnDrawerSlide(drawer, 0f);
                listener?.OnDrawerClosed(drawer);
                listener?.OnDrawerStateChanged(0);
            }
        }

        public virtual void CloseDrawers()
        {
            foreach (View drawer in open.ToList())
            {
                CloseDrawer(drawer);
            }
        }

        // The user swipes the drawer open, or closed when it is open.
        internal void Toggle()
        {
            if (AnyOpen)
            {
                CloseDrawers();
            }
            else
            {
                OpenDrawer(0);
            }
        }

        internal override void UserTap()
        {
            Toggle();
        }

        internal override string Describe()
        {
            return AnyOpen ? "(drawer open)" : "(drawer closed)";
        }

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}
