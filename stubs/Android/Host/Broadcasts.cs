// Stand-in of Android's broadcast delivery for the device host: receivers registered with a filter get matching intents on the UI thread.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.Host
{
    internal static class Broadcasts
    {
        private sealed class Registration
        {
            public Context Context;
            public BroadcastReceiver Receiver;
            public IntentFilter Filter;
        }

        private static readonly List<Registration> registrations = new List<Registration>();

        internal static void Reset()
        {
            lock (registrations)
            {
                registrations.Clear();
            }
        }

        internal static void Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (registrations)
            {
                registrations.Add(new Registration { Context = context, Receiver = receiver, Filter = filter });
            }
        }

        internal static void Unregister(BroadcastReceiver receiver)
        {
            lock (registrations)
            {
                if (registrations.RemoveAll(r => r.Receiver == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        // An activity that is destroyed loses its receivers (Android reports them as leaked).
        internal static void Forget(Context context)
        {
            lock (registrations)
            {
                registrations.RemoveAll(r => r.Context == context);
            }
        }

        internal static void Send(Intent intent)
        {
            List<Registration> matching;
            lock (registrations)
            {
                // Only receivers added through Register are reached; receivers declared in the
                // manifest never get the intent, though Android can deliver to them.
                matching = registrations.Where(r => r.Filter.Matches(intent)).ToList();
            }
            foreach (Registration r in matching)
            {
                Registration registration = r;
                Looper.MainLooper.Post(() =>
                {
                    bool still;
                    lock (registrations)
                    {
                        still = registrations.Contains(registration);
                    }
                    if (still)
                    {
                        registration.Receiver.OnReceive(registration.Context, intent);
                    }
                });
            }
        }
    }
}
