// Stand-in of Android.Content's dialog interfaces (IDialogInterface, its listeners, DialogClickEventArgs) for the device host.
using System;

namespace Android.Content
{
    public interface IDialogInterface
    {
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}
