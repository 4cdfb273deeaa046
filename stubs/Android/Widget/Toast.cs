// Stand-in of Android.Widget.Toast for the device host: the text is recorded and printed on the next screen.
using Android.Content;
using Android.Host;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public virtual void Show()
        {
            lock (Device.Lock)
            {
                Device.Toasts.Add(text);
            }
            Device.Show("toast: " + text);
        }

        public virtual void Cancel()
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
