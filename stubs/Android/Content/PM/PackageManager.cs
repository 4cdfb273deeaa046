// Stand-in of Android.Content.PM (PackageManager, PackageInfo, ResolveInfo and the enums) for the device host: the package is the app's manifest.
using System;
using System.Collections.Generic;
using Android.Host;

namespace Android.Content.PM
{
    public abstract class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new DevicePackageManager();

        public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);

        public abstract IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags);

        private sealed class DevicePackageManager : PackageManager
        {
            public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
            {
                // Only the app's own package is known here, and the flags are ignored; the info
                // carries just VersionName, where Android fills in many more fields of the
                // installed package.
                if (packageName != Device.PackageName)
                {
                    throw new NameNotFoundException(packageName);
                }
                return new PackageInfo { VersionName = Device.VersionName };
            }

            // The device has one app for each outside action: a camera, a browser, a dialer, messaging and mail.
            public override IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
            {
                var list = new List<ResolveInfo>();
                if (intent.Component != null || intent.Action != null)
                {
                    list.Add(new ResolveInfo());
                }
                return list;
            }
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 0x10000
    }

    public enum Permission
    {
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        SingleTop = 1
    }
}
