// Stand-in of Android.Graphics.Typeface and TypefaceStyle for the device host (a font read from the app's assets).
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public class Typeface : Java.Lang.Object
    {
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            if (!File.Exists(mgr.PathOf(path)))
            {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
            return new Typeface();
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }
}
