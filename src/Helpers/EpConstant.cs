/*
 * Shared .NET date and time format strings, ON/OFF labels, and the App Center key for Android.
 */
namespace SydeNex.Droid.Helpers
{
    public class EpConstant
    {
        public const string DateFormat = "yyyy-MM-dd";
        public const string Hours = "hh";
        public const string Minutes = "mm";
        public const string Time = "tt";
        /// <summary>
        /// Uses a 12-hour clock with a leading zero, for example 03:07 PM.
        /// </summary>
        public const string TimeFormat = "hh:mm tt";

        public const string SessionDateFormat = "ddd MM/dd/yyyy";

        public const string Off = "OFF";
        public const string On = "ON";

        public const string AppCenterAndroidKey = "YOUR_APPCENTER_ANDROID_KEY";
    }
}
