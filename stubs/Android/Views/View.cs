// Stand-in of Android.Views.View for the device host: keeps the view's state and raises its events when the host acts on it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.OS;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private ViewStates visibility = ViewStates.Visible;
        private bool enabled = true;
        private IBinder windowToken;

        public View(Context context)
        {
            Context = context;
        }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public virtual Context Context { get; private set; }

        public virtual int Id { get; set; }

        internal ViewGroup ParentGroup { get; set; }

        // The activity whose window holds this view (set on the content root).
        internal App.Activity OwnerActivity { get; set; }

        internal string DrawerGravity { get; set; }

        public virtual ViewStates Visibility
        {
            get { return visibility; }
            set { visibility = value; }
        }

        public virtual bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public virtual Java.Lang.Object Tag { get; set; }

        public virtual string TransitionName { get; set; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        internal int BackgroundResource { get; private set; }

        public virtual IBinder WindowToken
        {
            // A view that is not attached to any window still gets a new Binder here, where
            // Android returns null.
            get { return windowToken ?? (windowToken = new Binder()); }
        }

        public bool IsShown
        {
            get
            {
                // A visible view with no parent reports true here; on Android a view must also be
                // attached to a window to be shown.
                for (View v = this; v != null; v = v.ParentGroup)
                {
                    if (v.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public virtual void SetBackgroundColor(Color color)
        {
            // No color is kept: the call only clears the recorded background resource, where
            // Android sets a color drawable as the background.
            BackgroundResource = 0;
        }

        public virtual void SetBackgroundResource(int resid)
        {
            BackgroundResource = resid;
        }

        /// <summary>
        /// Padding is ignored, where Android stores it and reports it through the padding getters.
        /// </summary>
        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public bool RequestFocus()
        {
            App.Activity activity = FindActivity();
            activity?.SetFocus(this);
            // Returns true even for a hidden, disabled or unfocusable view, which on Android
            // returns false.
            return true;
        }

        public bool RequestFocus(FocusSearchDirection direction)
        {
            return RequestFocus();
        }

        public bool PerformClick()
        {
            EventHandler handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
                return true;
            }
            return false;
        }

        internal bool HasClick
        {
            get { return Click != null; }
        }

        internal bool HasTouch
        {
            get { return Touch != null; }
        }

        // A tap is a touch down and a touch up: the listener hears both.
        internal void PerformTouch()
        {
            Touch?.Invoke(this, new TouchEventArgs());
            Touch?.Invoke(this, new TouchEventArgs());
        }

        // What the user's tap does: overridden by widgets that change state first (check boxes, radio buttons).
        internal virtual void UserTap()
        {
            if (HasClick)
            {
                PerformClick();
                return;
            }
            if (HasTouch)
            {
                PerformTouch();
                return;
            }
            if (!ClickableByDefault)
            {
                PassTapUp();
            }
        }

        // Buttons and edit texts take a tap even when nobody listens; other views pass it to their parent.
        internal virtual bool ClickableByDefault
        {
            get { return false; }
        }

        // A tap that this view does not take goes to the nearest parent that listens, or to the list the row is in.
        private void PassTapUp()
        {
            for (View v = this; v != null; v = v.ParentGroup)
            {
                var list = v.ParentGroup as Widget.AdapterView;
                if (list != null)
                {
                    int position = list.PositionOfRow(v);
                    if (position >= 0)
                    {
                        list.UserItemClick(position);
                    }
                    return;
                }
                View parent = v.ParentGroup;
                if (parent != null && parent.HasClick)
                {
                    if (parent.Enabled)
                    {
                        parent.PerformClick();
                    }
                    return;
                }
            }
        }

        internal App.Activity FindActivity()
        {
            for (View v = this; v != null; v = v.ParentGroup)
            {
                if (v.OwnerActivity != null)
                {
                    return v.OwnerActivity;
                }
            }
            return Context as App.Activity;
        }

        public View FindViewById(int id)
        {
            return FindView(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindView(id);
        }

        internal virtual View FindView(int id)
        {
            return Id == id && id != 0 ? this : null;
        }

        internal virtual IEnumerable<View> Children
        {
            get { return Enumerable.Empty<View>(); }
        }

        // This view and everything below it, depth first.
        internal IEnumerable<View> Descendants()
        {
            yield return this;
            foreach (View child in Children.ToList())
            {
                foreach (View v in child.Descendants())
                {
                    yield return v;
                }
            }
        }

        // The text or state shown after "id Type" on the screen print.
        internal virtual string Describe()
        {
            return string.Empty;
        }

        internal string StateText()
        {
            var parts = new List<string>();
            string own = Describe();
            if (!string.IsNullOrEmpty(own))
            {
                parts.Add(own);
            }
            if (!Enabled)
            {
                parts.Add("(disabled)");
            }
            if (BackgroundResource != 0)
            {
                parts.Add("bg=" + (Device.Name(BackgroundResource) ?? BackgroundResource.ToString()));
            }
            return string.Join(" ", parts);
        }

        internal static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
        }

        public sealed class TouchEventArgs : EventArgs
        {
        }

    }
}
