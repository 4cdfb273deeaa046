// Stand-in of Android.Util (ComplexUnitType, DisplayMetrics, the Xml class) for the device host.
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Sp = 2
    }

    public class DisplayMetrics : Java.Lang.Object
    {
    }

    // The app only imports it with `using static`, so it stays empty.
    public sealed class Xml : Java.Lang.Object
    {
    }
}
