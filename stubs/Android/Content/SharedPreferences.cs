// Stand-in of Android.Content.ISharedPreferences (and its editor) for the device host: kept in a JSON file under $HOME/shared_prefs.
using System.Collections.Generic;
using System.IO;
using Android.Host;
using Newtonsoft.Json.Linq;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Clear();
        bool Commit();
    }

    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> stores = new Dictionary<string, SharedPreferences>();
        private readonly string file;
        private JObject values;

        private SharedPreferences(string file)
        {
            this.file = file;
        }

        // A new device run starts from the files (tests wipe HOME between runs).
        internal static void Reset()
        {
            lock (stores)
            {
                stores.Clear();
            }
        }

        internal static SharedPreferences Get(string name)
        {
            string file = Path.Combine(Device.Home, "shared_prefs", name + ".json");
            lock (stores)
            {
                SharedPreferences store;
                if (!stores.TryGetValue(file, out store))
                {
                    store = new SharedPreferences(file);
                    stores[file] = store;
                }
                return store;
            }
        }

        private JObject Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                }
                return values;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (this)
            {
                JToken v = Values[key];
                return v == null || v.Type == JTokenType.Null ? defValue : (string)v;
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            lock (this)
            {
                JToken v = Values[key];
                // A stored value that is not a boolean gives defValue in this stub, unlike
                // Android, which throws ClassCastException.
                return v == null || v.Type != JTokenType.Boolean ? defValue : (bool)v;
            }
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        private void Write(bool clear, List<KeyValuePair<string, JToken>> changes)
        {
            lock (this)
            {
                if (clear)
                {
                    Values.RemoveAll();
                }
                foreach (var change in changes)
                {
                    if (change.Value == null)
                    {
                        Values.Remove(change.Key);
                    }
                    else
                    {
                        Values[change.Key] = change.Value;
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                string temp = file + ".tmp";
                File.WriteAllText(temp, Values.ToString());
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                File.Move(temp, file);
            }
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences store;
            private readonly List<KeyValuePair<string, JToken>> changes = new List<KeyValuePair<string, JToken>>();
            private bool clear;

            internal Editor(SharedPreferences store)
            {
                this.store = store;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes.Add(new KeyValuePair<string, JToken>(key, value == null ? null : new JValue(value)));
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                changes.Add(new KeyValuePair<string, JToken>(key, new JValue(value)));
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            public bool Commit()
            {
                store.Write(clear, changes);
                changes.Clear();
                clear = false;
                // This stub always returns true, and a failed write throws out of Write instead,
                // unlike Android, whose commit returns false when the file can't be written.
                return true;
            }

        }
    }
}
