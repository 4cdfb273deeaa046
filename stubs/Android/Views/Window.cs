// Stand-in of Android.Views.Window and ContextThemeWrapper for the device host (window settings are accepted and kept).
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public class Window : Java.Lang.Object
    {
        internal Window(object owner)
        {
            Owner = owner;
        }

        internal object Owner { get; private set; }

        internal WindowManagerFlags Flags { get; private set; }

        internal SoftInput SoftInputMode { get; private set; }

        internal Color StatusBarColor { get; private set; }

        public virtual bool RequestFeature(WindowFeatures featureId)
        {
            return true;
        }

        public virtual void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public virtual void SetSoftInputMode(SoftInput mode)
        {
            SoftInputMode = mode;
        }

        public virtual void SetStatusBarColor(Color color)
        {
            StatusBarColor = color;
        }

    }
}
