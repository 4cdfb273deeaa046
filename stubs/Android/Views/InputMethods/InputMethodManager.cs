// Stand-in of Android.Views.InputMethods.InputMethodManager for the device host (there is no soft keyboard: calls are accepted).
using System;
using Android.OS;

namespace Android.Views.InputMethods
{
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        private InputMethodManager()
        {
        }

        /// <summary>
        /// Always returns true, and ShowSoftInput too, while no keyboard exists; on Android the
        /// result reports whether the request was handled.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            return true;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            return true;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
        }
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1
    }

    [Flags]
    public enum ShowFlags
    {
        Forced = 2
    }
}
