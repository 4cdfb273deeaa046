// Stand-in of Plugin.CurrentActivity: holds the activity the app's lifecycle callbacks report as current.
using Android.App;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        private static readonly ICurrentActivity current = new CurrentActivity();

        public static ICurrentActivity Current
        {
            get { return current; }
        }

        private sealed class CurrentActivity : ICurrentActivity
        {
            private volatile Activity activity;

            /// <summary>
            /// Only this setter changes the value in this stub. The app's lifecycle callbacks
            /// report the current activity, but the stub has no Init to register them, unlike the
            /// plugin.
            /// </summary>
            public Activity Activity
            {
                get { return activity; }
                set { activity = value; }
            }
        }
    }
}
