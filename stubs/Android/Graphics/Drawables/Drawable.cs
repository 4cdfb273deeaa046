// Stand-in of Android.Graphics.Drawables.Drawable for the device host.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }
}
