using System;
using System.Diagnostics;
using System.IO;
using Android.Host;
using SydeNex.Droid;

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
    }
}
