/*
 * Drives the lead-capture screen of a show. It reads settings from the shared preferences of
 * ActivationActivity, opens the local SQLite database, and shows the exhibitor, the sync state and
 * the current lead with its note, voice memo, qualifier and photo badges. A tap on the scan button
 * opens a ZXing camera scanner with a custom overlay. Each decoded code becomes a LeadScanMaster
 * row through InsertScannedLeadInDataBase, and RecordInsertedSuccessfully and
 * GetLastAddedLeadDetails then refresh the view. The leadID field and the CurrentLeadID preference
 * carry the current lead between scanning, the display and the other screens, which receive it as
 * a LeadId extra. While a scanner is open, a background thread keeps the torch and focus in step
 * with the flash setting, and a date preference decides whether scanning and badge entry are
 * offered or replaced by a prompt to leave for the shows list.
 */
using Android;
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System.Linq;
using SydeNex.Droid.Activities;
using Android.Support.V7.App;
using SydeNex.Droid.Model;
using Android.Views.InputMethods;
using System.Threading;
using ZXing.Mobile;
using ZXing;
using Android.Graphics;
using Java.IO;
using Android.Media;
using System.Globalization;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;
using Android.Provider;
using Android.Database;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Helper;
using System.Threading.Tasks;
using SQLite;

namespace SydeNex.Droid.Fragments
{
    public class AddLeadFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Controls from the fragment's own layout, except txtView, which FindControlsById finds in
        /// the host activity's layout.
        /// </summary>
        TextView txtViewExhibitorName, txtViewDeviceName, txtViewSyncingStatus, txtViewName, txtViewCorporateName, txtViewEmailId, txtViewMobNo, txtViewPhoneNo, txtView;
        TextView txtVoiceNoteNotification, txtNoteNotification, txtQualifierNotification;
        /// <summary>
        /// imgDownArrow is found in the host activity and the others in the fragment layout. The
        /// action buttons open other screens for the lead held in leadID.
        /// </summary>
        ImageButton imgbtnEditPhoto, imgBtnScanLead, imgbtnAddNote, imgbtnVoiceNote, imgbtnQualifier, imgbtnPhoto, imgbtnEditLead, imgDownArrow;
        ImageView imgViewPhoto;
        Button btnDone;
        /// <summary>
        /// zxingCancelButton and zxingFlashButton belong to the scanner overlay and are replaced
        /// each time SetScanner builds a new overlay. btnDone is found in the host activity.
        /// </summary>
        Button zxingCancelButton, zxingFlashButton, btnBadgeID, btnLeadCount;
        /// <summary>
        /// Found in the host activity and hidden while this screen is shown.
        /// </summary>
        ImageButton refreshButton;
        View view, scannerLayout;
        /// <summary>
        /// Opened in OnCreateView on the path utility gives for databaseName. Every query and
        /// insert in this class goes through it, so it must be set before any of them runs.
        /// </summary>
        SQLiteConnection db;
        /// <summary>
        /// Host activity. OnCreateView overwrites whatever the constructor set with Activity, so
        /// both constructors end with the same value once the view exists.
        /// </summary>
        Activity context;
        /// <summary>
        /// Filled from the Scan_Options preference on every scan, falling back to the standard QR
        /// option when empty.
        /// </summary>
        string scanOptions = string.Empty;
        /// <summary>
        /// Only leadName is initialised here. currentShowName stays null until OnCreateView reads
        /// the Show_Name preference, and every lead query filters on it.
        /// </summary>
        string currentShowName, leadName = string.Empty;
        /// <summary>
        /// leadID is the lead shown on screen and passed to the other screens. It follows the
        /// CurrentLeadID preference, which GetLastAddedLeadDetails re-reads on each refresh;
        /// totalLeadCount is recounted on each refresh.
        /// </summary>
        int totalLeadCount, leadID = 0;
        string databaseName = AppResource.GaltaVelDatabaseName;
        LinearLayout layoutLeadDetails,  layoutBottomBar;
        Utility utility;
        /// <summary>
        /// Shared by SetNotificationBadges for the voice note folder and by
        /// CheckLeadPhotoAndDisplay for the photo folder; each call sets them afresh.
        /// </summary>
        File mainFile, mainDir;
        Bitmap bitmap;
        /// <summary>
        /// Set from the disable-date preference in FindControlsById. It is true while scanning is
        /// offered (no date, or a date of today or later) and false once the date has passed.
        /// GetLastAddedLeadDetails and TxtAccessKey_Click branch on it.
        /// </summary>
        bool disableScanning = true;
        /// <summary>
        /// Runs the three sync calls of SyncDataNow.
        /// </summary>
        LeadRetrievalAPITask lp;
        /// <summary>
        /// Replaced by a new instance on each SetScanner call. The flash button, the cancel button
        /// and the torch thread all act on whatever instance the field holds at the time they run.
        /// </summary>
        MobileBarcodeScanner scanner;
        Vibrator vibrator;
        /// <summary>
        /// Read from the preferences in OnCreateView and rewritten by the overlay's flash button.
        /// ScannerFlashandFocus compares it with the first switch value every two seconds to turn
        /// the torch on or off.
        /// </summary>
        string DefaultFlash;
        /// <summary>
        /// Thread running ScannerFlashandFocus while a scanner is open. It is aborted on cancel,
        /// after a single scan, on a rejected code, before a new scanner starts and on destroy.
        /// </summary>
        Thread scannerThread;
        /// <summary>
        /// Spinner shown during SyncDataNow; both its success path and its catch dismiss it.
        /// </summary>
        ProgressDialog pd;
        /// <summary>
        /// Casts the given context to Activity, so passing a context that is not an activity throws
        /// InvalidCastException here.
        /// </summary>
        public AddLeadFragment(Context context)
        {
            this.context = (Activity)context;
        }

