// Stand-in of Android.Widget.ProgressBar and SeekBar for the device host.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ProgressBar : View
    {
        private int progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public virtual int Max { get; set; } = 100;

        public virtual int Progress
        {
            get { return progress; }
            set
            {
                value = Math.Max(0, Math.Min(Max, value));
                if (value == progress)
                {
                    return;
                }
                progress = value;
                OnProgressSet();
            }
        }

        internal virtual void OnProgressSet()
        {
        }

        internal override string Describe()
        {
            return progress + "/" + Max;
        }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        internal override void OnProgressSet()
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs());
        }

        /// <summary>
        /// Empty, unlike Xamarin's, whose args carry the progress, the seek bar and whether the
        /// user moved it.
        /// </summary>
        public class ProgressChangedEventArgs : EventArgs
        {
        }
    }
}
