/*
 * Shows the profile and sync status of the currently selected show, and lets the user sync data by
 * hand or ask the server to send the collected leads. OnCreate opens the local SQLite database,
 * reads the current show name from shared preferences, wires the controls, then fills the profile
 * and sync labels from the database. SyncDataNow runs three upload and retrieval calls in turn,
 * stores a formatted last-sync time in preferences and refreshes the labels. PostSendLeads posts
 * the show's device key to the "send_leads" endpoint and reports the outcome in a toast. The sync
 * and send paths share one progress dialog field, which each path dismisses in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helper;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

// Purpose: This class is responsible for displaying profile information and sending profile and scanned leads data.

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "DownloadLeadsActivity")]
    public class DownloadLeadsActivity : Activity
    {
        private Utility utility;
        private TextView txtViewHeadingDownloadLeads;
        private TextView txtSendLeadsto;
        private TextView txtProfileName;
        private TextView txtProfileEmail;
        private TextView txtSyncTime;
        private TextView txtSyncStatus;
        private TextView txtNotMyEmail;
        private Button btnSendLeads;
        private Button btnSyncNow;
        private ImageButton imgHomeButton;
        /// <summary>
        /// Opened once in OnCreate and used by every query in this activity.
        /// </summary>
        SQLiteConnection db;
        /// <summary>
        /// Shared by SyncDataNow and Show_Overlay; each creates a new dialog and overwrites this
        /// field, so only the most recent dialog can be dismissed through it.
        /// </summary>
        private ProgressDialog pd;
        /// <summary>
        /// Read once in OnCreate; GetProfileData and PostSendLeads filter their rows by this name.
        /// </summary>
        string currentShowName;
        private LeadRetrievalAPITask lp;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.RequestFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.DownloadLeadsLayout);

            utility = new Utility();
            lp = new LeadRetrievalAPITask();
            // The second argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime columns
            // are stored as ticks.
            db = new SQLite.SQLiteConnection(utility.GetDBPath(AppResource.GaltaVelDatabaseName), true);
            RequestedOrientation = ScreenOrientation.Portrait;

            // GET CURRENT SELECTED SHOW.
            currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);

            #region SETTING CONTROLS
            // Must run first: the two methods after it write into the controls that this call
            // looks up, and they would find the fields still null otherwise.
            FindControlsById();
            GetProfileData();
            GetSyncingData();
            // API level 21 is the first level where Window.SetStatusBarColor exists, so the status
            // bar is only tinted on level 21 and above.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
            }
            #endregion

        }

        /// <summary>
        /// Fills the name and email labels from the newest profile saved for the current show.
        /// </summary>
        private void GetProfileData()
        {
            try
            {
                // GET USER PROFILE DATA TO SEND.
                if (db.Table<ProfileMaster>().Select(p => p).Count() != 0)
                {
                    // Takes the profile with the highest ProfileId among those whose ShowName
                    // matches the current show.
                    var profileMaster = db.Table<ProfileMaster>().Where(a => a.ShowName == currentShowName).OrderByDescending(y => y.ProfileId).Select(a => a).First();
                    if (profileMaster != null)
                    {
                        // EMAIL.
                        if (string.IsNullOrEmpty(profileMaster.Email))
                        {
                            txtProfileEmail.Text = AppResource.ProfileEmailText;
                            txtNotMyEmail.Visibility = ViewStates.Invisible;
                        }
                        else
                        {
                            txtProfileEmail.Text = profileMaster.Email;
                            txtNotMyEmail.Visibility = ViewStates.Visible;
                        }
                        // NAME.
                        txtProfileName.Text = string.Format("{0} {1}", profileMaster.FirstName, profileMaster.LastName);
                    }
                }
                else
                {
                    txtProfileEmail.Text = AppResource.ProfileEmailText;
                    txtProfileName.Text = string.Empty;
                    btnSendLeads.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                // Every handler in this activity logs the same way: a timestamp, the message, and
                // this activity's name joined with the method that threw.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Sets the status text and the visibility of the Sync Now button from CheckStatus. The
        /// button shows only while something is pending.
        /// </summary>
        private void GetSyncingData()
        {
            // GET DATA TO SYNC.
            var syncedOrPending = CheckStatus();
            if (syncedOrPending == AppResource.Synced)
            {
                txtSyncStatus.Text = AppResource.StatusSynced;
                // "EP_LastSyncDateTime" is written by SyncDataNow; if it was never written,
                // GetString returns null and the concatenation adds nothing after the label text.
                txtSyncTime.Text = AppResource.LastSyncText + ActivationActivity.sharedPreferences.GetString("EP_LastSyncDateTime", null);
                btnSyncNow.Visibility = ViewStates.Invisible;
            }
            else
            {
                txtSyncStatus.Text = AppResource.StatusPending;
                txtSyncTime.Text = AppResource.LastSyncText + ActivationActivity.sharedPreferences.GetString("EP_LastSyncDateTime", null);
                btnSyncNow.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Purpose: This method will sync data manually.
        /// </summary>
        public async Task SyncDataNow()
        {
            try
            {
                // The dialog cannot be cancelled by touch or by the back key, so it stays up until
                // the finally block dismisses it.
                pd = new ProgressDialog(this);
                pd.SetMessage(AppResource.SyncDataManuallyMessage);
                pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                pd.Indeterminate = true;
                pd.Progress = 0;
                pd.SetCanceledOnTouchOutside(false);
                pd.SetCancelable(false);
                pd.Show();

                // SYNC DATA.
                await lp.LeadRetrievalTask();
                await lp.UploadDeviceProfileDataAPI();
                await lp.PostLeadScannedJson();

                var editor = ActivationActivity.sharedPreferences.Edit();
                var monthnameString = ToMonthName();
                string day = DateTime.Now.Day.ToString();
                string year = DateTime.Now.Year.ToString();
                string t = DateTime.Now.ToString("tt");
                // Parsing the 12-hour "hh" value as an int drops its leading zero. At 14:05, "hh"
                // gives "02", h becomes 2 and m is "05".
                int h = int.Parse(DateTime.Now.ToString("hh"));
                string m = DateTime.Now.ToString("mm");
                // Builds "<month name> <day>, <year>", then AppResource.TimeFormatAt, then a time
                // such as "2:05" followed directly by the AM/PM designator "tt", with no space
                // between them.
                string combine = monthnameString + " " + day + ", " + year + AppResource.TimeFormatAt + h.ToString() + ":" + m + t;
                editor.PutString("EP_LastSyncDateTime", combine);
                editor.Commit();
                // Called again so the status labels and the button reflect the time just stored.
                GetSyncingData();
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

        /// <summary>
        /// Returns the full name of the current month, spelled in the device's current culture.
        /// </summary>
        public string ToMonthName()
        {
            var culture = CultureInfo.CurrentCulture;
            return culture.DateTimeFormat.GetMonthName(DateTime.Now.Month);
        }

        /// <summary>
        /// Returns AppResource.Synced only when no show has scans still flagged Added. Any such
        /// scan, or any exception, gives Pending.
        /// </summary>
        public string CheckStatus()
        {
            try
            {
                bool isEverythingSync = true;
                List<LeadRetrieval> selectedShow = null;

                // GET LIST OF SHOWS.
                if (CheckTableExistsOrNot("LeadRetrieval"))
                {
                    // Groups LeadRetrieval rows by ShowName and keeps one row per group, so each
                    // show is checked once.
                    selectedShow = db.Table<LeadRetrieval>().GroupBy(lr => lr.ShowName).Select(x => x.OrderBy(y => y.ShowName).First()).ToList();
                }

                //// CHECK FOR ALL SHOW.
                foreach (LeadRetrieval showdata in selectedShow)
                {
                    // CHECK FOR PENDING SCANS.
                    var lsm = db.Table<LeadScanMaster>().Where(x => x.LeadShowName == showdata.ShowName && x.Flag == (int)FalgEnum.Added).ToList();
                    if (lsm.Count != 0)
                    {
                        isEverythingSync = false;
                    }
                }

                return isEverythingSync ? AppResource.Synced : AppResource.Pending;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                return AppResource.Pending;
            }
        }

        /// <summary>
        /// Looks up sqlite_master for a table with the given name. It returns true only when
        /// exactly one row comes back; zero rows, or an exception, leaves it false.
        /// </summary>
        public bool CheckTableExistsOrNot(string tableName)
        {
            bool result = false;
            try
            {
                // The mapping only lets Query return row objects; just the number of rows is used.
                var table = new TableMapping(typeof(SqlDbType));
                object[] obj = new object[] { tableName };
                // The table name is passed as a parameter to the "?" placeholder rather than
                // joined into the SQL text.
                var value = db.Query(table, "SELECT * FROM sqlite_master WHERE type = 'table' AND name = ?", obj).Count;

                if (value == 0)
                {
                    result = false;
                }
                else if (value == 1)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

            return result;

        }

        private void FindControlsById()
        {
            try
            {
                // FIND CONTROLS BY ID.
                txtProfileEmail = FindViewById<TextView>(Resource.Id.txtProfileEmail);
                txtProfileName = FindViewById<TextView>(Resource.Id.txtProfileName);
                txtSendLeadsto = FindViewById<TextView>(Resource.Id.txtSendLeadsto);
                txtSyncStatus = FindViewById<TextView>(Resource.Id.txtSyncStatus);
                txtSyncTime = FindViewById<TextView>(Resource.Id.txtSyncTime);
                txtNotMyEmail = FindViewById<TextView>(Resource.Id.txtNotMyEmail);
                btnSyncNow = FindViewById<Button>(Resource.Id.btnSyncNow);
                txtViewHeadingDownloadLeads = FindViewById<TextView>(Resource.Id.txtViewHeadingDownloadLeads);
                btnSendLeads = FindViewById<Button>(Resource.Id.btnSendLeads);
                imgHomeButton = FindViewById<ImageButton>(Resource.Id.imgbDownloadLeadsHomeButton);

                // FONT SETTING.
                utility.SettingFonts(null, new TextView[] { txtViewHeadingDownloadLeads, txtSendLeadsto, txtProfileName, txtProfileEmail, txtSyncTime, txtSyncStatus, txtNotMyEmail }, new Button[] { btnSendLeads, btnSyncNow });

                // CLICKS AND EVENTS.
                imgHomeButton.Click += ImgHomeButton_Click;
                btnSendLeads.Click += BtnSendLeads_Click;
                btnSyncNow.Click += BtnSyncNow_Click;
                txtNotMyEmail.Click += TxtNotMyEmail_Click;
                // Registered here so each handler is attached once, when the layout is first
                // bound.
                txtNotMyEmail.SetBackgroundResource(Resource.Drawable.visitor_leadsTWO);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Opens ProfileActivity with "EmailNotSet" set to true and closes this screen, so going
        /// back does not return here.
        /// </summary>
        private void TxtNotMyEmail_Click(object sender, EventArgs e)
        {
            try
            {
                var intent = new Intent(this, typeof(ProfileActivity));
                intent.PutExtra("EmailNotSet", true);
                this.StartActivity(intent);
                base.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void BtnSyncNow_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts the sync without awaiting it. Exceptions thrown inside the sync are
                // handled by SyncDataNow's own catch.
                SyncDataNow();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void BtnSendLeads_Click(object sender, EventArgs e)
        {
            try
            {
                // Sends the leads with the owner option as the recipient value.
                PostSendLeads(AppResource.AlertBoxSendLeadOptionOwner);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgHomeButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the home screen and finishes this activity.
                this.StartActivity(typeof(HomeActivity));
                base.Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        #region DEVICE METHOD
        /// <summary>
        /// Replaces the normal back navigation with a confirmation dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            var alertclose = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AppCompatAlertDialogStyle);
            alertclose.SetTitle(AppResource.ClosingHeader);
            alertclose.SetMessage(AppResource.ConfirmClosing);
            // The positive button carries the cancel text and does nothing, so the dialog simply
            // closes.
            alertclose.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {

            });

            alertclose.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                // The negative button carries the confirm text and ends the whole process with
                // exit code 0, not just this activity.
                System.Environment.Exit(0);
            });
            //Show the alert dialog to the user and wait for response.
            alertclose.Create().Show();
        }
        #endregion

        #region SEND TO SERVER
        /// <summary>
        /// Purpose: This will send the leads to the server.
        /// </summary>
        public async void PostSendLeads(string sentTo)
        {
            // Runs as async void from the button handler. Every outcome, including network and
            // parse errors, ends in the finally block, which dismisses the overlay.
            try
            {
                // SHOW PROGRESS DIALOG.
                Show_Overlay();

                string deviceKey = null;
                // GET DEVICE KEY.
                var showdata = db.Table<LeadRetrieval>().Where(z => z.ShowName == currentShowName).FirstOrDefault();
                if (showdata != null)
                {
                    deviceKey = showdata.DeviceKey;
                }
                // The request body is a JSON object with "device_key" and "send_to" fields.
                var post_leads = JsonConvert.SerializeObject(new SendLeadsRootObject { device_key = deviceKey, send_to = sentTo });

                var sh = new ServiceHelper();
                JObject jsonResult = null;
                // With no connection, the overlay is dismissed and a toast is shown before
                // returning. The finally block still runs and calls Dismiss on the same dialog.
                if (!utility.CheckInternetConnection(this))
                {
                    pd.Dismiss();
                    Toast.MakeText(this, AppResource.NetworkError, ToastLength.Short).Show();
                    return;
                }
                else
                {
                    // The final argument is passed to ServiceHelper.PostRequest as true; the
                    // returned string is the raw response body.
                    var result = await sh.PostRequest(post_leads, "send_leads", true);
                    // A null or empty reply, or one containing the not-found or server-error text,
                    // is not parsed as JSON. In that case the finally below closes the overlay.
                    if (result != null && result != string.Empty && !result.Contains(AppResource.ErrorPageNotFound) && !result.Contains(AppResource.ErrorInternalServerError))
                    {
                        jsonResult = JObject.Parse(result);

                        // A reply without a "success" key falls through without a message; the
                        // finally below closes the overlay.
                        if (jsonResult["success"] != null)
                        {
                            // Only a boolean "success" value chooses between the success and
                            // failure toasts. Each branch dismisses the overlay before showing its
                            // message.
                            if ((bool)jsonResult["success"] == true)
                            {
                                // SEND LEADS SUCCEED.
                                pd.Dismiss();
                                Toast.MakeText(this, AppResource.SendLeadsSuccess, ToastLength.Short).Show();
                            }
                            else
                            {
                                pd.Dismiss();
                                Toast.MakeText(this, AppResource.SendLeadsFail, ToastLength.Short).Show();
                            }
                        }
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

        /// <summary>
        /// Shows a non-cancellable spinner with the sending-mail message and stores it in pd, so
        /// PostSendLeads can dismiss it later.
        /// </summary>
        public void Show_Overlay()
        {
            try
            {
                pd = new ProgressDialog(this);
                pd.SetMessage(AppResource.SendingMailOverlayMessage);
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
        /// Tries to open a read stream to a fixed web address. It returns true when the stream
        /// opens, and false after logging the error otherwise.
        /// </summary>
        public Boolean CheckInternet()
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

    }
}
