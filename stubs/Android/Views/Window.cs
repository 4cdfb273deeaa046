// Stand-in of Android.Views.Window and ContextThemeWrapper for the device host (window settings are accepted).
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public class Window : Java.Lang.Object
    {
        public virtual bool RequestFeature(WindowFeatures featureId)
        {
            return true;
        }

        public virtual void AddFlags(WindowManagerFlags flags)
        {
        }

        public virtual void SetStatusBarColor(Color color)
        {
        }

    }
}
