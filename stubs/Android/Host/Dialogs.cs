// Stand-in of the window manager's dialog list for the device host: the dialogs that are showing, top last.
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Android.Host
{
    internal static class Dialogs
    {
        private static readonly List<Dialog> showing = new List<Dialog>();

        internal static void Reset()
        {
            lock (showing)
            {
                showing.Clear();
            }
        }

        internal static void Add(Dialog dialog)
        {
            lock (showing)
            {
                showing.Remove(dialog);
                showing.Add(dialog);
            }
        }

        internal static void Remove(Dialog dialog)
        {
            lock (showing)
            {
                showing.Remove(dialog);
            }
        }

        internal static List<Dialog> Showing
        {
            get { lock (showing) { return showing.ToList(); } }
        }

        internal static Dialog Top
        {
            get { lock (showing) { return showing.LastOrDefault(); } }
        }

        // The dialogs of a destroyed activity go with its window.
        internal static void CloseAll(Activity activity)
        {
            lock (showing)
            {
                showing.RemoveAll(d => d.Context == activity);
            }
        }
    }
}
