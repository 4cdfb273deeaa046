/*
 * Runs a scanning screen for one session. It reads the session id from shared preferences, opens
 * the local SQLite database and fills the session header and last-scan summary from the
 * SessionTracking and AttendeeScanMaster tables. Tapping scan checks the current time against the
 * session window, may offer a five-minute extension held in a static flag, and then opens a ZXing
 * camera scanner with a custom cancel/flash overlay. Each decoded code becomes a new
 * AttendeeScanMaster row, after which the summary is redrawn on the UI thread. While the scanner
 * is open, a background thread keeps setting the torch and autofocus. Other taps open the
 * attendee, session, note or badge screens and finish the host activity.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;
using System.Globalization;
using System.Threading;
using Android.Support.V7.App;
using ZXing.Mobile;
using Fragment = Android.Support.V4.App.Fragment;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SydeNex.Droid.Fragments
{
    /// <summary>
    /// The host activity's layout must also hold txtView, btnDone, RefreshButton and imgDownArrow,
    /// because FindControlsById looks these up on the activity rather than on the fragment's own
    /// view.
    /// </summary>
    public class ScanAttendeeFragment : Fragment
    {
        private TextView txtViewSessionRoom, txtViewSessionTime, txtViewNoAttendeeScan, txtViewAttendeeName, txtViewCompany, txtViewScanTime, txtView, btnAddNote, txtViewSessionNameDetail;
        private ImageView imgViewDownArrow;
        private ImageButton imgBtnScanAttendee,RefreshButton,imgDownArrow;
        private Button btnDone,btnAddSessionBadgeID;
        private View view;
        private LinearLayout layoutSessionRoomTime, layoutAttendeeDetails;
        /// <summary>
        /// Host activity. It is set by the constructor and set again from Activity in OnCreateView,
        /// and it is used for intents, toasts, RunOnUiThread and Finish.
        /// </summary>
        private Activity context;
        /// <summary>
        /// Re-read from preferences on every DisplayResult call; an empty value is treated as the
        /// standard QR option.
        /// </summary>
        private string scanOptions = String.Empty;
        private SQLiteConnection db;
        private string databaseName = AppResource.GaltaVelDatabaseName;
        private int totalAttendeeCount;
        /// <summary>
        /// Attendee id sent to AddNoteActivity as LeadId. DisplayResult first stores the return of
        /// db.Insert here, and the summary refresh then replaces it with the AttendeeId of the
        /// newest row for the session.
        /// </summary>
        private int attendeeID;
        private CultureInfo culture;
        private Utility utility;
        private MobileBarcodeScanner scanner;
        private Button zxingCancelButton;
        private Button zxingFlashButton;
        private View scannerLayout;
        private int sessionID;
        public int ELeadID { get; set; }
        Vibrator vibrator;
        /// <summary>
        /// Starts as the EPConfigurationSetting_default_flash preference. The overlay flash button
        /// overwrites it with "ON" or "OFF", and ScannerFlashandFocus re-reads it on every pass to
        /// set the torch.
        /// </summary>
        string DefaultFlash;
        /// <summary>
        /// Text form of sessionID, sent to AddBadgeActivity as AccessSessionID.
        /// </summary>
        string currentSessionId=string.Empty;
        /// <summary>
        /// Extension timer. Each start sets an interval of 300000 ms, which is 300 s or five
        /// minutes, and when it elapses OnTimedEvent clears setTimer.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Thread running ScannerFlashandFocus for the open scanner. Its loop never exits, so it
        /// ends only through Abort.
        /// </summary>
        Thread scannerThread;
        /// <summary>
        /// True while an extension granted by the Extend button is in force. Because it is static,
        /// it is shared by every instance of this fragment and survives a recreated screen. While
        /// it is true, taps outside the session window skip the dialog.
        /// </summary>
        private static bool setTimer;
        public ScanAttendeeFragment(Context context)
        {
            // The cast throws InvalidCastException if the given context is not an Activity.
            this.context = (Activity)context;
        }

        // The system recreates a fragment through this constructor; OnCreateView then takes the
        // host activity as the context.
        public ScanAttendeeFragment()
        {
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                base.OnCreateView(inflater, container, savedInstanceState);
                // Replaces any constructor-supplied context with the attached activity, because
                // the parameterless constructor leaves it null.
                context = Activity;
                view = inflater.Inflate(Resource.Layout.ScanAttendeeFragment, null);
                utility = new Utility();
                // int.Parse throws when the preference is missing or not numeric. The catch then
                // logs the error and the view is returned without the later setup, so its controls
                // stay unwired and empty.
                sessionID = int.Parse(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_SessionID", null));
                currentSessionId = sessionID.ToString();
                // Views must be found before GetValueOfAttendee writes to them. The handlers wired
                // here read db only when tapped, so it is enough to open the database afterwards.
                FindControlsById();
                DefaultFlash = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_default_flash", null);
                db = new SQLiteConnection(utility.GetDBPath(databaseName));
                //Kill the scanner thread if already running
                if (scannerThread != null)
                    scannerThread.Abort();
                // Needs both the looked-up views and the open database, so it runs last.
                GetValueOfAttendee();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, and the inflated view is still returned to the
                // system.
                utility.LogError(DateTime.Now.ToString(), ex.Message, this.ToString() + " " + ex.TargetSite, ex);
            }
            return view;
        }

        public override void OnDestroy()
        {
            // Stopping the flash/focus thread here keeps its loop from driving the camera after
            // the screen is gone.
            base.OnDestroy();
            // A flash/focus thread still running ends with the screen.
            if (scannerThread != null)
                scannerThread.Abort();
        }

        // Method to Find Controls by their Id //
        void FindControlsById()
        {
            try
            {
                txtViewSessionRoom = view.FindViewById<TextView>(Resource.Id.txtViewSessionRoom);
                txtViewSessionNameDetail = view.FindViewById<TextView>(Resource.Id.txtViewSessionNameDetail);
                txtViewSessionTime = view.FindViewById<TextView>(Resource.Id.txtViewSessionTime);
                txtViewNoAttendeeScan = view.FindViewById<TextView>(Resource.Id.txtViewNoAttendeeScan);
                txtViewAttendeeName = view.FindViewById<TextView>(Resource.Id.txtViewAttendeeName);
                txtViewCompany = view.FindViewById<TextView>(Resource.Id.txtViewCompany);
                txtViewScanTime = view.FindViewById<TextView>(Resource.Id.txtViewScanTime);
                btnAddNote = view.FindViewById<TextView>(Resource.Id.btnAddNote);
                imgBtnScanAttendee = view.FindViewById<ImageButton>(Resource.Id.imgBtnScanAttendee);
                imgViewDownArrow = view.FindViewById<ImageView>(Resource.Id.imgViewDownArrow);
                layoutSessionRoomTime = view.FindViewById<LinearLayout>(Resource.Id.layoutSessionRoomTime);
                layoutAttendeeDetails = view.FindViewById<LinearLayout>(Resource.Id.layoutAttendeeDetails);
                txtView = context.FindViewById<TextView>(Resource.Id.txtView);
                btnDone = context.FindViewById<Button>(Resource.Id.btnDone);
                RefreshButton = context.FindViewById<ImageButton>(Resource.Id.RefreshButton);
                // These host-activity controls belong to other screens and are hidden while this
                // fragment is shown.
                RefreshButton.Visibility = ViewStates.Invisible;
                imgDownArrow = context.FindViewById<ImageButton>(Resource.Id.imgDownArrow);
                imgDownArrow.Visibility = ViewStates.Invisible;
                vibrator = (Vibrator)context.GetSystemService(Context.VibratorService);
                btnDone.Visibility = ViewStates.Invisible;
                btnAddSessionBadgeID = view.FindViewById<Button>(Resource.Id.btnAddBadgeID);
                //Click Event(s)
                txtViewNoAttendeeScan.Click += TxtViewNoAttendeeScan_Click;
                layoutSessionRoomTime.Click += LlSessionRoomTime_Click;
                btnAddNote.Click += BtnAddNote_Click;
                btnAddSessionBadgeID.Click += TxtAccessKey_Click;

                Button[] button = { btnAddSessionBadgeID };
                TextView[] lbl = { txtViewSessionRoom, txtViewSessionTime, txtViewNoAttendeeScan, txtViewAttendeeName, txtViewCompany, txtViewScanTime, txtView, btnAddNote, txtViewSessionNameDetail};
                utility.SettingFonts(null, lbl, button);

                // ZXing is initialised with the application here, before SetScanner creates any
                // MobileBarcodeScanner.
                MobileBarcodeScanner.Initialize(context.Application);
                // This handler is attached last, so an exception in an earlier lookup leaves the
                // scan button without one. A tap does nothing when no SessionTracking row matches
                // sessionID.
                imgBtnScanAttendee.Click += delegate {

                    //Validating Sesion Time start and end
                    string CurrentSessionID = sessionID.ToString();
                    var currentsession = db.Table<SessionTracking>().Where(z => z.SessionId == sessionID).FirstOrDefault();
                    if (currentsession != null)
                    {
                        // The window test uses the time 30 minutes ago, so scanning is allowed
                        // from 30 minutes after the start until 30 minutes after the end. For a
                        // 10:00–11:00 session, a tap at 10:15 gives 9:45 and falls outside; a tap
                        // at 11:20 gives 10:50 and falls inside.
                        var validtime = DateTime.Now.AddMinutes(-(30));
                        if (validtime >= currentsession.SessionTimeStart && validtime <= currentsession.SessionTimeEnd)

                        {
                            // Inside the window with an extension active, the timer is stopped and
                            // started again, so the five minutes count from this tap.
                            if (setTimer == true)
                            {
                                timer.Stop();

                                timer.Interval = 300000;
                                timer.Elapsed += OnTimedEvent;
                                timer.Enabled = true;
                                timer.Start();
                            }
                            SetScanner();
                        }
                        else
                        {
                            // Outside the window without an extension, the user chooses between
                            // Cancel, which does nothing, and Extend. With an extension already
                            // active, scanning starts directly.
                            if (setTimer != true)
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(base.Activity, Resource.Style.AlertDialogTheme);
                                alert.SetTitle("Alert");
                                alert.SetMessage("Scan is outside session time");
                                alert.SetPositiveButton("Cancel", (senderAlert, args) =>
                                {

                                });

                                alert.SetNegativeButton("Extend", (senderAlert, args) =>
                                {
                                    // The flag is set before scanning, so further taps within the
                                    // five minutes skip this dialog.
                                    setTimer = true;
                                    timer.Interval = 300000;
                                    timer.Elapsed += OnTimedEvent;
                                    timer.Enabled = true;
                                    timer.Start();
                                    SetScanner();

                                });
                                Dialog dialog = alert.Create();
                                dialog.Show();

                            }
                            else
                            {
                                SetScanner();
                            }
                        }

                    }

                };

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message, this.ToString() + " " + ex.TargetSite, ex);
            }
        }

        /// <summary>
        /// Follows the same session-window and extension rules as the scan button. The allowed
        /// action instead opens AddBadgeActivity with From set to "2" and the session id, then
        /// finishes the host activity.
        /// </summary>
        private void TxtAccessKey_Click(object sender, EventArgs e)
        {
           
            try
            {
                string CurrentSessionID = sessionID.ToString();
                var currentsession = db.Table<SessionTracking>().Where(z => z.SessionId == sessionID).FirstOrDefault();
                if (currentsession != null)
                {
                    var validtime = DateTime.Now.AddMinutes(-(30));
                    if (validtime >= currentsession.SessionTimeStart && validtime <= currentsession.SessionTimeEnd)

                    {
                        if (setTimer == true)
                        {
                            timer.Stop();

                            timer.Interval = 300000;
                            timer.Elapsed += OnTimedEvent;
                            timer.Enabled = true;
                            timer.Start();

                        }
                        var addBadgeIDIntent = new Intent(context, typeof(AddBadgeActivity));
                        addBadgeIDIntent.PutExtra("From", "2");
                        addBadgeIDIntent.PutExtra("AccessSessionID",  currentSessionId);
                        context.StartActivity(addBadgeIDIntent);
                        context.Finish();
                        
                    }
                    else
                    {
                        if (setTimer != true)
                        {
                            AlertDialog.Builder alert = new AlertDialog.Builder(base.Activity, Resource.Style.AlertDialogTheme);
                            alert.SetTitle("Alert");
                            alert.SetMessage("Scan is outside session time");
                            alert.SetPositiveButton("Cancel", (senderAlert, args) =>
                            {

                            });

                            alert.SetNegativeButton("Extend", (senderAlert, args) =>
                            {
                                setTimer = true;
                                timer.Interval = 300000;
                                timer.Elapsed += OnTimedEvent;
                                timer.Enabled = true;
                                timer.Start();

                                var addBadgeIDIntent = new Intent(context, typeof(AddBadgeActivity));
                                addBadgeIDIntent.PutExtra("From", "2");
                                addBadgeIDIntent.PutExtra("AccessSessionID", currentSessionId);
                                context.StartActivity(addBadgeIDIntent);

                                context.Finish();

                            });
                            Dialog dialog = alert.Create();
                            dialog.Show();
                        }
                        else
                        {
                            var addBadgeIDIntent = new Intent(context, typeof(AddBadgeActivity));
                            addBadgeIDIntent.PutExtra("From", "2");
                            addBadgeIDIntent.PutExtra("AccessSessionID", currentSessionId);
                            context.StartActivity(addBadgeIDIntent);
                            context.Finish();
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message, this.ToString() + " " + ex.TargetSite, ex);
            }
        }
        /// <summary>
        /// Runs on a timer thread, not the UI thread. It only clears the shared flag, so the next
        /// tap outside the window shows the Extend dialog again. The timer is not stopped here.
        /// </summary>
        private static void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            setTimer = false;
        }
        /// <summary>
        /// Sends the summary's attendee id as text under LeadId and closes the host activity.
        /// </summary>
        private void BtnAddNote_Click(object sender, EventArgs e)
        {
            try
            {
                Intent i = new Intent(context, typeof(AddNoteActivity));
                i.PutExtra("LeadId", Convert.ToString(attendeeID));
                context.StartActivity(i);
                context.Finish();
            }
            catch (Exception ex)
            {

                utility.LogError(DateTime.Now.ToString(), ex.Message, this.ToString() + " " + ex.TargetSite, ex);
            }

        }
        private void TxtViewNoAttendeeScan_Click(object sender, EventArgs e)
        {
            try
            {
                //Start AttendeeListActivity and finish current activity
                context.StartActivity(typeof(AttendeeListActivity));
                // Finishing the host activity means this screen is left rather than kept beneath
                // the attendee list.
                context.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message, this.ToString() + " " + ex.TargetSite, ex);
            }


        }
        /// <summary>
        /// Reachable only while the room/time row is enabled, which GetValueOfAttendee does for the
        /// multiple-session type.
        /// </summary>
        private void LlSessionRoomTime_Click(object sender, EventArgs e)
        {
            //Start SessionListActivity and finish current activity
            context.StartActivity(typeof(SessionListActivity));
            context.Finish();
        }

        //Display Scan Result
        public void DisplayResult(ZXing.Result result)
        {
            // Called with the awaited result in single-scan mode, and as the callback for every
            // decode in continuous mode. A null result or empty text shows the BarCodeErrorMessage
            // toast and stores nothing.
            try
            {
				          // The option is read again for each result, so a changed preference
				          // applies to the next scan.
				          scanOptions = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Scan_Options", string.Empty);
                //Scan Options are Lead Retrieve,Standard Barqode,Standard QR ;SCAN QR CODE OR BARCODE
                if (string.IsNullOrEmpty(scanOptions))
                {
                    scanOptions = ConfigEntity.scan_options_standard_qr;
                }

                // Any option other than standard QR goes to the else branch, which stores the raw
                // decoded text as the key.
                if (scanOptions == ConfigEntity.scan_options_standard_qr)
                {
                    string Response = string.Empty;
                    if (result != null)
                    {
                        if (!string.IsNullOrEmpty(result.Text))
                        {
                            var splittedValues = result.Text.Split(new char[] { '|' }).ToList();
                            // Exactly eight pipe-separated fields are required, and any other
                            // count shows the QRCodeValidation toast. Fields are taken in order as
                            // first name, last name, company, job title, phone, email, mobile and
                            // key, so "A|B|C|D|E|F|G|H" stores E as phone and F as email.
                            if (splittedValues.Count == 8)
                            {
                                // If no SessionTracking row matches, session is null and reading
                                // its members below throws. The catch logs the error and no row is
                                // saved.
                                var session = db.Table<SessionTracking>().Where(x => x.SessionId == sessionID).FirstOrDefault();

                                // The session's name, start time, room, activation code and show
                                // name are copied into the scan row, and each row gets a new GUID,
                                // so the same code scanned twice is stored as two rows.
                                AttendeeScanMaster attendeeScanMaster = new AttendeeScanMaster
                                {
                                    AttendeeGUId = Convert.ToString(Guid.NewGuid()),
                                    AttendeeFirstName = splittedValues.ElementAt(0),
                                    AttendeeLastName = splittedValues.ElementAt(1),
                                    AttendeeCompany = splittedValues.ElementAt(2),
                                    AttendeeJobTitle = splittedValues.ElementAt(3),
                                    AttendeeEmail = splittedValues.ElementAt(5),
                                    AttendeeMobile = splittedValues.ElementAt(6),
                                    AttendeePhone = splittedValues.ElementAt(4),
                                    AttendeeKey = splittedValues.ElementAt(7),
                                    AttendeeSessionId = sessionID.ToString(),
                                    AttendeeSessionName = session.SessionName,
                                    AttendeeSessionTime = Convert.ToString(session.SessionTimeStart),
                                    AttendeeRoom = session.SessionRoom,
                                    AttendeeActCode = session.ActivationCode,
                                    AttendeeCreatedOn = DateTime.Now,
                                    AttendeeShowName =session.ShowName,
                                    Flag = (int)FalgEnum.Added
                                };

                                // sqlite-net's Insert returns the number of rows added, so 1 or
                                // more means the row was written. The refresh below then sets
                                // attendeeID to the newest row's AttendeeId.
                                attendeeID = db.Insert(attendeeScanMaster);
                                if (attendeeID >= 1)
                                {
                                    vibrator.Vibrate(1000);
                                    // The scan sound plays when the preference is unset or equals
                                    // the first UISwitchValues entry, and is silent for any other
                                    // value.
                                    if (string.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null)) || ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                                        utility.PlayScannedSound(context);
                                    
                                    //Show view details of last added attendee and First attendee count
                                    context.RunOnUiThread(() =>
                                    {
                                        // The continuous-scan callback may run off the UI thread,
                                        // so the summary refresh is posted to it.
                                        GetAttendeeCountAndLastAddedAttendeeDetails();
                                    });
                                }
                            }
                            else
                            {
                                Toast.MakeText(context, AppResource.QRCodeValidation, ToastLength.Long).Show();
                            }
                        }
                        else
                        {
                            Toast.MakeText(context, AppResource.BarCodeErrorMessage, ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(context, AppResource.BarCodeErrorMessage, ToastLength.Short).Show();
                    }
                }
                else
                {
                    string Response = string.Empty;
                    if (result != null)
                    {
                        if (!string.IsNullOrEmpty(result.Text))
                        {
                            string barCodeValue = result.Text;
                            var session = db.Table<SessionTracking>().Where(x => x.SessionId == sessionID).FirstOrDefault();

                            // Non-QR scans keep only the decoded text as AttendeeKey. The name,
                            // company and contact fields are stored empty, so the summary shows a
                            // blank name for them.
                            AttendeeScanMaster attendeeScanMaster = new AttendeeScanMaster
                            {
                                AttendeeGUId = Convert.ToString(Guid.NewGuid()),
                                AttendeeFirstName = String.Empty,
                                AttendeeLastName = string.Empty,
                                AttendeeCompany = string.Empty,
                                AttendeeJobTitle = string.Empty,
                                AttendeeEmail = string.Empty,
                                AttendeeMobile = string.Empty,
                                AttendeePhone = string.Empty,
                                AttendeeKey = result.Text,
                                AttendeeSessionId = sessionID.ToString(),
                                AttendeeSessionName = session.SessionName,
                                AttendeeSessionTime = Convert.ToString(session.SessionTimeStart),
                                AttendeeRoom = session.SessionRoom,
                                AttendeeActCode = session.ActivationCode,
                                AttendeeCreatedOn = DateTime.Now,
                                AttendeeShowName =session.ShowName,
                                Flag = (int)FalgEnum.Added
                            };

                            // Uses the same success check, vibration, sound and UI refresh as the
                            // QR branch.
                            attendeeID = db.Insert(attendeeScanMaster);
                            if (attendeeID >= 1)
                            {
                                vibrator.Vibrate(1000);
                                if (string.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null)) || ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                                    utility.PlayScannedSound(context);
                                //Show view details of last added attendee and First attendee count
                                context.RunOnUiThread(() =>
                                {
                                    GetAttendeeCountAndLastAddedAttendeeDetails();
                                });
                            }
                        }
                        else
                        {
                            Toast.MakeText(context, AppResource.BarCodeErrorMessage, ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(context, AppResource.BarCodeErrorMessage, ToastLength.Short).Show();
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message, this.ToString() + " " + ex.TargetSite, ex);
            }

        }


        /// <summary>
        /// Because this is async void, callers are not told when scanning ends. The try wraps the
        /// whole body, including the code after the await, so scan failures are logged and not
        /// thrown.
        /// </summary>
        public async void SetScanner()
        {
            try
            {

                // A new scanner and overlay are built on every call, and click handlers are
                // attached to the freshly inflated buttons. A flash/focus thread left running,
                // after Back closed a continuous scan, is stopped first.
                if (scannerThread != null)
                    scannerThread.Abort();
                scanner = null;
                // A new scanner and overlay are built on every call, so the handlers below are
                // attached to freshly inflated buttons each time.
                scanner = new MobileBarcodeScanner();

                //Custom Overlay view for cancel,flash buttons thats overlays over the camera
                scanner.UseCustomOverlay = true;
                scannerLayout = LayoutInflater.FromContext(context).Inflate(Resource.Layout.zxingscanoverlay2, null);
                zxingCancelButton = scannerLayout.FindViewById<Button>(Resource.Id.zxingCancelButton);
                zxingFlashButton = scannerLayout.FindViewById<Button>(Resource.Id.zxingFlashButton);

                // The button reads Flash OFF when the stored default equals the first switch
                // value, and Flash On otherwise.
                if (DefaultFlash == ConfigEntity.UISwitchValues.ElementAt(0))
                    zxingFlashButton.Text = AppResource.FlashOFF;
                else
                    zxingFlashButton.Text = AppResource.FlashOn;

                zxingFlashButton.Click += (sender, e) =>
                {
                    Button button = (Button)sender;
                    // The label and DefaultFlash follow the torch state read before ToggleTorch.
                    // The flash thread applies the new DefaultFlash on its next pass.
                    if (scanner.IsTorchOn)
                    {
                        button.Text = AppResource.FlashOn;
                        DefaultFlash = "OFF";
                    }
                    else
                    {
                        button.Text = AppResource.FlashOFF;
                        DefaultFlash = "ON";

                    }

                    scanner.ToggleTorch();


                };

                // Stops the flash/focus thread, refreshes the summary so that scans made during
                // continuous mode appear, and then closes the camera.
                zxingCancelButton.Click += (sender, e) =>
                {
                    if (scannerThread != null)
                        scannerThread.Abort();

                    GetAttendeeCountAndLastAddedAttendeeDetails();
                    scanner.Cancel();
                };

                //assgin overlay view to scanner
                scanner.CustomOverlay = scannerLayout;

                //Continuously scanning(if speconfig is on)
                if (ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_ContinueScan", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                {
                    //delay between continuous scans if speconfig continue is on (3.sec)
                    MobileBarcodeScanningOptions option = new MobileBarcodeScanningOptions
                    {
                        DelayBetweenContinuousScans = 3000
                    };
                    //start scanner thread
                    scannerThread = new Thread(ScannerFlashandFocus);
                    // In continuous mode, ScanContinuously keeps the overlay open and calls
                    // DisplayResult for each code, at most one every 3000 ms. The thread keeps
                    // running until the cancel button or a later SetScanner aborts it.
                    scannerThread.Start();
                    //active continuous scanning
                    scanner.ScanContinuously(option, DisplayResult);

                }
                else
                {
                    //Start the scanner thread overlay
                    ZXing.Result result = null;
                    // In single-scan mode, the flash/focus thread is started before the camera
                    // opens.
                    scannerThread = new Thread(ScannerFlashandFocus);
                    scannerThread.Start();
                    // The await ends after one decode, or with null when the scan is cancelled.
                    // Either way the thread is then aborted and the scanner closed.
                    result = await scanner.Scan();
                    if (result != null)
                    {
                        //Display the scan result
                        DisplayResult(result);

                    }
                    //Kill the scanner thread and overlay
                    scannerThread.Abort();
                    scanner.Cancel();
                }


            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message, this + " " + ex.TargetSite, ex);
            }
        }


        //Thread for scanner autofocus and torch checker
        public void ScannerFlashandFocus()
        {
            // Runs until aborted. Every 2000 ms it sets the torch from DefaultFlash and requests
            // autofocus, reading the scanner field each pass, so it acts on whichever scanner
            // SetScanner built last.
            while (true)
            {
                if (DefaultFlash== ConfigEntity.UISwitchValues.ElementAt(0))
                {
                    scanner.Torch(true);
                }
                else
                {
                    scanner.Torch(false);
                }
                scanner.AutoFocus();
                System.Console.WriteLine("Scanner Timer Elapsed : " + DateTime.Now.ToString());
                System.Threading.Thread.Sleep(2000);
            }
        }


        //For OverLay Dialog
        public void OnDismiss(IDialogInterface dialog) { }



        // Get Values 
        void GetValueOfAttendee()
        {
            try
            {
                culture = CultureInfo.CreateSpecificCulture("en-US");
                //If Session Type is Multiple Change text below view to multiple sessions
                if (ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Session_Type", null) == ConfigEntity.SessionSingleOrMultiple.ElementAt(1))
                {
                    // The second SessionSingleOrMultiple entry enables the room/time row as a link
                    // to SessionListActivity and shows its arrow. Any other value, including an
                    // unset preference, disables the row and removes the arrow.
                    layoutSessionRoomTime.Enabled = true;
                    imgViewDownArrow.Visibility = ViewStates.Visible;

                }
                else
                {
                    layoutSessionRoomTime.Enabled = false;
                    imgViewDownArrow.Visibility = ViewStates.Gone;
                }

                //Get Attendee Count and Last Attendee Scan Details
                GetAttendeeCountAndLastAddedAttendeeDetails();

                //Populate the SelectSessionInfo Entity Class
                PopulateSelectSessionInfoEntityClass();


            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message, this.ToString() + " " + ex.TargetSite, ex);
            }
        }

        //Populate Select Session Info EntityClass
        public void PopulateSelectSessionInfoEntityClass()
        {
            try
            {
                // Checking the count first skips the lookup on an empty table. With no matching
                // row, the session texts keep their layout defaults.
                if (db.Table<SessionTracking>().Count() > 0)
                {
                    string currentSessionID = sessionID.ToString();
                    var details = db.Table<SessionTracking>().Where(z => z.SessionId == sessionID).FirstOrDefault();

                    if (details != null)
                    {
                        txtViewSessionRoom.Text = details.SessionRoom + ",";   
                        // Times use the 12-hour hh:mm tt pattern, for example 09:00 AM-10:30 AM.
                        txtViewSessionTime.Text = details.SessionTimeStart.ToString("hh:mm tt") + "-" + details.SessionTimeEnd.ToString("hh:mm tt");
                        txtViewSessionNameDetail.Text = details.SessionName;
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message, this.ToString() + " " + ex.TargetSite, ex);
            }
        }

        //Get Attendee Count and Last Scanned One attendee details

        public void GetAttendeeCountAndLastAddedAttendeeDetails()
        {
            // A session id of 0 leaves the summary untouched. This method runs after setup, after
            // each saved scan and from the scanner's cancel button.
            try
            {
                //Get Attendee Count

                if (sessionID != 0)
                {

                    string currentSessionID = sessionID.ToString();
                    var details = db.Table<SessionTracking>().Where(x => x.SessionId == sessionID).FirstOrDefault();

                    if (details != null)
                    {
                        txtView.Text = details.ShowName;
                        // AttendeeSessionId is compared as text against the session id string, so
                        // session 42 matches rows holding "42".
                        totalAttendeeCount = db.Table<AttendeeScanMaster>().Where(z => z.AttendeeSessionId == currentSessionID).Count();

                        // With no scans, the count text is disabled and loses its underline, so it
                        // no longer opens AttendeeListActivity, and the details block and note
                        // button are hidden.
                        if (totalAttendeeCount == 0)
                        {
                            txtViewNoAttendeeScan.Text = AppResource.NoAttendee;
                            txtViewNoAttendeeScan.Enabled = false;
                            txtViewNoAttendeeScan.SetBackgroundResource(0);
                            layoutAttendeeDetails.Visibility = ViewStates.Gone;
                            btnAddNote.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            //get the attendee  latest scan details
                            context.RunOnUiThread(() =>
                            {
                                // With scans present, the UI updates are posted to the UI thread,
                                // because this method can be reached from the scanner callback.
                                layoutAttendeeDetails.Visibility = ViewStates.Visible;
                                // Exactly one scan uses the singular text, for example "1" plus a
                                // space and TotalAttendeeScannedSingular; two or more use the
                                // plural text.
                                if (totalAttendeeCount == 1)
                                    txtViewNoAttendeeScan.Text = totalAttendeeCount.ToString() + " " + AppResource.TotalAttendeeScannedSingular;
                                else
                                    txtViewNoAttendeeScan.Text = totalAttendeeCount.ToString() + " " + AppResource.TotalAttendeeScannedPlural;

                                txtViewNoAttendeeScan.Enabled = true;
                                txtViewNoAttendeeScan.SetBackgroundResource(Resource.Drawable.underline);
                                // The newest scan for the session is the one with the highest
                                // AttendeeId. First does not fail here because the same filter
                                // counted at least one row above.
                                var attendeedetail = db.Table<AttendeeScanMaster>().Where(z => z.AttendeeSessionId == currentSessionID).OrderByDescending(x => x.AttendeeId).First();
                                attendeeID = attendeedetail.AttendeeId;
                                btnAddNote.Visibility = ViewStates.Visible;
                                // The note button reads AddNote while the latest attendee has no
                                // note, and AddNoteNew once a note exists.
                                if (string.IsNullOrEmpty(attendeedetail.AttendeeNote))
                                {
                                    btnAddNote.Text = AppResource.AddNote;
                                }
                                else
                                {
                                    btnAddNote.Text = AppResource.AddNoteNew;
                                }
                                txtViewAttendeeName.Text = attendeedetail.AttendeeFirstName + " " + attendeedetail.AttendeeLastName;
                                txtViewCompany.Text = attendeedetail.AttendeeCompany;
                                DateTime scantime = Convert.ToDateTime(attendeedetail.AttendeeCreatedOn);
                                // The hour text is parsed to an int, so a leading zero is dropped;
                                // for example, an hour text of 09 is shown as 9.
                                txtViewScanTime.Text = AppResource.ScannedOn + " " + ToMonthName(scantime) + " " + scantime.Day + ", " + scantime.Year + " " + AppResource.TimeFormatAt + " " + int.Parse(scantime.ToString(AppResource.TimeFormathh)) + ":" + scantime.ToString(AppResource.TimeFormatmm) + scantime.ToString(AppResource.TimeFormattt);
                            });
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message, this.ToString() + " " + ex.TargetSite, ex);
            }

        }

        //Month Name From Passed string Month
        public string ToMonthName(DateTime scantime)
        {
            // Uses the device's current culture, so the month name follows the phone's language.
            return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(scantime.Month);
        }

       
    }
}
