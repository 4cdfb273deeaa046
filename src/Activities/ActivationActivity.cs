/*
 * Runs the device activation screen. The user types an activation code or scans one with the
 * camera, and the code is posted to the authorize_device service. When the device is authorized,
 * the reply is written to shared preferences and the SQLite database according to the mode the
 * server returns, and the app moves to the next screen for that mode. On startup the screen leaves
 * at once for HomeActivity if a known mode is already stored; otherwise it asks the server whether
 * the app version needs an update. The database connection, the static preferences and the
 * progress dialog in pd are shared by all the methods, and OnCreate must set up the connection and
 * preferences before anything reads them.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using SQLite;
using ZXing;
using ZXing.Mobile;
using static Android.Support.V7.App.AlertDialog;

namespace SydeNex.Droid.Activities
{
    /// <summary>
    /// StateHidden keeps the soft keyboard closed when the screen opens, even though the activation
    /// field is the first input on the layout.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateHidden)]
    public class ActivationActivity : Activity, ITextWatcher, IDialogInterfaceOnDismissListener
    {
        #region Permission   

        #region Permission Variables

        /// <summary>
        /// Lists the same nine permissions that CheckPermissions checks one at a time below.
        /// </summary>
        private readonly string[] PermissionsArray =
        {
            Android.Manifest.Permission.RecordAudio,
            Android.Manifest.Permission.AccessNetworkState,
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.CaptureAudioOutput,
            Android.Manifest.Permission.Flashlight,
            Android.Manifest.Permission.Internet,
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage,
            Android.Manifest.Permission.Vibrate
        };
        private const int RequestPermissionId = 0;

        #endregion

        #region Check Application permissions

        //  Check All Requried Permissions
        private void CheckPermissions()
        {
            // Runtime permission prompts exist only from API 23. On older devices the permissions
            // declared in the manifest are granted at install time, so nothing is checked there.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                // Each permission is checked and requested with its own call, all using request
                // code 2. Normal-level permissions such as Internet, AccessNetworkState and
                // Vibrate are granted at install, so for them the check returns Granted and no
                // request is sent.
                if (CheckSelfPermission(Android.Manifest.Permission.RecordAudio) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.RecordAudio }, 2);
                }

                if (CheckSelfPermission(Android.Manifest.Permission.AccessNetworkState) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.AccessNetworkState }, 2);
                }

                if (CheckSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Camera }, 2);
                }

                if (CheckSelfPermission(Android.Manifest.Permission.CaptureAudioOutput) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.CaptureAudioOutput }, 2);
                }

                if (CheckSelfPermission(Android.Manifest.Permission.Flashlight) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Flashlight }, 2);
                }

                if (CheckSelfPermission(Android.Manifest.Permission.Internet) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Internet }, 2);
                }

                if (CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.ReadExternalStorage }, 2);
                }

                if (CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, 2);
                }

                if (CheckSelfPermission(Android.Manifest.Permission.Vibrate) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Vibrate }, 2);
                }
            }
        }

        #endregion
        #endregion

        #region Variable Declaration
        /// <summary>
        /// These view references stay null until FindControlsById runs. Every handler and helper
        /// below assumes that method has already been called from OnCreate.
        /// </summary>
        private TextView txtViewHeading, txtOR, txtViewForErrorShow, txtViewNoActivationCode, txtViewContactYourCompany, txtViewShowModule, txtViewModule;
        private EditText txtEditActivationCode;
        private ImageButton imgBtnScan;
        private Button btnHere, btnCancel, zxingCancelButton, zxingFlashButton;
        /// <summary>
        /// Opened once in OnCreate on the file named by databaseName. Every insert in this class
        /// uses this one connection.
        /// </summary>
        private SQLiteConnection db;
        private Button imgBtnDone;
        /// <summary>
        /// Static, so it holds whatever an instance of this activity last assigned. OnCreate sets
        /// it before FindControlsById, CheckEVFirstOrReOpen or any handler can read it.
        /// </summary>
        public static ISharedPreferences sharedPreferences;
        private Utility utility;
        private ServiceHelper objServicehelper;
        private LeadRetrieval leadRetrieval;
        private SessionTracking sessiontracking;
        private AccessControl accesscontrol;
        private QualifierEntity qualifierEntity;
        /// <summary>
        /// Replaced with a new scanner on each tap of the scan button. The overlay's flash and
        /// cancel handlers read this field, so they act on the most recent scanner.
        /// </summary>
        private MobileBarcodeScanner scanner;
        private ProfileMaster profileMaster;
        private string databaseName = AppResource.GaltaVelDatabaseName;
        private View scannerLayout;
        /// <summary>
        /// Holds the latest dialog made by Show_Overlay. The network methods dismiss it on every
        /// path, including their finally blocks.
        /// </summary>
        private ProgressDialog pd;

        #endregion

        #region Life Cycle Method

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // The base call must come first, as Android requires, before the window or content
                // is touched.
                base.OnCreate(savedInstanceState);

                // A window feature has to be requested before SetContentView adds content, or
                // Android throws. That is why this line comes before the layout is set.
                Window.RequestFeature(WindowFeatures.NoTitle);
                // Blocks the calling thread for 2000 ms (1000 × 2) before the layout is shown.
                System.Threading.Thread.Sleep(1000 * 2);
                SetContentView(Resource.Layout.ActivationLayout);
                RequestedOrientation = ScreenOrientation.Portrait;

                utility = new Utility();

                // Asks for permissions before the database is opened. The requests are
                // asynchronous, so OnCreate continues without waiting for the user to answer.
                CheckPermissions();

                db = new SQLiteConnection(utility.GetDBPath(databaseName));
                // sqlite-net's CreateTable creates a table only when it is missing, so repeating
                // these calls on every launch keeps the rows that are already stored.
                db.CreateTable<LeadRetrieval>();
                db.CreateTable<LeadScanMaster>();
                db.CreateTable<ProfileMaster>();
                db.CreateTable<DistributionList>();
                db.CreateTable<QualifierEntity>();
                db.CreateTable<QualifierResponseEntity>();
                db.CreateTable<SessionTracking>();
                db.CreateTable<AccessControl>();

                // Must be assigned before CheckEVFirstOrReOpen below reads the stored mode.
                sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(this);

                // Looks up the views and wires their handlers. It must run before btnCancel is
                // used in the next branch.
                FindControlsById();

                // When the screen was opened from the add-event flow, the Cancel button is shown
                // and the flag is cleared, so the next normal launch takes the else branch. The
                // stored-mode check is skipped, so a device that is already activated can enter
                // another code.
                if (Utility.pageFromAddEvent == AppResource.AddEvent)
                {
                    btnCancel.Visibility = ViewStates.Visible;
                    Utility.pageFromAddEvent = string.Empty;
                }
                else
                {
                    btnCancel.Visibility = ViewStates.Invisible;
                    // May start HomeActivity and call Finish. The rest of OnCreate still runs
                    // afterwards on the finishing activity.
                    CheckEVFirstOrReOpen();
                }

                // SetStatusBarColor and DrawsSystemBarBackgrounds exist only from API 21, so older
                // devices keep the default status bar.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    // Goes through the overridden Resources property at the end of the class,
                    // which resets the configuration each time it is read.
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.buttonColor_normal));
                }

                txtViewModule.Text = AppResource.AppVersion;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        #endregion

        #region Controls OnClick Method
        /// <summary>
        /// Binds each view to its field, attaches the click and text handlers, applies fonts and
        /// prepares the barcode scanner. It is called once, from OnCreate.
        /// </summary>
        private void FindControlsById()
        {
            try
            {
                txtOR = FindViewById<TextView>(Resource.Id.txtViewOR);
                txtViewHeading = FindViewById<TextView>(Resource.Id.txtViewHeading);
                txtEditActivationCode = FindViewById<EditText>(Resource.Id.txtEditActivationCode);
                imgBtnDone = FindViewById<Button>(Resource.Id.imgbtnDone);
                imgBtnScan = FindViewById<ImageButton>(Resource.Id.imgbtnScan);
                txtViewForErrorShow = FindViewById<TextView>(Resource.Id.txtViewShowError);
                txtViewNoActivationCode = FindViewById<TextView>(Resource.Id.txtViewForActivationCode);
                txtViewContactYourCompany = FindViewById<TextView>(Resource.Id.txtContactYourCompany);
                txtViewShowModule = FindViewById<TextView>(Resource.Id.txtViewShowModule);
                txtViewModule = FindViewById<TextView>(Resource.Id.txtViewModule);
                btnHere = FindViewById<Button>(Resource.Id.btnHere);
                btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
                // The activity itself is the text watcher, so every change to the code field
                // reaches OnTextChanged. That method inserts the dashes and turns the Done button
                // on or off.
                txtEditActivationCode.AddTextChangedListener(this);

                imgBtnDone.Click += ImgBtnDone_Click;
                // Done starts disabled. OnTextChanged enables it only when the formatted code is
                // exactly 11 characters long.
                imgBtnDone.Enabled = false;
                btnCancel.Click += BtnCancel_Click;
                btnHere.Click += BtnHere_Click;

                EditText[] EditTextlist =
                {   txtEditActivationCode};
                TextView[] textviewlist =
                {
                    txtViewHeading,
                    txtViewForErrorShow,
                    txtViewNoActivationCode,
                    txtViewContactYourCompany,
                    txtViewShowModule,
                    txtViewShowModule
                };

                Button[] buttonlist =
                {
                    btnHere,
                    btnCancel,
                    imgBtnDone
                };

                // Applies the app's fonts to the three arrays of controls gathered above.
                utility.SettingFonts(EditTextlist, textviewlist, buttonlist);

                // The scanner library is initialized with the Application object once, before any
                // MobileBarcodeScanner is created in the click handler below.
                MobileBarcodeScanner.Initialize(Application);

                // The camera permission is checked on every tap. If it is not granted, the tap
                // only requests it, and the user must tap again after granting it to open the
                // scanner.
                imgBtnScan.Click += async delegate
                {
                    if ((Android.Support.V4.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Permission.Granted))
                    {
                        // Drops the previous tap's scanner before a new one is made, so the
                        // overlay handlers never reach a stale instance.
                        scanner = null;

                        try
                        {
                            scanner = new MobileBarcodeScanner();
                            scanner.UseCustomOverlay = true;

                            // This local is captured by the cancel handler, the autofocus thread
                            // and the code after Scan. Setting it to true is the only signal that
                            // stops the focus loop.
                            bool CancelScanner = false;

                            // Inflate our custom overlay from a resource layout
                            scannerLayout = LayoutInflater.FromContext(this).Inflate(Resource.Layout.ActivationScanLayout, null);
                            zxingCancelButton = scannerLayout.FindViewById<Button>(Resource.Id.zxingCancelAcitvationButton);
                            zxingFlashButton = scannerLayout.FindViewById<Button>(Resource.Id.zxingFlashAcitvationButton);

                            // The label is set from the torch state before it is toggled. If the
                            // torch is on, the button reads FlashOn, because the toggle on the
                            // next line turns the torch off; if it is off, the button reads
                            // FlashOFF.
                            zxingFlashButton.Click += (e, s) =>
                            {
                                var flashButton = (Button)e;
                                if (scanner.IsTorchOn) flashButton.Text = AppResource.FlashOn;
                                else flashButton.Text = AppResource.FlashOFF;

                                scanner.ToggleTorch();
                            };

                            // Cancel makes the pending Scan call return null. Setting the flag as
                            // well stops the autofocus thread on its next pass.
                            zxingCancelButton.Click += (e, s) =>
                            {
                                scanner.Cancel();
                                CancelScanner = true;
                            };

                            scanner.CustomOverlay = scannerLayout;

                            // Declared before the thread starts so the loop can see when Scan
                            // assigns a result.
                            ZXing.Result result = null;
                            // A background thread asks the camera to autofocus every 3000 ms until
                            // Scan returns, with or without a result, or Cancel is pressed. Focus
                            // failures are ignored so the loop keeps running.
                            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                            {
                                // The flag is checked again inside the loop, because Cancel may be
                                // pressed while the thread is sleeping.
                                while (result == null && !CancelScanner)
                                {
                                    if (!CancelScanner)
                                    {
                                        try
                                        {
                                            scanner.AutoFocus();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                    // Pause between focus requests. Because of it, the thread can
                                    // take up to 3000 ms to notice that scanning has ended.
                                    System.Threading.Thread.Sleep(3000);
                                }

                            })).Start();

                            //Scan Barcode
                            result = await scanner.Scan();
                            // Set after Scan returns, whether or not a code was read, so the focus
                            // thread ends even when the result stays null.
                            CancelScanner = true;

                            // A null result means the user cancelled, and in that case nothing
                            // else happens.
                            if (result != null)
                            {
                                // Passes the decoded text straight to CheckAuthorizationCode.
                                // Unlike typed input, it gets no dash formatting or length check.
                                DisplayResult(result);
                            }

                            // Closes the scanner view once the result has been handled.
                            scanner.Cancel();
                        }
                        catch (Exception ex)
                        {
                            utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                        }
                    }
                    else
                    {
                        // Uses the same request code 2 as CheckPermissions. The scan does not
                        // start by itself once the permission is granted.
                        ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Camera }, 2);
                    }
                };
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Opens the address in AppResource.GaltaVelWebsite with an ACTION_VIEW intent, which
        /// Android passes to the browser or another app that handles the link.
        /// </summary>
        void BtnHere_Click(object sender, EventArgs e)
        {
            try
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse(AppResource.GaltaVelWebsite);
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Goes to HomeActivity and finishes this screen, so pressing Back there does not return
        /// here.
        /// </summary>
        void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                StartActivity(typeof(HomeActivity));
                this.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        #endregion

        #region Helper Method
        /// <summary>
        /// Creates a new spinner dialog on every call and stores it in pd. It cannot be cancelled
        /// by Back or by touching outside it, so it stays up until a caller dismisses it.
        /// </summary>
        public void Show_Overlay(string message)
        {
            try
            {
                pd = new ProgressDialog(this);
                pd.SetMessage(message);
                pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                pd.Indeterminate = true;
                pd.SetCanceledOnTouchOutside(false);
                pd.SetCancelable(false);
                pd.Show();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Scanned text that is null or empty only shows a toast. Any other text is sent to the
        /// server just as a typed code would be.
        /// </summary>
        public void DisplayResult(ZXing.Result result)
        {
            try
            {
                if (result != null && !string.IsNullOrEmpty(result.Text))
                {
                    CheckAuthorizationCode(result.Text);
                }
                else
                {
                    // Posts the toast through RunOnUiThread, so the message is shown on the UI
                    // thread.
                    RunOnUiThread(() => { Toast.MakeText(this, AppResource.BarCodeErrorMessage, ToastLength.Short).Show(); });
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        #endregion

        #region Activation

        /// <summary>
        /// Hides the keyboard using the focused view's window token, then sends the field's text,
        /// dashes included, for authorization.
        /// </summary>
        private void ImgBtnDone_Click(object sender, EventArgs e)
        {
            InputMethodManager kbd = (InputMethodManager)GetSystemService(Context.InputMethodService);
            kbd.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
            CheckAuthorizationCode(txtEditActivationCode.Text);

        }

        /// <summary>
        /// Required by IDialogInterfaceOnDismissListener, and does nothing.
        /// </summary>
        public void OnDismiss(IDialogInterface dialog)
        {
        }

        #region ITextWatcher Members

        /// <summary>
        /// AfterTextChanged and BeforeTextChanged are required by ITextWatcher but do nothing. All
        /// formatting happens in OnTextChanged.
        /// </summary>
        public void AfterTextChanged(IEditable s)
        {

        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {

        }

        /// <summary>
        /// Formats the code as three groups of three characters joined by dashes, 11 characters in
        /// all. Setting Text inside this method fires it again with the new text, so each edit can
        /// run it twice. Trace: typing ABCD gives length 4, the D is moved behind a dash to make
        /// ABC-D, and the nested call sees length 5 and keeps Done off. Going on, ABC-DEFG becomes
        /// ABC-DEF-G, and typing HI reaches ABC-DEF-GHI, length 11, which enables Done.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            try
            {
                if (s.Length() > 0)
                {
                    //Adding dash (-) after every four characters  
                    if (s.ToString().Length % 4 == 0 && s.ToString().Length < 11 && s.ToString().Length != 0)
                    {
                        int length = s.ToString().Length;

                        // A trailing dash at length 4 or 8 means the user deleted back to it.
                        // Removing the dash makes deletion step over the separator, so ABC-D
                        // becomes ABC-, then ABC.
                        if (s.ToString().ToArray()[length - 1].Equals('-'))
                        {
                            txtEditActivationCode.Text = txtEditActivationCode.Text.Substring(0, length - 1);
                            txtEditActivationCode.SetSelection(length - 1);
                        }
                        else
                        {
                            // Keeps the first length − 1 characters, adds a dash, and puts the
                            // last typed character after it. The cursor goes to length + 1, at the
                            // end of the new text.
                            var temp = txtEditActivationCode.Text.Substring(0, length - 1);
                            temp = temp + "-" + txtEditActivationCode.Text.ToArray()[length - 1];
                            txtEditActivationCode.Text = temp;
                            txtEditActivationCode.SetSelection(length + 1);
                        }

                    }

                    #region Limiting the length of the activation Code to 11 because of the dash (-)

                    // A twelfth character is cut off, so the code never grows past 11.
                    if (s.ToString().Length == 12)
                    {
                        txtEditActivationCode.Text = txtEditActivationCode.Text.Substring(0, 11);
                        txtEditActivationCode.SetSelection(11);
                    }

                    #endregion
                    // Reads the field rather than s, because the steps above may have rewritten
                    // the text. Any length other than 11 leaves Done disabled with the normal
                    // background.
                    if (txtEditActivationCode.Text.ToString().Length == 11)
                    {
                        imgBtnDone.Enabled = true;
                        imgBtnDone.SetBackgroundResource(Resource.Drawable.buttonshape_yellow);
                    }
                    else
                    {
                        imgBtnDone.Enabled = false;
                        imgBtnDone.SetBackgroundResource(Resource.Drawable.buttonshape_normal);
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
            }
        }
        #endregion

        /// <summary>
        /// Sends the code to the server and, if it is authorized, saves the reply and opens the
        /// screen for the returned mode. It is async void, so callers do not wait for it, and its
        /// exceptions end in the catch below.
        /// </summary>
        public async void CheckAuthorizationCode(string activationCode)
        {
            try
            {
                // With no connection there is no request and no dialog. The toast is the only
                // feedback, and the error label is hidden.
                if (!utility.CheckInternetConnection(this))
                {
                    Toast.MakeText(this, AppResource.NetworkError, ToastLength.Short).Show();
                    txtViewForErrorShow.Visibility = ViewStates.Invisible;
                }
                else
                {
                    #region Progress Dialog for Registering the Device

                    // Shows the blocking dialog before the request. The finally block dismisses it
                    // however the method ends.
                    Show_Overlay(AppResource.RegisterDeviceOverlayMessage);

                    #endregion

                    objServicehelper = new ServiceHelper();
                    JObject jobject = null;

                    string token = string.Empty;
                    string os_version = Build.VERSION.Release;
                    // The version name is read from the installed package, so the server sees the
                    // version actually installed.
                    string app_version = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                    // The code, OS release, app version and app type are joined into the query
                    // string exactly as they are, dashes in the code included.
                    string URL =
                        "authorize_device?authorization_code=" + activationCode + "&os_version=" + os_version +
                        "&app_version=" + app_version + "&app_type=" + ConfigEntity.app_type_android;

                    // The app type is saved before the request, so it stays stored even if
                    // authorization fails.
                    sharedPreferences.Edit().PutString("apptype", ConfigEntity.app_type_android).Commit();
                    string response = await objServicehelper.PostRequest(token, URL, true);

                    // A null or empty reply, or one containing the not-found or server-error text,
                    // counts as a failed call. The user sees a toast and no data is saved.
                    if (response != null && response != string.Empty && !response.Contains(AppResource.ErrorPageNotFound) && !response.Contains(AppResource.ErrorInternalServerError))
                    {
                        jobject = JObject.Parse(response);
                        // Any cast on the parsed reply that fails throws, and the exception goes
                        // to the catch below.
                        if ((bool)jobject["authorized"])
                        {
                            // Must be saved before InsertRecordInDatabase, which reads the
                            // activation code back from preferences for every row it writes.
                            sharedPreferences.Edit().PutString("ActivationInfo_ActivationCode", activationCode).Commit();
                            InsertRecordInDatabase(jobject);
                            txtViewForErrorShow.Visibility = ViewStates.Invisible;

                            // The sound setting compared here was written by
                            // InsertRecordInDatabase just above, from the reply's
                            // configuration.sound.
                            if (sharedPreferences.GetString("EPConfigurationSetting_SoundState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                            {
                                utility.PlaySuccessSound(this);
                            }

                            // The mode comes back from preferences, not from the reply. If
                            // InsertRecordInDatabase cleared preferences because a session list
                            // was empty, the mode is null, none of the branches match, and the
                            // user stays on this screen.
                            string mode = sharedPreferences.GetString("APIResponseEntity_EPMode", null);
                            // The first mode opens RegistraionSuccessfulActivity. The second and
                            // third modes both open SessionActivatedActivity with the same flags.
                            if (mode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                            {
                                // Removes any current lead ID kept from an earlier activation.
                                sharedPreferences.Edit().PutString("CurrentLeadID", null).Commit();
                                Intent leadretrievalactivity = new Intent(this, typeof(RegistraionSuccessfulActivity));
                                leadretrievalactivity.AddFlags(ActivityFlags.NewTask);
                                leadretrievalactivity.AddFlags(ActivityFlags.ClearTop);
                                // FinishAffinity closes the activities of this task, the new task
                                // starts with NewTask and ClearTop, and Finish makes sure this
                                // screen is gone as well.
                                FinishAffinity();
                                StartActivity(leadretrievalactivity);
                                Finish();
                            }
                            else if (mode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                            {
                                Intent sessiontrackingactivity = new Intent(this, typeof(SessionActivatedActivity));
                                sessiontrackingactivity.AddFlags(ActivityFlags.NewTask);
                                sessiontrackingactivity.AddFlags(ActivityFlags.ClearTop);
                                FinishAffinity();
                                StartActivity(sessiontrackingactivity);
                                Finish();
                            }
                            else if (mode == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                            {
                                Intent sessiontrackingactivity = new Intent(this, typeof(SessionActivatedActivity));
                                sessiontrackingactivity.AddFlags(ActivityFlags.NewTask);
                                sessiontrackingactivity.AddFlags(ActivityFlags.ClearTop);
                                FinishAffinity();
                                StartActivity(sessiontrackingactivity);
                                Finish();
                            }
                        }
                        else
                        {
                            // When the server refuses the code, the error label is shown, the
                            // field is cleared, and Done is reset. Clearing the field fires
                            // OnTextChanged with length 0, which changes nothing.
                            txtViewForErrorShow.Visibility = ViewStates.Visible;
                            txtEditActivationCode.Text = string.Empty;
                            imgBtnDone.Enabled = false;
                            imgBtnDone.SetBackgroundResource(Resource.Drawable.buttonshape_normal);
                        }
                    }
                    else
                    {
                        // Dismissed here and again in finally. The toast reports that the reply
                        // was empty or an error.
                        pd.Dismiss();
                        Toast.MakeText(this, AppResource.APIResponseNullorEmpty, ToastLength.Short).Show();
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            finally
            {
                // Runs on every path. On the no-network path pd was never set by this call, so it
                // may be null or may still hold an earlier dialog.
                if (pd != null)
                {
                    pd.Dismiss();
                }
            }
        }

        /// <summary>
        /// Writes the mode to preferences, then fills the tables and keys for that mode from the
        /// reply, and finally stores the settings every mode shares. It reads the activation code
        /// that CheckAuthorizationCode saved just before calling it.
        /// </summary>
        public void InsertRecordInDatabase(JObject jobject)
        {
            try
            {
                // Read back on the next line, so later branches and other screens all use the
                // stored string.
                sharedPreferences.Edit().PutString("APIResponseEntity_EPMode", (string)jobject["mode"]).Commit();
                string mode = sharedPreferences.GetString("APIResponseEntity_EPMode", null);
                // When the mode is empty, no mode branch runs, but the shared settings after the
                // branches are still written.
                if (!string.IsNullOrEmpty(mode))
                {
                    if (mode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                    {
                        #region Creating the Database for Lead Retrieval

                        // These tables already exist from OnCreate, and calling CreateTable again
                        // leaves them unchanged.
                        db.CreateTable<Model.LeadRetrieval>();
                        db.CreateTable<Model.LeadScanMaster>();
                        db.CreateTable<Model.ProfileMaster>();
                        db.CreateTable<Model.DistributionList>();
                        db.CreateTable<Model.QualifierEntity>();
                        db.CreateTable<Model.QualifierResponseEntity>();

                        #endregion

                        #region Pushing the values in Shared Preference Entity for Lead Retrieval

                        // The show name must be stored before InsertQualifierRecordInDatabase
                        // runs, because that method checks it to avoid inserting duplicate
                        // questions.
                        sharedPreferences.Edit().PutString("APIResponseEntity_Show_Name", (string)jobject["show_name"]).Commit();
                        sharedPreferences.Edit().PutString("APIResponseEntity_Scan_Options", (string)jobject["scan_options"]).Commit();
                        sharedPreferences.Edit().PutString("APIResponseEntity_Disable_Date", (string)jobject["disable_date"]).Commit();

                        #endregion

                        #region Pushing the values in Model Entity for Lead Retrieval

                        leadRetrieval = new LeadRetrieval();

                        // The code comes from the key CheckAuthorizationCode wrote just before
                        // this method was called.
                        leadRetrieval.ActivationCode = sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                        leadRetrieval.Authorized = (bool)jobject["authorized"];
                        leadRetrieval.ShowName = (string)jobject["show_name"];
                        leadRetrieval.show_dates = (string)jobject["show_dates"];
                        leadRetrieval.show_location = (string)jobject["show_location"];
                        leadRetrieval.help_text = (string)jobject["help_text"];
                        leadRetrieval.Mode = sharedPreferences.GetString("APIResponseEntity_EPMode", null);
                        // lead_retrieval and configuration are nested objects in the reply. A
                        // missing key makes these casts throw, and the outer catch then skips
                        // everything after this line, including the shared settings.
                        leadRetrieval.ExhibitorName = (string)jobject["lead_retrieval"]["exhibitor_name"];
                        leadRetrieval.ExhibitorBooth = (string)jobject["lead_retrieval"]["exhibitor_booth"];
                        leadRetrieval.DeviceName = (string)jobject["device_name"];
                        leadRetrieval.DeviceKey = (string)jobject["device_key"];
                        leadRetrieval.Sound = (bool)jobject["configuration"]["sound"];
                        leadRetrieval.ContinuousScan = (bool)jobject["configuration"]["continuous_scan"];
                        leadRetrieval.AllowDuplicateScan = (bool)jobject["configuration"]["allow_duplicate_scans"];
                        leadRetrieval.AllowEditDistribution = (bool)jobject["configuration"]["allow_edit_distribution"];
                        leadRetrieval.AllowLeadPhoto = (bool)jobject["configuration"]["allow_lead_photo"];
                        leadRetrieval.AllowVoiceMemo = (bool)jobject["configuration"]["allow_voice_memo"];
                        leadRetrieval.AllowSendLeads = (bool)jobject["configuration"]["allow_send_leads"];
                        leadRetrieval.ForceQualifier = (bool)jobject["configuration"]["force_qualifiers"];
                        leadRetrieval.OpenTuturial = (bool)jobject["configuration"]["open_tutorial"];
                        leadRetrieval.AccessControlAllowOffListAccess = (bool)jobject["configuration"]["access_control_allow_off_list_access"];
                        leadRetrieval.DisableDate = (string)jobject["disable_date"];
                        leadRetrieval.ScanOptions = (string)jobject["scan_options"];

                        #region adding handeling if the configuration key is not there in the response(Display Show Address : If Display Address is not there in the API Response)

                        // display_address is optional, so when the key is absent the value
                        // defaults to false instead of throwing.
                        if (jobject["configuration"]["display_address"] != null)
                        {
                            leadRetrieval.DispalyAddress = (bool)jobject["configuration"]["display_address"];
                        }
                        else
                        {
                            leadRetrieval.DispalyAddress = false;
                        }

                        #endregion

                        // Each successful activation adds a new row. Earlier rows are not removed.
                        db.Insert(leadRetrieval);

                        #endregion

                        #region Pushing the values in Model Entity for Profile

                        // The same default-profile row is built in all three modes, from the
                        // default_profile object in the reply.
                        profileMaster = new ProfileMaster();
                        profileMaster.FirstName = (string)jobject["default_profile"]["fname"];
                        profileMaster.LastName = (string)jobject["default_profile"]["lname"];
                        profileMaster.Company = (string)jobject["default_profile"]["company"];
                        profileMaster.Email = (string)jobject["default_profile"]["email"];
                        profileMaster.Phone = (string)jobject["default_profile"]["phone"];
                        profileMaster.DeviceName = (string)jobject["device_name"];
                        profileMaster.ActivationCode = sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                        profileMaster.ShowName = (string)jobject["show_name"];
                        db.Insert(profileMaster);

                        #endregion

                        #region Pushing the values in Model Entity for Qualifier

                        // Adds the question rows only if none exist yet for the stored show name.
                        InsertQualifierRecordInDatabase(jobject);

                        #endregion
                    }
                    else if (mode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                    {
                        #region Creating the Database for Session Tracking

                        // AttendeeScanMaster is created only here, since OnCreate does not create
                        // it.
                        db.CreateTable<Model.ProfileMaster>();
                        db.CreateTable<Model.SessionTracking>();
                        db.CreateTable<Model.AttendeeScanMaster>();

                        #endregion

                        #region Pushing the values in Shared Preference Entity for Session Tracking

                        sharedPreferences.Edit().PutString("APIResponseEntity_Scan_Options", (string)jobject["scan_options"]).Commit();
                        sharedPreferences.Edit().PutString("APIResponseEntity_Disable_Date", (string)jobject["disable_date"]).Commit();

                        #endregion

                        #region Pushing the values in Model Entity for Profile

                        profileMaster = new ProfileMaster();
                        profileMaster.FirstName = (string)jobject["default_profile"]["fname"];
                        profileMaster.LastName = (string)jobject["default_profile"]["lname"];
                        profileMaster.Company = (string)jobject["default_profile"]["company"];
                        profileMaster.Email = (string)jobject["default_profile"]["email"];
                        profileMaster.Phone = (string)jobject["default_profile"]["phone"];
                        profileMaster.DeviceName = (string)jobject["device_name"];
                        profileMaster.ActivationCode = sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                        profileMaster.ShowName = (string)jobject["show_name"];
                        db.Insert(profileMaster);

                        #endregion

                        #region Pushing the values in Model Entity for Session 

                        // When the sessions key is missing, nothing in this block runs, no session
                        // rows are written, and preferences are kept.
                        if (jobject["session_tracking"]["sessions"] != null)
                        {
                            JArray jsonarray = (JArray)jobject["session_tracking"]["sessions"];
                            if (jsonarray.Count != 0)
                            {
                                // The first session's ID becomes the default session. Two or more
                                // sessions store the second value of SessionSingleOrMultiple;
                                // exactly one stores the first.
                                sharedPreferences.Edit().PutString("APIResponseEntity_SessionID", (string)jobject["session_tracking"]["sessions"][0]["session_id"]).Commit();

                                if (jsonarray.Count > 1)
                                {
                                    sharedPreferences.Edit().PutString("APIResponseEntity_Session_Type", ConfigEntity.SessionSingleOrMultiple.ElementAt(1)).Commit();
                                }
                                else
                                {
                                    sharedPreferences.Edit().PutString("APIResponseEntity_Session_Type", ConfigEntity.SessionSingleOrMultiple.ElementAt(0)).Commit();
                                }

                                // Writes one row per session. Each row repeats the reply's shared
                                // configuration next to that session's name, times, room and ID.
                                foreach (JToken item in jobject["session_tracking"]["sessions"])
                                {
                                    sessiontracking = new SessionTracking();

                                    sessiontracking.ActivationCode = sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                                    sessiontracking.Authorized = (bool)jobject["authorized"];
                                    sessiontracking.ShowName = (string)jobject["show_name"];
                                    sessiontracking.Mode = sharedPreferences.GetString("APIResponseEntity_EPMode", null);
                                    sessiontracking.DeviceKey = (string)jobject["device_key"];
                                    sessiontracking.DeviceName = (string)jobject["device_name"];
                                    sessiontracking.SessionName = (string)item["session_name"];

                                    sessiontracking.help_text = (string)jobject["help_text"];
                                    sessiontracking.show_dates = (string)jobject["show_dates"];
                                    sessiontracking.show_location = (string)jobject["show_location"];

                                    sessiontracking.SesstionTime = string.Empty;
                                    // Casting to DateTime throws when session_start is missing or
                                    // cannot be read as a date, which stops the loop at that
                                    // session.
                                    sessiontracking.SessionTimeStart = (DateTime)item["session_start"];
                                    sessiontracking.SessionTimeEnd = (DateTime)item["session_end"];
                                    sessiontracking.SessionRoom = (string)item["session_room"];
                                    sessiontracking.SessionId = (int)item["session_id"];

                                    sessiontracking.Sound = (bool)jobject["configuration"]["sound"];
                                    sessiontracking.ContinuousScan = (bool)jobject["configuration"]["continuous_scan"];
                                    sessiontracking.AllowDuplicateScan = (bool)jobject["configuration"]["allow_duplicate_scans"];
                                    sessiontracking.AllowEditDistribution = (bool)jobject["configuration"]["allow_edit_distribution"];
                                    sessiontracking.AllowAttendeePhoto = (bool)jobject["configuration"]["allow_lead_photo"];
                                    sessiontracking.AllowVoiceMemo = (bool)jobject["configuration"]["allow_voice_memo"];
                                    sessiontracking.AllowSendLeads = (bool)jobject["configuration"]["allow_send_leads"];
                                    sessiontracking.ForceQualifier = (bool)jobject["configuration"]["force_qualifiers"];
                                    sessiontracking.OpenTuturial = (bool)jobject["configuration"]["open_tutorial"];
                                    sessiontracking.AccessControlAllowOffListAccess = (bool)jobject["configuration"]["access_control_allow_off_list_access"];

                                    sessiontracking.DisableDate = (string)jobject["disable_date"];
                                    sessiontracking.ScanOptions = (string)jobject["scan_options"];
                                    db.Insert(sessiontracking);
                                }
                            }
                            else
                            {
                                // An empty session list clears all preferences, including the mode
                                // and the activation code. CheckAuthorizationCode then finds no
                                // mode and does not leave the screen.
                                pd.Dismiss();
                                Toast.MakeText(this, AppResource.NoSessionAvailable, ToastLength.Short).Show();
                                sharedPreferences.Edit().Clear().Commit();
                            }
                        }

                        #endregion

                    }
                    else if (mode == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                    {
                        #region Creating the Database for Access Control

                        db.CreateTable<Model.ProfileMaster>();
                        db.CreateTable<Model.AccessControl>();
                        // AccessAttendeeScanMaster is created only in this mode.
                        db.CreateTable<Model.AccessAttendeeScanMaster>();

                        #endregion

                        #region Pushing the values in Shared Preference Entity for Access Control

                        sharedPreferences.Edit().PutString("APIResponseEntity_Scan_Options", (string)jobject["scan_options"]).Commit();
                        sharedPreferences.Edit().PutString("APIResponseEntity_Disable_Date", (string)jobject["disable_date"]).Commit();

                        #endregion

                        #region Pushing the values in Model Entity for Profile

                        profileMaster = new ProfileMaster();
                        profileMaster.FirstName = (string)jobject["default_profile"]["fname"];
                        profileMaster.LastName = (string)jobject["default_profile"]["lname"];
                        profileMaster.Company = (string)jobject["default_profile"]["company"];
                        profileMaster.Email = (string)jobject["default_profile"]["email"];
                        profileMaster.Phone = (string)jobject["default_profile"]["phone"];
                        profileMaster.DeviceName = (string)jobject["device_name"];
                        profileMaster.ActivationCode = sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                        profileMaster.ShowName = (string)jobject["show_name"];
                        db.Insert(profileMaster);

                        #endregion

                        #region Pushing the values in Model Entity for Access Control
                        if (jobject["access_control"]["sessions"] != null)
                        {
                            JArray jsonarray = (JArray)jobject["access_control"]["sessions"];
                            if (jsonarray.Count != 0)
                            {
                                // Same default-session and single-or-multiple rule as session
                                // tracking, but under the access-control keys.
                                sharedPreferences.Edit().PutString("APIResponseEntity_AccessSessionID", (string)jobject["access_control"]["sessions"][0]["session_id"]).Commit();

                                if (jsonarray.Count > 1)
                                {
                                    sharedPreferences.Edit().PutString("APIResponseEntity_AccessSession_Type", ConfigEntity.SessionSingleOrMultiple.ElementAt(1)).Commit();
                                }
                                else
                                {
                                    sharedPreferences.Edit().PutString("APIResponseEntity_AccessSession_Type", ConfigEntity.SessionSingleOrMultiple.ElementAt(0)).Commit();
                                }
                                foreach (JToken item in jobject["access_control"]["sessions"])
                                {
                                    // Sessions with no start, end or ID are skipped instead of
                                    // failing the casts below, so only complete sessions get a
                                    // row.
                                    if ((!string.IsNullOrEmpty((string)item["session_start"])) && (!string.IsNullOrEmpty((string)item["session_end"])) && (!string.IsNullOrEmpty((string)item["session_id"])))
                                    {
                                        accesscontrol = new AccessControl();
                                        accesscontrol.ActivationCode = sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                                        accesscontrol.Authorized = (bool)jobject["authorized"];
                                        accesscontrol.ShowName = (string)jobject["show_name"];
                                        accesscontrol.Mode = sharedPreferences.GetString("APIResponseEntity_EPMode", null);
                                        accesscontrol.DeviceKey = (string)jobject["device_key"];
                                        accesscontrol.DeviceName = (string)jobject["device_name"];
                                        accesscontrol.SessionName = (string)item["session_name"];
                                        accesscontrol.SesstionTime = string.Empty;
                                        accesscontrol.SessionTimeStart = (DateTime)item["session_start"];
                                        accesscontrol.SessionTimeEnd = (DateTime)item["session_end"];
                                        accesscontrol.SessionRoom = (string)item["session_room"];
                                        accesscontrol.SessionId = (int)item["session_id"];
                                        // This flag comes from the access_control object, not from
                                        // configuration.
                                        accesscontrol.AllowDuplicateEntry = (bool)jobject["access_control"]["allow_duplicate_entry"];

                                        accesscontrol.Sound = (bool)jobject["configuration"]["sound"];
                                        accesscontrol.ContinuousScan = (bool)jobject["configuration"]["continuous_scan"];
                                        accesscontrol.AllowDuplicateScan = (bool)jobject["configuration"]["allow_duplicate_scans"];
                                        accesscontrol.AllowEditDistribution = (bool)jobject["configuration"]["allow_edit_distribution"];
                                        accesscontrol.AllowAttendeePhoto = (bool)jobject["configuration"]["allow_lead_photo"];
                                        accesscontrol.AllowVoiceMemo = (bool)jobject["configuration"]["allow_voice_memo"];
                                        accesscontrol.AllowSendLeads = (bool)jobject["configuration"]["allow_send_leads"];
                                        accesscontrol.ForceQualifier = (bool)jobject["configuration"]["force_qualifiers"];
                                        accesscontrol.OpenTuturial = (bool)jobject["configuration"]["open_tutorial"];
                                        accesscontrol.AccessControlAllowOffListAccess = (bool)jobject["configuration"]["access_control_allow_off_list_access"];

                                        accesscontrol.help_text = (string)jobject["help_text"];
                                        accesscontrol.show_dates = (string)jobject["show_dates"];
                                        accesscontrol.show_location = (string)jobject["show_location"];

                                        accesscontrol.DisableDate = (string)jobject["disable_date"];
                                        accesscontrol.ScanOptions = (string)jobject["scan_options"];
                                        db.Insert(accesscontrol);
                                    }
                                }
                            }
                            else
                            {
                                // Same empty-list handling as session tracking: preferences are
                                // cleared and no screen change follows.
                                pd.Dismiss();
                                Toast.MakeText(this, AppResource.NoSessionAvailable, ToastLength.Short).Show();
                                sharedPreferences.Edit().Clear().Commit();
                            }
                        }

                        #endregion
                    }
                }
                #region Pushing the values in Shared Preferences

                // The configuration flags are stored as the ConfigEntity.UISwitchValues strings
                // ("ON"/"OFF") that every reader compares with. These values are saved for every
                // mode after the mode-specific rows are written.
                sharedPreferences.Edit().PutString("EPConfigurationSetting_ContinueScan", ConfigEntity.UISwitchValues.ElementAt((bool)jobject["configuration"]["continuous_scan"] ? 0 : 1)).Commit();
                // Same mapping as the line above: true stores the first switch value and false the
                // second.
                sharedPreferences.Edit().PutString("EPConfigurationSetting_QualifierState", ConfigEntity.UISwitchValues.ElementAt((bool)jobject["configuration"]["force_qualifiers"] ? 0 : 1)).Commit();
                sharedPreferences.Edit().PutString("EPConfigurationSetting_SoundState", ConfigEntity.UISwitchValues.ElementAt((bool)jobject["configuration"]["sound"] ? 0 : 1)).Commit();
                // The flash default is stored as the raw string from the reply, not mapped to the
                // switch values.
                sharedPreferences.Edit().PutString("EPConfigurationSetting_default_flash", (string)jobject["configuration"]["default_flash"]).Commit();

                #region adding handeling if the configuration key is not there in the response(Display Show Address : If Display Address is not there in the API Response)

                // If the key is missing, false is stored, matching the default used for the
                // lead-retrieval row.
                if (jobject["configuration"]["display_address"] != null)
                {
                    sharedPreferences.Edit().PutBoolean("EPConfigurationSetting_display_address", (bool)jobject["configuration"]["display_address"]).Commit();
                }
                else
                {
                    sharedPreferences.Edit().PutBoolean("EPConfigurationSetting_display_address", false).Commit();
                }

                #endregion

                #region Getting the Formated Date

                // Builds the local time with its UTC offset. The "o" format gives ISO 8601
                // round-trip text with seven fractional-second digits and the offset, such as
                // +05:30.
                DateTimeOffset now = new DateTimeOffset(DateTime.Now, TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));

                string converteddate = now.ToString("o");
                sharedPreferences.Edit().PutString("qualifier_timestamp", converteddate).Commit();

                #endregion

                #endregion
            }
            catch (Exception ex)
            {
                // Swallowing the exception leaves any rows and keys written so far in place, and
                // CheckAuthorizationCode then goes on to navigate using whatever mode is stored.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        #region Check Event First Open or Re Open

        /// <summary>
        /// A stored mode that matches one of the three known modes means the device is already
        /// activated, so the app goes straight to HomeActivity. A stored mode that matches none of
        /// them leaves this screen open with no version check. No stored mode starts the version
        /// check.
        /// </summary>
        public void CheckEVFirstOrReOpen()
        {
            try
            {
                string mode = sharedPreferences.GetString("APIResponseEntity_EPMode", null);

                if (mode != null)
                {
                    if ((mode == ConfigEntity.LstEvMode.ElementAt(0).ToString()) || (mode == ConfigEntity.LstEvMode.ElementAt(1).ToString()) || (mode == ConfigEntity.LstEvMode.ElementAt(2).ToString()))
                    {
                        StartActivity(typeof(HomeActivity));
                        this.Finish();
                    }
                }
                else
                {
                    CheckAppVersion();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        #endregion

        /// <summary>
        /// One QualifierEntity instance is reused for every question, and each field is reassigned
        /// before each Insert. The questions are inserted only when no row exists yet for the show
        /// name stored in preferences and the reply has at least one question.
        /// </summary>
        public void InsertQualifierRecordInDatabase(JObject jobject)
        {
            try
            {
                qualifierEntity = new QualifierEntity();

                if (jobject["lead_retrieval"]["qualifiers"] != null)
                {
                    JArray jsonarray = (JArray)jobject["lead_retrieval"]["qualifiers"];

                    var currentShowName = sharedPreferences.GetString("APIResponseEntity_Show_Name", null);

                    // sqlite-net turns this query into a count over QualifierEntity. Any existing
                    // row for the show skips the whole list, so activating again for the same show
                    // adds no duplicates.
                    if ((from z in db.Table<QualifierEntity>() where z.ShowName.Equals(currentShowName) select z).Count() == 0 && jsonarray.Count >= 1)
                    {
                        for (int i = 0; i < jsonarray.Count; i++)
                        {
                            string optionValues = null;

                            // Each question is read again by index through the full path in the
                            // reply. A missing id or sort_order makes the int cast throw, and the
                            // catch then stops the remaining inserts.
                            qualifierEntity.QuestionId = (int)jobject["lead_retrieval"]["qualifiers"][i]["id"];
                            qualifierEntity.Question = (string)jobject["lead_retrieval"]["qualifiers"][i]["field_name"];
                            qualifierEntity.FieldType = (string)jobject["lead_retrieval"]["qualifiers"][i]["field_type"];
                            qualifierEntity.ReservationId = (string)jobject["lead_retrieval"]["qualifiers"][i]["reservation_id"];
                            qualifierEntity.SortOrder = (int)jobject["lead_retrieval"]["qualifiers"][i]["sort_order"];
                            qualifierEntity.NumberMax = (string)jobject["lead_retrieval"]["qualifiers"][i]["number_max"];
                            qualifierEntity.NumberMin = (string)jobject["lead_retrieval"]["qualifiers"][i]["number_min"];
                            qualifierEntity.CreatedAt = (string)jobject["lead_retrieval"]["qualifiers"][i]["created_at"];
                            qualifierEntity.UpdatedAt = (string)jobject["lead_retrieval"]["qualifiers"][i]["updated_at"];

                            if (jobject["lead_retrieval"]["qualifiers"][i]["options"] != null)
                            {
                                JArray jsonOptionarray = (JArray)jobject["lead_retrieval"]["qualifiers"][i]["options"];

                                // The options are joined with a bar after each one, so Yes, No and
                                // Maybe give Yes|No|Maybe|.
                                for (int j = 0; j < jsonOptionarray.Count; j++)
                                {
                                    optionValues = optionValues + (string)jsonOptionarray.ElementAt(j) + "|";
                                }
                            }

                            // The last bar is removed, which turns Yes|No|Maybe| into
                            // Yes|No|Maybe. An empty or missing options array leaves optionValues
                            // null, so a null is stored.
                            if (optionValues != null)
                            {
                                int indexOfLastCharacter = optionValues.LastIndexOf('|');
                                optionValues = optionValues.Substring(0, indexOfLastCharacter);
                            }

                            qualifierEntity.Options = optionValues;
                            qualifierEntity.ActivationCode = sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                            qualifierEntity.ShowName = (string)jobject["show_name"];
                            // New questions start marked as needing no action.
                            qualifierEntity.Flag = (int)FalgEnum.NoAction;

                            db.Insert(qualifierEntity);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
            }
        }
        #endregion

        #region On Back Pressed Method
        /// <summary>
        /// Back asks for confirmation instead of leaving. The button labelled ClosingCancel only
        /// closes the dialog, while the one labelled ClosingConfirm ends the whole process with
        /// Environment.Exit(0), not just this activity.
        /// </summary>
        public override void OnBackPressed()
        {
            var alertDialog = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            alertDialog.SetTitle(AppResource.ClosingHeader);
            alertDialog.SetMessage(AppResource.ConfirmClosing);
            alertDialog.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {

            }
            );

            alertDialog.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                System.Environment.Exit(0);
            }
            );
            alertDialog.Create().Show();
        }
        #endregion

        #region App Version Check
        /// <summary>
        /// Asks the server whether this version must be updated, and offers to open the returned
        /// link if so. It runs only from CheckEVFirstOrReOpen when no mode is stored, and it is
        /// async void, so OnCreate does not wait for it.
        /// </summary>
        public async void CheckAppVersion()
        {
            try
            {
                if (!utility.CheckInternetConnection(this))
                {
                    Toast.MakeText(this, AppResource.NetworkError, ToastLength.Short).Show();
                    txtViewForErrorShow.Visibility = ViewStates.Invisible;
                }
                else
                {
                    #region Progress Dialog for checking Version

                    Show_Overlay(AppResource.CheckVersionOverlayMessage);

                    #endregion
                    objServicehelper = new ServiceHelper();
                    JObject jobject = null;

                    string token = string.Empty;
                    string app_version = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                    string URL = "check_version?app_version=" + app_version + "&app_type=" + ConfigEntity.app_type_android;

                    // Uses a GET request, while authorization uses a POST, and the token is empty
                    // in both.
                    string response = await objServicehelper.GetRequest(token, URL, true);

                    // The same reply checks as in CheckAuthorizationCode: an empty or error reply
                    // only shows a toast.
                    if (response != null && response != string.Empty && !response.Contains(AppResource.ErrorPageNotFound) && !response.Contains(AppResource.ErrorInternalServerError))
                    {
                        jobject = JObject.Parse(response);

                        if ((bool)jobject["requires_update"])
                        {
                            #region URL Redirection to the URL which was Sent From Portal

                            // The link is read before the dialog is built, and the confirm handler
                            // captures it. Choosing ClosingCancel leaves the user on the
                            // activation screen.
                            string redirectionURL = (string)jobject["url"];

                            var alertDialog = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
                            alertDialog.SetTitle(AppResource.UpdateDialogHeader);
                            alertDialog.SetMessage(AppResource.UpdateDialogMessage);
                            alertDialog.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
                            {

                            }
                            );

                            alertDialog.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
                            {
                                Android.Net.Uri uri = Android.Net.Uri.Parse(redirectionURL);
                                Intent intent = new Intent(Intent.ActionView, uri);
                                this.StartActivity(intent);
                            }
                            );

                            alertDialog.Create().Show();
                            // Only the progress dialog is dismissed. The update dialog stays until
                            // the user chooses a button.
                            pd.Dismiss();

                            #endregion
                        }
                        else
                        {
                            pd.Dismiss();
                        }
                    }
                    else
                    {
                        pd.Dismiss();
                        Toast.MakeText(this, AppResource.APIResponseNullorEmpty, ToastLength.Short).Show();
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            finally
            {
                if (pd != null)
                {
                    pd.Dismiss();
                }
            }
        }

        #endregion

        #region Preventing Resources from Being Overriden

        /// <summary>
        /// Each read of Resources resets the configuration to its defaults, including a font scale
        /// of 1.0, so the system text-size setting does not change how this screen is drawn. Every
        /// Resources call in the class, such as the color lookup in OnCreate, goes through this
        /// reset.
        /// </summary>
        public override Android.Content.Res.Resources Resources
        {
            get
            {
                Android.Content.Res.Resources res = base.Resources;
                Android.Content.Res.Configuration config = new Android.Content.Res.Configuration();
                config.SetToDefaults();
                res.UpdateConfiguration(config, res.DisplayMetrics);
                return res;
            }
        }

        #endregion
    }
}
