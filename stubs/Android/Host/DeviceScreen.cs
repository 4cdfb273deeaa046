// Stand-in of the phone's screen extras for the device host: notes from the other stand-ins and the open barcode scanner.
namespace Android.Host
{
    // What the device shows besides the activity: the other stand-ins report through it.
    public static class DeviceScreen
    {
        private static volatile IBarcodeScanner scanner;

        // A line shown on the next screen print (after the toasts), e.g. "sound: Beep", "vibrate 1000 ms", "torch on".
        public static void Note(string line)
        {
            Device.Show(line);
        }

        // The barcode scanner that is open: its overlay is shown on top of the activity, and `scan FILE` calls Scan(file) on the UI thread.
        public static IBarcodeScanner Scanner
        {
            get { return scanner; }
            set { scanner = value; }
        }
    }

    public interface IBarcodeScanner
    {
        Android.Views.View Overlay { get; }   // may be null
        void Scan(string pictureFile);         // decode the picture and answer the waiting app code
    }
}
