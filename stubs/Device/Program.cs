// The start: hands the app's assembly to the device host of the Android stand-in.
namespace Device
{
    static class Program
    {
        static int Main()
        {
            return Android.Host.DeviceHost.Main(typeof(SydeNex.Droid.MainApplication).Assembly);
        }
    }
}
