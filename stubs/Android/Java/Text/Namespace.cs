// Stand-in of the Java.Text namespace (imported by the app, no type used).
namespace Java.Text
{
    internal static class NamespacePlaceholder
    {
    }
}
