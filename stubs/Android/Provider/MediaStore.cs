// Stand-in of Android.Provider.MediaStore for the device host (the camera action and reading a picture file as a Bitmap).
using Android.Content;
using Android.Graphics;

namespace Android.Provider
{
    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public sealed class Images : Java.Lang.Object
        {
            public sealed class Media : Java.Lang.Object
            {
                public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    // Ignores cr and reads the Uri's path from disk; Android opens it through the
                    // resolver.
                    string path = url.Path;
                    if (!System.IO.File.Exists(path))
                    {
                        throw new Java.IO.FileNotFoundException(path + ": open failed: ENOENT (No such file or directory)");
                    }
                    byte[] data = System.IO.File.ReadAllBytes(path);
                    return BitmapFactory.DecodeByteArray(data, 0, data.Length);
                }
            }
        }
    }
}