        // The system recreates a fragment through this constructor; OnCreateView then takes the
        // host activity as the context.
        public AddLeadFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                    Bundle savedInstanceState)
        {
            try
            {
                base.OnCreateView(inflater, container, savedInstanceState);
                // The host activity replaces any context given to the constructor, so
                // FindControlsById below can look up the activity's own controls such as txtView
                // and btnDone.
                context = Activity;
                // Inflated without a parent. FindControlsById must run after this line because it
                // searches this view.
                view = inflater.Inflate(Resource.Layout.AddLeadLayout, null);
                utility = new Utility();
                lp = new LeadRetrievalAPITask();
                FindControlsById();
                // Read once per view creation. SetScanner uses it to label the flash button, and
                // the torch thread uses it to set the torch.
                DefaultFlash = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_default_flash", null);
                currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
                // Opened before GetCurrentShowNameAndLastAddedLeadDetails, which queries it.
                // FindControlsById runs earlier because it does not touch the database itself,
                // though the handlers it attaches do.
                db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
                // A stored CurrentLeadID wins. Only when it is absent is the newest lead of the
                // current show, the one with the highest LeadId, picked and written back so later
                // refreshes find it. With no leads for the show, leadID keeps 0 and nothing is
                // stored.
                if (ActivationActivity.sharedPreferences.GetString("CurrentLeadID", null) != null)
                {
                    leadID = Convert.ToInt32(ActivationActivity.sharedPreferences.GetString("CurrentLeadID", null));
                }
                else
                {
                    LeadScanMaster objScan = db.Table<LeadScanMaster>().Where(z => z.LeadShowName == currentShowName).OrderByDescending(x => x.LeadId).FirstOrDefault();
                    if (objScan != null)
                    {
                        ActivationActivity.sharedPreferences.Edit().PutString("CurrentLeadID", objScan.LeadId.ToString()).Commit();
                        leadID = objScan.LeadId;
                    }
                }
                // A newly created instance has no thread yet, so this only acts when the view is
                // rebuilt on an instance that still holds one.
                if (scannerThread != null)
                {
                    scannerThread.Abort();
                }
                // Fills the exhibitor, device and show names and, through GetLastAddedLeadDetails,
                // the lead panel.
                GetCurrentShowNameAndLastAddedLeadDetails();
            }
            catch (System.Exception ex)
            {
                // Any failure is logged with the time, the message, this fragment and the method
                // that threw, and the view built so far is still returned. Every handler in this
                // class logs failures the same way.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

            return view;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // A flash/focus thread still running ends with the screen.
            if (scannerThread != null)
            {
                scannerThread.Abort();
            }
        }

        /// <summary>
        /// Looks up the controls, attaches the click handlers and works out disableScanning.
        /// Handlers on the fragment's own controls are attached once per inflated view. The
        /// activity's arrow button has its handler removed and then re-added, so repeated view
        /// creation does not stack handlers on it.
        /// </summary>
        private void FindControlsById()
        {
            try
            {
                txtViewExhibitorName = view.FindViewById<TextView>(Resource.Id.txtViewExhibitorName);
                txtViewDeviceName = view.FindViewById<TextView>(Resource.Id.txtViewDeviceName);
                txtViewSyncingStatus = view.FindViewById<TextView>(Resource.Id.txtViewSyncingStatus);
                txtViewName = view.FindViewById<TextView>(Resource.Id.txtViewName);
                txtViewCorporateName = view.FindViewById<TextView>(Resource.Id.txtViewCorpName);
                txtViewEmailId = view.FindViewById<TextView>(Resource.Id.txtViewEmailId);
                txtViewMobNo = view.FindViewById<TextView>(Resource.Id.txtViewMobNo);
                txtViewPhoneNo = view.FindViewById<TextView>(Resource.Id.txtViewPhoneNo);
                btnBadgeID = view.FindViewById<Button>(Resource.Id.btnBadgeID);
                btnLeadCount = view.FindViewById<Button>(Resource.Id.btnLeadCount);
                txtNoteNotification = view.FindViewById<TextView>(Resource.Id.txtNoteNotification);
                txtVoiceNoteNotification = view.FindViewById<TextView>(Resource.Id.txtVoiceNoteNotification);
                txtQualifierNotification = view.FindViewById<TextView>(Resource.Id.txtQualifierNotification);
                imgbtnEditPhoto = view.FindViewById<ImageButton>(Resource.Id.ImgbtnEditPhoto);
                imgbtnAddNote = view.FindViewById<ImageButton>(Resource.Id.ImgbtnAddNote);
                imgbtnVoiceNote = view.FindViewById<ImageButton>(Resource.Id.ImgbtnVoiceNote);
                imgBtnScanLead = view.FindViewById<ImageButton>(Resource.Id.ImgBtnScanLead);
                imgbtnQualifier = view.FindViewById<ImageButton>(Resource.Id.ImgbtnQualifier);
                imgbtnPhoto = view.FindViewById<ImageButton>(Resource.Id.ImgbtnPhoto);
                imgbtnEditLead = view.FindViewById<ImageButton>(Resource.Id.ImgbtnEditLead);
                imgViewPhoto = view.FindViewById<ImageView>(Resource.Id.ImgViewPhoto);
                layoutLeadDetails = view.FindViewById<LinearLayout>(Resource.Id.layoutLeadDetails);
                layoutBottomBar = view.FindViewById<LinearLayout>(Resource.Id.layoutBottomBar);
                // These four controls live in the host activity's layout, not in this fragment's
                // view, so they are found through context.
                txtView = context.FindViewById<TextView>(Resource.Id.txtView);
                btnDone = context.FindViewById<Button>(Resource.Id.btnDone);
                refreshButton = context.FindViewById<ImageButton>(Resource.Id.btnDataRefresh);
                imgDownArrow = context.FindViewById<ImageButton>(Resource.Id.imgDownArrow);
                // The activity's arrow is shown with the right-arrow drawable and, through
                // ImgDownArrow_Click, leads to the shows list.
                imgDownArrow.Visibility = ViewStates.Visible;
                imgDownArrow.SetBackgroundResource(Resource.Drawable.right_arrow);
                // Removing first keeps a single handler on the activity's button across repeated
                // calls.
                imgDownArrow.Click -= ImgDownArrow_Click;
                imgDownArrow.Click += ImgDownArrow_Click;

                // The activity's refresh and done buttons are hidden while this screen is shown.
                refreshButton.Visibility = ViewStates.Invisible;
                btnDone.Visibility = ViewStates.Invisible;
                // Vibrator used by RecordInsertedSuccessfully for scan feedback.
                vibrator = (Vibrator)context.GetSystemService(Context.VibratorService);
                btnLeadCount.Click += TxtViewNoOfLeads_Click;
                imgbtnAddNote.Click += ImgbtnAddNote_Click;
                imgbtnEditLead.Click += ImgbtnEditLead_Click;
                imgbtnEditPhoto.Click += ImgbtnEditPhoto_Click;
                imgbtnVoiceNote.Click += ImgbtnVoiceNote_Click;
                imgbtnQualifier.Click += ImgbtnQualifier_Click;
                imgbtnPhoto.Click += ImgbtnPhoto_Click;
                btnBadgeID.Click += TxtAccessKey_Click;

                // The disable date is stored as text and parsed in the current culture. Today's
                // date goes through a yyyy-MM-dd string, so Current_Date is midnight today and the
                // time of day plays no part in the comparison.
                var disableScanningDate = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Disable_Date", string.Empty);
                var currentDate = DateTime.Now.ToString("yyyy-MM-dd");
                DateTime? Disable_Date = (!string.IsNullOrEmpty(disableScanningDate)) ? (DateTime?)DateTime.Parse(disableScanningDate) : null;
                DateTime? Current_Date = (!string.IsNullOrEmpty(currentDate)) ? (DateTime?)DateTime.Parse(currentDate) : null;
                // Comparisons with a null nullable DateTime are false, so with no stored date the
                // first test fails and the second one catches it. A disable date of today or
                // later, or none, keeps the flag true; a date before today sets it false. For
                // example, a stored date equal to today passes the first test, while one a day
                // earlier reaches the third.
                if (Disable_Date >= Current_Date)
                {
                    disableScanning = true;
                }
                else if (Disable_Date == null)
                {
                    disableScanning = true;
                }
                else if (Disable_Date < Current_Date)
                {
                    disableScanning = false;
                }
                // Initialises the ZXing scanner with the application before any SetScanner call
                // creates a MobileBarcodeScanner.
                MobileBarcodeScanner.Initialize(context.Application);
                // The handler captures the two dates computed above. The choice between scanning
                // and the prompt therefore uses the dates from when the view was built, not the
                // day of the tap.
                imgBtnScanLead.Click += (object e, EventArgs o) =>
                {
                    if (Disable_Date >= Current_Date)
                    {
                        SetScanner();
                    }
                    else if (Disable_Date == null)
                    {
                        SetScanner();
                    }
                    else if (Disable_Date < Current_Date)
                    {
                        // Once the disable date has passed, a dialog replaces the scanner. Its
                        // positive button only closes the dialog, while its negative button opens
                        // the shows list and finishes the host activity.
                        Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(context, Resource.Style.CustomTheme_Dialog);
                        alert.SetTitle(AppResource.ClosingHeaderDisbaleScanning);
                        alert.SetMessage(AppResource.ConfirmClosingDisbaleScanning);
                        alert.SetPositiveButton(AppResource.ClosingCancelDisbaleScanning, (senderAlert, args) =>
                        { });

                        alert.SetNegativeButton(AppResource.ClosingConfirmDisableScanning, (senderAlert, args) =>
                        {
                            context.StartActivity(typeof(ShowsListActivity));
                            context.Finish();
                        });
                        // show the alert dialog
                        alert.Create().Show();
                    }
                };


                // Fonts are applied to the text views and buttons found above, including txtView
                // and btnDone from the activity.
                TextView[] lstTextViews = { txtViewExhibitorName, txtViewDeviceName, txtViewSyncingStatus, txtViewName, txtViewCorporateName, txtViewEmailId, txtViewMobNo, txtViewPhoneNo, txtView };
                Button[] btnCtrls = { btnBadgeID, btnDone, btnLeadCount };
                utility.SettingFonts(null, lstTextViews, btnCtrls);

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Badge button. With disableScanning true it opens AddBadgeActivity and finishes the host
        /// activity; otherwise it shows the same leave-for-shows-list prompt as the scan button.
        /// Unlike the scan button, it reads the disableScanning field rather than the captured
        /// dates.
        /// </summary>
        private void TxtAccessKey_Click(object sender, EventArgs e)
        {
            try
            {
                if (disableScanning)
                {
                    context.StartActivity(typeof(AddBadgeActivity));
                    context.Finish();
                }
                else
                {
                    Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(context,Resource.Style.CustomTheme_Dialog);
                    alert.SetTitle(AppResource.ClosingHeaderDisbaleScanning);
                    alert.SetMessage(AppResource.ConfirmClosingDisbaleScanning);
                    alert.SetPositiveButton(AppResource.ClosingCancelDisbaleScanning, (senderAlert, args) =>
                    { });

                    alert.SetNegativeButton(AppResource.ClosingConfirmDisableScanning, (senderAlert, args) =>
                    {
                        context.StartActivity(typeof(ShowsListActivity));
                        context.Finish();
                    });
                    // show the alert dialog
                    alert.Create().Show();
                }
                
            }
            catch (Exception ex)
            {
                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

        }

        /// <summary>
        /// Header arrow in the activity. It records the page name in Utility.pageName, then opens
        /// the shows list and finishes the host activity, but only while FragmentManager is not
        /// null.
        /// </summary>
        private void ImgDownArrow_Click(object sender, EventArgs e)
        {
            try
            {
                Utility.pageName = AppResource.PageName;
                if (FragmentManager != null)
                {
                    context.StartActivity(typeof(ShowsListActivity));
                    context.Finish();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Opens the ZXing camera with the custom overlay, in continuous or single-scan mode
        /// depending on the ContinueScan preference. Without camera permission it only requests it,
        /// with request code 2, and returns without scanning. Because it is async void, callers
        /// cannot await it, and anything thrown after the await lands in its own catch.
        /// </summary>
        public async void SetScanner()
        {
            try
            {
                //ADD PERMISSIONs 
                if (ContextCompat.CheckSelfPermission(context, Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
                {
                    //RESTART THE VARIABLES 
                    // A flash/focus thread left running, after Back closed a continuous scan, is
                    // stopped before the new scanner gets its own.
                    if (scannerThread != null)
                    {
                        scannerThread.Abort();
                    }
                    // Each call builds a new scanner and overlay, so the button handlers below
                    // attach to fresh controls and act on this instance.
                    scanner = null;
                    scanner = new MobileBarcodeScanner();
                    //SET LAYOUT :: 
                    scanner.UseCustomOverlay = true;
                    // The overlay is inflated from the host activity's context without a parent.
                    scannerLayout = LayoutInflater.FromContext(context).Inflate(Resource.Layout.CustomScannerOverlayLayout, null);
                    zxingCancelButton = scannerLayout.FindViewById<Button>(Resource.Id.zxingCancelButton);
                    zxingFlashButton = scannerLayout.FindViewById<Button>(Resource.Id.zxingFlashButton);
                    // The button offers the opposite of the current state. When the flash setting
                    // equals the first switch value it shows the flash-off label, otherwise the
                    // flash-on label.
                    if (DefaultFlash == ConfigEntity.UISwitchValues.ElementAt(0))
                    {
                        zxingFlashButton.Text = AppResource.FlashOFF;
                    }
                    else
                    {
                        zxingFlashButton.Text = AppResource.FlashOn;
                    }
                    // Toggling rewrites DefaultFlash as well as the torch, because
                    // ScannerFlashandFocus re-applies DefaultFlash to the torch every two seconds.
                    zxingFlashButton.Click += (object sender, EventArgs e) =>
                    {
                        var button = (Button)sender;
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
                    // Cancel stops the torch thread first, posts a refresh of the lead panel to
                    // the UI thread, then closes the scanner.
                    zxingCancelButton.Click += (object sender, EventArgs e) =>
                    {
                        if (scannerThread != null)
                        {
                            scannerThread.Abort();
                        }
                        context.RunOnUiThread(() => { GetLastAddedLeadDetails(); });
                        scanner.Cancel();
                    };
                    scanner.CustomOverlay = scannerLayout;
                    // Continuous mode keeps the camera open and calls InsertScannedLeadInDataBase
                    // for each code, with 3000 milliseconds between results. The torch thread
                    // starts before scanning, and this branch does not wait for the scanner,
                    // leaving it to the overlay's cancel button to close.
                    if (ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_ContinueScan", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                    {
                        var option = new MobileBarcodeScanningOptions();
                        option.DelayBetweenContinuousScans = 3000;
                        scannerThread = new Thread(ScannerFlashandFocus);
                        scannerThread.Start();
                        scanner.ScanContinuously(option, InsertScannedLeadInDataBase);
                    }
                    else
                    {
                        ZXing.Result result = null;
                        scannerThread = new Thread(ScannerFlashandFocus);
                        scannerThread.Start();
                        // Single-scan mode awaits one result. It then inserts the lead, refreshes
                        // the view and may jump to the qualifier screen, in that posted order. Only
                        // a stored lead, which gets a new leadID, goes to the qualifier screen.
                        result = await scanner.Scan();
                        if (result != null)
                        {
                            int lastLeadID = leadID;
                            context.RunOnUiThread(() => { InsertScannedLeadInDataBase(result); });
                            context.RunOnUiThread(() => { GetLastAddedLeadDetails(); });
                            context.RunOnUiThread(() => { if (leadID != lastLeadID) CheckForceQualifier(); });
                        }
                        // Whether a result came back or the scan returned null, the scanner is
                        // cancelled and the torch thread aborted once the posts are queued.
                        scanner.Cancel();
                        scannerThread.Abort();
                    }
                }
                else
                {
                    // Only camera permission is requested here; no scan starts in this call.
                    ActivityCompat.RequestPermissions(context, new string[] { Manifest.Permission.Camera }, 2);
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Runs on scannerThread with no exit of its own. Every 2000 milliseconds it sets the torch
        /// from DefaultFlash and asks the camera to refocus, until the thread is aborted. It reads
        /// the scanner field on each pass, so it acts on the latest scanner.
        /// </summary>
        public void ScannerFlashandFocus()
        {
            while (true)
            {
                if (DefaultFlash == ConfigEntity.UISwitchValues.ElementAt(0))
                {
                    scanner.Torch(true);
                }
                else
                {
                    scanner.Torch(false);
                }
                scanner.AutoFocus();
                System.Console.WriteLine(AppResource.ScannerTimeText + DateTime.Now.ToString());
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// When the QualifierState preference equals the first switch value, opens the qualifier
        /// screen for leadID and finishes the host activity; otherwise the scan screen stays.
        /// SetScanner calls it only after a single scan that changed leadID.
        /// </summary>
        public void CheckForceQualifier()
        {
            try
            {
                if (ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_QualifierState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                {
                    Intent qualifierIntent = new Intent(context, typeof(QualifierActivity));
                    qualifierIntent.PutExtra("LeadId", Convert.ToString(leadID));
                    context.StartActivity(qualifierIntent);
                    context.Finish();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Turns one decoded code into a LeadScanMaster row for the current show. It serves as the
        /// per-result callback in continuous mode and is posted to the UI thread in single-scan
        /// mode. Rejected codes stop the torch thread and show a toast; accepted ones queue the
        /// insert and the refresh on the UI thread.
        /// </summary>
        public void InsertScannedLeadInDataBase(ZXing.Result result)
        {
            try
            {
                // Read on every scan. An empty or missing value falls back to the standard QR
                // option.
                scanOptions = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Scan_Options", string.Empty);
                if (string.IsNullOrEmpty(scanOptions))
                {
                    scanOptions = ConfigEntity.scan_options_standard_qr;
                }
                if (scanOptions == ConfigEntity.scan_options_standard_qr)
                {
                    if (result != null && !string.IsNullOrEmpty(result.Text))
                    {
                        // Standard QR expects exactly eight pipe-separated fields, taken in order
                        // as first name, last name, company, job title, phone, email, mobile and
                        // key. For example, "A|B|C|D|E|F|G|H" splits into 8 and is stored, while a
                        // text with seven or nine fields gets the QR validation toast. Empty
                        // fields still count, so "|||||||K" is accepted with blank names.
                        List<string> qrCodesList = result.Text.Split('|').ToList();
                        if (qrCodesList.Count == 8)
                        {
                            LeadScanMaster leadScanMasterObj = new LeadScanMaster();
                            leadScanMasterObj.LeadGUId = Convert.ToString(Guid.NewGuid());
                            leadScanMasterObj.LeadFirstName = qrCodesList.ElementAt(0);
                            leadScanMasterObj.LeadLastName = qrCodesList.ElementAt(1);
                            leadScanMasterObj.LeadCompany = qrCodesList.ElementAt(2);
                            leadScanMasterObj.LeadJobTitle = qrCodesList.ElementAt(3);
                            leadScanMasterObj.LeadPhone = qrCodesList.ElementAt(4);
                            leadScanMasterObj.LeadEmail = qrCodesList.ElementAt(5);
                            leadScanMasterObj.LeadMobile = qrCodesList.ElementAt(6);
                            leadScanMasterObj.LeadKey = qrCodesList.ElementAt(7);
                            leadScanMasterObj.LeadPLink = string.Empty;
                            leadScanMasterObj.LeadShowName = currentShowName;
                            leadScanMasterObj.LeadActCode = ActivationActivity.sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                            // The exhibitor name is copied from the label on screen, which
                            // GetCurrentShowNameAndLastAddedLeadDetails filled from the show's
                            // LeadRetrieval row.
                            leadScanMasterObj.LeadExbhitorName = txtViewExhibitorName.Text;
                            leadScanMasterObj.LeadNotes = null;
                            leadScanMasterObj.LeadCreatedOn = DateTime.Now;
                            leadScanMasterObj.LeadVoiceMemo = string.Empty;
                            leadScanMasterObj.LeadSession = string.Empty;
                            // New rows carry the Added flag; CheckStatus looks for rows with this
                            // flag to show sync pending.
                            leadScanMasterObj.Flag = (int)FalgEnum.Added;
                            // The four posts run in order on the UI thread. The id must be read
                            // back and stored in CurrentLeadID before RecordInsertedSuccessfully
                            // runs, because GetLastAddedLeadDetails reloads the lead from that
                            // preference.
                            context.RunOnUiThread(() => { leadID = db.Insert(leadScanMasterObj); });
                            // The value Insert returned is replaced by the highest LeadId in the
                            // whole table, across all shows.
                            context.RunOnUiThread(() => { leadID = db.Table<LeadScanMaster>().Max(x => x.LeadId); });
                            context.RunOnUiThread(() => { ActivationActivity.sharedPreferences.Edit().PutString("CurrentLeadID", Convert.ToString(leadID)).Commit(); });
                            context.RunOnUiThread(() => { RecordInsertedSuccessfully(); });
                        }
                        else
                        {
                            // A wrong field count stops the torch thread and posts a long
                            // validation toast.
                            scannerThread.Abort();
                            Activity.RunOnUiThread(() =>
                            {
                                Android.Widget.Toast.MakeText(context, AppResource.QRCodeValidation, ToastLength.Long).Show();
                            });
                        }
                    }
                    else
                    {
                        scannerThread.Abort();
                        Activity.RunOnUiThread(() =>
                        {
                            Android.Widget.Toast.MakeText(context, AppResource.BarCodeErrorMessage, ToastLength.Short).Show();
                        });
                    }
                }
                else
                {

                    // Any other scan option keeps the whole decoded text as LeadKey and leaves the
                    // contact fields empty, so GetLastAddedLeadDetails shows the key in place of a
                    // name.
                    if (result != null && !string.IsNullOrEmpty(result.Text))
                    {
                        LeadScanMaster leadScanMasterObj = new LeadScanMaster();
                        leadScanMasterObj.LeadGUId = Convert.ToString(Guid.NewGuid());
                        leadScanMasterObj.LeadFirstName = string.Empty;
                        leadScanMasterObj.LeadLastName = string.Empty;
                        leadScanMasterObj.LeadCompany = string.Empty;
                        leadScanMasterObj.LeadJobTitle = string.Empty;
                        leadScanMasterObj.LeadPhone = string.Empty;
                        leadScanMasterObj.LeadEmail = string.Empty;
                        leadScanMasterObj.LeadMobile = string.Empty;
                        leadScanMasterObj.LeadKey = result.Text;
                        leadScanMasterObj.LeadPLink = string.Empty;
                        leadScanMasterObj.LeadShowName = currentShowName;
                        leadScanMasterObj.LeadActCode = ActivationActivity.sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                        leadScanMasterObj.LeadExbhitorName = txtViewExhibitorName.Text;
                        leadScanMasterObj.LeadNotes = null;
                        leadScanMasterObj.LeadCreatedOn = DateTime.Now;
                        leadScanMasterObj.LeadVoiceMemo = string.Empty;
                        leadScanMasterObj.LeadSession = string.Empty;
                        leadScanMasterObj.Flag = (int)FalgEnum.Added;
                        // Same four ordered posts as the standard QR branch: insert, read back the
                        // highest LeadId, store it as CurrentLeadID, then confirm.
                        context.RunOnUiThread(() => { leadID = db.Insert(leadScanMasterObj); });
                        context.RunOnUiThread(() => { leadID = db.Table<LeadScanMaster>().Max(x => x.LeadId); });
                        context.RunOnUiThread(() => { ActivationActivity.sharedPreferences.Edit().PutString("CurrentLeadID", Convert.ToString(leadID)).Commit(); });
                        context.RunOnUiThread(() => { RecordInsertedSuccessfully(); });
                    }
                    else
                    {
                        // A null or empty result stops the torch thread and shows the barcode
                        // error toast.
                        scannerThread.Abort();
                        Activity.RunOnUiThread(() =>
                        {
                            Android.Widget.Toast.MakeText(context, AppResource.BarCodeErrorMessage, ToastLength.Short).Show();
                        });
                    }

                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Confirms a stored scan. Only when leadID is at least 1 does it vibrate for 1000
        /// milliseconds, also play the scan sound when SoundState equals the first switch value,
        /// and then refresh the lead panel. A leadID of 0 gives no feedback and no refresh.
        /// </summary>
        private void RecordInsertedSuccessfully()
        {
            try
            {
                if (leadID >= 1)
                {
                    if (ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                    {
                        utility.PlayScannedSound(context);
                        vibrator.Vibrate(1000);
                    }
                    else
                    {
                        vibrator.Vibrate(1000);
                    }
                    context.RunOnUiThread(() => { GetLastAddedLeadDetails(); });
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        public void OnDismiss(IDialogInterface dialog)
        {
        }

        /// <summary>
        /// Fills the header only when the EPMode preference equals the first entry of LstEvMode and
        /// a LeadRetrieval row exists for the current show. In any other case the labels and lead
        /// panel stay as inflated, and no refresh runs here.
        /// </summary>
        private void GetCurrentShowNameAndLastAddedLeadDetails()
        {
            try
            {
                if (ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null) == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    LeadRetrieval objLR = db.Table<LeadRetrieval>().Where(x => x.ShowName == currentShowName).FirstOrDefault();
                    // txtView is enabled whenever the mode matches, even if no row is found.
                    txtView.Enabled = true;
                    if (objLR != null)
                    {
                        txtViewExhibitorName.Text = objLR.ExhibitorName;
                        txtViewDeviceName.Text = objLR.DeviceName;
                        txtView.Text = currentShowName;
                        GetLastAddedLeadDetails();
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Runs the three sync calls in order behind a spinner: lead retrieval, device profile
        /// upload, then the scanned-lead post. The last-sync text is stored and the status label
        /// rechecked only after all three succeed; a throw in any step skips the remaining steps.
        /// </summary>
        public async Task SyncDataNow()
        {
            try
            {
                pd = new ProgressDialog(context);
                pd.SetMessage(AppResource.SyncDataManuallyMessage);
                pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                pd.Indeterminate = true;
                pd.Progress = 0;
                pd.SetCanceledOnTouchOutside(false);
                // The dialog cannot be dismissed by the user. If a sync step throws, the catch
                // logs the error and dismisses the spinner.
                pd.SetCancelable(false);
                pd.Show();
                await lp.LeadRetrievalTask();
                await lp.UploadDeviceProfileDataAPI();
                await lp.PostLeadScannedJson();
                // Built as month name, day, comma, year, the TimeFormatAt text, a 12-hour hour
                // without a leading zero, the minutes and the AM/PM designator. For 15:07, "hh"
                // gives "03", int.Parse turns it into 3, and the text ends in "3:07PM" in a
                // culture whose designator is PM.
                var lastSyncDateAndTime = ToMonthName() + " " + DateTime.Now.Day + ", " + DateTime.Now.Year + AppResource.TimeFormatAt + int.Parse(DateTime.Now.ToString("hh")) + ":" + DateTime.Now.ToString("mm") + DateTime.Now.ToString("tt");
                ActivationActivity.sharedPreferences.Edit().PutString("EP_LastSyncDateTime", lastSyncDateAndTime).Commit();
                CheckStatus();
                pd.Dismiss();
            }

            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                pd.Dismiss();
            }
        }

        /// <summary>
        /// Month name of the current month in the current culture.
        /// </summary>
        public string ToMonthName()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month);
        }

        /// <summary>
        /// Refreshes the sync label, the lead count and the panel for the lead stored in
        /// CurrentLeadID. With disableScanning true it enables the lead actions; with it false it
        /// shows the same details read-only, greys the scan and badge buttons and hides the badges.
        /// A count of zero hides the panel in both cases.
        /// </summary>
        public void GetLastAddedLeadDetails()
        {
            try
            {
                CheckStatus();
                // Counts leads of the current show only.
                totalLeadCount = db.Table<LeadScanMaster>().Where(z => z.LeadShowName == currentShowName).Count();
                if (disableScanning)
                {
                    if (totalLeadCount == 0)
                    {
                        btnLeadCount.Text = AppResource.NoLead;
                        btnLeadCount.Enabled = false;
                        layoutLeadDetails.Visibility = ViewStates.Invisible;
                        layoutBottomBar.SetBackgroundResource(Resource.Color.uncheckedButtonColor);
                        imgbtnAddNote.Enabled = false;
                        imgbtnEditLead.Enabled = false;
                        imgbtnVoiceNote.Enabled = false;
                        imgbtnQualifier.Enabled = false;
                        imgbtnPhoto.Enabled = false;
                        txtNoteNotification.Visibility = ViewStates.Gone;
                        txtVoiceNoteNotification.Visibility = ViewStates.Gone;
                        txtQualifierNotification.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        layoutBottomBar.SetBackgroundResource(Resource.Color.bottomBarColor);
                        layoutBottomBar.Enabled = true;
                        imgbtnAddNote.Enabled = true;
                        imgbtnEditLead.Enabled = true;
                        imgbtnEditPhoto.Enabled = true;
                        imgbtnPhoto.Enabled = true;
                        imgbtnVoiceNote.Enabled = true;
                        imgbtnQualifier.Enabled = true;
                        // One lead reads "1 " plus the singular text; any other count uses the
                        // plural, so 5 gives "5 " plus the plural text.
                        btnLeadCount.Text = totalLeadCount.ToString() + " " + (totalLeadCount == 1 ? AppResource.TotalLeadScannedSingular : AppResource.TotalLeadScannedPlural);
                        btnLeadCount.Enabled = true;
                        layoutLeadDetails.Visibility = ViewStates.Visible;
                        layoutBottomBar.Visibility = ViewStates.Visible;
                        // leadID is re-read from the preference rather than kept in memory, so
                        // whatever CurrentLeadID holds becomes the current lead. A missing
                        // preference converts to 0.
                        leadID = Convert.ToInt32(ActivationActivity.sharedPreferences.GetString("CurrentLeadID", null));
                        // First throws when no lead of the current show has that id. The catch
                        // then logs it, and the labels keep their previous text.
                        LeadScanMaster objLeadScanMaster = db.Table<LeadScanMaster>().Where(z => z.LeadShowName == currentShowName && z.LeadId == leadID).First();
                        leadName = string.Format("{0} {1}", objLeadScanMaster.LeadFirstName, objLeadScanMaster.LeadLastName);
                        // A lead with neither first nor last name, such as one from a non-QR scan,
                        // shows its LeadKey instead of the blank name " ".
                        if (string.IsNullOrEmpty(objLeadScanMaster.LeadFirstName) && string.IsNullOrEmpty(objLeadScanMaster.LeadLastName))
                        {
                            txtViewName.Text = objLeadScanMaster.LeadKey;
                        }
                        else
                        {
                            txtViewName.Text = leadName;
                        }
                        txtViewCorporateName.Text = objLeadScanMaster.LeadCompany;
                        txtViewEmailId.Text = objLeadScanMaster.LeadEmail;
                        txtViewMobNo.Text = objLeadScanMaster.LeadMobile;
                        txtViewPhoneNo.Text = objLeadScanMaster.LeadPhone;
                        SetNotificationBadges();
                        CheckLeadPhotoAndDisplay(leadID);
                    }
                }
                else
                {
                    if (totalLeadCount == 0)
                    {
                        btnLeadCount.Text = AppResource.NoLead;
                        btnLeadCount.Enabled = false;
                        layoutLeadDetails.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        // In this branch the photo edit button is disabled. After the details are
                        // shown, the other actions are disabled and the badges hidden, overriding
                        // what SetNotificationBadges just set.
                        imgbtnEditPhoto.Enabled = false;
                        btnLeadCount.Enabled = true;
                        layoutLeadDetails.Visibility = ViewStates.Visible;
                        btnLeadCount.Text = totalLeadCount.ToString() + " " + (totalLeadCount == 1 ? AppResource.TotalLeadScannedSingular : AppResource.TotalLeadScannedPlural);
                        leadID = Convert.ToInt32(ActivationActivity.sharedPreferences.GetString("CurrentLeadID", null));
                        LeadScanMaster objLeadScanMaster = db.Table<LeadScanMaster>().Where(z => z.LeadShowName == currentShowName && z.LeadId == leadID).First();
                        leadName = string.Format("{0} {1}", objLeadScanMaster.LeadFirstName, objLeadScanMaster.LeadLastName);
                        if (string.IsNullOrEmpty(objLeadScanMaster.LeadFirstName) && string.IsNullOrEmpty(objLeadScanMaster.LeadLastName))
                        {
                            txtViewName.Text = objLeadScanMaster.LeadKey;
                        }
                        else
                        {
                            txtViewName.Text = leadName;
                        }
                        txtViewCorporateName.Text = objLeadScanMaster.LeadCompany;
                        txtViewEmailId.Text = objLeadScanMaster.LeadEmail;
                        txtViewMobNo.Text = objLeadScanMaster.LeadMobile;
                        txtViewPhoneNo.Text = objLeadScanMaster.LeadPhone;
                        SetNotificationBadges();
                        CheckLeadPhotoAndDisplay(leadID);
                    }
                    imgBtnScanLead.SetBackgroundColor(Android.Graphics.Color.LightGray);
                    layoutBottomBar.SetBackgroundResource(Resource.Color.uncheckedButtonColor);
                    imgbtnAddNote.Enabled = false;
                    imgbtnEditLead.Enabled = false;
                    imgbtnVoiceNote.Enabled = false;
                    imgbtnQualifier.Enabled = false;
                    imgbtnPhoto.Enabled = false;
                    btnBadgeID.SetBackgroundColor(Android.Graphics.Color.LightGray);
                    txtNoteNotification.Visibility = ViewStates.Gone;
                    txtVoiceNoteNotification.Visibility = ViewStates.Gone;
                    txtQualifierNotification.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Sets the three badges for leadID from a file and two tables: a voice memo file shows
        /// "1", answered qualifier rows show their count, and stored notes show "1".
        /// </summary>
        private void SetNotificationBadges()
        {
            try
            {
                // The voice note folder under the app's external files directory is created if
                // missing. The memo is looked up in it under the lead id plus the voice memo
                // extension.
                var path = context.GetExternalFilesDir("LeadVoiceNote").ToString();
                mainDir = new File(path + "/");
                //IF DIRECTORY DOESNT EXSIT CREATE NEW ONE
                if (!mainDir.Exists())
                {
                    mainDir.Mkdirs(); //CREATE FOLDER
                }

                string vmName = string.Format("{0}" + AppResource.VoiceMemoExtension, leadID);
                File vmFile = new File(string.Format("{0}/{1}", mainDir, vmName));

                if (vmFile.Exists())
                {
                    txtVoiceNoteNotification.Visibility = ViewStates.Visible;
                    txtVoiceNoteNotification.Text = "1";
                }
                else
                {
                    txtVoiceNoteNotification.Visibility = ViewStates.Gone;
                }

                // Only answers that are not null count, so three answered questions for the lead
                // show "3".
                List<QualifierResponseEntity> qualifierResponseList = db.Table<QualifierResponseEntity>().Where(x => x.LeadId == leadID && x.Answer != null).ToList();

                if (qualifierResponseList.Count > 0)
                {
                    txtQualifierNotification.Text = qualifierResponseList.Count.ToString();
                    txtQualifierNotification.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtQualifierNotification.Visibility = ViewStates.Gone;
                }

                // Checks whether this lead's LeadNotes is set; any non-null value, empty text
                // included, shows the badge.
                var lstLeadNotesResponse = db.Table<LeadScanMaster>().Where(x => x.LeadNotes != null && x.LeadId == leadID).ToList();

                if (lstLeadNotesResponse.Count > 0)
                {
                    txtNoteNotification.Text = "1";
                    txtNoteNotification.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtNoteNotification.Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Shows the photo stored for the given lead as a 200 by 200 bitmap, turned 90 degrees when
        /// its EXIF orientation asks for any turn. Without the folder, the file or a decoded
        /// bitmap, it clears the image, sets the users placeholder background and applies the
        /// placeholder layout.
        /// </summary>
        public void CheckLeadPhotoAndDisplay(int leadId)
        {
            try
            {
                // Placeholder layout: the image fills the frame inside 65 pixel margins, and the
                // edit button sits at the bottom right, 65 pixels from the edges.
                FrameLayout.LayoutParams layoutParamsImageView = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent, GravityFlags.NoGravity);
                layoutParamsImageView.SetMargins(65, 65, 65, 65);

                FrameLayout.LayoutParams layoutParamsImageButton = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.WrapContent, FrameLayout.LayoutParams.WrapContent);
                layoutParamsImageButton.SetMargins(0, 0, 65, 65);
                layoutParamsImageButton.Gravity = GravityFlags.Right | GravityFlags.Bottom;

                var path = context.GetExternalFilesDir("LeadPhoto").ToString();
                mainDir = new File(path + "/");

                //IF LEADPHOTO DIRECTORY EXSIT
                if (mainDir.Exists())
                {
                    // The file name is the lead id followed by the png extension text; Format only
                    // changes it if that text holds a format item.
                    mainFile = new File(mainDir, string.Format(leadId + AppResource.pngExtension, 0));
                    //IF LEADPHOTO EXSIT THEN SHOW BITMAP
                    if (mainFile.Exists())
                    {
                        // The EXIF orientation is read straight from the file path, while the
                        // bitmap is decoded through the content resolver from a file URI.
                        Android.Net.Uri mPhotoUri = Android.Net.Uri.FromFile(mainFile);
                        ExifInterface exif = new ExifInterface(mainFile.AbsolutePath);
                        String orientString = exif.GetAttribute(ExifInterface.TagOrientation);

                        // A missing tag (null), an undefined "0" or the normal "1" keeps the image
                        // upright; any other EXIF orientation turns it 90 degrees.
                        if (orientString == null || orientString == "0" || orientString == "1")
                        {
                            // Height and width are both 200, so the order of those parameters
                            // makes no difference here.
                            bitmap = GetResizedBitmap(MediaStore.Images.Media.GetBitmap(context.ContentResolver, mPhotoUri), 200, 200, false);
                        }
                        else
                        {
                            bitmap = GetResizedBitmap(MediaStore.Images.Media.GetBitmap(context.ContentResolver, mPhotoUri), 200, 200, true);
                        }
                        if (bitmap != null)
                        {
                            imgViewPhoto.SetImageBitmap(bitmap);
                            bitmap.Dispose();
                        }
                        else
                        {
                            imgViewPhoto.SetImageBitmap(null);
                            context.RunOnUiThread(() => { imgViewPhoto.SetBackgroundResource(Resource.Drawable.userslines); });
                            imgViewPhoto.LayoutParameters = layoutParamsImageView;
                            imgbtnEditPhoto.LayoutParameters = layoutParamsImageButton;
                        }
                        System.GC.Collect();
                    }
                    else
                    {
                        imgViewPhoto.SetImageBitmap(null);
                        context.RunOnUiThread(() => { imgViewPhoto.SetBackgroundResource(Resource.Drawable.userslines); });
                        imgViewPhoto.LayoutParameters = layoutParamsImageView;
                        imgbtnEditPhoto.LayoutParameters = layoutParamsImageButton;
                    }
                }
                else
                {
                    imgViewPhoto.SetImageBitmap(null);
                    context.RunOnUiThread(() => { imgViewPhoto.SetBackgroundResource(Resource.Drawable.userslines); });
                    imgViewPhoto.LayoutParameters = layoutParamsImageView;
                    imgbtnEditPhoto.LayoutParameters = layoutParamsImageButton;
                }
            }
            catch (System.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Note that the height comes before the width in the parameters. The scale is applied in
        /// the bitmap's original axes, before the rotation. A 4000x3000 photo scaled to 200x200
        /// uses factors of 0.05 and 0.0667, and a rotated result comes out 200x200 either way.
        /// </summary>
        public Bitmap GetResizedBitmap(Bitmap image, int newHeight, int newWidth, bool IsRotated)
        {
            int width = image.Width;
            int height = image.Height;
            float scaleWidth = ((float)newWidth) / width;//provides you the rate of resize-e.g.=> you need to decrease image from 120x90 to 30x30 then scaleWidth=0.25
            float scaleHeight = ((float)newHeight) / height;
            Matrix matrix = new Matrix();
            if (IsRotated)
            {
                matrix.PostRotate(90);
            }
            matrix.PreScale(scaleWidth, scaleHeight);//it specifies that how should the image be reshaped equivalently how much do you need to reshape i.e.=>0.25 etc.
            // CreateBitmap maps the whole source through the matrix without filtering, and the
            // output size is the transformed source size.
            return Bitmap.CreateBitmap(image, 0, 0, width, height, matrix, false);
        }

        /// <summary>
        /// Overload that gives the month name of the given timestamp in the current culture.
        /// </summary>
        public string ToMonthName(DateTime scantime)
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(scantime.Month);
        }


        /// <summary>
        /// Counts sqlite_master rows of type table with the given name. A count of 0 gives false
        /// and 1 gives true; any other count, or a failure, leaves false. Only the row count of the
        /// query is used, so the mapped type does not affect the answer.
        /// </summary>
        public bool CheckTableExistsOrNot(string tableName)
        {
            bool tableExistsOrNot = false;
            try
            {
                TableMapping tm = new TableMapping(typeof(System.Data.SqlDbType)); // random Class                   
                int count = 0;
                count = db.Query(tm, "SELECT * FROM sqlite_master WHERE type = 'table' AND name = ?", tableName).Count;
                if (count == 0)
                    tableExistsOrNot = false;
                else if (count == 1)
                    tableExistsOrNot = true;
            }
            catch (Exception ex)
            {
                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            return tableExistsOrNot;
        }

        /// <summary>
        /// Sets the sync label: synced when no show in LeadRetrieval has a lead still flagged
        /// Added, pending otherwise. The pending label is clickable and starts SyncDataNow. The
        /// handler is removed before it is added, so each call leaves at most one attached.
        /// </summary>
        public void CheckStatus()
        {
            try
            {
                List<LeadRetrieval> showList = new List<LeadRetrieval>();
                bool isSynced = true;
                if (CheckTableExistsOrNot("LeadRetrieval"))
                {
                    // Keeps one LeadRetrieval row per show name. With no LeadRetrieval table the
                    // list stays empty, and the label shows synced.
                    showList = db.Table<LeadRetrieval>().GroupBy(lr => lr.ShowName).Select(x => x.OrderBy(y => y.ShowName).First()).ToList();
                }

                foreach (LeadRetrieval showdata in showList)
                {
                    // Leads of shows that have no LeadRetrieval row are never checked.
                    List<LeadScanMaster> lsm = db.Table<LeadScanMaster>().Where(x => x.LeadShowName == showdata.ShowName && x.Flag == (int)FalgEnum.Added).ToList();
                    if (lsm.Count != 0)
                    {
                        isSynced = false;
                    }
                }
                if (isSynced)
                {
                    txtViewSyncingStatus.Text = AppResource.Synced;
                    txtViewSyncingStatus.SetBackgroundResource(0);
                    txtViewSyncingStatus.Enabled = false;
                    txtViewSyncingStatus.Click -= TxtViewSyncingStatus_Click;
                }
                else
                {
                    txtViewSyncingStatus.Click -= TxtViewSyncingStatus_Click;
                    txtViewSyncingStatus.Text = AppResource.LabelSyncPending;
                    txtViewSyncingStatus.SetBackgroundResource(Resource.Drawable.rightarrow);
                    txtViewSyncingStatus.Enabled = true;
                    txtViewSyncingStatus.Click += TxtViewSyncingStatus_Click;
                }
            }
            catch (Exception ex)
            {
                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// SyncDataNow is not awaited, so the click returns while the sync runs. Errors after its
        /// first await are logged by SyncDataNow's own catch.
        /// </summary>
        private void TxtViewSyncingStatus_Click(object sender, EventArgs e)
        {
            try
            {
                SyncDataNow();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Opens the note screen for leadID, passed as a string extra named LeadId, and finishes
        /// the host activity. The voice note, qualifier, photo and edit-lead handlers below follow
        /// the same pattern.
        /// </summary>
        private void ImgbtnAddNote_Click(object sender, EventArgs e)
        {
            try
            {
                Intent addNoteIntent = new Intent(context, typeof(AddNoteActivity));
                addNoteIntent.PutExtra("LeadId", Convert.ToString(leadID));
                context.StartActivity(addNoteIntent);
                context.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }


        /// <summary>
        /// On API 23 and later, the photo screen opens only when camera permission is granted;
        /// otherwise the handler requests camera and audio permission and stays on this screen.
        /// </summary>
        private void ImgbtnPhoto_Click(object sender, EventArgs e)
        {
            try
            {
                if ((int)Build.VERSION.SdkInt >= 23)
                {
                    if (context.CheckSelfPermission(Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                    {
                        GetAccessCameraPermission();
                    }
                    else
                    {
                        Intent addPhotoIntent = new Intent(context, typeof(AddPhotoActivity));
                        addPhotoIntent.PutExtra("LeadId", Convert.ToString(leadID));
                        context.StartActivity(addPhotoIntent);
                        context.Finish();
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgbtnQualifier_Click(object sender, EventArgs e)
        {
            try
            {
                Intent qualifierIntent = new Intent(context, typeof(QualifierActivity));
                qualifierIntent.PutExtra("LeadId", Convert.ToString(leadID));
                context.StartActivity(qualifierIntent);
                context.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgbtnVoiceNote_Click(object sender, EventArgs e)
        {
            try
            {
                Intent voiceMemoIntent = new Intent(context, typeof(VoiceMemoActivity));
                voiceMemoIntent.PutExtra("LeadId", Convert.ToString(leadID));
                context.StartActivity(voiceMemoIntent);
                context.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Same flow as ImgbtnPhoto_Click, reached from the edit button on the photo.
        /// </summary>
        private void ImgbtnEditPhoto_Click(object sender, EventArgs e)
        {
            try
            {
                if ((int)Build.VERSION.SdkInt >= 23)
                {
                    if (context.CheckSelfPermission(Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                    {
                        GetAccessCameraPermission();
                    }
                    else
                    {
                        Intent addPhotoIntent = new Intent(context, typeof(AddPhotoActivity));
                        addPhotoIntent.PutExtra("LeadId", Convert.ToString(leadID));
                        context.StartActivity(addPhotoIntent);
                        context.Finish();
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// The lead count button opens the full lead list and finishes the host activity.
        /// </summary>
        private void TxtViewNoOfLeads_Click(object sender, EventArgs e)
        {
            try
            {
                context.StartActivity(typeof(LeadsListActivity));
                context.Finish();
               
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgbtnEditLead_Click(object sender, EventArgs e)
        {
            try
            {
                Intent EditLeadIntent = new Intent(context, typeof(EditLeadActivity));
                EditLeadIntent.PutExtra("LeadId", Convert.ToString(leadID));
                context.StartActivity(EditLeadIntent);
                context.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Requests audio recording and camera together, under the same request code 2 that the
        /// scanner uses for its camera request.
        /// </summary>
        private void GetAccessCameraPermission()
        {
            try
            {
                ActivityCompat.RequestPermissions(context, new string[] { Manifest.Permission.RecordAudio, Manifest.Permission.Camera }, 2);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
    }
}
