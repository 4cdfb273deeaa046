/*
 * Runs as the Android application object. On creation it starts a five-minute timer and registers
 * itself for activity lifecycle callbacks. Each tick calls
 * CallEVServicesInBackGround.CallServicesOnCurrentMode on a thread-pool thread. The created,
 * started and resumed callbacks store the activity in CrossCurrentActivity, so the plugin always
 * points at the latest foreground activity.
 */
using System;
using System.Timers;
using Android.App;
using Android.Runtime;
using SydeNex.Droid.Helpers;

namespace SydeNex.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        Timer _timer;
        /// <summary>
        /// Xamarin.Android needs this constructor to wrap the Java-side instance when Android
        /// creates the application.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            _timer = new Timer(300000); // 300000 == 5 minutes
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
            RegisterActivityLifecycleCallbacks(this);
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stopping first keeps a slow service call from overlapping the next tick. The
                // finally block restarts the timer even when the call throws, so the next run
                // comes five minutes after this one ends and polling never stops.
                _timer.Stop();
                Console.WriteLine("Timer Elapsed : " + DateTime.Now.ToString());

                CallEVServicesInBackGround call = new CallEVServicesInBackGround();
                call.CallServicesOnCurrentMode();               
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());               
            }
            finally
            {
                _timer.Start();
            }
        }
        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
