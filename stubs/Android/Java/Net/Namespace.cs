// Stand-in of the Java.Net namespace (imported by the app, no type used).
namespace Java.Net
{
    internal static class NamespacePlaceholder
    {
    }
}
