// Stand-in of Android.Media.MediaPlayer: "plays" a raw resource or an ADTS file by noting it on the device screen, in real time.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Android.Content;
using Android.Host;
using Android.OS;

namespace Android.Media
{
    /// <summary>
    /// A state machine that plays no audio: Start notes the sound on the device screen and arms a
    /// one-shot Timer for the time left, Pause and Stop cancel it through StopClock, and when it
    /// fires Finished moves to Completed and posts Completion to the creating thread's looper,
    /// while a GCHandle keeps a playing player alive.
    /// </summary>
    public class MediaPlayer : Java.Lang.Object
    {
        private enum State
        {
            Idle, Initialized, Prepared, Started, Paused, Stopped, Completed, Released
        }

        // How long a raw resource sound lasts (the resources are placeholders).
        private const int ResourceSoundMs = 300;

        private readonly object gate = new object();
        private readonly Handler handler;    // the looper Completion is raised on, as on Android
        private readonly Stopwatch clock = new Stopwatch();
        private State state = State.Idle;
        private string name;                 // what the screen notes
        private string file;                 // null for a raw resource
        private int duration;
        private int position;                // ms played before the clock started
        private Timer timer;
        private GCHandle keepAlive;          // a playing player stays alive (with its timer) when the app drops it
        private int playCount;               // tells a stale timer from the current one

        public MediaPlayer()
        {
            // Events go to the creating thread's looper, or to the main one when it has none.
            Looper looper = Looper.MyLooper() ?? Looper.MainLooper;
            handler = looper == null ? null : new Handler(looper);
        }

        // Raised when playback reaches the end, with the player as sender.
        public event EventHandler Completion;

        public bool IsPlaying
        {
            get { lock (gate) { return state == State.Started; } }
        }

        // ms, from the real time played
        public int CurrentPosition
        {
            get
            {
                lock (gate)
                {
                    switch (state)
                    {
                        case State.Started:
                            return (int)Math.Min(duration, position + clock.ElapsedMilliseconds);
                        case State.Prepared:
                        case State.Paused:
                            return position;
                        case State.Completed:
                            return duration;
                        default:
                            return 0;
                    }
                }
            }
        }

        // ms
        public int Duration
        {
            get
            {
                lock (gate)
                {
                    return state == State.Idle || state == State.Initialized || state == State.Released ? -1 : duration;
                }
            }
        }

        // android.resource://<package>/<raw id>: only the app's own package can be opened.
        public void SetDataSource(Context context, Android.Net.Uri uri)
        {
            lock (gate)
            {
                CheckState("setDataSource", State.Idle);
                if (uri == null || uri.Scheme != "android.resource" || uri.Host != context.PackageName)
                {
                    throw new Java.IO.IOException("setDataSource failed.");
                }
                string segment = uri.LastPathSegment;
                int id;
                name = int.TryParse(segment, out id) ? context.Resources.GetResourceEntryName(id) : segment;
                file = null;
                state = State.Initialized;
            }
        }

        public void SetDataSource(Java.IO.FileDescriptor fd)
        {
            lock (gate)
            {
                CheckState("setDataSource", State.Idle);
                file = fd.Path;
                name = System.IO.Path.GetFileName(file);
                state = State.Initialized;
            }
        }

        /// <summary>
        /// Does nothing in this stub, while Android's player records the stream type it plays on.
        /// </summary>
        public void SetAudioStreamType(Stream streamtype)
        {
        }

        /// <summary>
        /// Ignored in this stub, while Android's player sets the left and right volume.
        /// </summary>
        public void SetVolume(float left, float right)
        {
        }

        // Reads the length of the sound; a file that is not ADTS AAC fails as on Android.
        public void Prepare()
        {
            lock (gate)
            {
                CheckState("prepare", State.Initialized, State.Stopped);
                int length = ResourceSoundMs;
                if (file != null)
                {
                    try
                    {
                        // Only ADTS AAC is measured here, while Android's player also prepares
                        // other formats, such as MP3 or WAV, which this stub rejects.
                        length = AacAdts.DurationMs(file);
                    }
                    catch (System.IO.IOException)
                    {
                        length = -1;
                    }
                    if (length < 0)
                    {
                        throw new Java.IO.IOException("Prepare failed.: status=0x1");
                    }
                }
                duration = length;
                position = 0;
                state = State.Prepared;
            }
        }

        public void Start()
        {
            lock (gate)
            {
                CheckState("start", State.Prepared, State.Started, State.Paused, State.Completed);
                if (state == State.Started)
                {
                    return;
                }
                if (state == State.Completed)
                {
                    position = 0;
                }
                state = State.Started;
                clock.Restart();
                int count = ++playCount;
                timer?.Dispose();
                timer = new Timer(_ => Finished(count), null, Math.Max(0, duration - position), Timeout.Infinite);
                if (!keepAlive.IsAllocated)
                {
                    keepAlive = GCHandle.Alloc(this);
                }
            }
            DeviceScreen.Note(file == null ? "sound: " + name : "playing " + name);
        }

        public void Pause()
        {
            lock (gate)
            {
                CheckState("pause", State.Started, State.Paused, State.Completed);
                if (state == State.Started)
                {
                    position = (int)Math.Min(duration, position + clock.ElapsedMilliseconds);
                    state = State.Paused;
                    StopClock();
                }
            }
        }

        public void Stop()
        {
            lock (gate)
            {
                CheckState("stop", State.Prepared, State.Started, State.Paused, State.Completed, State.Stopped);
                position = 0;
                state = State.Stopped;
                StopClock();
            }
        }

        public void Release()
        {
            lock (gate)
            {
                state = State.Released;
                StopClock();
            }
        }

        public override string ToString()
        {
            return "MediaPlayer " + (name ?? "(no source)");
        }

        private void StopClock()
        {
            playCount++;
            clock.Reset();
            timer?.Dispose();
            timer = null;
            if (keepAlive.IsAllocated)
            {
                keepAlive.Free();
            }
        }

        private void CheckState(string call, params State[] allowed)
        {
            if (Array.IndexOf(allowed, state) < 0)
            {
                throw new InvalidOperationException(call + " called in state " + state);
            }
        }

        // On the timer's thread: the sound has played to its end.
        private void Finished(int count)
        {
            lock (gate)
            {
                if (count != playCount || state != State.Started)
                {
                    return;
                }
                position = duration;
                state = State.Completed;
                StopClock();
            }
            if (handler != null)
            {
                handler.Post(RaiseCompletion);
            }
            else
            {
                RaiseCompletion();
            }
        }

        private void RaiseCompletion()
        {
            lock (gate)
            {
                if (state == State.Released)
                {
                    return;
                }
            }
            Completion?.Invoke(this, EventArgs.Empty);
        }
    }
}
