// Stand-in of Android.OS's small types (Bundle, IParcelable, IBinder, Build, BuildVersionCodes, Environment, Vibrator, StrictMode) for the device host.
using System.IO;
using Android.Host;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public interface IParcelable
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public class Build : Java.Lang.Object
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                // Always API 28 here, unlike Android, which reports the running device's level.
                get { return BuildVersionCodes.P; }
            }

            public static string Release
            {
                get { return "9"; }
            }
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        P = 28
    }

    // The device's shared storage is $HOME/sdcard.
    public class Environment : Java.Lang.Object
    {
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            string path = string.IsNullOrEmpty(type) ? Device.ExternalRoot : Path.Combine(Device.ExternalRoot, type);
            // Creates the folder, which Android leaves to the caller.
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    // Vibrating shows a note on the screen.
    public abstract class Vibrator : Java.Lang.Object
    {
        internal static readonly Vibrator Instance = new DeviceVibrator();

        public virtual void Vibrate(long milliseconds)
        {
            DeviceScreen.Note("vibrate " + milliseconds + " ms");
        }

        private sealed class DeviceVibrator : Vibrator
        {
        }
    }

    public sealed class StrictMode : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing; Android installs the policy.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy)
        {
        }

        public sealed class VmPolicy : Java.Lang.Object
        {
            private VmPolicy()
            {
            }

            public sealed class Builder : Java.Lang.Object
            {
                public Builder()
                {
                }

                public VmPolicy Build()
                {
                    return new VmPolicy();
                }
            }
        }
    }
}
