// Stand-in of Android.Runtime.JniHandleOwnership for the device host.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }
}
