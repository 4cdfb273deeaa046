// Stand-in of Android.Content.Intent, IntentFilter and ActivityFlags for the device host.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            // The context is ignored here; Android records its package along with the class name.
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        // The activity class this intent starts (null for an outside action).
        internal Type Component { get; private set; }

        internal ActivityFlags Flags { get; private set; }

        public virtual string Action { get; set; }

        public virtual Android.Net.Uri Data { get; set; }

        public virtual string Type { get; private set; }

        public virtual Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public virtual Intent SetType(string type)
        {
            // Data is left as it is; Android's SetType clears any data set before, so a uri and a
            // type together need SetDataAndType there.
            Type = type;
            return this;
        }

        public virtual Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public virtual Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, string[] value)
        {
            Extras[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, bool value)
        {
            Extras[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, IParcelable value)
        {
            Extras[name] = value;
            return this;
        }

        public virtual string GetStringExtra(string name)
        {
            object value;
            return Extras.TryGetValue(name, out value) ? value as string : null;
        }

        public virtual string[] GetStringArrayExtra(string name)
        {
            object value;
            return Extras.TryGetValue(name, out value) ? value as string[] : null;
        }

        public virtual bool GetBooleanExtra(string name, bool defaultValue)
        {
            object value;
            return Extras.TryGetValue(name, out value) && value is bool ? (bool)value : defaultValue;
        }

        internal object GetExtra(string name)
        {
            object value;
            return Extras.TryGetValue(name, out value) ? value : null;
        }

        // One line for the screen: "android.intent.action.VIEW https://..." plus type and extras.
        public override string ToString()
        {
            var parts = new List<string>();
            parts.Add(Action ?? Component?.Name ?? "(no action)");
            if (Data != null)
            {
                parts.Add(Data.ToString());
            }
            if (Type != null)
            {
                parts.Add("type=" + Type);
            }
            foreach (var extra in Extras)
            {
                object v = extra.Value;
                string text = v is string[]? "[" + string.Join(", ", (string[])v) + "]" : Convert.ToString(v);
                parts.Add(extra.Key + "=" + text);
            }
            return string.Join(" ", parts);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTop = 0x04000000
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly List<string> Actions = new List<string>();

        public IntentFilter()
        {
        }

        public void AddAction(string action)
        {
            Actions.Add(action);
        }

        internal bool Matches(Intent intent)
        {
            // Only the action is compared here; Android also checks the filter's categories, data
            // schemes and types before a receiver gets the intent.
            return intent.Action != null && Actions.Contains(intent.Action);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }
}
