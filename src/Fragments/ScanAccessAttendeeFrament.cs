/*
 * Runs an access-control check-in screen for one session: it scans attendee badges, marks listed
 * attendees as entered in a local SQLite table, and offers to admit unlisted codes as guests. On
 * creation it loads the session from the AccessControl table, downloads the authorized attendee
 * list into AccessAttendeeScanMaster, and shows the last scanned attendee and the checked-in,
 * pending and exception counts. SetScanner opens the ZXing camera overlay with a background thread
 * that keeps re-applying torch and focus, and every decoded code goes to DisplayResult.
 * DisplayResult either updates a listed row, shows a duplicate dialog, or stores the code in
 * shared fields and opens ShowDialogPopup, whose confirm button inserts the guest. Shared state
 * such as sessionID, strSessionID, currentSessionName and the last scanned values passes between
 * these methods through instance fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Adapters;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Fragment = Android.Support.V4.App.Fragment;
using Orientation = Android.Content.Res.Orientation;

namespace SydeNex.Droid.Fragments
{
    /// <summary>
    /// Fragment that hosts the scan screen; it must be shown inside an Activity, because it casts
    /// its context and reads header controls from the activity's own layout.
    /// </summary>
    public class ScanAccessAttendeeFrament : Fragment, IDialogInterfaceOnDismissListener
    {
        #region Instance Variables
        /// <summary>
        /// Controls from the fragment layout. txtView is the exception: FindControlsById reads it
        /// from the host activity's header, and GetAttendeeCountAndLastAddedAttendeeDetails writes
        /// the show name into it.
        /// </summary>
        TextView txtViewSessionRoom, txtViewSessionTime, txtViewNoAttendeeScan, txtViewAttendeeName, txtViewCompany, txtViewScanTime, txtView, btnAddNote;
        TextView txtCheckedValue, txtExceptionValue, txtPendingValue;
        ImageView imgViewDownArrow;
        ImageButton imgBtnScanAttendee; ImageButton RefreshButton, imgDownArrow;
        Button btnDone, zxingCancelButton,zxingFlashButton, btnAddBadgeID;
        View view;
        LinearLayout layoutSessionRoomTime, layoutAttendeeDetails;
        /// <summary>
        /// Scan mode read from shared preferences. When it is empty, DisplayResult and
        /// ShowDialogPopup fall back to the standard QR mode, and every other value takes the
        /// Codabar branch.
        /// </summary>
        string scanOptions = String.Empty;
        private Activity context;
        /// <summary>
        /// Rows of the current session as last loaded by GetScanStats.
        /// </summary>
        private List<AccessAttendeeScanMaster> lstAccessAttendeeScanMaster;
        private SQLite.SQLiteConnection db;
        string databaseName = AppResource.GaltaVelDatabaseName;
        /// <summary>
        /// The session ID as text. Attendee rows store AttendeeSessionId as a string, so every
        /// query compares against this string rather than the int sessionID.
        /// </summary>
        string strSessionID = String.Empty;
        /// <summary>
        /// Session name, room and show name, filled by PopulateSelectSessionInfoEntityClass and
        /// copied onto guest and updated rows. GetAPIAttendeesListIntoDatabase also matches the
        /// session on currentSessionName, so Populate has to run before it.
        /// </summary>
        string currentSessionName; string strSessionRoomName = String.Empty; string strSessionShowName = String.Empty;
        /// <summary>
        /// attendeeID holds the id of the most recently scanned or admitted attendee.
        /// BtnAddNote_Click passes it on, so it stays 0 until a scan has been shown.
        /// </summary>
        int totalAttendeeCount, attendeeID; string activationCode = String.Empty;
        private System.Globalization.CultureInfo culture;
        /// <summary>
        /// Set when a guest is admitted with continuous scan on, so the next SetScanner call runs
        /// in continuous mode. SetScanner clears it again when it takes that branch.
        /// </summary>
        private bool fromUnauthorized = false;

        Utility utility;
        Vibrator vibrator;
        int sessionID;
        /// <summary>
        /// The eight '|'-separated fields of the last QR code that matched no listed attendee. The
        /// guest dialog reads it after DisplayResult has returned.
        /// </summary>
        List<string> lstattendeevalue;
        /// <summary>
        /// scanner is replaced on each SetScanner call. scannerThread runs ScannerFlashandFocus and
        /// is aborted from several places before a new one is started.
        /// </summary>
        ZXing.Mobile.MobileBarcodeScanner scanner; Thread scannerThread;
        /// <summary>
        /// DefaultFlash starts from the saved flash setting. The overlay's flash button overwrites
        /// it, and the torch loop reads it every two seconds.
        /// </summary>
        View scannerLayout; string DefaultFlash;
        /// <summary>
        /// Raw text of the last unlisted Codabar scan, which the guest dialog uses as the attendee
        /// key.
        /// </summary>
        string Attendeevalue = String.Empty;
        #endregion
        #region Constructor
        /// <summary>
        /// Keeps the caller's context as the host Activity. The cast throws if the context is not
        /// an Activity.
        /// </summary>
        public ScanAccessAttendeeFrament(Context context)
        {
            this.context = (Activity)context;
        }

        // The system recreates a fragment through this constructor; OnCreateView then takes the
        // host activity as the context.
        public ScanAccessAttendeeFrament()
        {
        }
        #endregion
        #region Fragment Overriden Methods
        /// <summary>
        /// Builds the screen in a fixed order. Controls are wired first so later steps can write to
        /// them. The session fields are filled before the download, because the download looks the
        /// session up by name. The local summary is then shown while the download may still be
        /// pending, since GetAPIAttendeesListIntoDatabase is async void and returns at its first
        /// await.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                base.OnCreateView(inflater, container, savedInstanceState);
                // OnCreateView takes the host activity again, so the parameterless constructor
                // also ends up with a usable context.
                context = Activity;
                view = inflater.Inflate(Resource.Layout.ScanAccessAttendee, null);
                // Utility is created before the session ID is parsed. That way, if the preference
                // is missing and int.Parse throws, the catch block can still log the error, and
                // the already inflated view is returned.
                utility = new Utility();
                // The session ID comes from a saved API response. A missing or non-numeric value
                // throws here, and the code from FindControlsById onward is skipped.
                sessionID = int.Parse(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_AccessSessionID", null));
                strSessionID = sessionID.ToString();
                //Wiring up Control with object
                FindControlsById();
                //End of wiring up control with object
                lstAccessAttendeeScanMaster = new List<AccessAttendeeScanMaster>();
                DefaultFlash = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_default_flash", null);
                // A single connection is opened per view. All later queries, inserts and updates
                // in this fragment use it, including those run from scanner callbacks.
                db = new SQLite.SQLiteConnection(utility.GetDBPath(databaseName), true);
                PopulateSelectSessionInfoEntityClass();
                // CheckInternet inside this call runs synchronously before the first await, so the
                // network probe finishes before GetValueOfAttendee runs.
                GetAPIAttendeesListIntoDatabase();
                GetValueOfAttendee();
                // Stops any flash/focus thread that is still set when the view is built.
                if (scannerThread != null)
                    scannerThread.Abort();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            return view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // A flash/focus thread still running ends with the screen.
            if (scannerThread != null)
                scannerThread.Abort();
        }
        #endregion
        /// <summary>
        /// This method shows the checked-in, pending and exception counts of the session
        /// </summary>
        private void GetScanStats()
        {
            // Reloads the session's rows and writes three counters. It is called after every
            // download, scan, dialog and scanner exit, so the counters follow the table.
            try
            {
                
                lstAccessAttendeeScanMaster = db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeSessionId == strSessionID).ToList();
                // A row counts as checked in once it has an entry time; "00", empty and null mean
                // the attendee is on the list but has not entered. So checked plus pending always
                // equals all rows for this session. For example, 40 rows with 12 times gives 12
                // checked in and 28 pending.
                txtCheckedValue.Text = string.Format(AppResource.TextCheckedInCount,lstAccessAttendeeScanMaster.Where(y => y.AttendeeCreatedOn != "00" && !string.IsNullOrEmpty(y.AttendeeCreatedOn)).ToList().Count.ToString());
                txtPendingValue.Text = string.Format(AppResource.TextPendingCount, lstAccessAttendeeScanMaster.Where(y => y.AttendeeCreatedOn == "00" || string.IsNullOrEmpty(y.AttendeeCreatedOn)).ToList().Count.ToString());
                // Exceptions are picked by entry type, not by entry time. An admitted guest has an
                // entry time too, so it can be counted both as checked in and as an exception.
                txtExceptionValue.Text = string.Format(AppResource.TextExceptionCount, lstAccessAttendeeScanMaster.Where(y => y.AttendeeEntryType == AppResource.AttendeeUnAuthorized || y.AttendeeEntryType == AppResource.DuplicateEntry).ToList().Count.ToString());
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Binds the views and handlers. It needs view and context set, which OnCreateView does
        /// before calling it.
        /// </summary>
        private void FindControlsById()
        {
            try
            {
                txtViewSessionRoom = view.FindViewById<TextView>(Resource.Id.txtViewSessionRoom);
                txtViewSessionTime = view.FindViewById<TextView>(Resource.Id.txtViewSessionTime); txtCheckedValue = view.FindViewById<TextView>(Resource.Id.txtCheckedValue); txtExceptionValue = view.FindViewById<TextView>(Resource.Id.txtExceptionValue); txtPendingValue = view.FindViewById<TextView>(Resource.Id.txtPendingValue);
                txtViewNoAttendeeScan = view.FindViewById<TextView>(Resource.Id.txtvwNoAttendee);
                txtViewAttendeeName = view.FindViewById<TextView>(Resource.Id.txtViewAttendeeName);
                txtViewCompany = view.FindViewById<TextView>(Resource.Id.txtViewCompany);
                txtViewScanTime = view.FindViewById<TextView>(Resource.Id.txtViewScanTime); btnAddNote = view.FindViewById<TextView>(Resource.Id.btnAddNote);
                imgBtnScanAttendee = view.FindViewById<ImageButton>(Resource.Id.imgBtnScanAttendee);
                imgViewDownArrow = view.FindViewById<ImageView>(Resource.Id.imgViewDownArrow);
                layoutSessionRoomTime = view.FindViewById<LinearLayout>(Resource.Id.leyoutSessionRoomTime);
                layoutAttendeeDetails = view.FindViewById<LinearLayout>(Resource.Id.LyAttendeeDetails);
               

                //Header
                btnAddBadgeID = view.FindViewById<Button>(Resource.Id.btnAddBadgeID);
                // The heading and the Done, Refresh and Download buttons belong to the host
                // activity's header, not this fragment's layout. The three buttons are hidden
                // while this screen is shown.
                txtView = context.FindViewById<TextView>(Resource.Id.txtViewHeading);
                btnDone = context.FindViewById<Button>(Resource.Id.btnDone);
                btnDone.Visibility = ViewStates.Invisible;
                RefreshButton = context.FindViewById<ImageButton>(Resource.Id.btnRefreshFunction);
                RefreshButton.Visibility = ViewStates.Invisible;
                imgDownArrow = context.FindViewById<ImageButton>(Resource.Id.imgBtnDownload);
                imgDownArrow.Visibility = ViewStates.Invisible;
                vibrator = (Vibrator)context.GetSystemService(Context.VibratorService);
                txtViewNoAttendeeScan.Click += TxtViewNoAttendeeScan_Click;
                btnAddNote.Click += BtnAddNote_Click;
                btnAddBadgeID.Click += TxtAccessKey_Click;
                // Applies the app's fonts to every text control above, including the header
                // heading taken from the activity.
                utility.SettingFonts(null, new TextView[] { txtViewSessionRoom, txtViewSessionTime, txtViewNoAttendeeScan, txtViewAttendeeName, txtViewCompany, txtViewScanTime, txtView, btnAddNote, txtCheckedValue, txtExceptionValue, txtPendingValue }, null);
             
                // Hands the application object to the scanner library, which it needs before
                // SetScanner can create a MobileBarcodeScanner.
                ZXing.Mobile.MobileBarcodeScanner.Initialize(context.Application);
                // Tapping the session area opens the session list. GetValueOfAttendee disables
                // this area unless the session type allows more than one session.
                layoutSessionRoomTime.Click += LlSessionRoomTime_Click;
                imgBtnScanAttendee.Click += delegate
                {
                    SetScanner();
                };
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Opens the manual badge entry screen for this session, passing the session ID and name.
        /// The host activity is finished, so coming back rebuilds this fragment and reloads its
        /// counts.
        /// </summary>
        private void TxtAccessKey_Click(object sender, EventArgs e)
        {
            try
            {
                //Open access key or qr code
                Intent intent = new Intent(context, typeof(AddBadgeActivity));
                // "From" is set to "1"; AddBadgeActivity reads that extra.
                intent.PutExtra("From", "1");
                intent.PutExtra("AccessSessionID", strSessionID);
                intent.PutExtra("AccessSessionName", currentSessionName);
                context.StartActivity(intent);
                context.Finish();
            }
            catch (Exception ex)
            {
                this.utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Opens the note screen for the last shown attendee. Its local id is passed as the
        /// "LeadId" extra in string form, for example 17 becomes "17".
        /// </summary>
        private void BtnAddNote_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(context, typeof(AddNoteActivity));
                intent.PutExtra("LeadId", Convert.ToString(attendeeID));
                context.StartActivity(intent);
                // The host activity is finished here too, so the summary is rebuilt when the user
                // returns.
                context.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// No Attendee scan TextView Click 
        /// This method opens the list of attendees scanned by the user.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtViewNoAttendeeScan_Click(object sender, EventArgs e)
        {
            // This text is enabled only when at least one attendee of the session has an entry
            // time. GetAttendeeCountAndLastAddedAttendeeDetails disables it when the count is
            // zero.
            try
            {
                context.StartActivity(typeof(AccessAttendeeListActivity));
                context.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Opens the camera with the custom overlay and picks one of three modes. Continuous mode
        /// is used when the saved setting matches the first switch value or when fromUnauthorized
        /// is set, and single-scan mode is used otherwise. Each mode starts a new
        /// ScannerFlashandFocus thread before scanning starts. Results go to DisplayResult, and the
        /// stats are refreshed on the UI thread at the end.
        /// </summary>
        public async void SetScanner()
        {
            // A flash/focus thread left running, after Back closed a continuous scan, is stopped
            // before the new scanner gets its own.
            if (scannerThread != null)
                scannerThread.Abort();
            // A new scanner and overlay are built on each call. The flash and cancel handlers
            // capture this field, so they act on whichever scanner is current.
            scanner = null;
            scanner = new ZXing.Mobile.MobileBarcodeScanner();
            scanner.UseCustomOverlay = true;
            scanner.AutoFocus();
            scannerLayout = LayoutInflater.FromContext(context).Inflate(Resource.Layout.fragment_zxing_custom_overlay, null);
            zxingCancelButton = scannerLayout.FindViewById<Button>(Resource.Id.zxingCancelButton);
            zxingFlashButton = scannerLayout.FindViewById<Button>(Resource.Id.zxingFlashButton);
            // The flash button shows the action it will take. When the saved default matches the
            // first switch value the torch is treated as on and the label offers FlashOFF,
            // otherwise FlashOn.
            if (DefaultFlash == ConfigEntity.UISwitchValues.ElementAt(0))
            {
                zxingFlashButton.Text = AppResource.FlashOFF;
            }
            else
            {
                zxingFlashButton.Text = AppResource.FlashOn;
            }
            // The label and DefaultFlash are set from the torch state before the toggle. The
            // background loop re-applies the torch from DefaultFlash every two seconds, so the
            // value written here decides what it does on its next pass.
            zxingFlashButton.Click += delegate (object sender, EventArgs e) {

                Button btnflash = (Button)sender;
                if (scanner.IsTorchOn)
                {
                    btnflash.Text = AppResource.FlashOn;
                    DefaultFlash = "OFF";
                }
                else
                {
                    btnflash.Text = AppResource.FlashOFF;
                    DefaultFlash = "ON";

                }
                scanner.ToggleTorch();
            };

            // Cancel stops the torch/focus thread first, then refreshes the last-attendee summary,
            // then closes the camera.
            zxingCancelButton.Click += delegate (object sender, EventArgs e) {
                if (scannerThread != null)
                    scannerThread.Abort();
                GetAttendeeCountAndLastAddedAttendeeDetails();
                scanner.Cancel();
            };

            scanner.CustomOverlay = scannerLayout;

            //Invoke the method continuously if Continuous Scan is ON
            if (ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_ContinueScan", null) == ConfigEntity.UISwitchValues.ElementAt(0))
            {

                //Continuous right Scan
                var spotOptions = new ZXing.Mobile.MobileBarcodeScanningOptions();
                // The library waits 3000 ms between results, so one badge held in front of the
                // camera is not reported many times in a row.
                spotOptions.DelayBetweenContinuousScans = 3000;
                scannerThread = new Thread(ScannerFlashandFocus);
                scannerThread.Start();
                // ScanContinuously keeps the camera open and calls DisplayResult for each code
                // until the scanner is cancelled. That happens from the overlay's Cancel button or
                // from DisplayResult itself on an unlisted code.
                scanner.ScanContinuously(spotOptions, DisplayResult);
            }
            else if (fromUnauthorized == true)
            {
                // The flag is cleared as it is used, so only the scanner reopened after a guest is
                // admitted gets continuous mode from this branch.
                fromUnauthorized = false;
                //Continuous right Scan
                var spotOptions = new ZXing.Mobile.MobileBarcodeScanningOptions();
                spotOptions.DelayBetweenContinuousScans = 3000;
                scannerThread = new Thread(ScannerFlashandFocus);
                scannerThread.Start();
                scanner.ScanContinuously(spotOptions, DisplayResult);
            }
            else
            {
                //Scan
                ZXing.Result results = null;
                scannerThread = new Thread(ScannerFlashandFocus);
                scannerThread.Start();
                // Single-scan mode waits for one result. A null result, as when the scan is
                // cancelled, skips DisplayResult, and the torch thread and scanner are then shut
                // down either way.
                results = await scanner.Scan();
                if (results != null)
                    DisplayResult(results);
                scannerThread.Abort();
                scanner.Cancel();
            }
            // Marshalled to the UI thread because the counters are TextViews and this point can be
            // reached after an await.
            context.RunOnUiThread(() => { GetScanStats();});
        }
        /// <summary>
        /// Background loop that re-applies the torch and autofocus on the current scanner every
        /// 2000 ms. It only ends when its thread is aborted, which SetScanner, the Cancel button
        /// and OnDestroy do.
        /// </summary>
        public void ScannerFlashandFocus()
        {
            while (true)//till the thread is aborted , keep on running
            {
                {
                    //Every 2 secs set the flash and focus on the scanner
                    if (DefaultFlash == ConfigEntity.UISwitchValues.ElementAt(0))
                        scanner.Torch(true);
                    else
                        scanner.Torch(false);
                    scanner.AutoFocus();
                    Console.WriteLine(AppResource.ScannerTimeText + DateTime.Now.ToString());
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }
        /// <summary>
        /// Sets up the session selection and shows the last scanned attendee.
        /// </summary>
        private void GetValueOfAttendee()
        {
            // Chooses whether the session header acts as a session picker, then fills the
            // last-attendee summary and the session fields.
            try
            {
                culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                // The session picker and its arrow are shown only when the saved session type
                // equals the second entry of SessionSingleOrMultiple; any other value, including a
                // missing one, hides them.
                if (ActivationActivity.sharedPreferences.GetString("APIResponseEntity_AccessSession_Type", null) == ConfigEntity.SessionSingleOrMultiple.ElementAt(1))
                {
                    layoutSessionRoomTime.Enabled = true;
                    imgViewDownArrow.Visibility = ViewStates.Visible;
                }
                else
                {
                    layoutSessionRoomTime.Enabled = false;
                    imgViewDownArrow.Visibility = ViewStates.Gone;
                }
                GetAttendeeCountAndLastAddedAttendeeDetails();
                // Populate runs again here after it already ran in OnCreateView. It only rereads
                // the session row and rewrites the room and time text.
                PopulateSelectSessionInfoEntityClass();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Used to get the Attendee Count and details of last attendee added
        /// </summary>
        public void GetAttendeeCountAndLastAddedAttendeeDetails()
        {
            // Shows the show name in the header, the number of attendees with an entry time, and
            // the details of the latest one. It does nothing when sessionID is 0 or no
            // AccessControl row matches it.
            try
            {
                if (sessionID != 0)
                {
                    AccessControl currentSession = db.Table<AccessControl>().Where(x => x.SessionId == sessionID).FirstOrDefault();
                    if (currentSession != null)
                    {
                        txtView.Text = currentSession.ShowName;
                        string sID = sessionID.ToString();
                        // Any row with an entry time counts toward this total; "00", empty and
                        // null mean the attendee has not entered.
                        this.totalAttendeeCount = this.db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeSessionId == (sID) && z.AttendeeCreatedOn != null && z.AttendeeCreatedOn != "00" && z.AttendeeCreatedOn != "").Count();
                        // With no entries, the count text becomes a plain label: it is disabled,
                        // its underline background is removed, and the details and note button are
                        // hidden.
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
                            btnAddNote.Visibility = ViewStates.Visible;
                            layoutAttendeeDetails.Visibility = ViewStates.Visible;
                            // The count picks a singular or plural label, so 1 gives "1 " followed
                            // by the singular text and 5 gives "5 " followed by the plural text.
                            if (totalAttendeeCount == 1)
                            {
                                txtViewNoAttendeeScan.Text = totalAttendeeCount + " " + AppResource.TotalAttendeeScannedSingular;
                            }
                            else
                            {
                                txtViewNoAttendeeScan.Text = totalAttendeeCount + " " + AppResource.TotalAttendeeScannedPlural;
                            }
                            txtViewNoAttendeeScan.Enabled = true;
                            txtViewNoAttendeeScan.SetBackgroundResource(Resource.Drawable.textview_underline);
                            // First cannot be empty here because the same filter produced a count
                            // above zero. The newest row is picked by sorting the entry time as a
                            // string. For values written with the "s" format
                            // (yyyy-MM-ddTHH:mm:ss), string order is the same as time order.
                            var lastAddedAttendee = db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeSessionId == (sID) && z.AttendeeCreatedOn != null && z.AttendeeCreatedOn != "00" && z.AttendeeCreatedOn != "").OrderByDescending(x => x.AttendeeCreatedOn).First();

                            // This id is what the Add Note button passes on.
                            attendeeID = lastAddedAttendee.AttendeeId;
                            // The note button label shows whether the attendee already has a note:
                            // AddNote when the note is empty, AddNoteNew otherwise.
                            if (string.IsNullOrEmpty(lastAddedAttendee.AttendeeNote))
                            {
                                btnAddNote.Text = AppResource.AddNote;
                            }
                            else
                            {
                                btnAddNote.Text = AppResource.AddNoteNew;
                            }
                            string strAttendeefullname = lastAddedAttendee.AttendeeFirstName + " " + lastAddedAttendee.AttendeeLastName;
                            txtViewAttendeeName.Text = strAttendeefullname;
                            txtViewCompany.Text = lastAddedAttendee.AttendeeCompany;
                            // Convert.ToDateTime parses the stored entry time using the current
                            // culture's rules. A value it cannot read throws and is logged by the
                            // catch below.
                            DateTime scantime = Convert.ToDateTime(lastAddedAttendee.AttendeeCreatedOn);
                            // The hour goes through int.Parse, so a two-digit hour such as 09 is
                            // shown as 9. The month name comes from ToMonthName and follows the
                            // device culture.
                            txtViewScanTime.Text = AppResource.ScannedOn + " " + ToMonthName(scantime) + " " + scantime.Day + ", " + scantime.Year + " " + AppResource.TimeFormatAt + " " + int.Parse(scantime.ToString(AppResource.TimeFormathh)) + ":" + scantime.ToString(AppResource.TimeFormatmm) + scantime.ToString(AppResource.TimeFormattt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Copies the session's room, show name, name and activation code into fields for later
        /// inserts and updates, and shows room and time. If the table is empty or has no row for
        /// sessionID, the fields keep their earlier values.
        /// </summary>
        public void PopulateSelectSessionInfoEntityClass()
        {
            try
            {
                if (db.Table<AccessControl>().Count() > 0)
                {
                    var currentSession = db.Table<AccessControl>().Where(z => z.SessionId == sessionID).FirstOrDefault();
                    if (currentSession != null)
                    {
                        strSessionRoomName = currentSession.SessionRoom;
                        strSessionShowName = currentSession.ShowName;
                        currentSessionName = currentSession.SessionName;
                        activationCode = currentSession.ActivationCode;
                        // The room ends with a comma because the time range is shown right after
                        // it.
                        txtViewSessionRoom.Text = currentSession.SessionRoom + ",";
                        // Both ends use "hh:mm tt", so a session from 2 PM to 3:30 PM shows as
                        // "02:00 PM-03:30 PM".
                        txtViewSessionTime.Text = currentSession.SessionTimeStart.ToString("hh:mm tt") + "-" + currentSession.SessionTimeEnd.ToString("hh:mm tt");
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Month name in the device's current culture, used for the scan time line.
        /// </summary>
        public string ToMonthName(DateTime scantime)
        {
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(scantime.Month);
        }
        /// <summary>
        /// Downloads the authorized attendees of this session and merges them into the local table
        /// keyed by access key, session name and session ID. The stats are refreshed afterwards.
        /// Nothing is requested when the connectivity probe fails.
        /// </summary>
        public async void GetAPIAttendeesListIntoDatabase() 
        {
            
            try
            {
                if (CheckInternet() == true)
                {
                    // The session is found by both name and ID, so currentSessionName must already
                    // be filled by PopulateSelectSessionInfoEntityClass. A null result throws on
                    // the next line and is logged by the catch below.
                    var currentSession = db.Table<AccessControl>().Where(t => t.SessionName == currentSessionName && t.SessionId == sessionID).FirstOrDefault();
                    String activationcode = currentSession.ActivationCode;

                    ServiceHelper serviceHelper = new ServiceHelper();
                    // The request path is the session's device key and the session ID. For
                    // example, key K and session 42 give "/K/42", passed to ServiceHelper with the
                    // "authorized_attendees" endpoint name.
                    string EventAPIURL = "/" + currentSession.DeviceKey + "/" + Convert.ToString(this.sessionID);
                    var jsonResult = await serviceHelper.GetRequest(EventAPIURL, "authorized_attendees", true);
                    if (jsonResult != null)
                    {
                        // An empty body, or one containing the page-not-found or
                        // internal-server-error text, is not parsed, and the local table is left
                        // as it is.
                        if (jsonResult != String.Empty && !jsonResult.Contains(AppResource.ErrorPageNotFound) && !jsonResult.Contains(AppResource.ErrorInternalServerError))
                        {
                            JObject apiResponse = JObject.Parse(jsonResult);
                            
                            if (apiResponse["attendees"] != null)
                            {
                                // Each entry gives only a first name, last name, access key and
                                // entry time. Every other contact field starts empty and is filled
                                // in later from the QR code when the attendee is scanned.
                                foreach (var item in apiResponse["attendees"])
                                {
                                    var attendee = new AccessAttendeeScanMaster();
                                    attendee.AttendeeGUId = string.Empty;
                                    attendee.AttendeeFirstName = (string)item["fname"];
                                    attendee.AttendeeLastName = (string)item["lname"];
                                    attendee.AttendeeCompany = String.Empty;
                                    attendee.AttendeeJobTitle = String.Empty;
                                    attendee.AttendeeEmail = String.Empty;
                                    attendee.AttendeeMobile = String.Empty;
                                    attendee.AttendeePhone = String.Empty;
                                    attendee.AttendeeKey = (string)item["access_key"];
                                    attendee.AttendeeSessionId = sessionID.ToString();
                                    attendee.AttendeeSessionName = currentSessionName;
                                    attendee.AttendeeSessionTime = String.Empty;
                                    attendee.AttendeeRoom = String.Empty;
                                    attendee.AttendeeActCode = activationcode;
                                    // entry_time is stored as sent. An empty, null or "00" value
                                    // leaves the attendee pending in the counts.
                                    attendee.AttendeeCreatedOn = (string)item["entry_time"];
                                    attendee.AttendeeShowName = currentSession.ShowName;
                                    attendee.AttendeeEntryType = "Authorized";
                                    attendee.Flag = (int)FalgEnum.NoAction;
                                    var records = this.db.Table<AccessAttendeeScanMaster>().Where(t => t.AttendeeSessionName == this.currentSessionName && t.AttendeeSessionId == this.strSessionID && t.AttendeeKey == attendee.AttendeeKey).FirstOrDefault();
                                    // The lookup key is the access key within this session, so a
                                    // second download does not create duplicate rows.
                                    if (records == null)
                                    {
                                        this.db.Insert(attendee);
                                    }
                                    else
                                    {
                                        // An existing row only takes the server's entry time when
                                        // it is non-empty, so a server blank never clears a
                                        // check-in recorded locally. The flag is reset to NoAction
                                        // with it.
                                        if(!string.IsNullOrEmpty(attendee.AttendeeCreatedOn))
                                        { 
                                            this.db.Query<AccessAttendeeScanMaster>("update AccessAttendeeScanMaster set AttendeeCreatedOn = ?, Flag = ?" + " WHERE AttendeeKey = ? and AttendeeSessionName = ? and AttendeeSessionId = ?", attendee.AttendeeCreatedOn, (int)FalgEnum.NoAction, attendee.AttendeeKey, this.currentSessionName, this.strSessionID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Counters are refreshed even when the response was empty or an error, as long
                    // as the probe succeeded.
                    GetScanStats();
                }
            }
            catch (Exception ex)
            {
                this.utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Connectivity probe that opens a read stream to a fixed public web address. It returns
        /// true if the stream opens and false on any exception, and it blocks the caller until one
        /// of these happens.
        /// </summary>
        public bool CheckInternet()
        {
            try
            {
                using (var client = new WebClient())
                using (var stream = client.OpenRead("http://www.google.com"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Opens the session list and finishes the host activity, so choosing another session
        /// rebuilds this screen from the saved session ID.
        /// </summary>
        private void LlSessionRoomTime_Click(object sender, EventArgs e)
        {
            context.StartActivity(typeof(AccessSessionListActivity));
            context.Finish();
        }
        /// <summary>
        /// Show dialog when attendee scanned is unauthorized.
        /// </summary>
        private void ShowDialogPopup()
        {
            // Asks whether to admit an unlisted code as a guest. The button labelled ClosingCancel
            // closes the dialog without changes, and ClosingConfirm inserts the guest.
            var alert = new AlertDialog.Builder(this.context, Resource.Style.AlertDialogCustom);
            alert.SetTitle(AppResource.UnauthorizedAttendeeHeading);
            alert.SetMessage(AppResource.UnauthorizedAttendeeMessage);
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {
                return;
            });
            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                //Insert Into Database
                // An empty table (no list downloaded yet) still takes the guest, so no row count
                // guards the insert.
                {
                    // The scan mode is read again when the dialog is confirmed, so the branch
                    // below matches the one DisplayResult used to fill lstattendeevalue or
                    // Attendeevalue.
                    scanOptions = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Scan_Options", String.Empty);
                    if (String.IsNullOrEmpty(scanOptions))
                    {
                        scanOptions = ConfigEntity.scan_options_standard_qr;
                    }
                    if (scanOptions == ConfigEntity.scan_options_standard_qr)
                    {
                        string attendeeKey = lstattendeevalue.ElementAt(7);
                        // The key is checked again against this session before inserting, so a key
                        // that was added while the dialog was open is not inserted a second time.
                        var listedAttendee = db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeKey == attendeeKey && z.AttendeeSessionName == currentSessionName && z.AttendeeSessionId == strSessionID).FirstOrDefault();
                        if (listedAttendee == null)
                        {
                            AccessAttendeeScanMaster guest = new AccessAttendeeScanMaster();
                            guest.AttendeeGUId = Guid.NewGuid().ToString();
                            // The QR fields are in the order first name, last name, company, job
                            // title, phone, email, mobile, key. That is why phone comes from index
                            // 4 and email from index 5.
                            guest.AttendeeFirstName = lstattendeevalue.ElementAt(0);
                            guest.AttendeeLastName = lstattendeevalue.ElementAt(1);
                            guest.AttendeeCompany = lstattendeevalue.ElementAt(2);
                            guest.AttendeeJobTitle = lstattendeevalue.ElementAt(3);
                            guest.AttendeeEmail = lstattendeevalue.ElementAt(5);
                            guest.AttendeeMobile = lstattendeevalue.ElementAt(6);
                            guest.AttendeePhone = lstattendeevalue.ElementAt(4);
                            guest.AttendeeKey = lstattendeevalue.ElementAt(7);
                            guest.AttendeeSessionId = strSessionID;
                            guest.AttendeeSessionName = currentSessionName;
                            guest.AttendeeSessionTime = String.Empty;
                            guest.AttendeeRoom = strSessionRoomName;
                            guest.AttendeeActCode = activationCode;
                            // The entry time uses the sortable "s" format, so this guest sorts as
                            // the newest entry in GetAttendeeCountAndLastAddedAttendeeDetails.
                            guest.AttendeeCreatedOn = DateTime.Now.ToString("s");
                            guest.AttendeeShowName = strSessionShowName;
                            guest.AttendeeEntryType = "UnAuthorized";
                            // Guests are stored with entry type "UnAuthorized" and flag Added.
                            guest.Flag = (int)FalgEnum.Added;
                            attendeeID = this.db.Insert(guest);
                            // Insert's return value is replaced by the largest AttendeeId in the
                            // table, which is taken as the id of the row just added and used by
                            // Add Note.
                            attendeeID = db.Table<AccessAttendeeScanMaster>().Max(x => x.AttendeeId);
                            context.RunOnUiThread(() => { GetAttendeeCountAndLastAddedAttendeeDetails(); });
                            String continueScan = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_ContinueScan", null);
                            context.RunOnUiThread(() => { GetScanStats(); });
                            // With continuous scan on, the open scanner is cancelled and
                            // SetScanner reopens the camera in continuous mode, so scanning
                            // resumes after the guest is admitted.
                            if (continueScan == ConfigEntity.UISwitchValues.ElementAt(0))
                            {
                                //Continue scan
                                fromUnauthorized = true;
                                if (scanner != null)
                                {
                                    scanner.Cancel();
                                    SetScanner();
                                }
                            }
                        }
                    }
                    else//Codabar
                    {
                        // Codabar codes carry only the key, kept in Attendeevalue by
                        // DisplayResult.
                        string attendeeKey = Attendeevalue;
                        var listedAttendee = db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeKey == attendeeKey && z.AttendeeSessionName == currentSessionName && z.AttendeeSessionId == strSessionID).FirstOrDefault();
                        if (listedAttendee == null)
                        {
                            // A Codabar guest has no contact data, so every name and contact field
                            // is empty and only the key, session and entry time identify it.
                            var guest = new AccessAttendeeScanMaster();
                            guest.AttendeeGUId = Guid.NewGuid().ToString();
                            guest.AttendeeFirstName = string.Empty;
                            guest.AttendeeLastName = string.Empty;
                            guest.AttendeeCompany = string.Empty;
                            guest.AttendeeJobTitle = string.Empty;
                            guest.AttendeeEmail = string.Empty;
                            guest.AttendeeMobile = string.Empty;
                            guest.AttendeePhone = string.Empty;
                            guest.AttendeeKey = attendeeKey;
                            guest.AttendeeSessionId = strSessionID;
                            guest.AttendeeSessionName = currentSessionName;
                            guest.AttendeeSessionTime = String.Empty;
                            guest.AttendeeRoom = strSessionRoomName;
                            guest.AttendeeActCode = activationCode;
                            guest.AttendeeCreatedOn = DateTime.Now.ToString("s");
                            guest.AttendeeShowName = strSessionShowName;
                            guest.AttendeeEntryType = "UnAuthorized";
                            guest.Flag = (int)FalgEnum.Added;
                            attendeeID = this.db.Insert(guest);
                            // Same id lookup as in the QR branch: the largest AttendeeId is taken
                            // as the new guest's.
                            attendeeID = db.Table<AccessAttendeeScanMaster>().Max(x => x.AttendeeId);
                            context.RunOnUiThread(() => { GetAttendeeCountAndLastAddedAttendeeDetails(); });
                            String continueScan = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_ContinueScan", null);
                            context.RunOnUiThread(() => { GetScanStats(); });
                            if (continueScan == ConfigEntity.UISwitchValues.ElementAt(0))
                            {
                                //Continue scan
                                fromUnauthorized = true;
                                if (scanner != null)
                                {
                                    scanner.Cancel();
                                    SetScanner();
                                }
                            }
                        }
                    }
                }
            });
            var error = alert.Create();
            error.Show();

            // The counters are refreshed as soon as the dialog is shown, before the user chooses.
            // The confirm button refreshes them again after inserting.
            context.RunOnUiThread(() => { GetScanStats(); });
        }

        /// <summary>
        /// This method shows the duplicate dialog
        /// </summary>
        private void ShowDuplicateDialogPopup()
        {
            // Informs the user that the scanned attendee already has an entry. It has only an OK
            // button and changes no data.
            var alert = new AlertDialog.Builder(this.context, Resource.Style.AlertDialogCustom);
            alert.SetTitle(AppResource.DuplicateScanned);
            alert.SetMessage(AppResource.AttendeeMessage);
            alert.SetPositiveButton(AppResource.OkMessage, (senderAlert, args) => { return; });
            var error = alert.Create();
            error.Show();

        }

        /// <summary>
        /// This method handles the scanned barcode or QR Code result.
        /// </summary>
        /// <param name="result"></param>
        private void DisplayResult(ZXing.Result result)
        {
            // Handles one decoded code. A listed attendee without an entry time is stamped as
            // entered. A listed attendee with an entry time gets the duplicate dialog. An unknown
            // code closes the scanner and asks, through ShowDialogPopup, whether to admit it as a
            // guest.
            try
            {
                // The scan mode is reread for every result, so a change in the saved response
                // affects the next scan.
                scanOptions = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Scan_Options", String.Empty);
                if (String.IsNullOrEmpty(scanOptions))
                {
                    scanOptions = ConfigEntity.scan_options_standard_qr;
                }
                if (scanOptions == ConfigEntity.scan_options_standard_qr)
                {
                    string stringresult = string.Empty;
                    string scanResult = string.Empty;
                    if (result != null && !string.IsNullOrEmpty(result.Text))
                    {
                        stringresult = result.Text;
                        var value = stringresult.Split('|').ToList();
                        scanResult = null;
                        foreach (var val in value)
                        {
                            scanResult = scanResult + " " + val;
                        }
                        if (value.Count == 8)
                        {
                            string attendeeKey = value.ElementAt(7);
                            AccessAttendeeScanMaster listedAttendee = db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeKey == attendeeKey && z.AttendeeSessionName == currentSessionName && z.AttendeeSessionId == strSessionID).FirstOrDefault();
                            if (listedAttendee == null)
                            {
                                vibrator.Vibrate(1000);
                                // Sound plays when the setting is missing or equals the first
                                // switch value. Vibration happens on every such scan regardless of
                                // the setting.
                                if (String.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null)) || ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                                {
                                    this.utility.PlayScannedSound(this.context);
                                }
                                // The scanner closes whatever the sound setting, so the admit
                                // dialog is not hidden behind the camera.
                                if (this.scanner != null)
                                {
                                    this.scanner.Cancel();
                                }
                                // The fields are kept for the dialog's confirm button, which runs
                                // after this method has returned.
                                lstattendeevalue = value;
                                context.RunOnUiThread(() => { ShowDialogPopup(); });
                            }
                            else
                            {
                                if (listedAttendee.AttendeeCreatedOn == "00" || string.IsNullOrEmpty(listedAttendee.AttendeeCreatedOn))
                                {
                                    // A listed, pending attendee gets a new GUID, the company and
                                    // contact fields from the code, the session room and show
                                    // name, and the current time. First and last name stay as
                                    // downloaded.
                                    listedAttendee.AttendeeGUId = Convert.ToString(Guid.NewGuid());
                                    listedAttendee.AttendeeCompany = value.ElementAt(2);
                                    listedAttendee.AttendeeJobTitle = value.ElementAt(3);
                                    listedAttendee.AttendeeEmail = value.ElementAt(5);
                                    listedAttendee.AttendeeMobile = value.ElementAt(6);
                                    listedAttendee.AttendeePhone = value.ElementAt(4);
                                    listedAttendee.AttendeeKey = value.ElementAt(7);
                                    listedAttendee.AttendeeSessionTime = string.Empty;
                                    listedAttendee.AttendeeRoom = strSessionRoomName;
                                    listedAttendee.AttendeeCreatedOn = DateTime.Now.ToString("s");
                                    listedAttendee.AttendeeShowName = strSessionShowName;
                                    // The update matches on key, session ID and session name and
                                    // sets the flag to Added, so the change is marked separately
                                    // from downloaded rows, which carry NoAction.
                                    db.Query<AccessAttendeeScanMaster>("update AccessAttendeeScanMaster set AttendeeGUId = ?, AttendeeCompany = ?, AttendeeJobTitle = ?, AttendeeEmail = ?, AttendeeMobile = ?, AttendeePhone = ?, AttendeeRoom = ?, AttendeeCreatedOn = ?, AttendeeShowName = ?, Flag = ?" + " WHERE AttendeeKey = ? and AttendeeSessionId =? and AttendeeSessionName = ?", listedAttendee.AttendeeGUId, listedAttendee.AttendeeCompany, listedAttendee.AttendeeJobTitle, listedAttendee.AttendeeEmail, listedAttendee.AttendeeMobile, listedAttendee.AttendeePhone, listedAttendee.AttendeeRoom, listedAttendee.AttendeeCreatedOn, listedAttendee.AttendeeShowName, (int)FalgEnum.Added, listedAttendee.AttendeeKey, strSessionID, currentSessionName);
                                    vibrator.Vibrate(1000);
                                    if (String.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null)) || ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                                    {
                                        this.utility.PlayScannedSound(this.context);
                                    }
                                }
                                else
                                {
                                    // A listed attendee who already has an entry time is treated
                                    // as a repeat scan, and no row is changed. The dialog is built
                                    // on the UI thread, since this callback can run on the
                                    // scanner's thread.
                                    context.RunOnUiThread(() => { ShowDuplicateDialogPopup(); });
                                }
                                // Both refreshes run for a listed attendee whether it was just
                                // stamped or a duplicate.
                                context.RunOnUiThread(() => { GetAttendeeCountAndLastAddedAttendeeDetails(); });
                                context.RunOnUiThread(() => { GetScanStats(); });
                            }
                        }
                        else
                        {
                            Toast.MakeText(context, AppResource.QRCodeValidation, ToastLength.Long).Show();
                        }
                    }
                }
                else
                {//Codabar
                    // In Codabar mode the whole decoded text is the access key. An empty result is
                    // ignored without a message.
                    string stringresult = string.Empty;
                    if (result != null && !string.IsNullOrEmpty(result.Text))
                    {
                        string attendeeKey = result.Text;
                        stringresult = result.Text;
                        attendeeKey = result.Text;
                        AccessAttendeeScanMaster listedAttendee = db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeKey == attendeeKey && z.AttendeeSessionName == currentSessionName && z.AttendeeSessionId == strSessionID).FirstOrDefault();
                        if (listedAttendee == null)
                        {
                            vibrator.Vibrate(1000);
                            if (String.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null)) || ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                            {
                                this.utility.PlayScannedSound(this.context);
                            }
                            if (this.scanner != null)
                            {
                                this.scanner.Cancel();
                            }
                            Attendeevalue = result.Text;
                            context.RunOnUiThread(() => { ShowDialogPopup(); });
                        }
                        else
                        {
                            if (listedAttendee.AttendeeCreatedOn == "00" || string.IsNullOrEmpty(listedAttendee.AttendeeCreatedOn))
                            {
                                // Unlike the QR branch, a Codabar check-in clears the listed
                                // attendee's company and contact fields, because the code carries
                                // no such data.
                                listedAttendee.AttendeeGUId = Convert.ToString(Guid.NewGuid());
                                listedAttendee.AttendeeCompany = string.Empty;
                                listedAttendee.AttendeeJobTitle = string.Empty;
                                listedAttendee.AttendeeEmail = string.Empty;
                                listedAttendee.AttendeeMobile = string.Empty;
                                listedAttendee.AttendeePhone = string.Empty;
                                listedAttendee.AttendeeKey = result.Text;
                                listedAttendee.AttendeeSessionTime = string.Empty;
                                listedAttendee.AttendeeRoom = strSessionRoomName;
                                listedAttendee.AttendeeCreatedOn = DateTime.Now.ToString("s");
                                listedAttendee.AttendeeShowName = strSessionShowName;
                                db.Query<AccessAttendeeScanMaster>("update AccessAttendeeScanMaster set AttendeeGUId = ?, AttendeeCompany = ?, AttendeeJobTitle = ?, AttendeeEmail = ?, AttendeeMobile = ?, AttendeePhone = ?, AttendeeRoom = ?, AttendeeCreatedOn = ?, AttendeeShowName = ?, Flag = ?" + " WHERE AttendeeKey = ? and AttendeeSessionId =? and AttendeeSessionName = ?", listedAttendee.AttendeeGUId, listedAttendee.AttendeeCompany, listedAttendee.AttendeeJobTitle, listedAttendee.AttendeeEmail, listedAttendee.AttendeeMobile, listedAttendee.AttendeePhone, listedAttendee.AttendeeRoom, listedAttendee.AttendeeCreatedOn, listedAttendee.AttendeeShowName, (int)FalgEnum.Added, listedAttendee.AttendeeKey, strSessionID, currentSessionName);
                                vibrator.Vibrate(1000);
                                if (String.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null)) || ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                                {
                                    this.utility.PlayScannedSound(this.context);
                                }
                            }
                            else
                            {
                                context.RunOnUiThread(() => { ShowDuplicateDialogPopup(); });
                            }
                            context.RunOnUiThread(() => { GetAttendeeCountAndLastAddedAttendeeDetails(); });
                            context.RunOnUiThread(() => { GetScanStats(); });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Month name of the current date in the device culture.
        /// </summary>
        public string ToMonthName()
        {
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month);
        }
        #region IDialogInterfaceOnDismissListener Implementaion
        /// <summary>
        /// Dismissal of a dialog needs no action on this screen.
        /// </summary>
        public void OnDismiss(IDialogInterface dialog)
        {
        }
        #endregion
    }
}
