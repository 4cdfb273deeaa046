// Stand-in of Android.Widget.ImageView and ImageButton for the device host (keeps the image shown).
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        private int imageResource;
        private Bitmap bitmap;

        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Only the id is recorded, and any bitmap set before is dropped; no drawable is loaded,
        /// unlike Android.
        /// </summary>
        public virtual void SetImageResource(int resId)
        {
            imageResource = resId;
            bitmap = null;
        }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            bitmap = bm;
            imageResource = 0;
        }

        internal override string Describe()
        {
            if (bitmap != null)
            {
                return "image=bitmap " + bitmap.Width + "x" + bitmap.Height;
            }
            if (imageResource != 0)
            {
                return "image=" + (Device.Name(imageResource) ?? imageResource.ToString());
            }
            return string.Empty;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }

        internal override bool ClickableByDefault
        {
            get { return true; }
        }
    }
}
