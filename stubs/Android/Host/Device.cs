// Stand-in of the phone itself for the device host: the app's files, its resource table, storage paths, and what the screen shows besides the activity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Host
{
    internal static class Device
    {
        internal static string AppDir = AppDomain.CurrentDomain.BaseDirectory;
        internal static string PackageName = "com.example.app";
        internal static string VersionName = "1.0";

        // kind ("layout", "id", ...) -> name -> id, and id -> name
        private static readonly Dictionary<string, Dictionary<string, int>> byName = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private static Dictionary<string, string> strings;
        private static Dictionary<string, string> colors;

        internal static readonly object Lock = new object();
        internal static readonly List<string> Toasts = new List<string>();
        internal static readonly List<string> Pending = new List<string>();   // toasts and notes since the last screen
        internal static readonly List<Content.Intent> OutsideIntents = new List<Content.Intent>();

        internal static string Home
        {
            get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); }
        }

        internal static void Load(Assembly app)
        {
            if (!string.IsNullOrEmpty(app.Location))
            {
                AppDir = Path.GetDirectoryName(app.Location);
            }
            byName.Clear();
            names.Clear();
            strings = null;
            colors = null;
            Type resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            if (resource != null)
            {
                foreach (Type kind in resource.GetNestedTypes())
                {
                    var map = new Dictionary<string, int>();
                    foreach (FieldInfo f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (f.FieldType != typeof(int))
                        {
                            continue;
                        }
                        int id = (int)f.GetValue(null);
                        map[f.Name] = id;
                        if (!names.ContainsKey(id))
                        {
                            names[id] = f.Name;
                        }
                    }
                    byName[kind.Name] = map;
                }
            }
            string manifest = Path.Combine(AppDir, "Properties", "AndroidManifest.xml");
            if (File.Exists(manifest))
            {
                XElement root = XDocument.Load(manifest).Root;
                XNamespace android = "http://schemas.android.com/apk/res/android";
                PackageName = (string)root.Attribute("package") ?? PackageName;
                VersionName = (string)root.Attribute(android + "versionName") ?? VersionName;
            }
        }

        internal static int Id(string kind, string name)
        {
            Dictionary<string, int> map;
            int id;
            if (name != null && byName.TryGetValue(kind, out map) && map.TryGetValue(name, out id))
            {
                return id;
            }
            return 0;
        }

        internal static string Name(int id)
        {
            string name;
            return names.TryGetValue(id, out name) ? name : null;
        }

        internal static string ResourcePath(params string[] parts)
        {
            return Path.Combine(new[] { AppDir, "Resources" }.Concat(parts).ToArray());
        }

        // "@string/x" -> the string's value; anything else unchanged.
        internal static string Text(string value)
        {
            if (value != null && value.StartsWith("@string/"))
            {
                string s;
                return Values("strings.xml", "string", ref strings).TryGetValue(value.Substring(8), out s) ? s : value;
            }
            return value;
        }

        internal static string Color(string name)
        {
            string s;
            return Values("colors.xml", "color", ref colors).TryGetValue(name, out s) ? s : null;
        }

        private static Dictionary<string, string> Values(string file, string element, ref Dictionary<string, string> cache)
        {
            if (cache == null)
            {
                var map = new Dictionary<string, string>();
                // Only Resources/values is read. Android also picks qualified folders such as
                // values-fr by the device configuration.
                string path = ResourcePath("values", file);
                if (File.Exists(path))
                {
                    foreach (XElement e in XDocument.Load(path).Descendants(element))
                    {
                        string name = (string)e.Attribute("name");
                        if (name != null)
                        {
                            // This is the raw element text. Android's escape handling (\n, \') and
                            // quote stripping are not applied.
                            map[name] = e.Value;
                        }
                    }
                }
                cache = map;
            }
            return cache;
        }

        // Adds a line (toast, note, outside intent) to the next screen print.
        internal static void Show(string line)
        {
            lock (Lock)
            {
                Pending.Add(line);
            }
        }

        internal static string ExternalRoot
        {
            get { return Path.Combine(Home, "sdcard"); }
        }
    }
}
