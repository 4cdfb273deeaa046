// Stand-in of the Java.Lang.Ref namespace (imported by the app, no type used).
namespace Java.Lang.Ref
{
    internal static class NamespacePlaceholder
    {
    }
}
