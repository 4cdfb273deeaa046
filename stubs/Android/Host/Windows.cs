// Stand-in of the phone's window stack for the device host: what is on screen (activity, scanner overlay, dialogs), how it prints, and how the host finds views by id name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    internal static class Windows
    {
        // A window on screen: its name line and its root view (null for a dialog without a content view).
        internal sealed class Window
        {
            public string Title;
            public View Root;
            public Dialog Dialog;
        }

        // Bottom to top: the activity, the open scanner overlay, the showing dialogs.
        internal static List<Window> All()
        {
            var list = new List<Window>();
            Activity top = ActivityStack.Top;
            if (top != null)
            {
                list.Add(new Window { Title = "== " + top.GetType().Name + " ==", Root = top.Content });
            }
            ActivityStack.CameraRequest camera = ActivityStack.Camera;
            if (camera != null)
            {
                list.Add(new Window { Title = "-- camera: waiting for a picture (camera FILE, or back) --" });
            }
            IBarcodeScanner scanner = DeviceScreen.Scanner;
            if (scanner != null)
            {
                list.Add(new Window { Title = "-- scanner open (scan FILE, or back) --", Root = scanner.Overlay });
            }
            foreach (Dialog dialog in Dialogs.Showing)
            {
                list.Add(new Window { Title = "-- " + (dialog is ProgressDialog ? "progress" : "dialog") + " --", Root = dialog.Content, Dialog = dialog });
            }
            return list;
        }

        internal static string Print()
        {
            var text = new StringBuilder();
            List<Window> windows = All();
            if (windows.Count == 0 || ActivityStack.Top == null)
            {
                text.AppendLine("== (no activity) ==");
            }
            foreach (Window w in windows)
            {
                text.AppendLine(w.Title);
                if (w.Dialog != null)
                {
                    if (!string.IsNullOrEmpty(w.Dialog.TitleText))
                    {
                        text.AppendLine("title " + View.Quote(w.Dialog.TitleText));
                    }
                    if (!string.IsNullOrEmpty(w.Dialog.MessageText))
                    {
                        text.AppendLine("message " + View.Quote(w.Dialog.MessageText));
                    }
                }
                if (w.Root != null)
                {
                    PrintView(text, w.Root, 0);
                }
                if (w.Dialog != null && w.Dialog.Buttons.Count > 0)
                {
                    text.AppendLine("buttons " + string.Join(" ", w.Dialog.Buttons.Select(b => "[" + b.Text + "]")));
                }
            }
            return text.ToString();
        }

        // Prints one visible view a line, children indented; list rows as "[N] ..." under their list.
        private static int PrintView(StringBuilder text, View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return 0;
            }
            int lines = 0;
            int childDepth = depth;
            if (Printable(view))
            {
                text.Append(' ', depth * 2).AppendLine(Line(view));
                lines++;
                childDepth = depth + 1;
            }
            IList<View> rows = Rows(view);
            if (rows != null)
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    // A row's first line carries its number; the row's other lines line up under it.
                    string label = "[" + i + "] ";
                    var row = new StringBuilder();
                    PrintView(row, rows[i], 0);
                    string[] rowLines = row.ToString().Split(new[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    if (rowLines.Length == 0)
                    {
                        rowLines = new[] { string.Empty };
                    }
                    for (int j = 0; j < rowLines.Length; j++)
                    {
                        text.Append(' ', childDepth * 2).Append(j == 0 ? label : new string(' ', label.Length)).AppendLine(rowLines[j].TrimEnd());
                    }
                    lines++;
                }
                return lines;
            }
            foreach (View child in Shown(view))
            {
                lines += PrintView(text, child, childDepth);
            }
            return lines;
        }

        private static bool Printable(View view)
        {
            if (view.Id != 0 || Rows(view) != null || view is Android.Webkit.WebView || view is Spinner || view is DrawerLayout)
            {
                return true;
            }
            return !string.IsNullOrEmpty(view.Describe()) && !(view is ViewGroup);
        }

        internal static string Line(View view)
        {
            string name = view.Id == 0 ? null : Device.Name(view.Id);
            string state = view.StateText();
            var parts = new List<string>();
            if (name != null)
            {
                parts.Add(name);
            }
            parts.Add(view.GetType().Name);
            if (state.Length > 0)
            {
                parts.Add(state);
            }
            return string.Join(" ", parts);
        }

        // The rows of a list (headers first), or null for a view that is not a list.
        internal static IList<View> Rows(View view)
        {
            var list = view as ListView;
            if (list != null)
            {
                return list.Children.ToList();
            }
            var recycler = view as RecyclerView;
            if (recycler != null)
            {
                return recycler.Rows;
            }
            return null;
        }

        // The children the user can see (a closed drawer is off screen).
        internal static IEnumerable<View> Shown(View view)
        {
            var drawer = view as DrawerLayout;
            if (drawer != null)
            {
                return drawer.ShownChildren;
            }
            return view.Children.ToList();
        }

        // Visible views under root in screen order.
        internal static IEnumerable<View> Visible(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return root;
            IEnumerable<View> children = Rows(root) ?? Shown(root);
            foreach (View child in children.ToList())
            {
                foreach (View v in Visible(child))
                {
                    yield return v;
                }
            }
        }

        // The window the user's taps reach: the top one.
        internal static Window TopWindow
        {
            get { return All().LastOrDefault(); }
        }
    }
}
