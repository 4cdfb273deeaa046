// Stand-in of Android.Content.Context and ContextWrapper for the device host.
using System;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string VibratorService = "vibrator";
        public const string LayoutInflaterService = "layout_inflater";

        public virtual string PackageName
        {
            get { return Device.PackageName; }
        }

        public virtual Resources Resources
        {
            get { return Resources.System; }
        }

        public virtual AssetManager Assets
        {
            get { return AssetManager.Instance; }
        }

        public virtual PackageManager PackageManager
        {
            get { return PackageManager.Instance; }
        }

        public virtual ContentResolver ContentResolver
        {
            get { return ContentResolver.Instance; }
        }

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            string path = Path.Combine(Device.ExternalRoot, "Android", "data", Device.PackageName, "files");
            if (!string.IsNullOrEmpty(type))
            {
                path = Path.Combine(path, type);
            }
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case VibratorService:
                    return Android.OS.Vibrator.Instance;
                case ConnectivityService:
                    return Android.Net.ConnectivityManager.Instance;
                case InputMethodService:
                    return Android.Views.InputMethods.InputMethodManager.Instance;
                case LayoutInflaterService:
                    return Android.Views.LayoutInflater.From(this);
                default:
                    // Any other name gives null here, while Android returns its system service for
                    // each name it defines.
                    return null;
            }
        }

        public virtual Permission CheckSelfPermission(string permission)
        {
            // Every permission reads as granted here; Android answers Denied for one the app has
            // not been granted.
            return Permission.Granted;
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual void StartActivity(Intent intent)
        {
            ActivityStack.Start(this, intent, -1);
        }

        public virtual void SendBroadcast(Intent intent)
        {
            Broadcasts.Send(intent);
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Broadcasts.Register(this, receiver, filter);
            // This always returns null here; Android returns the newest sticky broadcast that
            // matches the filter, if there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            Broadcasts.Unregister(receiver);
        }
    }

    public class ContextWrapper : Context
    {
    }

    public abstract class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new DeviceContentResolver();

        private sealed class DeviceContentResolver : ContentResolver
        {
        }
    }
}
