// Stand-in of the Android.Media enums the app uses (Stream, AudioSource, OutputFormat, AudioEncoder), with Android's values.
namespace Android.Media
{
    // The audio stream a player plays on.
    public enum Stream
    {
        Music = 3
    }

    public enum AudioSource
    {
        Mic = 1
    }

    public enum OutputFormat
    {
        AacAdts = 6
    }

    public enum AudioEncoder
    {
        Aac = 3
    }
}
