// Stand-in of Android.OS.Looper for the device host: the UI thread's message queue, run on one thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        private sealed class Message
        {
            public Action Action;
            public DateTime Due;
        }

        private readonly List<Message> queue = new List<Message>();
        private readonly object sync = new object();
        private bool running;      // a message is being handled
        private bool quit;
        private Thread thread;

        public static Looper MainLooper { get; internal set; }

        internal System.Exception Crash { get; private set; }

        internal Host.UiSynchronizationContext Context { get; private set; }

        internal bool IsCurrentThread
        {
            get { return Thread.CurrentThread == thread; }
        }

        internal bool Ended
        {
            get { lock (sync) { return quit; } }
        }

        public static Looper MyLooper()
        {
            // Only the UI thread has a looper here; Android returns the looper of whichever thread
            // prepared one.
            Looper main = MainLooper;
            return main != null && main.IsCurrentThread ? main : null;
        }

        // Starts the UI thread.
        internal static Looper Start()
        {
            var looper = new Looper();
            var ready = new ManualResetEventSlim();
            looper.thread = new Thread(() =>
            {
                looper.Context = new Host.UiSynchronizationContext(looper);
                SynchronizationContext.SetSynchronizationContext(looper.Context);
                ready.Set();
                looper.Loop();
            });
            looper.thread.Name = "main";
            looper.thread.IsBackground = true;
            looper.thread.Start();
            ready.Wait();
            MainLooper = looper;
            return looper;
        }

        internal void Post(Action action, long delayMillis = 0)
        {
            lock (sync)
            {
                if (quit)
                {
                    // After quit a message is dropped silently; Android also drops it, but logs a
                    // warning and makes the posting Handler return false.
                    return;
                }
                // Due times use the wall clock, so a change of the system time moves them; Android
                // times messages by uptimeMillis, which does not.
                var m = new Message { Action = action, Due = DateTime.UtcNow.AddMilliseconds(Math.Max(0, delayMillis)) };
                int i = queue.Count;
                while (i > 0 && (queue[i - 1].Due > m.Due))
                {
                    i--;
                }
                queue.Insert(i, m);
                Monitor.PulseAll(sync);
            }
        }

        // Runs the action on the UI thread and waits for it (inline when already there); false when the UI
        // thread did not get to it in time (or has ended).
        internal bool Invoke(Action action, int timeoutMillis = Timeout.Infinite)
        {
            if (IsCurrentThread)
            {
                action();
                return true;
            }
            System.Exception error = null;
            var done = new ManualResetEventSlim();
            Post(() =>
            {
                try
                {
                    action();
                }
                catch (System.Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    done.Set();
                }
            });
            DateTime deadline = timeoutMillis == Timeout.Infinite ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            while (!done.Wait(50))
            {
                if (Ended || DateTime.UtcNow > deadline)
                {
                    return false;
                }
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return true;
        }

        // True when nothing is queued (due within the given time) and no message is running.
        internal bool IsQuiet(TimeSpan horizon)
        {
            lock (sync)
            {
                if (running)
                {
                    return false;
                }
                DateTime limit = DateTime.UtcNow + horizon;
                foreach (Message m in queue)
                {
                    if (m.Due <= limit)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal void Quit(System.Exception crash)
        {
            lock (sync)
            {
                if (crash != null && Crash == null)
                {
                    Crash = crash;
                }
                quit = true;
                queue.Clear();
                Monitor.PulseAll(sync);
            }
        }

        private void Loop()
        {
            while (true)
            {
                Message next;
                lock (sync)
                {
                    while (true)
                    {
                        if (quit)
                        {
                            return;
                        }
                        if (queue.Count > 0)
                        {
                            TimeSpan wait = queue[0].Due - DateTime.UtcNow;
                            if (wait <= TimeSpan.Zero)
                            {
                                break;
                            }
                            Monitor.Wait(sync, wait < TimeSpan.FromMilliseconds(500) ? wait : TimeSpan.FromMilliseconds(500));
                        }
                        else
                        {
                            Monitor.Wait(sync, 500);
                        }
                    }
                    next = queue[0];
                    queue.RemoveAt(0);
                    running = true;
                }
                try
                {
                    next.Action();
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    // An exception that escapes the app's code on the UI thread ends the app, as on a phone.
                    Quit(ex);
                    return;
                }
                finally
                {
                    lock (sync)
                    {
                        running = false;
                    }
                }
            }
        }
    }
}
