// Stand-in of the phone for the console and the tests: starts the app, reads commands (tap, type, back, ...), and prints the screen once the app is idle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public class DeviceHost : IDisposable
    {
        private const string HelpText =
@"Commands (one a line):
  tap ID            tap the view with that id name (ID#N: the match number N, counting from 0, when
                    several views share the id, e.g. rows of a list); a view without an id can be
                    given by its text (tap Robot arms); a tap on a row that nothing else takes is
                    the list's item click; tap a toolbar or drawer layout to open or close its drawer
  type ID TEXT      type TEXT into the edit text ID, one character at a time, after what is there
  check ID          tap the check box, switch or radio button ID (or TEXT)
  select ID N       choose item N of the spinner ID (or set the seek bar ID to N)
  item ID N         tap row N of the list ID (rows are printed as [N]; list headers count)
  dialog TEXT       press the button with that text in the open dialog
  back              press Back (closes a dialog, drawer, scanner or camera first)
  scan FILE         show the picture FILE to the open barcode scanner
  camera FILE       answer the camera's picture request with the picture FILE
  open URL          follow a link to URL in the web view on screen
  wait SECONDS      let time pass, then show the screen
  screen            show the screen again
  help              this text
  quit              stop
The screen: the activity's name, then one visible view a line (id name, type, text or state),
children indented, list rows as [N] under their list, then any scanner, camera or dialog on top,
then the toasts and notes since the last screen.";

        private static readonly TimeSpan IdleCap = TimeSpan.FromSeconds(60);
        private readonly Looper looper;
        // Screens the app showed on its way while a command ran (e.g. a confirmation that moves on by itself).
        private readonly List<KeyValuePair<Activity, string>> passed = new List<KeyValuePair<Activity, string>>();
        private Activity shown;

        private DeviceHost(Looper looper)
        {
            this.looper = looper;
        }

        public Activity Activity
        {
            get { return ActivityStack.Top; }
        }

        public IList<string> Toasts
        {
            get { lock (Device.Lock) { return Device.Toasts.ToList(); } }
        }

        public IList<Intent> OutsideIntents
        {
            get { lock (Device.Lock) { return Device.OutsideIntents.ToList(); } }
        }

        public bool Ended
        {
            get { return looper.Ended; }
        }

        // The console device: returns (ends the process) on quit, end of input, or when the app has ended.
        public static int Main(Assembly app)
        {
            TextWriter output = System.Console.Out;
            int code = Console(app);
            // As on a phone, leaving kills the app's process, with its own threads still running.
            output.Flush();
            System.Environment.Exit(code);
            return code;
        }

        private static int Console(Assembly app)
        {
            // The screens go to standard output; what the app itself writes to the console goes to
            // standard error, as an app's log does on a phone.
            TextWriter output = System.Console.Out;
            System.Console.SetOut(System.Console.Error);
            DeviceHost host;
            try
            {
                host = Start(app);
            }
            catch (Exception ex)
            {
                output.WriteLine("error: the app could not start: " + ex);
                return 2;
            }
            using (host)
            {
                output.Write(host.Screen());
                string line;
                while (!host.Ended && (line = System.Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    output.WriteLine("> " + line);
                    if (line == "quit" || line == "exit")
                    {
                        break;
                    }
                    if (line == "help")
                    {
                        output.WriteLine(HelpText);
                        continue;
                    }
                    try
                    {
                        host.Run(line);
                    }
                    catch (ArgumentException ex)
                    {
                        output.WriteLine("error: " + ex.Message);
                    }
                    output.Write(host.Screen());
                }
                return host.Ended ? 1 : 0;
            }
        }

        public static DeviceHost Start(Assembly app)
        {
            Looper previous = Looper.MainLooper;
            previous?.Quit(null);
            ActivityStack.Reset();
            Dialogs.Reset();
            Broadcasts.Reset();
            SharedPreferences.Reset();
            DeviceScreen.Scanner = null;
            lock (Device.Lock)
            {
                Device.Toasts.Clear();
                Device.Pending.Clear();
                Device.OutsideIntents.Clear();
            }
            Device.Load(app);
            var host = new DeviceHost(Looper.Start());
            host.looper.Post(() =>
            {
                Type appType = app.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.IsDefined(typeof(ApplicationAttribute), false));
                Application application;
                if (appType == null)
                {
                    application = new Application();
                }
                else
                {
                    // Here the host builds the Application itself by reflection. It prefers the
                    // (IntPtr, JniHandleOwnership) constructor, passing a zero handle with
                    // DoNotTransfer, and otherwise uses a constructor without parameters,
                    // non-public ones included. On a device, Xamarin.Android creates the
                    // Application subclass for the Java object it wraps, with that object's real
                    // handle.
                    ConstructorInfo ctor = appType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
                    application = ctor != null
                        ? (Application)ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer })
                        : (Application)Activator.CreateInstance(appType, true);
                }
                Application.Context = application;
                application.OnCreate();
                // The launch activity is the first type in the assembly's type order whose
                // [Activity] has MainLauncher = true, and only that one starts. On a device, each
                // such activity gets a launcher entry in the manifest, and the user picks which to
                // start.
                Type main = app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && ((ActivityAttribute)Attribute.GetCustomAttribute(t, typeof(ActivityAttribute)))?.MainLauncher == true);
                if (main == null)
                {
                    throw new InvalidOperationException("No activity has [Activity(MainLauncher = true)]");
                }
                ActivityStack.Start(application, new Intent(application, main), -1);
            });
            host.WaitIdle();
            return host;
        }

        // One console command.
        private void Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string command = words[0];
            string arg = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? line.Substring(line.IndexOf(words[1], command.Length) + words[1].Length + 1) : null;
            switch (command)
            {
                case "tap":
                    Tap(Need(line.Substring(3).Trim(), "tap ID"));
                    break;
                case "type":
                    Type(Need(arg, "type ID TEXT"), rest ?? string.Empty);
                    break;
                case "check":
                    Check(Need(line.Substring(5).Trim(), "check ID"));
                    break;
                case "select":
                    Select(Need(arg, "select ID N"), Number(rest, "select ID N"));
                    break;
                case "item":
                    Item(Need(arg, "item ID N"), Number(rest, "item ID N"));
                    break;
                case "dialog":
                    Dialog(Need(line.Length > 7 ? line.Substring(7).Trim() : null, "dialog TEXT"));
                    break;
                case "back":
                    Back();
                    break;
                case "scan":
                    Scan(Need(line.Length > 5 ? line.Substring(5).Trim() : null, "scan FILE"));
                    break;
                case "camera":
                    Camera(Need(line.Length > 7 ? line.Substring(7).Trim() : null, "camera FILE"));
                    break;
                case "open":
                    Open(Need(arg, "open URL"));
                    break;
                case "wait":
                    double seconds;
                    if (arg == null || !double.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    {
                        throw new ArgumentException("usage: wait SECONDS");
                    }
                    Wait(seconds);
                    break;
                case "screen":
                    break;
                default:
                    throw new ArgumentException("unknown command '" + command + "' (try help)");
            }
        }

        private static string Need(string value, string usage)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("usage: " + usage);
            }
            return value;
        }

        private static int Number(string value, string usage)
        {
            int n;
            if (value == null || !int.TryParse(value.Trim(), out n))
            {
                throw new ArgumentException("usage: " + usage);
            }
            return n;
        }

        // The screen as text, with the toasts and notes since the last screen.
        public string Screen()
        {
            string text = string.Concat(passed.Where(p => p.Key != Activity).Select(p => p.Value));
            passed.Clear();
            shown = Activity;
            if (Ended)
            {
                // The UI thread has stopped: what it left on screen can be read here.
                text += Windows.Print();
            }
            else if (!looper.Invoke(() => text += Windows.Print(), 60000))
            {
                // The UI thread is stuck in the app's code: show what it left, as best it can be read.
                text += "(the UI thread does not answer)" + System.Environment.NewLine + Windows.Print();
            }
            List<string> pending;
            lock (Device.Lock)
            {
                pending = Device.Pending.ToList();
                Device.Pending.Clear();
            }
            foreach (string line in pending)
            {
                text += line + System.Environment.NewLine;
            }
            if (Ended)
            {
                text += "app crashed: " + looper.Crash + System.Environment.NewLine;
            }
            return text;
        }

        public void Tap(string id)
        {
            View view = Find(id);
            Act(() =>
            {
                if (!view.Enabled)
                {
                    Device.Show("(" + id + " is disabled: the tap does nothing)");
                    return;
                }
                view.UserTap();
            });
        }

        public void Type(string id, string text)
        {
            var edit = Find(id) as EditText;
            if (edit == null)
            {
                throw new ArgumentException(id + " is not an EditText");
            }
            Act(() =>
            {
                if (!edit.Enabled)
                {
                    Device.Show("(" + id + " is disabled: typing does nothing)");
                    return;
                }
                edit.RequestFocus();
                foreach (char c in text)
                {
                    edit.TypeCharacter(c);
                }
            });
        }

        public void Check(string id)
        {
            var button = Find(id) as CompoundButton;
            if (button == null)
            {
                throw new ArgumentException(id + " is not a check box, switch or radio button");
            }
            Tap(id);
        }

        public void Select(string id, int n)
        {
            View view = Find(id);
            var spinner = view as Spinner;
            var seek = view as SeekBar;
            if (spinner != null)
            {
                int count = 0;
                looper.Invoke(() => count = spinner.Count);
                if (n < 0 || n >= count)
                {
                    throw new ArgumentException(id + " has no item " + n + " (it has " + count + ")");
                }
                Act(() => spinner.SetSelection(n));
            }
            else if (seek != null)
            {
                Act(() => seek.Progress = n);
            }
            else
            {
                throw new ArgumentException(id + " is not a Spinner or SeekBar");
            }
        }

        public void Item(string id, int n)
        {
            View view = Find(id);
            var list = view as AdapterView;
            var recycler = view as Android.Support.V7.Widget.RecyclerView;
            if (list != null)
            {
                int count = 0;
                looper.Invoke(() => count = list.Count);
                if (n < 0 || n >= count)
                {
                    throw new ArgumentException(id + " has no row " + n + " (it has " + count + ")");
                }
                Act(() => list.UserItemClick(n));
            }
            else if (recycler != null)
            {
                View row = null;
                looper.Invoke(() => row = n >= 0 && n < recycler.Rows.Count ? recycler.Rows[n] : null);
                if (row == null)
                {
                    throw new ArgumentException(id + " has no row " + n);
                }
                Act(() =>
                {
                    View target = Windows.Visible(row).FirstOrDefault(v => v.HasClick) ?? row;
                    target.UserTap();
                });
            }
            else
            {
                throw new ArgumentException(id + " is not a list");
            }
        }

        public void Dialog(string text)
        {
            Dialog dialog = Dialogs.Showing.LastOrDefault(d => d.WaitsForUser);
            if (dialog == null)
            {
                throw new ArgumentException("no dialog is open");
            }
            if (!dialog.Buttons.Any(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ArgumentException("the dialog has no button '" + text + "' (it has " + string.Join(", ", dialog.Buttons.Select(b => "'" + b.Text + "'")) + ")");
            }
            Act(() => dialog.Press(text));
        }

        public void Back()
        {
            Act(() =>
            {
                Dialog dialog = Dialogs.Top;
                if (dialog != null)
                {
                    if (dialog.Cancelable)
                    {
                        dialog.Cancel();
                    }
                    return;
                }
                if (ActivityStack.Camera != null)
                {
                    ActivityStack.AnswerCamera(null);
                    return;
                }
                IBarcodeScanner scanner = DeviceScreen.Scanner;
                if (scanner != null)
                {
                    MethodInfo cancel = scanner.GetType().GetMethod("Cancel", System.Type.EmptyTypes);
                    if (cancel == null)
                    {
                        Device.Show("(back: close the scanner with its cancel button)");
                        return;
                    }
                    cancel.Invoke(scanner, null);
                    return;
                }
                Activity top = ActivityStack.Top;
                if (top == null)
                {
                    return;
                }
                var drawer = top.Content.Descendants().OfType<Android.Support.V4.Widget.DrawerLayout>().FirstOrDefault(d => d.AnyOpen);
                if (drawer != null)
                {
                    drawer.CloseDrawers();
                    return;
                }
                top.OnBackPressed();
            });
        }

        public void Scan(string file)
        {
            IBarcodeScanner scanner = DeviceScreen.Scanner;
            if (scanner == null)
            {
                throw new ArgumentException("no barcode scanner is open");
            }
            if (!File.Exists(file))
            {
                throw new ArgumentException("no picture file " + file);
            }
            string path = Path.GetFullPath(file);
            Act(() => scanner.Scan(path));
        }

        public void Camera(string file)
        {
            if (ActivityStack.Camera == null)
            {
                throw new ArgumentException("the camera is not open");
            }
            if (!File.Exists(file))
            {
                throw new ArgumentException("no picture file " + file);
            }
            string path = Path.GetFullPath(file);
            Act(() => ActivityStack.AnswerCamera(path));
        }

        public void Open(string url)
        {
            Android.Webkit.WebView web = null;
            looper.Invoke(() => web = TopViews().OfType<Android.Webkit.WebView>().FirstOrDefault());
            if (web == null)
            {
                throw new ArgumentException("no web view is on screen");
            }
            Act(() => web.Navigate(url));
        }

        public void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, seconds)));
            WaitIdle();
        }

        // A visible view by id name: in the scanner overlay, a dialog, or the activity (null when not shown).
        public T View<T>(string id) where T : View
        {
            Parse(id);
            View found = null;
            looper.Invoke(() =>
            {
                foreach (Windows.Window w in Enumerable.Reverse(Windows.All()))
                {
                    found = Matches(Windows.Visible(w.Root), id).FirstOrDefault();
                    if (found != null)
                    {
                        break;
                    }
                }
            });
            return found as T;
        }

        public void Dispose()
        {
            looper.Quit(null);
        }

        // Runs a user action on the UI thread (an exception there ends the app) and waits until the app is idle.
        private void Act(Action action)
        {
            if (Ended)
            {
                throw new ArgumentException("the app has ended");
            }
            looper.Post(action);
            WaitIdle();
        }

        // The views the user can reach: those of the top window.
        private List<View> TopViews()
        {
            Windows.Window top = Windows.TopWindow;
            return top == null ? new List<View>() : Windows.Visible(top.Root).ToList();
        }

        // A visible view of the top window by id name (or N-th match), or else by its text.
        private View Find(string id)
        {
            if (Ended)
            {
                throw new ArgumentException("the app has ended");
            }
            int index;
            bool known = Device.Id("Id", Parse(id, out index)) != 0;
            View found = null;
            string where = null;
            looper.Invoke(() =>
            {
                Windows.Window top = Windows.TopWindow;
                List<View> views = TopViews();
                found = known ? Matches(views, id).FirstOrDefault() : views.OfType<TextView>().FirstOrDefault(v => v.Text == id);
                where = top == null ? "(nothing)" : top.Title;
            });
            if (found == null)
            {
                throw new ArgumentException(known ? "no visible view '" + id + "' on " + where : "no id and no visible text '" + id + "' on " + where);
            }
            return found;
        }

        // "name" or "name#N" -> the views with that id, or the N-th of them (from 0).
        private static IEnumerable<View> Matches(IEnumerable<View> views, string id)
        {
            int index;
            string name = Parse(id, out index);
            int resId = Device.Id("Id", name);
            List<View> all = views.Where(v => v.Id == resId).ToList();
            if (index < 0)
            {
                return all.Take(1);
            }
            return all.Skip(index).Take(1);
        }

        private static void Parse(string id)
        {
            int index;
            string name = Parse(id, out index);
            if (Device.Id("Id", name) == 0)
            {
                throw new ArgumentException("unknown id '" + name + "'");
            }
        }

        private static string Parse(string id, out int index)
        {
            index = -1;
            int hash = id.LastIndexOf('#');
            if (hash > 0 && int.TryParse(id.Substring(hash + 1), out index))
            {
                return id.Substring(0, hash);
            }
            index = -1;
            return id;
        }

        // Waits until the UI queue is empty and no async operation of the app runs, except one waiting for the user.
        private void WaitIdle()
        {
            DateTime deadline = DateTime.UtcNow + IdleCap;
            DateTime? quietSince = null;
            while (!looper.Ended)
            {
                bool quiet = looper.IsQuiet(TimeSpan.FromSeconds(5)) && !Dialogs.Showing.Any(d => d is ProgressDialog)
                    && (looper.Context.Operations <= 0 || WaitingForUser());
                if (!quiet && looper.IsQuiet(TimeSpan.Zero) && Activity != null && Activity != shown)
                {
                    string screen = null;
                    if (looper.Invoke(() => screen = Windows.Print(), 1000))
                    {
                        passed.Add(new KeyValuePair<Activity, string>(Activity, screen));
                    }
                    shown = Activity;
                }
                if (quiet)
                {
                    quietSince = quietSince ?? DateTime.UtcNow;
                    if (DateTime.UtcNow - quietSince.Value >= TimeSpan.FromMilliseconds(30))
                    {
                        return;
                    }
                }
                else
                {
                    quietSince = null;
                }
                if (DateTime.UtcNow > deadline)
                {
                    Device.Show("(the app is still busy after " + IdleCap.TotalSeconds + " s)");
                    return;
                }
                Thread.Sleep(10);
            }
        }

        private static bool WaitingForUser()
        {
            return DeviceScreen.Scanner != null || ActivityStack.Camera != null || Dialogs.Showing.Any(d => d.WaitsForUser);
        }
    }
}
