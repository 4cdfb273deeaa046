// Stand-in of the Android.Media.Audiofx namespace: the app imports it and uses none of its types.
namespace Android.Media.Audiofx
{
    internal static class NamespacePlaceholder
    {
    }
}
