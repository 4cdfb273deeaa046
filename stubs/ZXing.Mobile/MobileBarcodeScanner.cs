// Stand-in of ZXing.Mobile.MobileBarcodeScanner (ZXing.Net.Mobile): the phone's camera is a picture file the user gives, decoded with ZXing.Net.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Host;
using Android.Views;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        // How long a picture's continuous-scan handler may keep the UI thread waiting.
        private static readonly TimeSpan handlerWait = TimeSpan.FromSeconds(60);

        private static readonly IList<BarcodeFormat> formats = new List<BarcodeFormat>
        {
            BarcodeFormat.QR_CODE, BarcodeFormat.CODE_128, BarcodeFormat.CODABAR, BarcodeFormat.CODE_39, BarcodeFormat.CODE_93,
            BarcodeFormat.EAN_13, BarcodeFormat.EAN_8, BarcodeFormat.UPC_A, BarcodeFormat.UPC_E, BarcodeFormat.ITF,
            BarcodeFormat.DATA_MATRIX, BarcodeFormat.PDF_417, BarcodeFormat.AZTEC
        };

        private readonly object gate = new object();
        private Camera camera;     // the open scanner, or null
        private bool torchOn;
        private int autoFocusCalls;

        public MobileBarcodeScanner()
        {
        }

        public bool UseCustomOverlay { get; set; }

        public View CustomOverlay { get; set; }

        public bool IsTorchOn
        {
            get { lock (gate) { return torchOn; } }
        }

        public static void Initialize(Android.App.Application app)
        {
        }

        public void Torch(bool on)
        {
            lock (gate)
            {
                if (torchOn == on)
                {
                    return;
                }
                torchOn = on;
            }
            DeviceScreen.Note(on ? "torch on" : "torch off");
        }

        public void ToggleTorch()
        {
            bool on;
            lock (gate)
            {
                torchOn = !torchOn;
                on = torchOn;
            }
            DeviceScreen.Note(on ? "torch on" : "torch off");
        }

        // Called from the app's helper threads in a loop, also after the scan has ended.
        public void AutoFocus()
        {
            Interlocked.Increment(ref autoFocusCalls);
        }

        // How often AutoFocus was called, so a test can see whether such a loop has ended.
        public int AutoFocusCalls
        {
            get { return Volatile.Read(ref autoFocusCalls); }
        }

        // Opens the camera; the task gives the first picture's result (empty Text when it shows no code), or null on Cancel.
        // Its continuation runs where the caller awaited (posted to the UI thread's context).
        public Task<Result> Scan()
        {
            var answer = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            Open(new Camera(this, answer, null));
            return answer.Task;
        }

        // Keeps the camera open and calls the handler (on a camera thread) for every picture given, until Cancel.
        // DelayBetweenContinuousScans is not applied: each picture is a deliberate new one.
        public void ScanContinuously(MobileBarcodeScanningOptions options, Action<Result> scanHandler)
        {
            Open(new Camera(this, null, scanHandler));
        }

        // Closes the camera; a waiting Scan() gives null. May be called more than once, from any thread.
        public void Cancel()
        {
            Close(null)?.Answer?.TrySetResult(null);
        }

        private void Open(Camera opened)
        {
            Camera old;
            lock (gate)
            {
                old = camera;
                camera = opened;
            }
            DeviceScreen.Scanner = opened;
            old?.Answer?.TrySetResult(null);
        }

        // Closes the given camera (any open one when null) and returns it, or null when it was not open.
        private Camera Close(Camera which)
        {
            Camera closed;
            lock (gate)
            {
                closed = camera;
                if (closed == null || (which != null && closed != which))
                {
                    return null;
                }
                camera = null;
                if (DeviceScreen.Scanner == closed)
                {
                    DeviceScreen.Scanner = null;
                }
            }
            return closed;
        }

        private bool IsOpen(Camera which)
        {
            lock (gate)
            {
                return camera == which;
            }
        }

        // On the UI thread (the host's `scan FILE`).
        private void Picture(Camera from, string pictureFile)
        {
            if (!IsOpen(from))
            {
                return;
            }
            Result result;
            try
            {
                result = Decode(pictureFile);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is System.IO.IOException || ex is OutOfMemoryException)
            {
                // The camera saw nothing: it stays open.
                DeviceScreen.Note("scanner: cannot read " + pictureFile);
                return;
            }
            if (from.Answer != null)
            {
                if (Close(from) != null)
                {
                    from.Answer.TrySetResult(result);
                }
                return;
            }
            // The handler runs on a camera thread, as on the phone; the UI thread waits for it so that the
            // screen printed after the picture shows what the handler did.
            Exception failure = null;
            var worker = new Thread(() =>
            {
                try
                {
                    from.Handler(result);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            worker.Name = "camera";
            worker.IsBackground = true;
            worker.Start();
            worker.Join(handlerWait);
            if (failure != null)
            {
                // An exception escaping the handler ends the app, as on the phone.
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        // The code in the picture, or a result with empty Text when it shows none.
        private static Result Decode(string pictureFile)
        {
            using (var picture = new System.Drawing.Bitmap(pictureFile))
            {
                var reader = new BarcodeReader();
                reader.AutoRotate = true;
                reader.Options.TryHarder = true;
                reader.Options.PossibleFormats = formats;
                return reader.Decode(picture) ?? new Result(string.Empty, null, null, BarcodeFormat.QR_CODE);
            }
        }

        // What the host sees of the open camera.
        private sealed class Camera : IBarcodeScanner
        {
            private readonly MobileBarcodeScanner owner;

            internal Camera(MobileBarcodeScanner owner, TaskCompletionSource<Result> answer, Action<Result> handler)
            {
                this.owner = owner;
                Answer = answer;
                Handler = handler;
            }

            internal TaskCompletionSource<Result> Answer { get; }

            internal Action<Result> Handler { get; }

            public View Overlay
            {
                get { return owner.UseCustomOverlay ? owner.CustomOverlay : null; }
            }

            public void Scan(string pictureFile)
            {
                owner.Picture(this, pictureFile);
            }

            // The phone's Back button (the host finds this by name): closes the camera as a cancel does.
            public void Cancel()
            {
                owner.Close(this)?.Answer?.TrySetResult(null);
            }
        }
    }
}
