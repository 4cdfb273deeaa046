// Stand-in of Android.App.Activity for the device host: its lifecycle is driven by Android.Host.ActivityStack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        internal enum State
        {
            New,
            Created,
            Started,
            Resumed,
            Destroyed
        }

        private Intent intent;
        private Window window;
        private View focus;
        internal readonly FrameLayout Content;
        internal State LifeState = State.New;
        internal bool Finishing;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal readonly List<Action> PendingResults = new List<Action>();

        public Activity()
        {
            Content = new FrameLayout(this);
            Content.OwnerActivity = this;
        }

        public virtual Intent Intent
        {
            get { return intent; }
            set { intent = value; }
        }

        public Application Application
        {
            get { return Application.Context as Application; }
        }

        public virtual Window Window
        {
            get { return window ?? (window = new Window()); }
        }

        public virtual LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.From(this); }
        }

        public string Title { get; set; }

        public virtual ScreenOrientation RequestedOrientation { get; set; }

        public virtual View CurrentFocus
        {
            get
            {
                if (focus != null && focus.IsShown)
                {
                    return focus;
                }
                // When nothing holds focus, this falls back to the first shown, enabled EditText,
                // whereas Android's CurrentFocus gives null in that case.
                return Content.Descendants().FirstOrDefault(v => v is EditText && v.IsShown && v.Enabled);
            }
        }

        internal void SetFocus(View view)
        {
            focus = view;
        }

        internal void Attach(Intent startIntent)
        {
            intent = startIntent;
            Type type = GetType();
            var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(type, typeof(ActivityAttribute));
            Title = attribute?.Label ?? type.Name;
        }

        internal bool NoHistory
        {
            get
            {
                var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));
                return attribute != null && attribute.NoHistory;
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnStart()
        {
            Application?.Dispatch(c => c.OnActivityStarted(this));
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
            Application?.Dispatch(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPause()
        {
            Application?.Dispatch(c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop()
        {
            Application?.Dispatch(c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            Application?.Dispatch(c => c.OnActivityDestroyed(this));
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual bool OnPrepareOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void InvalidateOptionsMenu()
        {
            // Only OnPrepareOptionsMenu runs, and it gets a new empty Menu; Android instead
            // rebuilds the menu, calling OnCreateOptionsMenu again before OnPrepareOptionsMenu.
            Looper.MainLooper.Post(() =>
            {
                if (LifeState != State.Destroyed)
                {
                    OnPrepareOptionsMenu(new Menu());
                }
            });
        }

        // Calls made by the activity stack (the "system"), so the app's overrides run in Android's order.
        internal void PerformCreate()
        {
            LifeState = State.Created;
            // OnCreate always gets a null bundle here, and PerformPostCreate also passes null,
            // whereas Android passes the saved state when an activity is recreated.
            OnCreate(null);
        }

        internal void PerformStart(bool restart)
        {
            if (restart)
            {
                OnRestart();
            }
            OnStart();
            LifeState = State.Started;
            FragmentsTo(State.Started);
        }

        internal void PerformPostCreate()
        {
            OnPostCreate(null);
        }

        internal void PerformResume()
        {
            foreach (Action result in PendingResults.ToArray())
            {
                PendingResults.Remove(result);
                result();
            }
            OnResume();
            LifeState = State.Resumed;
            FragmentsTo(State.Resumed);
        }

        internal void PerformPause()
        {
            FragmentsTo(State.Started);
            OnPause();
            LifeState = State.Started;
        }

        internal void PerformStop()
        {
            FragmentsTo(State.Created);
            OnStop();
            LifeState = State.Created;
        }

        internal void PerformDestroy()
        {
            FragmentsTo(State.Destroyed);
            OnDestroy();
            LifeState = State.Destroyed;
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        // Moves the fragments of a FragmentActivity along with the activity.
        internal virtual void FragmentsTo(State state)
        {
        }

        public virtual void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.From(this).Inflate(layoutResID, Content, true);
        }

        public View FindViewById(int id)
        {
            return Content.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Content.FindViewById(id);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityStack.Start(this, intent, requestCode);
        }

        public virtual void Finish()
        {
            ActivityStack.Finish(this);
        }

        public virtual void FinishAffinity()
        {
            ActivityStack.FinishAffinity(this);
        }

        public void RunOnUiThread(Action action)
        {
            Looper looper = Looper.MainLooper;
            if (looper.IsCurrentThread)
            {
                action();
            }
            else
            {
                looper.Post(action);
            }
        }

        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return Window.RequestFeature(featureId);
        }

        public override string ToString()
        {
            return GetType().FullName;
        }
    }
}
