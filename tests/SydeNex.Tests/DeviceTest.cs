using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Host;
using Android.Widget;
using SQLite;
using SydeNex.Droid;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Model;

namespace SydeNex.Tests
{
    /// <summary>
    /// Starts the app on a clean device (HOME, set by test.runsettings, is the device's storage)
    /// against the server stand-in, which runs once for the whole test run.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        protected static readonly LeadServer.Server Server = StartServer();
        protected static string ServerUrl;
        protected DeviceHost Host { get; private set; }

        static LeadServer.Server StartServer()
        {
            var server = new LeadServer.Server();
            ServerUrl = "http://localhost:" + server.Start() + "/";
            ConfigEntity.strApiUrl = ServerUrl + "lru/";
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(ServerUrl);
            return server;
        }

        protected static string Home
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
        }

        protected DeviceTest()
        {
            if (Directory.Exists(Home))
                Directory.Delete(Home, true);
            Directory.CreateDirectory(Home);
            Host = DeviceHost.Start(typeof(MainApplication).Assembly);
        }

        /// <summary>Types the code and taps Done; the host returns once Home is up.</summary>
        protected void Activate(string code)
        {
            Host.Type("txtEditActivationCode", code);
            Host.Tap("imgbtnDone");
        }

        /// <summary>Starts the app again on the same device.</summary>
        protected void Restart()
        {
            StopUploadTimer();
            Host.Dispose();
            Host = DeviceHost.Start(typeof(MainApplication).Assembly);
        }

        /// <summary>A QR picture of the text, as a badge or an activation code would print it.</summary>
        protected static string QrPicture(string text)
        {
            var writer = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 300 } };
            var file = Path.Combine(Path.GetTempPath(), "qr-" + Guid.NewGuid() + ".png");
            using (var bitmap = writer.Write(text))
                bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            return file;
        }

        /// <summary>Runs the start command as its own process with the given input; returns its exit code and output.</summary>
        protected static (int code, string output) RunDevice(string input)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid());
            start.EnvironmentVariables["SYDENEX_API_URL"] = ConfigEntity.strApiUrl;
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        public void Dispose()
        {
            StopUploadTimer();
            Host.Dispose();
        }

        /// <summary>Stops the five-minute upload timer of the running app, so that it does not upload a later test's data.</summary>
        protected static void StopUploadTimer()
        {
            var timer = typeof(MainApplication).GetField("_timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Android.App.Application.Context) as System.Timers.Timer;
            timer?.Stop();
        }

        /// <summary>Runs the upload on a pool thread, as the five-minute timer does, and does the action while the server
        /// holds the upload's first request to that method; then lets the reply go and waits for the upload.</summary>
        protected static void WhileServerHolds(string method, Func<Task> upload, Action action)
        {
            var arrived = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            Server.Intercept = m =>
            {
                if (m == method && !arrived.IsSet)
                {
                    arrived.Set();
                    release.Wait();
                }
                return null;
            };
            try
            {
                var running = Task.Run(upload);
                if (!arrived.Wait(30000))
                    throw new TimeoutException("no " + method + " request");
                action();
                release.Set();
                running.Wait();
            }
            finally
            {
                release.Set();
                Server.Intercept = null;
            }
        }

        /// <summary>The app's preference of that key, or null.</summary>
        protected static string Pref(string key)
        {
            return ActivationActivity.sharedPreferences.GetString(key, null);
        }

        /// <summary>A connection to the app's database on the device.</summary>
        protected static SQLiteConnection Db()
        {
            return new SQLiteConnection(Path.Combine(Home, AppResource.GaltaVelDatabaseName));
        }

        /// <summary>All rows of the table.</summary>
        protected static List<T> Rows<T>() where T : new()
        {
            using (var db = Db())
                return db.Table<T>().ToList();
        }

        /// <summary>The leads on the device, in the order they were added.</summary>
        protected static List<LeadScanMaster> Leads()
        {
            using (var db = Db())
                return db.Table<LeadScanMaster>().OrderBy(l => l.LeadId).ToList();
        }

        /// <summary>The text of the view with that id.</summary>
        protected string Text(string id)
        {
            return Host.View<TextView>(id).Text;
        }

        /// <summary>Opens the drawer and taps the menu entry at that position (row 0 is the header).</summary>
        protected void Menu(int position)
        {
            Host.Tap("toolbar");
            Host.Item("left_drawer", position + 1);
        }

        /// <summary>Activates a lead-retrieval code and saves the profile the app opens with, ending on Home.</summary>
        protected void ActivateLead(string code = "LRA100001")
        {
            Activate(code);
            Host.Tap("profile_btnDone");
        }

        /// <summary>Scans the attendee's badge from the lead-retrieval Home.</summary>
        protected void ScanLead(string key)
        {
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Badge(key)));
        }

        /// <summary>The torch and focus thread of the scan fragment on Home.</summary>
        protected System.Threading.Thread ScannerThread()
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            object fragment = typeof(HomeActivity).GetField("fragment", flags).GetValue(Host.Activity);
            return (System.Threading.Thread)fragment.GetType().GetField("scannerThread", flags).GetValue(fragment);
        }

        /// <summary>The text the server prints on the attendee's badge.</summary>
        protected static string Badge(string key)
        {
            return Server.Store.BadgeText(key);
        }

        /// <summary>The server's record of the device.</summary>
        protected static LeadServer.DeviceRecord ServerDevice(string key)
        {
            lock (Server.Store)
                return Server.Store.Device(key);
        }

        /// <summary>The scan the server stored under that guid, or null.</summary>
        protected static LeadServer.ScanRecord ServerScan(string guid)
        {
            lock (Server.Store)
                return Server.Store.scans.SingleOrDefault(s => s.guid == guid);
        }
    }
}
