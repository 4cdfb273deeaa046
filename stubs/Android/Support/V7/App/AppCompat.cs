// Stand-in of Android.Support.V7.App (AppCompatActivity, ActionBar, AlertDialog, ActionBarDrawerToggle) for the device host.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : FragmentActivity
    {
        private ActionBar actionBar;

        public virtual ActionBar SupportActionBar
        {
            get { return actionBar ?? (actionBar = new DeviceActionBar()); }
        }

        public virtual void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            // Ignores the toolbar and replaces the action bar, so a title set earlier is lost.
            actionBar = new DeviceActionBar();
        }

        private sealed class DeviceActionBar : ActionBar
        {
            public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
            {
            }
        }
    }

    public abstract class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }

        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);

        public virtual void SetHomeButtonEnabled(bool enabled)
        {
        }
    }

    public class AlertDialog : Android.App.Dialog
    {
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog;

            public Builder(Context context, int themeResId)
            {
                dialog = new AlertDialog(context, themeResId);
            }

            public Builder SetTitle(string title)
            {
                dialog.TitleText = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.MessageText = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add(new DialogButton { Text = text, Handler = handler });
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                // Both kinds of button go into one list in call order, and a repeat call adds one
                // rather than replacing it as Android does.
                dialog.Buttons.Add(new DialogButton { Text = text, Handler = handler });
                return this;
            }

            public AlertDialog Create()
            {
                // Returns the same dialog on every call, where Android builds a new one.
                return dialog;
            }
        }
    }

    // Opens and closes the drawer from the toolbar's navigation button; the app subclasses it to hear the drawer.
    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        private readonly DrawerLayout drawerLayout;

        public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
            if (toolbar != null)
            {
                toolbar.NavigationToggle = this;
            }
        }


        public virtual void OnDrawerOpened(View drawerView)
        {
        }

        public virtual void OnDrawerClosed(View drawerView)
        {
        }

        public virtual void OnDrawerSlide(View drawerView, float slideOffset)
        {
        }

        public virtual void OnDrawerStateChanged(int newState)
        {
        }

        public virtual void SyncState()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
            SyncState();
        }

        // The home (navigation) item toggles the drawer.
        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null && item.ItemId == HomeItemId)
            {
                Toggle();
                return true;
            }
            return false;
        }

        internal const int HomeItemId = 0x0102002c;

        internal void Toggle()
        {
            drawerLayout?.Toggle();
        }
    }
}
