// Stand-in of Android.Net.ConnectivityManager and NetworkInfo for the device host: the device is always online.
namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        private ConnectivityManager()
        {
        }

        public virtual NetworkInfo ActiveNetworkInfo
        {
            get { return new NetworkInfo(); }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        public bool IsConnected
        {
            get { return true; }
        }

    }
}
