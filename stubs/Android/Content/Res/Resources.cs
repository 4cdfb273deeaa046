// Stand-in of Android.Content.Res (Resources, Configuration, ColorStateList, AssetManager, Orientation) for the device host: values read from the app's Resources/ and Assets/ folders.
using System.IO;
using Android.Graphics;
using Android.Host;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources System = new Resources();
        private readonly DisplayMetrics metrics = new DisplayMetrics();

        public virtual DisplayMetrics DisplayMetrics
        {
            get { return metrics; }
        }

        /// <summary>
        /// This is ignored here; Android applies the new configuration and metrics to later
        /// resource lookups.
        /// </summary>
        public virtual void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
        }

        public virtual Color GetColor(int id)
        {
            string value = Device.Color(Name(id, "color"));
            for (int i = 0; i < 10 && value != null && value.StartsWith("@"); i++)
            {
                string name = value.Substring(value.IndexOf('/') + 1);
                // Of the framework colors, only black and transparent are known here; any other
                // @android: name reads as white, where Android resolves its real value.
                value = value.StartsWith("@android:") ? (name == "black" ? "#000000" : name == "transparent" ? "#00000000" : "#FFFFFF") : Device.Color(name);
            }
            if (value == null)
            {
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
            value = value.Trim();
            if (value.Length == 4 || value.Length == 5)
            {
                string digits = "#";
                foreach (char c in value.Substring(1))
                {
                    digits += new string(c, 2);
                }
                value = digits;
            }
            return Color.ParseColor(value);
        }

        public virtual string GetResourceEntryName(int id)
        {
            string name = Device.Name(id);
            if (name == null)
            {
                throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
            }
            return name;
        }

        private static string Name(int id, string kind)
        {
            string name = Device.Name(id);
            if (name == null)
            {
                throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " is not a " + kind);
            }
            return name;
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public void SetToDefaults()
        {
        }
    }

    public enum Orientation
    {
    }

    public class ColorStateList : Java.Lang.Object
    {
        internal ColorStateList(Color color)
        {
            DefaultColor = color;
        }

        public Color DefaultColor { get; private set; }
    }

    // The app's assets: files of the Assets/ folder beside the app's assembly.
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        internal string PathOf(string name)
        {
            return Path.Combine(Device.AppDir, "Assets", name.Replace('/', Path.DirectorySeparatorChar));
        }

    }
}
