/*
 * Lets the user view and edit a device-owner profile kept per show in a local SQLite database,
 * fill it from a scanned badge lookup, and push it to a web service. OnCreate reads the current
 * show name and app type from ActivationActivity's shared preferences. It loads any stored profile
 * for that show, which switches saving from insert to update, and fills an empty device name and
 * the device key from the show's LeadRetrieval row. Done validates the fields, writes the row with
 * Flag Added and syncs the LeadRetrieval device name. When online, it then posts the newest Added
 * profile and marks it NoAction before returning to HomeActivity. State shared between these steps
 * lives in fields: insertFlag, profileID, currentShowName and deviceKey.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Helper;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace SydeNex.Droid.Activities
{
    /// <summary>
    /// Profile screen for the current show; every field below is set up in OnCreate or by the click
    /// handlers and shared by the methods that follow.
    /// </summary>
    [Activity(Label = "ProfileActivity")]
    public class ProfileActivity : Activity
    {
        //#region CONTROLES
        string databaseName = AppResource.GaltaVelDatabaseName;
        /// <summary>
        /// Label views; they are only looked up and passed to SettingFonts, while the values live
        /// in the EditText fields.
        /// </summary>
        TextView txtViewShowCompany, txtViewShowEmail, txtViewShowCellPhone, txtViewShowDeviceName, txtPageHeading, txtViewShowFirstName, txtViewShowLastName, txtViewShowDeviceNumber;
        /// <summary>
        /// These edit fields are both the source of every saved value and the target of the
        /// database load and the badge lookup.
        /// </summary>
        EditText txtEditCompany, txtEditEmail, txtEditCellPhone, txtEditDeviceName, txtEditFirstName, txtEditLastName, txtEditDeviceNumber;
        ImageButton imgbtnHome, imgScanButton;
        Button btnDone, btnNotMe;
        SQLiteConnection db;
        Android.App.ProgressDialog pd;
        Utility utility;
        ProfileMaster profileMaster;
        /// <summary>
        /// Stays true until GetProfileDetails finds a row for the current show;
        /// InsertRecordInDatabase reads it to choose between an INSERT and an UPDATE.
        /// </summary>
        bool insertFlag = true;
        /// <summary>
        /// ProfileId of the loaded row and the WHERE key of the update path, so it only has meaning
        /// once insertFlag is false.
        /// </summary>
        int profileID;
        /// <summary>
        /// Row count returned by db.Insert; 1 means the new profile was stored.
        /// </summary>
        int insertResult;
        TableRow tblRowDeviceNumber;
        /// <summary>
        /// Rebuilt on every SetScanner call and read at the same time by the background loop in
        /// ScannerFlashandFocus.
        /// </summary>
        private ZXing.Mobile.MobileBarcodeScanner scanner;
        private View scannerLayout;
        /// <summary>
        /// Runs the torch and autofocus loop while a scan is open; SetScanner aborts it once Scan
        /// returns.
        /// </summary>
        Thread scannerThread;
        /// <summary>
        /// CreatedOn of the loaded row; the update path never writes it back, so the stored value
        /// is kept.
        /// </summary>
        string profileCreatedon = string.Empty;
        /// <summary>
        /// Key for every ProfileMaster and LeadRetrieval lookup in this screen, read from
        /// preferences in OnCreate.
        /// </summary>
        string currentShowName = string.Empty;
        string currentAppType = string.Empty;
        /// <summary>
        /// Compared with the first UISwitchValues entry to decide whether the scanner torch is on.
        /// </summary>
        private string DefaultFlash;
        /// <summary>
        /// Device key of the show's LeadRetrieval row, sent with the badge lookup; it stays null
        /// when no such row exists.
        /// </summary>
        string deviceKey;
        ServiceHelper objServicehelper;
        //#endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The no-title feature must be requested before SetContentView, because Android
            // rejects feature requests once content has been added.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Profile);
            RequestedOrientation = ScreenOrientation.Portrait;
            // utility must exist before FindControlsById, which uses it to set fonts and to log
            // errors.
            utility = new Utility();
            // Controls are resolved before GetProfileDetails and GetValueOfLead, which write into
            // them.
            FindControlsById();
            // The connection is opened before any load below, and every later query in this
            // activity goes through it.
            db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
            currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
            currentAppType = ActivationActivity.sharedPreferences.GetString("apptype", null);
            // The Android app type hides the device number row; Invisible still keeps the row's
            // space in the layout.
            if (currentAppType == AppResource.Android)
            {
                tblRowDeviceNumber.Visibility = ViewStates.Invisible;
            }
            else
            {
                tblRowDeviceNumber.Visibility = ViewStates.Visible;
            }
            // The profile is loaded first so that GetValueOfLead only fills the device name when
            // the stored profile has none.
            GetProfileDetails();
            GetValueOfLead();
            // Colouring the status bar needs API 21 or later, so older devices keep the default
            // colour.
            if ((int)Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(base.Resources.GetColor(Resource.Color.submit));
            }
            // For Flash on/off for barcode scanner
            DefaultFlash = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_default_flash", null);
            // Read last; only the badge lookup in DisplayResult uses the key.
            GetDeviceKey();
        }

        #region METHODS

        /// <summary>
        /// Resolves the views, adds auto-capitalising watchers to the name and company fields,
        /// attaches the click handlers and styles each control group. Only Java.Lang.Exception is
        /// caught here, so a managed exception such as a null view reference is not logged here and
        /// reaches OnCreate.
        /// </summary>
        private void FindControlsById()
        {
            try
            {
                tblRowDeviceNumber = FindViewById<TableRow>(Resource.Id.profile_tblRowDeviceNumber);
                txtEditFirstName = FindViewById<EditText>(Resource.Id.profile_txtEditFirstName);
                txtEditLastName = FindViewById<EditText>(Resource.Id.profile_txtEditLastName);
                txtEditCompany = FindViewById<EditText>(Resource.Id.profile_txtEditCompany);
                txtEditEmail = FindViewById<EditText>(Resource.Id.profile_txtEditEmail);
                txtEditCellPhone = FindViewById<EditText>(Resource.Id.profile_txtEditCellPhone);
                txtEditDeviceName = FindViewById<EditText>(Resource.Id.profile_txtEditDeviceName);
                txtEditDeviceNumber = FindViewById<EditText>(Resource.Id.profile_txtEditDeviceNumber);
                // Only first name, last name and company get the capitalising watcher; email and
                // phone are left as typed.
                txtEditFirstName.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditFirstName));
                txtEditLastName.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditLastName));
                txtEditCompany.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditCompany));
                txtViewShowFirstName = FindViewById<TextView>(Resource.Id.profile_txtViewShowFirstName);
                txtViewShowLastName = FindViewById<TextView>(Resource.Id.profile_txtViewShowLastName);
                txtViewShowCompany = FindViewById<TextView>(Resource.Id.profile_txtViewShowCompany);
                txtViewShowEmail = FindViewById<TextView>(Resource.Id.profile_txtViewShowEmail);
                txtViewShowCellPhone = FindViewById<TextView>(Resource.Id.profile_txtViewShowCellPhone);
                txtViewShowDeviceName = FindViewById<TextView>(Resource.Id.profile_txtViewShowDeviceName);
                txtViewShowDeviceNumber = FindViewById<TextView>(Resource.Id.profile_txtViewShowDeviceNumber);
                txtPageHeading = FindViewById<TextView>(Resource.Id.profile_txtViewPageHeading);
                btnDone = FindViewById<Button>(Resource.Id.profile_btnDone);
                btnNotMe = FindViewById<Button>(Resource.Id.profile_btnNotMe);
                txtEditFirstName.RequestFocus(FocusSearchDirection.Right);
                imgbtnHome = FindViewById<ImageButton>(Resource.Id.profile_imgButtonHome);
                imgScanButton = FindViewById<ImageButton>(Resource.Id.profile_imgScan);

                // Handlers are attached once per activity instance, so each click runs its handler
                // a single time.
                btnNotMe.Click += BtnNotMe_Click;
                btnDone.Click += BtnDone_Click;
                imgbtnHome.Click += ImgbtnHome_Click;
                imgScanButton.Click += ImgScanButton_Click;

                var txtControls = new EditText[] { txtEditCompany, txtEditEmail, txtEditCellPhone, txtEditDeviceName, txtEditLastName, txtEditFirstName, txtEditDeviceNumber };
                var lblControls = new TextView[] { txtViewShowCompany, txtViewShowEmail, txtViewShowCellPhone, txtViewShowDeviceName, txtViewShowFirstName, txtViewShowLastName, txtViewShowDeviceNumber };
                var btnControls = new Button[] { btnDone, btnNotMe };

                utility.SettingFonts(txtControls, lblControls, btnControls);
            }
            catch (Java.Lang.Exception ex)
            {
                // Every catch in this activity logs the same way: a timestamp, the message, the
                // activity name with the failing method, and the exception.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// The count check guards the lookup; deviceKey only changes when a LeadRetrieval row
        /// matches the current show.
        /// </summary>
        private void GetDeviceKey()
        {
            try
            {
                if (db.Table<LeadRetrieval>().Count() > 0)
                {
                    var leadRetrieval = db.Table<LeadRetrieval>().Where(z => z.ShowName == currentShowName).FirstOrDefault();
                    if (leadRetrieval != null)
                    {
                        deviceKey = leadRetrieval.DeviceKey;
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        
        /// <summary>
        /// Runs as async void from the scan button. The torch and focus thread is started before
        /// awaiting Scan so that it works while the camera view is open. After Scan returns, a null
        /// result skips the lookup, and DisplayResult is not awaited, so the thread is aborted and
        /// the scanner cancelled as soon as the lookup reaches its first await.
        /// </summary>
        public async void SetScanner()
        {
            try
            {
                scanner = null;
                scanner = new ZXing.Mobile.MobileBarcodeScanner();
                ZXing.Result result = null;
                scannerThread = new Thread(new ThreadStart(ScannerFlashandFocus));
                scannerThread.Start();
                result = await scanner.Scan();
                if (result != null) DisplayResult(result);
                // Abort is the only way the endless loop in ScannerFlashandFocus ends; without it
                // the thread would keep driving the torch and focus every 2 seconds.
                scannerThread.Abort();
                scanner.Cancel();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        
        /// <summary>
        /// Looks up the attendee whose id follows the last '|' in the scanned text and copies name,
        /// company, email and phone into the form. Nothing is saved until Done is pressed.
        /// </summary>
        public async void DisplayResult(ZXing.Result result)
        {
            try
            {
                string number = string.Empty;
                JObject jsonResult = null;
                if (result != null)
                {
                    number = result.Text;
                    // For "ABC|123|4567" LastIndexOf gives 7 and index becomes 8, so Substring(8,
                    // 12 - 8) yields "4567". With no '|', -1 + 1 = 0 and the whole text is used as
                    // the id.
                    int index = number.LastIndexOf("|");
                    index = index + 1;
                    string leadDetailId = number.Substring(index, number.Length - index);
                    objServicehelper = new ServiceHelper();
                    // Values are appended as they are; a null deviceKey concatenates as empty
                    // text.
                    string apiUrl = "?device_key=" + deviceKey + "&id=" + leadDetailId;
                    string response = await objServicehelper.GetRequest(apiUrl, "attendee_profile_lookup", true);
                    if (response != null && response != string.Empty)
                    {
                        jsonResult = JObject.Parse(response);
                        // The (bool) cast throws on a value that is not a boolean, which ends up
                        // in the catch and leaves the form unchanged.
                        if (jsonResult["success"] != null && (bool)jsonResult["success"] == true)
                        {
                            if (jsonResult["json"] != null)
                            {
                                // Converting "json" to a string and parsing it works whether the
                                // service sends an object or a string holding JSON text.
                                JObject profile_info = JObject.Parse(Convert.ToString(jsonResult["json"]));
                                // Device name and device number are never touched by the lookup.
                                txtEditFirstName.Text = (string)profile_info["fname"];
                                txtEditLastName.Text = (string)profile_info["lname"];
                                txtEditCompany.Text = (string)profile_info["company"];
                                txtEditEmail.Text = (string)profile_info["email"];
                                txtEditCellPhone.Text = (string)profile_info["phone"];
                            }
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
        /// Body of scannerThread: it loops until aborted, and every 2 seconds re-applies the torch
        /// setting and triggers autofocus on the shared scanner. A DefaultFlash equal to the first
        /// UISwitchValues entry turns the torch on; any other value, including null, turns it off.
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
                // Writes a timestamp to the console on each cycle.
                System.Console.WriteLine("Scanner Timer Elapsed : " + System.DateTime.Now.ToString());
                Thread.Sleep(2000);
            }
        }
        #endregion

        #region BUTTON CLICK EVENTS

        private void ImgScanButton_Click(object sender, EventArgs e)
        {
            SetScanner();
        }

        private void ImgbtnHome_Click(object sender, EventArgs e)
        {
            // Finish after StartActivity removes this screen from the back stack, and unsaved
            // edits are dropped.
            StartActivity(typeof(HomeActivity));
            Finish();
        }

        private void BtnDone_Click(object sender, EventArgs e)
        {
            try
            {
                // ValidateAll shows its own toast on failure, so a failed check only skips the
                // save.
                if (ValidateAll())
                {
                    InsertRecordInDatabase();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Clears name, email and phone but keeps company, device name and device number; nothing
        /// in the database changes until Done.
        /// </summary>
        private void BtnNotMe_Click(object sender, EventArgs e)
        {
            try
            {
                txtEditFirstName.Text = string.Empty;
                txtEditLastName.Text = string.Empty;
                txtEditEmail.Text = string.Empty;
                txtEditCellPhone.Text = string.Empty;
                txtEditFirstName.RequestFocus();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        #endregion

        #region METHODS
        /// <summary>
        /// Copies the current show's first stored profile into the form and records its ProfileId.
        /// It also moves focus to email when the caller set the EmailNotSet extra.
        /// </summary>
        public void GetProfileDetails()
        {
            try
            {
            
                // The presence check counts the profile rows of the current show, the same rows
                // the load below reads. With none, insertFlag stays true and Done inserts a row
                // for this show.
                var ProfileExist = db.Table<ProfileMaster>().Where(p => p.ShowName == currentShowName).Count(); 
                if (ProfileExist != 0)
                {
                    insertFlag = false;
                    var profileDetail = (from a in db.Table<ProfileMaster>()
                                         where a.ShowName == currentShowName
                                         select a).First();
                    profileID = profileDetail.ProfileId;
                    this.txtEditFirstName.Text = profileDetail.FirstName;
                    this.txtEditLastName.Text = profileDetail.LastName;
                    this.txtEditCompany.Text = profileDetail.Company;
                    this.txtEditEmail.Text = profileDetail.Email;
                    this.txtEditCellPhone.Text = profileDetail.Phone;
                    this.txtEditDeviceName.Text = profileDetail.DeviceName;
                    this.txtEditDeviceNumber.Text = profileDetail.DeviceNumber;
                    profileCreatedon = profileDetail.CreatedOn;
                    // Places the cursor at the end of the loaded first name.
                    txtEditFirstName.SetSelection(this.txtEditFirstName.Text.Length);
                }
                // The EmailNotSet extra applies whether or not a stored profile was found, so a
                // caller can send the user straight to the email field.
                if (Intent.GetBooleanExtra("EmailNotSet", false))
                {
                    txtEditEmail.RequestFocus();
                    txtEditEmail.SetSelection(txtEditEmail.Length());
                }
            }
            catch (Exception ex)
             {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        //=======Get Lead Value=====
        private void GetValueOfLead()
        {
            // Runs only when the loaded profile left the device name empty, and then takes it from
            // the show's LeadRetrieval row. The local currentShowName is read from the same
            // preference key as the field.
            if (txtEditDeviceName.Text == string.Empty)
            {
                string currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
                var leadRetrieval = db.Table<LeadRetrieval>().Where(x => x.ShowName == currentShowName).FirstOrDefault();
                if (leadRetrieval != null)
                {
                    txtEditDeviceName.Text = leadRetrieval.DeviceName;
                }
            }
        }

        /// <summary>
        /// Final step of every save path: it hides the keyboard through the focused view's token,
        /// shows the update toast and moves to HomeActivity. If nothing has focus, CurrentFocus is
        /// null, the call throws and is logged, and the screen stays open.
        /// </summary>
        public void CloseKeyPadAndTransferToNext()
        {
            try
            {
                InputMethodManager manager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                manager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
                Toast.MakeText(this, AppResource.ProfileUpdate, ToastLength.Short).Show();
                StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Checks in order first name, last name, company, phone and email, each trimmed, then the
        /// email format, and stops at the first failure with a single toast. For example "  "
        /// counts as empty, while the untrimmed text is what gets saved.
        /// </summary>
        public bool ValidateAll()
        {
            try
            {
                if (string.IsNullOrEmpty(txtEditFirstName.Text.Trim()))
                {
                    Toast.MakeText(this, AppResource.ValidationFirstName, ToastLength.Short).Show();
                    return false;
                }
                if (string.IsNullOrEmpty(txtEditLastName.Text.Trim()))
                {
                    Toast.MakeText(this, AppResource.ValidationLastName, ToastLength.Short).Show();
                    return false;
                }
                if (string.IsNullOrEmpty(txtEditCompany.Text.Trim()))
                {
                    Toast.MakeText(this, AppResource.ValidationCompanyName, ToastLength.Short).Show();
                    return false;
                }
                if (string.IsNullOrEmpty(txtEditCellPhone.Text.Trim()))
                {
                    Toast.MakeText(this, AppResource.ValidationPhoneNumber, ToastLength.Short).Show();
                    return false;
                }
                if (string.IsNullOrEmpty(txtEditEmail.Text.Trim()))
                {
                    Toast.MakeText(this, AppResource.ValidationEmail, ToastLength.Short).Show();
                    return false;
                }
                else if (!string.IsNullOrEmpty(txtEditEmail.Text.Trim()) && !System.Text.RegularExpressions.Regex.IsMatch(txtEditEmail.Text.Trim(), "\\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\\Z", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    Toast.MakeText(this, AppResource.ValidationValidEmail, ToastLength.Short).Show();
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                // An exception counts as a failed check, so nothing is saved.
                return false;
            }
        }

        /// <summary>
        /// Checks connectivity once, then either updates the loaded row or inserts a new one. Both
        /// paths set Flag to Added so that the row is picked up for upload. Both then copy the
        /// device name into the show's LeadRetrieval row and either post the profile when online or
        /// leave the screen right away.
        /// </summary>
        public void InsertRecordInDatabase()
        {
            try
            {
                LeadRetrievalAPITask leadTask = new LeadRetrievalAPITask();
                bool chkInternetConnection = false;
                chkInternetConnection = utility.CheckInternetConnection(this);

                if (insertFlag == false)
                {
                    // The update writes every editable field by profileID; ShowName and CreatedOn
                    // keep their stored values.
                    db.Query<ProfileMaster>("update ProfileMaster set FirstName = ?, LastName = ?, Company = ?, Email = ?, Phone = ?, Flag = ?,DeviceName=?,DeviceNumber =?"
                     + "WHERE ProfileId = ?", txtEditFirstName.Text, txtEditLastName.Text, txtEditCompany.Text, txtEditEmail.Text, txtEditCellPhone.Text, (int)FalgEnum.Added, txtEditDeviceName.Text, txtEditDeviceNumber.Text, profileID);

                    // LeadRetrieval is changed only when the show already has a row, which keeps
                    // GetValueOfLead's source in step with the profile.
                    if (db.Table<LeadRetrieval>().Where(x => x.ShowName == currentShowName).FirstOrDefault() != null)
                    {
                        db.Query<LeadRetrieval>("update LeadRetrieval set DeviceName=? WHERE ShowName = ?", txtEditDeviceName.Text, currentShowName);
                    }
                    if (chkInternetConnection)
                    {
                        SendProfile();
                    }
                    else
                    {
                        CloseKeyPadAndTransferToNext();
                    }
                }
                else
                {
                    // New row for the current show with an empty ActivationCode and the current
                    // time as CreatedOn.
                    profileMaster = new ProfileMaster();

                    profileMaster.FirstName = txtEditFirstName.Text;
                    profileMaster.LastName = txtEditLastName.Text;
                    profileMaster.Company = txtEditCompany.Text;
                    profileMaster.Email = txtEditEmail.Text;
                    profileMaster.Phone = txtEditCellPhone.Text;
                    profileMaster.DeviceName = txtEditDeviceName.Text;
                    profileMaster.ActivationCode = string.Empty;
                    // New rows are stored under the current show, the one GetProfileDetails loads.
                    profileMaster.ShowName = currentShowName;
                    profileMaster.CreatedOn = DateTime.Now.ToString();
                    profileMaster.Flag = (int)FalgEnum.Added;
                    profileMaster.DeviceNumber = txtEditDeviceNumber.Text;

                    this.insertResult = db.Insert(profileMaster);
                    // A result other than 1 still leaves the screen with the same update toast,
                    // without posting.
                    if (this.insertResult == 1)
                    {
                        if (db.Table<LeadRetrieval>().Where(x => x.ShowName == currentShowName).FirstOrDefault() != null)
                        {
                            db.Query<LeadRetrieval>("update LeadRetrieval set DeviceName=? WHERE ShowName = ?", txtEditDeviceName.Text, currentShowName);
                        }

                        if (chkInternetConnection)
                        {
                            SendProfile();
                        }
                        else
                        {
                            CloseKeyPadAndTransferToNext();
                        }
                    }
                    else
                    {
                        CloseKeyPadAndTransferToNext();
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Shows a spinner dialog that cannot be cancelled while the profile is posted, then
        /// dismisses it and leaves the screen. PostDeviceProfileData catches its own errors, so the
        /// dismissal and navigation also happen when the post fails.
        /// </summary>
        public async void SendProfile()
        {
            try
            {
                pd = new ProgressDialog(this);
                pd.SetMessage(AppResource.SendProfile);
                pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                pd.Indeterminate = true;
                pd.Progress = 0;
                pd.SetCanceledOnTouchOutside(false);
                pd.SetCancelable(false);
                pd.Show();
                await PostDeviceProfileData();
                pd.Dismiss();
                CloseKeyPadAndTransferToNext();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        
        /// <summary>
        /// Posts one pending profile and clears its pending mark on success. A device key is added
        /// only when the EPMode preference equals the first LstEvMode entry; otherwise device_key
        /// is sent as null.
        /// </summary>
        public async Task PostDeviceProfileData()
        {
            try
            {
                string getDeviceKeyResult = null;
                if (!string.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null)) && ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null) == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {

                    // Takes the show's LeadRetrieval row with the highest ID. First throws when
                    // there is none, and the catch then logs it and nothing is posted.
                    getDeviceKeyResult = db.Table<LeadRetrieval>().Where(x => x.ShowName == currentShowName).OrderByDescending(x => x.ID).First().DeviceKey;
                }

                // Picks the Added row with the highest ProfileId across all shows, not only the
                // current one.
                var checkProfileData = db.Table<ProfileMaster>().OrderByDescending(y => y.ProfileId).Where(b => b.Flag == (int)FalgEnum.Added).FirstOrDefault();
                if (checkProfileData != null)
                {
                    DeviceProfileRootObject objPost = new DeviceProfileRootObject()
                    {
                        device_key = getDeviceKeyResult
                    };
                    DeviceInfo objProfileMaster = new DeviceInfo();
                    objProfileMaster.device_name = checkProfileData.DeviceName;
                    objProfileMaster.fname = checkProfileData.FirstName;
                    objProfileMaster.lname = checkProfileData.LastName;
                    objProfileMaster.company = checkProfileData.Company;
                    objProfileMaster.email = checkProfileData.Email;
                    objProfileMaster.mobile = checkProfileData.Phone;
                    objProfileMaster.device_number = checkProfileData.DeviceNumber;
                    objPost.device_info = objProfileMaster;
                    var jsoninput = JsonConvert.SerializeObject(objPost);
                    ServiceHelper objServicehelper = new ServiceHelper();
                    JObject jsonResult = null;

                    string result = await objServicehelper.PostRequest(jsoninput, "device_profile", true);

                    // An empty reply, or one that contains the not-found or server-error text,
                    // leaves the row flagged Added, so a later post can pick it again.
                    if (result != null && result != string.Empty && !result.Contains(AppResource.ErrorPageNotFound) && !result.Contains(AppResource.ErrorInternalServerError))
                    {
                        jsonResult = JObject.Parse(result);

                        if (jsonResult["success"] != null && (bool)jsonResult["success"])
                        {
                            // Setting Flag to NoAction marks the row as uploaded, so the query
                            // above no longer returns it.
                            db.Query<ProfileMaster>("update ProfileMaster set Flag = ? WHERE ProfileId = ?", (int)FalgEnum.NoAction, checkProfileData.ProfileId);
                        }
                    }
                }
                checkProfileData = null;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        #endregion

        /// <summary>
        /// Replaces the default back action with a confirmation dialog, because the base method is
        /// never called. The ClosingCancel button only closes the dialog, and ClosingConfirm calls
        /// Environment.Exit(0), which ends the whole process rather than just this activity.
        /// </summary>
        public override void OnBackPressed()
        {
            Android.Support.V7.App.AlertDialog.Builder alertDialog = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.MyAlertDialogStyle);
            alertDialog.SetTitle(AppResource.ClosingHeader);
            alertDialog.SetMessage(AppResource.ConfirmClosing);
            alertDialog.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {
            });
            alertDialog.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                System.Environment.Exit(0);
            });
            Dialog dialog = alertDialog.Create();
            dialog.Show();
        }
    }
}
