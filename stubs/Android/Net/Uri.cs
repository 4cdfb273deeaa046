// Stand-in of Android.Net.Uri for the device host.
using Android.OS;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, IParcelable
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new StringUri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            // The path goes in unescaped, so a space stays a space in ToString, where Android's
            // fromFile gives %20.
            return new StringUri("file://" + file.AbsolutePath);
        }

        public virtual string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                return colon > 0 ? text.Substring(0, colon) : null;
            }
        }

        // The authority: for "android.resource://pkg/123" it is "pkg".
        public virtual string Host
        {
            get
            {
                string rest = Scheme == null ? text : text.Substring(Scheme.Length + 1);
                if (!rest.StartsWith("//"))
                {
                    return null;
                }
                rest = rest.Substring(2);
                int end = rest.IndexOfAny(new[] { '/', '?', '#' });
                return end < 0 ? rest : rest.Substring(0, end);
            }
        }

        // The path part: for "file:///a/b.png" it is "/a/b.png".
        public virtual string Path
        {
            get
            {
                string rest = Scheme == null ? text : text.Substring(Scheme.Length + 1);
                if (rest.StartsWith("//"))
                {
                    rest = rest.Substring(2);
                    int slash = rest.IndexOf('/');
                    rest = slash < 0 ? string.Empty : rest.Substring(slash);
                }
                int query = rest.IndexOfAny(new[] { '?', '#' });
                return System.Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query));
            }
        }

        public virtual string LastPathSegment
        {
            get
            {
                // A path with no segments gives an empty string here, where Android returns null.
                string path = Path.TrimEnd('/');
                return path.Substring(path.LastIndexOf('/') + 1);
            }
        }

        public override string ToString()
        {
            return text;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Uri;
            return other != null && other.text == text;
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }

        private sealed class StringUri : Uri
        {
            /// <summary>
            /// A null text becomes empty, where Android's Uri.parse throws NullPointerException.
            /// </summary>
            internal StringUri(string text) : base(text ?? string.Empty)
            {
            }
        }
    }
}
