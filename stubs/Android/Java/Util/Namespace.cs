// Stand-in of the Java.Util namespace (imported by the app, no type used).
namespace Java.Util
{
    internal static class NamespacePlaceholder
    {
    }
}
