// Stand-in of the Android.Accounts namespace (imported by the app, no type used).
namespace Android.Accounts
{
    internal static class NamespacePlaceholder
    {
    }
}
