// Stand-in of the Android.Support.V4.View namespace (imported by the app, no type used).
namespace Android.Support.V4.View
{
    internal static class NamespacePlaceholder
    {
    }
}
