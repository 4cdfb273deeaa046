/*
 * Launcher screen that starts App Center with Analytics and Crashes, waits two seconds and then
 * hands over to ActivationActivity.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media.Audiofx;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using static Android.Resource;

namespace SydeNex.Droid.Activities
{
    [Activity(MainLauncher = true, NoHistory = true, Theme = "@style/SplashTheme", Icon = "@drawable/Icon", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden,ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SplashScreenActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AppCenter.Start("<appcenter-app-secret>", typeof(Analytics), typeof(Crashes));
            // Sleeping here blocks the UI thread for 2000 ms while the splash theme stays visible.
            // NoHistory and Finish keep this screen out of the back stack.
            System.Threading.Thread.Sleep(2000);
            StartActivity(typeof(ActivationActivity));
            Finish();
        }
    }
}
