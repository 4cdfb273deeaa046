// Stand-in of the Android.Database namespace (imported by the app, no type used).
namespace Android.Database
{
    internal static class NamespacePlaceholder
    {
    }
}
