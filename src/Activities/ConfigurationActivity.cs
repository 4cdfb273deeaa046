/*
 * Shows and edits device settings for the app's current event mode, and lets the user push pending
 * data or reset the device. OnCreate binds the views and their handlers, opens the SQLite database
 * and reads the mode from the shared preferences exposed by ActivationActivity. It then fills the
 * labels and switch states. Switch handlers write each change straight back to those preferences.
 * CheckStatus looks for rows flagged as added in the mode's scan tables to choose between the
 * Pending and Synced labels. Sync runs the mode's upload calls in order and stores a formatted
 * timestamp; reset asks the server first and, only if it agrees, wipes local tables, preferences
 * and media files.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helpers;
using System;
using Android.Graphics;
using Android.OS;
using System.Net;
using SQLite;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using System.Collections.Generic;
using SydeNex.Droid.Adapters;
using Java.Net;
using SydeNex.Droid.Model;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using SydeNex.Droid.Helper;

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "ConfigurationActivity")]
    public class ConfigurationActivity : Activity, IDialogInterfaceOnDismissListener
    {
        /// <summary>
        /// File name passed to utility.GetDBPath when OnCreate opens the connection; every table
        /// query and drop in this class goes through that one connection.
        /// </summary>
        private String databaseName = AppResource.GaltaVelDatabaseName;
        /// <summary>
        /// Event mode, read once in OnCreate and compared against the entries of
        /// ConfigEntity.LstEvMode: index 0 is LRM, 1 is ST and 2 is AC. Until OnCreate runs it is
        /// empty and matches none of them, so mode-specific branches are skipped.
        /// </summary>
        private String mode =string.Empty;


        #region variables

        private Switch swtchSound, swtchContinuousScan, swtchForceQualifier, swtchDefaultFlash;
        private TextView txtViewSound, txtViewContinousScan, txtViewForceQualifier, txtViewShowActivationCode, txtViewActivationcode, txtViewShowLastSync, txtViewLastSync, txtViewShowModule, txtViewModule,txtViewHeadingConfiguration;
        private TextView txtStatusMode, txtStatus,txtresetDevice,txtViewDefaultFlash;
        /// <summary>
        /// Shared uploader used by SyncDataNow; ResetDeviceTask builds its own instance instead.
        /// </summary>
        private LeadRetrievalAPITask leadRetrievalTasks;
        private LinearLayout linearLayoutStatus;
        private RelativeLayout relativeLayoutForceQualifier,relativeLayoutDefaultFlash;
        private ImageButton imgHomeButton;
        private SQLiteConnection db;
        private Button btnSyncNow;
        /// <summary>
        /// Success dialog shown after a completed reset; it reports its dismissal to this activity
        /// through IDialogInterfaceOnDismissListener.
        /// </summary>
        private ResetSuccessPopUpActivity popOverlay;
        private Utility utility;
        /// <summary>
        /// One field serves both the reset spinner and the sync spinner, so it always refers to the
        /// most recently created dialog.
        /// </summary>
        private ProgressDialog progressDialogConfiguration;
        #endregion

        /// <summary>
        /// The order matters: views must be bound before GetValues and SetStatusOfSwitches write to
        /// them, and db and mode must be set before GetValues, because CheckStatus reads both.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Create your application here
            SetContentView(Resource.Layout.ConfigurationActivity);
       
            // utility must exist before FindControlsById, which calls it to apply fonts and to log
            // errors.
            utility = new Utility();
            FindControlsById();
            leadRetrievalTasks = new LeadRetrievalAPITask();
            // create database connection if doesn't exsit
            db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
            // A missing key yields null, which matches no mode, so the screen then shows only the
            // generic rows.
            mode = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null);            
            
            GetValues();
            // Handlers are already attached at this point. Setting Checked from false to true
            // fires CheckedChange, which rewrites the stored value in normalised form. For
            // example, a stored sound value of "True" becomes "ON".
            SetStatusOfSwitches();

            // To change Status bar color
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                // Status bar colouring needs API 21 or later; older devices keep the theme
                // default.
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.status_bar_color));
            }

        }

        #region local methods
        /// <summary>
        /// Copies the four stored switch states onto the switches. A value counts as on only when
        /// it is exactly "ON" or "True". Any other text, an empty string or a missing key leaves
        /// the switch off.
        /// </summary>
        public void SetStatusOfSwitches()
        {
           
            try
            {
                var _swtchSound = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null);
                var _swtchContinuousScan = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_ContinueScan", null);
                var _swtchForceQualifier = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_QualifierState", null);
                var _swtchDefaultFlash = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_default_flash", null);

                // Set Sound ON or OFF
                if (!string.IsNullOrEmpty(_swtchSound) && (_swtchSound == "ON" || _swtchSound == "True")) swtchSound.Checked = true;
                else swtchSound.Checked = false;

                // Set Continuous Scan ON or OFF
                if (!string.IsNullOrEmpty(_swtchContinuousScan) && (_swtchContinuousScan == "ON" || _swtchContinuousScan == "True")) swtchContinuousScan.Checked = true;
                else swtchContinuousScan.Checked = false;

                // Set Force Qualifier ON or OFF
                if (!string.IsNullOrEmpty(_swtchForceQualifier) && (_swtchForceQualifier == "ON" || _swtchForceQualifier == "True")) swtchForceQualifier.Checked = true;
                else swtchForceQualifier.Checked = false;

                // Set Default Flash ON or OFF
                if (!string.IsNullOrEmpty(_swtchDefaultFlash) && (_swtchDefaultFlash == "ON" || _swtchDefaultFlash == "True")) swtchDefaultFlash.Checked = true;
                else swtchDefaultFlash.Checked = false;


            }
            catch (Exception ex)
            {
                // Any failure is logged and leaves the remaining switches in their current state.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Returns AppResource.Pending when any scan row still carries FalgEnum.Added for the
        /// current mode, and AppResource.Synced otherwise. AC mode and unknown modes never query
        /// and always report Synced. Any exception is logged and reported as Pending, so the sync
        /// button stays available.
        /// </summary>
        public string CheckStatus()
        {
            try
            {

                var flag = true;
                // LRM checks scans show by show, using the show names found in LeadRetrieval.
                if (mode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    List<LeadRetrieval> lstGroupBy = new List<LeadRetrieval>();

                    // If the LeadRetrieval table does not exist, the list stays empty, the loop
                    // below never runs, and the result is Synced.
                    if (CheckTableExistsOrNot("LeadRetrieval"))
                    {
                         // Keeps one LeadRetrieval row per distinct ShowName; only the ShowName of
                         // each kept row is used afterwards.
                         lstGroupBy = db.Table<LeadRetrieval>().GroupBy(lr => lr.ShowName).Select(x => x.OrderBy(y => y.ShowName).First()).ToList();
                    }

          
                    foreach (var showdata in lstGroupBy)
                    {

                            // For example, with shows A and B where B has one scan flagged Added,
                            // B's query returns one row, flag turns false and the method returns
                            // Pending.
                            var _leadScanMFlagTrue = db.Table<LeadScanMaster>().Where(x => x.LeadShowName == showdata.ShowName && x.Flag == (int)FalgEnum.Added).ToList();
                        if (_leadScanMFlagTrue.Count != 0)
                        {
                            flag = false;
                        }
                    }


                    return flag == false ? AppResource.Pending : AppResource.Synced;
                }
                else if (mode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                {
                    List<AttendeeScanMaster> _sessScanMaster = new List<AttendeeScanMaster>();

                    // ST mode checks the single AttendeeScanMaster table without grouping; a
                    // missing table leaves the list empty and gives Synced.
                    if (CheckTableExistsOrNot("AttendeeScanMaster"))
                    {
                         _sessScanMaster = db.Table<AttendeeScanMaster>().Where(x => x.Flag == (int)FalgEnum.Added).ToList();
                    }
                   

                    if (_sessScanMaster.Count != 0)
                    {
                        flag = false;
                    }

                    return flag == false ? AppResource.Pending : AppResource.Synced;
                }
                else
                {
                    return flag == false ? AppResource.Pending : AppResource.Synced;
                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                return AppResource.Pending;
            }
        }

     

        /// <summary>
        /// Refreshes the last-sync label, activation code, module name and status row for the
        /// current mode. OnCreate calls it, and so does SyncDataNow after each sync. The sync
        /// button is shown only in LRM and ST modes while CheckStatus reports Pending.
        /// </summary>
        public void GetValues()
        {
            try
            {
                // manage last sync datetime
                if (ActivationActivity.sharedPreferences.GetString("EP_LastSyncDateTime", null) !=null)
                {
                    // The stored text is the one SyncDataNow formats, shown as is.
                    txtViewLastSync.Text = ActivationActivity.sharedPreferences.GetString("EP_LastSyncDateTime", null);
                }
                else
                {
                    txtViewLastSync.Text = AppResource.NoDataSync;
                }

                // LRM
                if (mode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    txtViewActivationcode.Text = ActivationActivity.sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                    txtViewModule.Text = AppResource.LeadRetrievalCurrentVersion;
                    linearLayoutStatus.Visibility = ViewStates.Visible;
                    // Made visible first and hidden again below when nothing is pending.
                    btnSyncNow.Visibility = ViewStates.Visible;
                    //Check Status
                    if (CheckStatus() == AppResource.Pending)
                    {
                        // The label and button updates run through RunOnUiThread, so they reach
                        // the views on the UI thread whichever thread GetValues runs on.
                        RunOnUiThread(() => txtStatusMode.Text = AppResource.Pending);
                        RunOnUiThread(() => btnSyncNow.Visibility = ViewStates.Visible);
                    }
                    else
                    {
                        RunOnUiThread(() => txtStatusMode.Text = AppResource.Synced);
                        RunOnUiThread(() => btnSyncNow.Visibility = ViewStates.Gone);
                    }
                }
                // ST
                else if (mode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                {
                    // ST and AC have no qualifier option, so that row is hidden and the flash row
                    // gets a plain white background instead.
                    relativeLayoutForceQualifier.Visibility = ViewStates.Gone;
                    txtViewActivationcode.Text = ActivationActivity.sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                    txtViewModule.Text = AppResource.SessionTrackingCurrentVersion;
                    relativeLayoutDefaultFlash.SetBackgroundColor(Android.Graphics.Color.White);
                    linearLayoutStatus.Visibility = ViewStates.Visible;                    
                    btnSyncNow.Visibility = ViewStates.Visible;
                    //Check Status
                    if (CheckStatus() == AppResource.Pending)
                    {
                        RunOnUiThread(() => txtStatusMode.Text = AppResource.Pending);
                        RunOnUiThread(() => btnSyncNow.Visibility = ViewStates.Visible);
                    }
                    else
                    {
                        RunOnUiThread(() => txtStatusMode.Text = AppResource.Synced);
                        RunOnUiThread(() => btnSyncNow.Visibility = ViewStates.Gone);
                    }

                }

                // AC
                else if (mode == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                {
                    relativeLayoutForceQualifier.Visibility = ViewStates.Gone;
                    txtViewActivationcode.Text = ActivationActivity.sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                    txtViewModule.Text = AppResource.AccessControlCurrentVersion;
                    relativeLayoutDefaultFlash.SetBackgroundColor(Android.Graphics.Color.White);

                }

  


            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Binds every view from the ConfigurationActivity layout, attaches click and check
        /// handlers, and applies the app fonts. A failure part way through is logged, and the views
        /// after that point stay unbound.
        /// </summary>
        protected void FindControlsById()
        {
            try
            {
                // find controls and set listeners
                txtViewSound = FindViewById<TextView>(Resource.Id.txtViewSound);
                txtViewContinousScan = FindViewById<TextView>(Resource.Id.txtViewContinousScan);
                txtViewForceQualifier = FindViewById<TextView>(Resource.Id.txtViewForceQualifier);
                txtViewDefaultFlash = FindViewById<TextView>(Resource.Id.txtViewDefaultFlash);
                swtchSound = FindViewById<Switch>(Resource.Id.swtchSound);
                swtchContinuousScan = FindViewById<Switch>(Resource.Id.swtchContinuousScan);
                swtchForceQualifier = FindViewById<Switch>(Resource.Id.swtchForceQualifier);
                swtchDefaultFlash = FindViewById<Switch>(Resource.Id.swtchDefaultFlash);
                txtViewShowActivationCode = FindViewById<TextView>(Resource.Id.txtViewShowActivationCode);
                txtViewActivationcode = FindViewById<TextView>(Resource.Id.txtViewActivationcode);
                txtViewShowLastSync = FindViewById<TextView>(Resource.Id.txtViewShowLastSync);
                txtViewLastSync = FindViewById<TextView>(Resource.Id.txtViewLastSync);
                txtViewShowModule = FindViewById<TextView>(Resource.Id.txtViewShowModule);
                txtViewModule = FindViewById<TextView>(Resource.Id.txtViewModule);
                relativeLayoutForceQualifier = FindViewById<RelativeLayout>(Resource.Id.relativeLayoutForceQualifier);
                relativeLayoutDefaultFlash = FindViewById<RelativeLayout>(Resource.Id.relativeLayoutDefaultFlash);
                txtresetDevice = FindViewById<TextView>(Resource.Id.txtresetDevice);
                imgHomeButton = FindViewById<ImageButton>(Resource.Id.imgHomeButton);
                txtViewHeadingConfiguration = FindViewById<TextView>(Resource.Id.txtViewHeading);
                linearLayoutStatus = FindViewById<LinearLayout>(Resource.Id.linearlayoutStatus);
                txtStatus = FindViewById<TextView>(Resource.Id.txtStatus);
                txtStatusMode = FindViewById<TextView>(Resource.Id.txtStatusMode);
              
                btnSyncNow = FindViewById<Button>(Resource.Id.btnSyncNow);
                // Hidden by default; GetValues shows it only when the mode supports syncing and
                // data is pending.
                btnSyncNow.Visibility = ViewStates.Gone;                

                // functions
                txtresetDevice.Click += TxtresetDevice_Click;
                swtchSound.CheckedChange += SwtchSound_CheckedChange;
                swtchContinuousScan.CheckedChange += SwtchContinuousScan_CheckedChange;
                swtchForceQualifier.CheckedChange += SwtchForceQualifier_CheckedChange;
                swtchDefaultFlash.CheckedChange += SwtchDefaultFlash_CheckedChange;
                btnSyncNow.Click += BtnSyncNow_Click;
                imgHomeButton.Click += ImgHomeButton_Click;
                 // All text views that should get the app font; a view left out here keeps the
                 // layout's font.
                 TextView[] _textviews = { txtStatus,txtViewDefaultFlash, txtStatusMode, txtViewSound, txtViewContinousScan, txtViewForceQualifier, txtViewShowActivationCode, txtViewActivationcode, txtViewShowLastSync, txtViewLastSync, txtViewShowModule, txtViewModule, txtresetDevice,txtViewHeadingConfiguration };

                utility.SettingFonts(null, _textviews, new Button[] { btnSyncNow });
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Opens HomeActivity and finishes this one, so Back from home does not return here.
        /// </summary>
        private void ImgHomeButton_Click(object sender, EventArgs e)
        {
            try
            {
                StartActivity(typeof(HomeActivity));
                Finish();               
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Asks for confirmation before a reset. Only the negative button, labelled with
        /// ClosingConfirm, starts ResetDeviceTask; the positive button, labelled with
        /// ClosingCancel, just closes the dialog.
        /// </summary>
        private void TxtresetDevice_Click(object sender, EventArgs e)
        {
            try
            {
                Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);

                alert.SetTitle(AppResource.AlertResetApplicationHeading);
                alert.SetMessage(AppResource.Confirmresetting);

                alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
                {
                    return;
                });

                alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
                {
                    ResetDeviceTask();
                });
                

                Dialog dialog = alert.Create();
                dialog.Show();

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
  
        /// <summary>
        /// Server-confirmed reset. With no connection it shows a toast and returns before any
        /// dialog appears. Otherwise it shows a blocking spinner, calls the reset API that matches
        /// the stored mode, and wipes local data only when that call returns true. Because the
        /// method is async void, callers cannot await it; failures are handled inside.
        /// </summary>
        public async void ResetDeviceTask()
        {
            try
            {
                if (!utility.CheckInternetConnection(this))
                {
                    Toast.MakeText(this, AppResource.NetworkError, ToastLength.Short).Show();
                    return;
                }

                // A fresh LeadRetrievalAPITask, separate from the leadRetrievalTasks field used
                // for syncing.
                var leadRetrieval = new LeadRetrievalAPITask();
                var readyforReset = false;

                // Non-cancelable spinner, kept up until the dismiss calls below.
                Show_Overlay();

                

                //LRM
                if (await System.Threading.Tasks.Task.Factory.StartNew (() =>
                {
                  return    ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null);
  

                }) == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    // Only the LRM reset call receives this activity as an argument.
                    readyforReset = await leadRetrieval.ResetDevice(this);
                }
                //ST
                else if (await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    return ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null);

                }) == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                {
                    readyforReset = await leadRetrieval.ResetSessionTrackingDevice();
                }

                //AC
                else if (await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    return ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null);

                }) == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                {
                    readyforReset = await leadRetrieval.ResetAccessControlDevice();
                }
                


                if (readyforReset)
                {
                    // reset local database and files and settings
                    DropTables();
                    RemoveAllSharedPreferenceValues();
                    // Deletes the photo and voice-note files.
                    DeleteAllFiles();
                    utility.PlaySuccessSound(this);
                    // The success popup reports back through OnDismiss on this activity.
                    Show_popOverlay();
                }
                // The progress dialog is dismissed whether or not the reset succeeded, and also
                // when a step throws (below).
                progressDialogConfiguration.Dismiss();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
                // The null-conditional guards the case where the exception came before
                // Show_Overlay had assigned the dialog.
                progressDialogConfiguration?.Dismiss();
            }
        }


        #region Manage Overlay

        /// <summary>
        /// Shows ResetSuccessPopUpActivity as a dialog that ignores outside touches and registers
        /// this activity as its dismiss listener.
        /// </summary>
        public void Show_popOverlay()
        {
            try
            {
                popOverlay = new ResetSuccessPopUpActivity(this);
                popOverlay.Show();
                popOverlay.SetCanceledOnTouchOutside(false);
                popOverlay.SetOnDismissListener(this);
       
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        public void OnPopDismiss(IDialogInterface dialog)
        {
        }


        #endregion

       
        /// <summary>
        /// Creates the reset spinner. It cannot be cancelled by touch or Back, so ResetDeviceTask
        /// is responsible for dismissing it.
        /// </summary>
        public void Show_Overlay()
        {
            try
            {
                progressDialogConfiguration = new ProgressDialog(this);
                progressDialogConfiguration.SetMessage(AppResource.ResettingDeviceFinal);
                progressDialogConfiguration.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialogConfiguration.Indeterminate = true;
                progressDialogConfiguration.Progress = 0;
                progressDialogConfiguration.SetCanceledOnTouchOutside(false);
                progressDialogConfiguration.SetCancelable(false);
                progressDialogConfiguration.Show();

                
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Receives the dismissal of the success popup registered in Show_popOverlay; it takes no
        /// action.
        /// </summary>
        public void OnDismiss(IDialogInterface dialog)
        {
        }

        /// <summary>
        /// Removes every key, including the mode, activation code and switch states, and commits
        /// synchronously before returning.
        /// </summary>
        public void RemoveAllSharedPreferenceValues()
        {
            ActivationActivity.sharedPreferences.Edit().Clear().Commit();
        }

        /// <summary>
        /// Drops only the tables of the current mode, skipping any that CheckTableExistsOrNot
        /// reports missing. ProfileMaster belongs to all three modes. With an unknown mode nothing
        /// is dropped.
        /// </summary>
        public void DropTables()
        {
            try
            {

                if (mode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    if (CheckTableExistsOrNot("LeadRetrieval")) db.DropTable<LeadRetrieval>();
                    if (CheckTableExistsOrNot("LeadScanMaster")) db.DropTable<LeadScanMaster>();
                    if (CheckTableExistsOrNot("ProfileMaster")) db.DropTable<ProfileMaster>();
                    if (CheckTableExistsOrNot("DistributionList")) db.DropTable<DistributionList>();
                    if (CheckTableExistsOrNot("QualifierEntity")) db.DropTable<QualifierEntity>();
                    if (CheckTableExistsOrNot("QualifierResponseEntity")) db.DropTable<QualifierResponseEntity>();
                }

                else if (mode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                {
                    if (CheckTableExistsOrNot("ProfileMaster")) db.DropTable<ProfileMaster>();
                    if (CheckTableExistsOrNot("SessionTracking")) db.DropTable<SessionTracking>();
                    if (CheckTableExistsOrNot("AttendeeScanMaster")) db.DropTable<AttendeeScanMaster>();

                }
                else if (mode == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                {
                    if (CheckTableExistsOrNot("ProfileMaster")) db.DropTable<ProfileMaster>();
                    if (CheckTableExistsOrNot("AccessControl")) db.DropTable<AccessControl>();
                    if (CheckTableExistsOrNot("AccessAttendeeScanMaster")) db.DropTable<AccessAttendeeScanMaster>();



                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Deletes each entry listed in the app's external LeadPhoto and LeadVoiceNote folders.
        /// Both folders share one try block, so a failure while clearing photos skips the voice
        /// notes.
        /// </summary>
        public void DeleteAllFiles()
        {
            try
            {
                // GetExternalFilesDir returns the app-specific external folder with that name.
                var path = this.GetExternalFilesDir("LeadPhoto").ToString();
                string[] epFilePhotoArray = new Java.IO.File(path).List();
                foreach (string dir in epFilePhotoArray)
                {
                    // Names from List() are bare entry names, so the folder path is joined back in
                    // front of each before deletion.
                    File.Delete(path + "/" + dir);
                }

                path = this.GetExternalFilesDir("LeadVoiceNote").ToString();
                string[] epFileVoiceArray = new Java.IO.File(path).List();
                foreach (string dir in epFileVoiceArray)
                {
                    File.Delete(path + "/" + dir);
                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Reports reachability by opening a remote URL. Any exception is logged and turned into
        /// false; on success the stream is closed at once.
        /// </summary>
        public bool CheckInternet()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://www.google.com"))
                    return true;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                return false;
            }
        }

        #endregion

        #region Event Listeners


        /// <summary>
        /// Stores "ON" or "OFF" whenever the qualifier switch changes. SetStatusOfSwitches accepts
        /// "ON" as on and treats "OFF" as off.
        /// </summary>
        private void SwtchForceQualifier_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                if (swtchForceQualifier.Checked)
                {
                    ActivationActivity.sharedPreferences.Edit().PutString("EPConfigurationSetting_QualifierState", "ON").Commit();
                }
                else
                {
                    ActivationActivity.sharedPreferences.Edit().PutString("EPConfigurationSetting_QualifierState", "OFF").Commit();
                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Unlike the other switches, this one stores the first or second entry of
        /// ConfigEntity.UISwitchValues instead of literal "ON"/"OFF". SetStatusOfSwitches reads it
        /// as on only if that entry is "ON" or "True".
        /// </summary>
        private void SwtchContinuousScan_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                if (swtchContinuousScan.Checked)
                {
                    ActivationActivity.sharedPreferences.Edit().PutString("EPConfigurationSetting_ContinueScan", ConfigEntity.UISwitchValues.ElementAt(0)).Commit();
                }
                else
                {
                    ActivationActivity.sharedPreferences.Edit().PutString("EPConfigurationSetting_ContinueScan", ConfigEntity.UISwitchValues.ElementAt(1)).Commit();
                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Stores "ON" or "OFF" for the sound setting.
        /// </summary>
        private void SwtchSound_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                if (swtchSound.Checked)
                {
                    ActivationActivity.sharedPreferences.Edit().PutString("EPConfigurationSetting_SoundState", "ON").Commit();
                }
                else
                {
                    ActivationActivity.sharedPreferences.Edit().PutString("EPConfigurationSetting_SoundState", "OFF").Commit();
                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Stores "ON" or "OFF" for the default flash setting.
        /// </summary>
        private void SwtchDefaultFlash_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {


            try
            {
                

                if (swtchDefaultFlash.Checked)
                {
                    ActivationActivity.sharedPreferences.Edit().PutString("EPConfigurationSetting_default_flash", "ON").Commit();
                }
                else
                {
                    ActivationActivity.sharedPreferences.Edit().PutString("EPConfigurationSetting_default_flash", "OFF").Commit();
                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }


        }

        /// <summary>
        /// SyncDataNow is not awaited here; it handles its own errors and dismisses its own dialog.
        /// </summary>
        private void BtnSyncNow_Click(object sender, EventArgs e)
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

        #endregion
        /// <summary>
        /// Looks up sqlite_master for a table with this exact name and returns true only when
        /// exactly one row comes back. Zero rows, any other count, or an exception (which is
        /// logged) all give false.
        /// </summary>
        public bool CheckTableExistsOrNot(string tableName)
        {

            var flag = false;
            try
            {
                // Only the row count of this query is used, so the mapping type only gives
                // db.Query a shape for the rows.
                var tableInfo = new TableMapping(typeof(System.Data.SqlDbType));
                // The table name is bound as a parameter rather than concatenated into the SQL.
                var result = db.Query(tableInfo, "SELECT * FROM sqlite_master WHERE type = 'table' AND name = ?", tableName);

                if (result.Count == 0)
                {
                    flag = false;
                }
                else if (result.Count == 1)
                {
                    flag = true;
                }
               
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

            return flag;

        }

        /// <summary>
        /// Manual sync: shows a non-cancelable spinner, pushes the current mode's pending data,
        /// records the sync time in preferences and calls GetValues to refresh the labels. The
        /// spinner is dismissed on success and on failure.
        /// </summary>
        public async Task SyncDataNow()
        {
            try
            {
                progressDialogConfiguration = new ProgressDialog(this);
                progressDialogConfiguration.SetMessage(AppResource.SyncDataManuallyMessage);
                progressDialogConfiguration.SetProgressStyle(ProgressDialogStyle.Spinner);
                progressDialogConfiguration.Indeterminate = true;
                progressDialogConfiguration.Progress = 0;
                progressDialogConfiguration.SetCanceledOnTouchOutside(false);
                progressDialogConfiguration.SetCancelable(false);
                progressDialogConfiguration.Show();

                // Lead-retrieval data is pushed in a fixed order: distribution, then profiles,
                // then leads, each finishing before the next starts. Session scans are pushed in
                // session mode; in access control nothing is pushed, but the sync time is still recorded.
                if (mode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    // Each await completes before the next call starts, so a failure stops the
                    // later uploads and jumps to the catch, and the sync time is not saved.
                    await leadRetrievalTasks.LeadRetrievalTask();
                    await leadRetrievalTasks.UploadDeviceProfileDataAPI();
                    await leadRetrievalTasks.PostLeadScannedJson();
                }

                else if (mode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                {
                    await leadRetrievalTasks.PostSessionPendingLeadDataToServer();
                }


                // Builds the stored text from the month name, day, a comma, the year,
                // AppResource.TimeFormatAt, then a 12-hour time. int.Parse drops the hour's
                // leading zero, so "09" becomes 9. Minutes stay two digits, and the AM/PM
                // designator follows with no space.
                var lastsync = ToMonthName() + " " + DateTime.Now.Day.ToString() + ", " + DateTime.Now.Year.ToString() + AppResource.TimeFormatAt + int.Parse(DateTime.Now.ToString("hh")).ToString() + ":" + DateTime.Now.ToString("mm") + DateTime.Now.ToString("tt");
                // saving sync datetime
                ActivationActivity.sharedPreferences.Edit().PutString("EP_LastSyncDateTime", lastsync).Commit();
                // reset local values
                GetValues();

                progressDialogConfiguration.Dismiss();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
                progressDialogConfiguration.Dismiss();
            }
        }

        // for month Name
        public string ToMonthName()
        {
            // Uses the current culture, so the month name follows the device language.
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month);
        }

        /// <summary>
        /// Overrides Back with a confirmation dialog. As on the reset dialog, the negative button,
        /// labelled with ClosingConfirm, acts and the positive button just closes the dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);

            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);

            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {
                return;
            });

            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                // Environment.Exit ends the whole process, not just this activity.
                System.Environment.Exit(0);
            });            

            Dialog dialog = alert.Create();
            dialog.Show();
        }


    }
}
