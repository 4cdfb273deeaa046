// Stand-in of Android.App.Dialog, AlertDialog and ProgressDialog for the device host: a showing dialog is printed on the screen and its buttons pressed with `dialog TEXT`.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal sealed class DialogButton
        {
            public string Text;
            public EventHandler<DialogClickEventArgs> Handler;
        }

        private bool created;
        private bool showing;
        private Window window;
        private IDialogInterfaceOnDismissListener dismissListener;
        internal readonly FrameLayout Content;
        internal readonly List<DialogButton> Buttons = new List<DialogButton>();
        internal string TitleText;
        internal string MessageText;

        public Dialog(Context context) : this(context, 0)
        {
        }

        public Dialog(Context context, int themeResId)
        {
            // As on the phone, a dialog's handler needs the UI thread's looper.
            if (Looper.MyLooper() == null)
            {
                throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
            }
            Context = context;
            Content = new FrameLayout(context);
        }

        public Context Context { get; private set; }

        public virtual Window Window
        {
            get { return window ?? (window = new Window()); }
        }

        internal bool Cancelable { get; private set; } = true;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, Content, true);
        }

        public View FindViewById(int id)
        {
            return Content.FindViewById(id);
        }

        public void Show()
        {
            if (showing)
            {
                return;
            }
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            OnStart();
            showing = true;
            Dialogs.Add(this);
        }

        public void Dismiss()
        {
            if (!showing)
            {
                return;
            }
            showing = false;
            Dialogs.Remove(this);
            OnStop();
            IDialogInterfaceOnDismissListener listener = dismissListener;
            if (listener != null)
            {
                Looper.MainLooper.Post(() => listener.OnDismiss(this));
            }
        }

        public void Cancel()
        {
            // Unlike Android, no cancel notice is sent first, so cancelling is the same as
            // dismissing.
            Dismiss();
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        /// <summary>
        /// The flag is ignored here, while Android uses it to cancel the dialog on a touch outside
        /// its window.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
        {
            dismissListener = listener;
        }

        // `dialog TEXT`: presses the button with that text: its handler runs, then the dialog closes.
        internal bool Press(string text)
        {
            DialogButton button = Buttons.FirstOrDefault(b => b.Text == text)
                ?? Buttons.FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            if (button == null)
            {
                return false;
            }
            button.Handler?.Invoke(this, new DialogClickEventArgs());
            Dismiss();
            return true;
        }

        // True for a dialog that waits for the user (not a progress spinner).
        internal virtual bool WaitsForUser
        {
            get { return true; }
        }
    }

    public class AlertDialog : Dialog
    {
        protected AlertDialog(Context context) : base(context)
        {
        }

        public void SetMessage(string message)
        {
            MessageText = message;
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public bool Indeterminate { get; set; }

        public int Progress { get; set; }

        /// <summary>
        /// The style is ignored, as only the spinner style is defined; Android also offers a
        /// horizontal bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style)
        {
        }

        internal override bool WaitsForUser
        {
            get { return false; }
        }
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0
    }
}
