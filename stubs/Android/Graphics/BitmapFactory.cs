// Stand-in of Android.Graphics.BitmapFactory: decodes pictures (PNG, JPEG, ...) with System.Drawing.
using System;
using Gdi = System.Drawing;

namespace Android.Graphics
{
    public class BitmapFactory : Java.Lang.Object
    {
        // The decoded picture, or null when the bytes are not a picture (as on Android). EXIF orientation is not applied.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            try
            {
                using (var stream = new System.IO.MemoryStream(data, offset, length))
                using (var picture = Gdi.Image.FromStream(stream))
                {
                    // A copy, so the picture no longer needs the stream.
                    return new Bitmap(new Gdi.Bitmap(picture));
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is OutOfMemoryException)
            {
                return null;
            }
        }
    }
}
