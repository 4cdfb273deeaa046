// Stand-in of Android.Preferences.PreferenceManager for the device host.
using Android.Content;
using Android.Host;

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            // Ignores the context argument.
            return SharedPreferences.Get(Device.PackageName + "_preferences");
        }
    }
}
