// Stand-in of Android.Media.MediaRecorder: the microphone hears silence; Stop writes it as an AAC ADTS file as long as the recording.
using System;
using System.Diagnostics;
using Android.Host;

namespace Android.Media
{
    public class MediaRecorder : Java.Lang.Object
    {
        private enum State
        {
            Initial, SourceSet, FormatSet, Prepared, Recording
        }

        private readonly Stopwatch clock = new Stopwatch();
        private State state = State.Initial;
        private bool encoderSet;
        private string outputFile;

        public MediaRecorder()
        {
        }

        public void SetAudioSource(AudioSource audioSource)
        {
            CheckState("setAudioSource", State.Initial, State.SourceSet);
            state = State.SourceSet;
        }

        public void SetOutputFormat(OutputFormat outputFormat)
        {
            CheckState("setOutputFormat", State.SourceSet);
            state = State.FormatSet;
        }

        public void SetAudioEncoder(AudioEncoder audioEncoder)
        {
            CheckState("setAudioEncoder", State.FormatSet);
            encoderSet = true;
        }

        public void SetOutputFile(string path)
        {
            CheckState("setOutputFile", State.FormatSet);
            outputFile = path;
        }

        // Opens (creates) the output file, as Android does.
        public void Prepare()
        {
            CheckState("prepare", State.FormatSet);
            if (!encoderSet || outputFile == null)
            {
                throw new InvalidOperationException("prepare called without an audio encoder or an output file");
            }
            try
            {
                new System.IO.FileStream(outputFile, System.IO.FileMode.Create, System.IO.FileAccess.Write).Dispose();
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                throw new Java.IO.IOException(outputFile + ": open failed: " + ex.Message);
            }
            state = State.Prepared;
        }

        public void Start()
        {
            CheckState("start", State.Prepared);
            state = State.Recording;
            clock.Restart();
            DeviceScreen.Note("recording");
        }

        // Writes the file: silence as long as the time recorded.
        public void Stop()
        {
            CheckState("stop", State.Recording);
            clock.Stop();
            // Even a stop right after start writes at least one silent frame, where Android throws
            // a RuntimeException when no data was received.
            AacAdts.WriteSilence(outputFile, clock.Elapsed);
            state = State.Initial;
            encoderSet = false;
            outputFile = null;
            DeviceScreen.Note("recording stopped");
        }

        // Back to the initial state; a recording in progress is dropped.
        public void Reset()
        {
            clock.Reset();
            state = State.Initial;
            encoderSet = false;
            outputFile = null;
        }

        /// <summary>
        /// Calls out of order throw InvalidOperationException here; Android's MediaRecorder throws
        /// IllegalStateException.
        /// </summary>
        private void CheckState(string call, params State[] allowed)
        {
            if (Array.IndexOf(allowed, state) < 0)
            {
                throw new InvalidOperationException(call + " called in state " + state);
            }
        }
    }
}
