// Stand-in of Android's activity manager for the device host: the back stack, activity starts and finishes, results and the camera app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;

namespace Android.Host
{
    internal static class ActivityStack
    {
        private sealed class Launch
        {
            public Intent Intent;
            public Activity From;
            public int RequestCode;
        }

        // A picture request waiting for the user's `camera FILE` (or Back).
        internal sealed class CameraRequest
        {
            public Activity Activity;
            public int RequestCode;
            public string OutputPath;
        }

        private static readonly List<Activity> stack = new List<Activity>();
        private static readonly List<Launch> pending = new List<Launch>();
        private static readonly object sync = new object();
        private static bool scheduled;
        private static volatile CameraRequest camera;

        internal static Activity Top
        {
            get { lock (sync) { return stack.LastOrDefault(); } }
        }

        internal static CameraRequest Camera
        {
            get { return camera; }
        }

        internal static void Reset()
        {
            lock (sync)
            {
                stack.Clear();
                pending.Clear();
                scheduled = false;
                camera = null;
            }
        }

        // Context.StartActivity / Activity.StartActivityForResult (from any thread).
        internal static void Start(Context from, Intent intent, int requestCode)
        {
            if (intent.Component == null)
            {
                if (intent.Action == MediaStore.ActionImageCapture && requestCode >= 0 && from is Activity)
                {
                    var output = intent.GetExtra(MediaStore.ExtraOutput) as Android.Net.Uri;
                    camera = new CameraRequest { Activity = (Activity)from, RequestCode = requestCode, OutputPath = output?.Path };
                    Device.Show("camera: waiting for a picture (camera FILE)" + (output == null ? "" : " -> " + output.Path));
                    Schedule(null);
                    return;
                }
                // An implicit intent that is not a camera request is only recorded and shown in
                // this stub, while Android starts an app that handles it, or throws
                // ActivityNotFoundException when none does.
                lock (Device.Lock)
                {
                    Device.OutsideIntents.Add(intent);
                }
                Device.Show("intent: " + intent);
                return;
            }
            lock (sync)
            {
                pending.Add(new Launch { Intent = intent, From = from as Activity, RequestCode = requestCode });
            }
            Schedule(null);
        }

        internal static void Finish(Activity activity)
        {
            activity.Finishing = true;
            Schedule(null);
        }

        internal static void FinishAffinity(Activity activity)
        {
            lock (sync)
            {
                int index = stack.IndexOf(activity);
                for (int i = 0; i <= index; i++)
                {
                    stack[i].Finishing = true;
                }
            }
            activity.Finishing = true;
            Schedule(null);
        }

        private static void Schedule(object unused)
        {
            lock (sync)
            {
                if (scheduled)
                {
                    return;
                }
                scheduled = true;
            }
            Looper.MainLooper.Post(Apply);
        }

        // Runs on the UI thread after the message that asked for it, as Android's activity manager does.
        private static void Apply()
        {
            List<Launch> launches;
            lock (sync)
            {
                scheduled = false;
                launches = pending.ToList();
                pending.Clear();
            }
            foreach (Launch launch in launches)
            {
                Start(launch);
            }
            foreach (Activity finishing in Snapshot().Where(a => a.Finishing).Reverse())
            {
                Destroy(finishing);
            }
            Activity top = Top;
            if (top == null)
            {
                return;
            }
            if (camera != null && camera.Activity == top)
            {
                // The camera app covers the activity until the user answers.
                if (top.LifeState == Activity.State.Resumed)
                {
                    top.PerformPause();
                }
                if (top.LifeState == Activity.State.Started)
                {
                    top.PerformStop();
                }
                return;
            }
            if (top.LifeState == Activity.State.Created)
            {
                top.PerformStart(true);
            }
            if (top.LifeState == Activity.State.Started)
            {
                top.PerformResume();
            }
        }

        private static List<Activity> Snapshot()
        {
            lock (sync)
            {
                return stack.ToList();
            }
        }

        private static void Start(Launch launch)
        {
            Activity previous = Top;
            if (previous != null && previous.LifeState == Activity.State.Resumed)
            {
                previous.PerformPause();
            }
            var activity = (Activity)Activator.CreateInstance(launch.Intent.Component);
            activity.Attach(launch.Intent);
            if (launch.RequestCode >= 0)
            {
                activity.ResultTo = launch.From;
                activity.RequestCode = launch.RequestCode;
            }
            lock (sync)
            {
                stack.Add(activity);
            }
            activity.PerformCreate();
            if (!activity.Finishing)
            {
                activity.PerformStart(false);
                activity.PerformPostCreate();
                activity.PerformResume();
            }
            if (previous != null && previous != activity)
            {
                if (previous.Finishing || previous.NoHistory)
                {
                    Destroy(previous);
                }
                else if (previous.LifeState == Activity.State.Started)
                {
                    previous.PerformStop();
                }
            }
        }

        private static void Destroy(Activity activity)
        {
            if (activity.LifeState == Activity.State.Destroyed)
            {
                return;
            }
            activity.Finishing = true;
            if (activity.LifeState == Activity.State.Resumed)
            {
                activity.PerformPause();
            }
            if (activity.LifeState == Activity.State.Started)
            {
                activity.PerformStop();
            }
            activity.PerformDestroy();
            lock (sync)
            {
                stack.Remove(activity);
            }
            Dialogs.CloseAll(activity);
            Broadcasts.Forget(activity);
            if (activity.ResultTo != null && activity.ResultTo.LifeState != Activity.State.Destroyed)
            {
                Activity to = activity.ResultTo;
                int code = activity.RequestCode;
                // The app sets no result, so the caller hears Canceled, as on Android.
                to.PendingResults.Add(() => to.DeliverResult(code, Result.Canceled, null));
            }
            if (camera != null && camera.Activity == activity)
            {
                camera = null;
            }
        }

        // `camera FILE`: the camera app saves the picture where the request asked and returns Ok (UI thread).
        internal static void AnswerCamera(string pictureFile)
        {
            CameraRequest request = camera;
            if (pictureFile != null && request.OutputPath != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(request.OutputPath));
                File.Copy(pictureFile, request.OutputPath, true);
            }
            camera = null;
            Result result = pictureFile != null ? Result.Ok : Result.Canceled;
            request.Activity.PendingResults.Add(() => request.Activity.DeliverResult(request.RequestCode, result, null));
            Schedule(null);
        }
    }
}
