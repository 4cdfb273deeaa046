// Stand-in of Android.Support.V4.Content.ContextCompat for the device host.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            // Ignores the permission; every one reads as granted.
            return Permission.Granted;
        }

        public static ColorStateList GetColorStateList(Context context, int id)
        {
            return new ColorStateList(context.Resources.GetColor(id));
        }

    }
}
