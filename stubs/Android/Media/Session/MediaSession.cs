// Stand-in of Android.Media.Session.MediaSession: only the target of a `using static`, so it stays empty.
namespace Android.Media.Session
{
    public sealed class MediaSession : Java.Lang.Object
    {
    }
}
