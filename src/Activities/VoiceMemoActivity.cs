/*
 * Runs a voice memo screen for one lead: it records the microphone into a file named after the
 * lead id and plays that file back with a progress bar and a volume bar. OnCreate binds the views,
 * builds the file path and then picks record mode or play mode depending on whether the file
 * already exists. The recorder, player, timer and stopwatch are shared fields that the button
 * handlers create, stop and set to null. The single timer drives either the recording clock or the
 * playback bar, depending on which handler is attached to it. Done writes a flag to the lead's row
 * in the local SQLite database before going home, while Cancel goes home without writing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Java.IO;
using SQLite;
using Timer = System.Timers.Timer;

namespace SydeNex.Droid.Activities
{
    [Activity]
    public class VoiceMemoActivity : Activity
    {

        /// <summary>
        /// Raises Elapsed once a second on a thread-pool thread, so its handlers have to move back
        /// to the UI thread before they touch any view.
        /// </summary>
        Timer mainTimer;
        MediaPlayer player;
        /// <summary>
        /// A non-null recorder means a recording was started; Stop, Reset, Done and Cancel test
        /// this field to decide whether the recorder needs stopping.
        /// </summary>
        MediaRecorder recorder;
        Java.IO.File mainDir;
        Java.IO.File mainFile;
        Button btnCancel, btnDone;
        TextView txtViewHeadingVoiceMemo, txtViewLeadName, txtViewStartTimer, txtViewEndTimer, txtViewVoiceTimer, txtViewReset, txtViewRecordStop, txtViewPlayPause;
        ImageButton imgBtnReset, imgbtnRecord, imgbtnStop, imgbtnPlay, imgbtnPause;
        LinearLayout layoutProgressBar, layoutTimer, layoutVolumeBar;
        SeekBar progressBar, volumebar;
        /// <summary>
        /// Full path of this lead's memo file, set by GetPath and read by CheckFile, SetPlayer, the
        /// recorder and Reset; it stays empty if GetPath fails.
        /// </summary>
        string filePath = string.Empty;
        string databaseName = AppResource.GaltaVelDatabaseName;
        SQLiteConnection db;
        Utility utility;
        /// <summary>
        /// Counts recording time for the clock label; the timer handler only reads it, and Stop and
        /// SetPlayer zero it.
        /// </summary>
        Stopwatch stopwatch;

        /// <summary>
        /// Filled from the "LeadId" intent extra in FindControlById; a missing extra converts to 0,
        /// which skips the lead-name lookup in OnCreate.
        /// </summary>
        public int LeadId { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // Create your application here
                SetContentView(Resource.Layout.activity_scan_voice_memo);
                RequestedOrientation = ScreenOrientation.Portrait;
                utility = new Utility();
                // The order matters: FindControlById sets LeadId, GetPath needs LeadId to build
                // the file name, and CheckFile needs both the bound views and the path.
                FindControlById();
                GetPath();
                CheckFile();
                // Creates Database Connection if not exists else works on existing DB
                db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
                if (LeadId != 0) // Update
                {
                    // FirstOrDefault gives null when no row has this id; reading the names then
                    // throws, and the catch skips the permission request and the status bar
                    // colouring below.
                    LeadScanMaster leadData = db.Table<LeadScanMaster>().Where(z => z.LeadId == LeadId).FirstOrDefault();
                    txtViewLeadName.Text = leadData.LeadFirstName + " " + leadData.LeadLastName;
                }

                // Runtime permission checks exist only from API 23; older versions grant
                // permissions at install time.
                if ((int)Build.VERSION.SdkInt >= 23)
                {
                    if (CheckSelfPermission(Android.Manifest.Permission.RecordAudio) != Permission.Granted)
                    {
                        GetAccessAudioPermission();
                    }
                }
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    // The window must draw the system bar backgrounds for SetStatusBarColor, which
                    // exists from API 21, to have any effect.
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.toolbarGradientColorOne));
                }
            }
            catch (Exception ex)
            {
                // Every handler in this class uses the same pattern: a failure is only logged, and
                // the screen stays in whatever state it reached before the exception.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        public void GetPath()
        {
            try
            {
                // Gives the app-specific external storage folder with this subfolder name; if
                // storage is unavailable the call can return null, and ToString then throws into
                // the catch.
                string internalRootDirPath = GetExternalFilesDir("LeadVoiceNote").ToString();
                mainDir = new Java.IO.File(internalRootDirPath + "/");
                if (!mainDir.Exists())
                {
                    mainDir.Mkdirs();
                }
                // For LeadId 42 the name is "42" followed by AppResource.VoiceMemoExtension, so
                // each lead keeps at most one memo file.
                string FileNameWithExtension = string.Format("{0}" + AppResource.VoiceMemoExtension, LeadId);
                // Java.IO.File normalises away the trailing slash added above, so the path gets
                // exactly one separator between the folder and the file name.
                filePath = string.Format("{0}/{1}", mainDir, FileNameWithExtension);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        public void CheckFile()
        {
            try
            {
                // File here is Java.IO.File, brought in by the Java.IO import.
                File file = new File(filePath);
                // An existing file opens the screen in play mode; otherwise the screen starts
                // empty, ready to record.
                if (file.Exists())  //Play
                {
                    SetPlayer();
                }
                else                //Record
                {
                    InitialStageOfEmptyRecorder();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        public void FindControlById()
        {
            try
            {
                // GetStringExtra returns null when the extra is absent and Convert.ToInt32(null)
                // gives 0; non-numeric text throws, and then none of the views below get bound.
                LeadId = Convert.ToInt32(Intent.GetStringExtra("LeadId"));
                // Labels
                txtViewHeadingVoiceMemo = FindViewById<TextView>(Resource.Id.txtViewHeadingVoiceMemo);
                txtViewLeadName = FindViewById<TextView>(Resource.Id.txtViewLeadName);
                txtViewVoiceTimer = FindViewById<TextView>(Resource.Id.txtViewVoiceTimer);
                txtViewStartTimer = FindViewById<TextView>(Resource.Id.txtViewStartTimer);
                txtViewEndTimer = FindViewById<TextView>(Resource.Id.txtViewEndTimer);
                // Actions Labels
                txtViewReset = FindViewById<TextView>(Resource.Id.txtViewReset);
                txtViewRecordStop = FindViewById<TextView>(Resource.Id.txtViewRecordStop);
                txtViewPlayPause = FindViewById<TextView>(Resource.Id.txtViewPlayPause);

                // Linear Layouts
                layoutProgressBar = FindViewById<LinearLayout>(Resource.Id.layoutProgressBar);
                layoutVolumeBar = FindViewById<LinearLayout>(Resource.Id.layoutVolumeBar);
                layoutTimer = FindViewById<LinearLayout>(Resource.Id.layoutTimer);

                // Buttons
                imgbtnRecord = FindViewById<ImageButton>(Resource.Id.imgbtnRecord);
                imgBtnReset = FindViewById<ImageButton>(Resource.Id.imgBtnReset);
                imgbtnPlay = FindViewById<ImageButton>(Resource.Id.imgbtnPlay);
                imgbtnPause = FindViewById<ImageButton>(Resource.Id.imgbtnPause);
                imgbtnStop = FindViewById<ImageButton>(Resource.Id.imgbtnStop);

                // Bars
                progressBar = FindViewById<SeekBar>(Resource.Id.progressBar);
                volumebar = FindViewById<SeekBar>(Resource.Id.volumebar);

                btnCancel = FindViewById<Button>(Resource.Id.btnCancelVoice);
                btnDone = FindViewById<Button>(Resource.Id.btnDoneVoice);

                btnCancel.Click += BtnCancel_Click;
                btnDone.Click += BtnDone_Click;

                volumebar.ProgressChanged += Volumebar_ProgressChanged;
                imgBtnReset.Click += ImgBtnReset_Click;
                imgbtnRecord.Click += ImgbtnRecord_Click;
                imgbtnStop.Click += ImgbtnStop_Click;
                imgbtnPlay.Click += ImgbtnPlay_Click;
                imgbtnPause.Click += ImgbtnPause_Click;

                TextView[] textViewArray = new TextView[] { txtViewHeadingVoiceMemo,txtViewLeadName,txtViewStartTimer, txtViewEndTimer, txtViewVoiceTimer, txtViewReset, txtViewRecordStop, txtViewPlayPause };
                Button[] buttonArray = new Button[] { btnCancel, btnDone };

                utility.SettingFonts(null, textViewArray, buttonArray);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void Volumebar_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            try
            {
                SeekBar s = (SeekBar)sender;
                // Maps the bar's 0–100 position onto the player's 0–1 gain; for example, position
                // 40 gives 0.4f on both channels. With no player, as in record mode, the call
                // throws and is logged.
                float progress = volumebar.Progress / 100.0f;
                player.SetVolume(progress, progress);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgBtnReset_Click(object sender, EventArgs e)
        {
            try
            {
                // The timer and the stopwatch are dropped together, so the next recording or
                // playback creates fresh ones.
                if (mainTimer != null)
                {
                    stopwatch.Stop();
                    stopwatch = null;
                    mainTimer.Stop();
                    mainTimer = null;
                }
                // Only a player that is currently playing gets stopped and released here.
                if (player != null && player.IsPlaying)
                {
                    player.Stop();
                    player.Release();
                    player = null;
                }
                if (recorder != null)
                {
                    recorder.Stop();
                    recorder = null;
                }
                Java.IO.File voiceFile = new File(filePath);
                if (voiceFile.Exists())
                {
                    // With the file gone, CheckFile would choose record mode the next time this
                    // screen opens.
                    voiceFile.Delete();
                }
                // Returns the controls to record mode with the clock at 00:00.
                InitialStageOfEmptyRecorder();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Handles Record button actions.
        /// </summary>  

        private void ImgbtnRecord_Click(object sender, EventArgs e)
        {
            try
            {
                imgbtnRecord.Visibility = ViewStates.Gone;
                txtViewRecordStop.Text = "Stop";
                imgbtnStop.Visibility = ViewStates.Visible;
                imgbtnStop.SetBackgroundResource(Resource.Drawable.stop_record);
                imgbtnStop.Enabled = true;
                imgBtnReset.Visibility = ViewStates.Visible;
                imgBtnReset.Enabled = true;
                imgBtnReset.SetBackgroundResource(Resource.Drawable.reset_record_selected);
                if (recorder == null)
                {
                    recorder = new MediaRecorder();
                }
                // MediaRecorder needs this exact order (source, format, encoder, output file,
                // Prepare, Start); calling them in any other order throws an illegal-state error.
                recorder.SetAudioSource(AudioSource.Mic);
                recorder.SetOutputFormat(OutputFormat.AacAdts);
                recorder.SetAudioEncoder(AudioEncoder.Aac);
                // Writes to the lead's path, so a new recording replaces any file already there.
                recorder.SetOutputFile(filePath);
                recorder.Prepare();
                recorder.Start();
                // Start carries on from the stopwatch's current elapsed value; Stop and SetPlayer
                // reset it to zero, and Reset replaces it with a new one.
                if (stopwatch == null)
                {
                    stopwatch = new Stopwatch();
                }
                stopwatch.Start();
                if (mainTimer == null)
                {
                    mainTimer = new Timer();
                }
                // A 1000 ms interval makes the clock label advance once per second.
                mainTimer.Interval = 1000;
                mainTimer.Elapsed += _timer_Elapsed;
                mainTimer.AutoReset = true;
                mainTimer.Enabled = true;
                mainTimer.Start();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                // The recorder could not start (no microphone or no output file), so it is
                // dropped and the screen goes back to record mode.
                recorder = null;
                InitialStageOfEmptyRecorder();
            }
        }

        /// <summary>
        /// Handles Stop button actions.
        /// </summary> 

        private void ImgbtnStop_Click(object sender, EventArgs e)
        {
            try
            {
                if (recorder != null)
                {
                    // Stop completes the file, and Reset returns the recorder to idle before it is
                    // dropped.
                    recorder.Stop();
                    recorder.Reset();
                    recorder = null;
                    mainTimer.Stop();
                    // Zeroing the stopwatch makes the next recording count again from 00:00.
                    stopwatch.Reset();
                    // An existing player is released because SetPlayer reuses a non-null player,
                    // and setting a new data source on an already prepared player throws.
                    if (player != null)
                    {
                        player.Release();
                        player = null;
                    }
                }
                // Loads the file just written into play mode; this also runs when nothing was
                // recording.
                SetPlayer();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Handles play button actions.
        /// </summary> 

        private void ImgbtnPlay_Click(object sender, EventArgs e)
        {
            try
            {
                imgbtnPlay.Visibility = ViewStates.Gone;
                txtViewPlayPause.Text = "Pause";
                imgbtnPause.Visibility = ViewStates.Visible;
                imgbtnPause.Enabled = true;
                imgbtnPause.SetBackgroundResource(Resource.Drawable.pause_selected);
                imgBtnReset.Enabled = true;
                // StartPlayer resumes from the paused position, or starts from the beginning after
                // SetPlayer has prepared the file.
                StartPlayer();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Handles pause button actions.
        /// </summary>
        private void ImgbtnPause_Click(object sender, EventArgs e)
        {
            try
            {
                // Swaps the Pause button back to Play while the player object is kept alive.
                imgbtnPause.Visibility = ViewStates.Gone;
                imgbtnPlay.Visibility = ViewStates.Visible;
                imgbtnPlay.SetBackgroundResource(Resource.Drawable.play);
                txtViewPlayPause.Text = "Play";
                imgbtnPlay.Enabled = true;
                // Pause keeps the player and its position; Play resumes from there through
                // StartPlayer.
                player.Pause();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        private void BtnDone_Click(object sender, EventArgs e)
        {
            try
            {
                // Stopping playback and recording first means the file on disk is complete before
                // the screen is left.
                if (player != null && player.IsPlaying)
                {
                    player.Stop();
                }
                if (recorder != null)
                {
                    recorder.Stop();
                }
                // Sets Flag to FalgEnum.Added for this lead through a parameterised statement;
                // Query runs the update and returns no rows.
                db.Query<LeadScanMaster>("update LeadScanMaster set Flag = ? WHERE LeadId = ?", (int)FalgEnum.Added, LeadId);
                // Finishing after opening HomeActivity keeps this screen from coming back when the
                // user presses back.
                StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Leaves without touching the database, but any recorded file stays on disk. A recording
        /// in progress is stopped first, which frees the microphone and completes the file.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (recorder != null)
                {
                    recorder.Stop();
                    recorder = null;
                    mainTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            // These two calls sit outside the try, so the screen navigates home even if stopping
            // the recorder throws.
            StartActivity(typeof(HomeActivity));
            Finish();
        }
        /// <summary>
        /// Turns off the record, play and reset buttons and leaves stop and pause unchanged.
        /// </summary>
        private void DisableAllButtons()
        {
            imgbtnRecord.Enabled = false;
            imgbtnPlay.Enabled = false;
            imgBtnReset.Enabled = false;
        }
        /// <summary>
        /// This runs synchronously; it does nothing when no player has been
        /// prepared.
        /// </summary>
        public void StartPlayer()
        {
            try
            {
                if (player != null)
                {
                    // Start continues from the player's current position, which is zero after a
                    // fresh Prepare.
                    player.Start();
                    // The timer may be null after Reset or after playback completes, so it is
                    // created here when needed.
                    if (mainTimer == null)
                    {
                        mainTimer = new Timer();
                    }
                    mainTimer.Interval = 1000;
                    mainTimer.Elapsed += _timer_PlayPlayer;
                    mainTimer.AutoReset = true;
                    mainTimer.Enabled = true;
                    mainTimer.Start();
                    player.Completion += Player_Completion;
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void Player_Completion(object sender, EventArgs e)
        {
            try
            {
                // At the end of playback the timer and player are dropped and SetPlayer reloads
                // the file, so the progress bar returns to 0 and Play starts from the beginning.
                if (mainTimer != null)
                {
                    mainTimer.Stop();
                    mainTimer = null;
                }
                if (player != null)
                {
                    player.Release();
                    player = null;
                }
                SetPlayer();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Elapsed fires on a pool thread, and Android views may be changed only from the
                // UI thread.
                RunOnUiThread(() =>
                {
                    // Reset may have dropped the stopwatch before this runs on the UI thread.
                    if (stopwatch != null)
                    {
                        // The colon is escaped because custom TimeSpan formats need literal
                        // characters escaped; 75 s shows "01:15", and mm holds only the minutes
                        // part, so 3725 s shows "02:05".
                        txtViewVoiceTimer.Text = stopwatch.Elapsed.ToString("mm\\:ss");
                    }
                });
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void _timer_PlayPlayer(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The player is checked again inside the lambda because the UI thread runs it
                // later, when the player may already be gone.
                if (player != null)
                {
                    RunOnUiThread(() =>
                    {
                        // Reset or the end of playback may have dropped the player before this
                        // runs on the UI thread.
                        if (player != null)
                        {
                            // Position in whole seconds plus one; 2500 ms gives 2 + 1 = 3. Max is
                            // the duration in seconds, and SeekBar clamps anything above Max.
                            progressBar.Progress = player.CurrentPosition / 1000 + 1;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Hides every layout and action button so that each mode can then show only its own set of
        /// controls.
        /// </summary>
        public void HideControls()
        {
            try
            {
                layoutProgressBar.Visibility = ViewStates.Gone;
                layoutVolumeBar.Visibility = ViewStates.Gone;
                layoutTimer.Visibility = ViewStates.Gone;
                imgBtnReset.Visibility = ViewStates.Gone;
                imgbtnRecord.Visibility = ViewStates.Gone;
                imgbtnStop.Visibility = ViewStates.Gone;
                imgbtnPlay.Visibility = ViewStates.Gone;
                imgbtnPause.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Visible default controls such as RESET, START and PLAY buttons.
        /// </summary> 
        public void InitialStageOfEmptyRecorder()
        {
            try
            {
                // Record mode: the clock is shown and Record is enabled, while Reset and Play are
                // shown but disabled.
                HideControls();
                layoutTimer.Visibility = ViewStates.Visible;
                txtViewVoiceTimer.Text = "00:00";
                imgBtnReset.Visibility = ViewStates.Visible;
                imgbtnRecord.Visibility = ViewStates.Visible;
                imgbtnPlay.Visibility = ViewStates.Visible;
                imgBtnReset.SetBackgroundResource(Resource.Drawable.reset2);
                imgbtnRecord.SetBackgroundResource(Resource.Drawable.start_recording);
                imgbtnPlay.SetBackgroundResource(Resource.Drawable.play_disabled);
                imgBtnReset.Enabled = false;
                imgbtnRecord.Enabled = true;
                imgbtnPlay.Enabled = false;
                txtViewRecordStop.Text = AppResource.labelTextRecord;
                txtViewPlayPause.Text = AppResource.labelTextPlay;

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Visible default controls such as reset, play and progress bar controls.
        /// </summary> 
        private void SetPlayer()
        {
            try
            {
                HideControls();
                File voiceFile = new File(filePath);
                // A missing file makes this throw; the catch then leaves every control hidden,
                // because HideControls already ran.
                FileInputStream fs = new FileInputStream(voiceFile);
                if (player == null)
                {
                    player = new MediaPlayer();
                }
                // The stream only lends its descriptor to the player, so it can be closed as soon
                // as SetDataSource returns.
                player.SetDataSource(fs.FD);
                fs.Close();
                // A synchronous Prepare makes Duration readable on the next line.
                player.Prepare();
                progressBar.Progress = 0;
                volumebar.Progress = 100;

                // Milliseconds are truncated to whole seconds; 83400 ms gives 83 s, which shows as
                // "01:23" in the end label.
                int totalTimeInSecond = player.Duration / 1000;
                // This holds the seconds part, padded to two digits.
                string secondsOutput = (totalTimeInSecond % 60) < 10 ? "0" + (totalTimeInSecond % 60).ToString() : (totalTimeInSecond % 60).ToString();
                // This holds whole minutes; durations of 100 minutes or more show
                // three digits.
                string minutesOutput = (totalTimeInSecond / 60) < 10 ? "0" + (totalTimeInSecond / 60).ToString() : (totalTimeInSecond / 60).ToString();

                layoutProgressBar.Visibility = ViewStates.Visible;
                layoutVolumeBar.Visibility = ViewStates.Visible;
                // Max is set in seconds to match the per-second progress set by the playback
                // timer.
                progressBar.Max = totalTimeInSecond;
                //EndTime
                txtViewEndTimer.Text = string.Format("{0}:{1}", minutesOutput, secondsOutput);
                //StartTime
                txtViewStartTimer.Text = "00:00";

                imgBtnReset.Visibility = ViewStates.Visible;
                imgBtnReset.Enabled = true;
                imgBtnReset.SetBackgroundResource(Resource.Drawable.reset_record_selected);

                imgbtnRecord.Visibility = ViewStates.Visible;
                // Record is disabled in play mode, so the file has to be removed with Reset before
                // a new recording can start.
                imgbtnRecord.Enabled = false;
                imgbtnRecord.SetBackgroundResource(Resource.Drawable.start_record_disable);
                txtViewRecordStop.Text = AppResource.labelTextRecord;

                imgbtnPlay.Visibility = ViewStates.Visible;
                imgbtnPlay.Enabled = true;
                txtViewPlayPause.Text = AppResource.labelTextPlay;
                imgbtnPlay.SetBackgroundResource(Resource.Drawable.play);

                if (stopwatch == null)
                {
                    stopwatch = new Stopwatch();
                }
                // Zeroing the stopwatch here makes a later recording start at 00:00.
                stopwatch.Reset();

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Handles back button by asking for confirmation before closing the app
        /// </summary> 
        public override void OnBackPressed()
        {
            // The positive button, labelled ClosingCancel, only closes the dialog; the negative
            // button, labelled ClosingConfirm, ends the whole process through Environment.Exit.
            Android.Support.V7.App.AlertDialog.Builder builder = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.MyDialogTheme);
            builder.SetTitle(AppResource.ClosingHeader);
            builder.SetMessage(AppResource.ConfirmClosing);
            builder.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {
                return;
            });

            builder.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                //Close
                System.Environment.Exit(0);
            });

            Dialog dialogExitConfirmation = builder.Create();
            dialogExitConfirmation.Show();
        }

        /// <summary>
        /// Get access permission to record voice
        /// </summary>
        private void GetAccessAudioPermission()
        {
            try
            {
                // Request code 2 identifies this request in a permission-result callback.
                Android.Support.V4.App.ActivityCompat.RequestPermissions(this, new[] { Android.Manifest.Permission.RecordAudio, Android.Manifest.Permission.CaptureAudioOutput }, 2);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
    }
}
