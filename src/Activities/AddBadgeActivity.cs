/*
 * Lets the user type a badge ID by hand and saves it as a new record in the local SQLite database,
 * with the target table chosen by the "From" extra the activity was started with. OnCreate opens
 * the connection and copies the intent extras into fields. FindControlsById then wires the Done
 * and home buttons, and both handlers route to the same three save methods. Value "1" stores an
 * access-control attendee with a duplicate check, "2" stores a session attendee built from the
 * matching SessionTracking row, and any other value stores a lead. A save that succeeds clears the
 * field and opens HomeActivity.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Java.Util;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using SQLite;
using static Android.Manifest;
using Android.Graphics;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "AddBadgeActivity")]
    public class AddBadgeActivity : Activity
    {
        private Utility utility;
        private TextView txtViewHeadingBadgeID;
        private EditText txtAccessKey;
        private Button btnDone;
        private ImageButton imgHomeButton;
        /// <summary>
        /// Show name read from shared preferences in OnCreate; only the lead record uses it, and it
        /// stays null when the preference is absent.
        /// </summary>
        string showName;
        private string databaseName = AppResource.GaltaVelDatabaseName;

        private SQLiteConnection db;
        /// <summary>
        /// Numeric form of currentSessionId, used only to look up the SessionTracking row; attendee
        /// records store the string form instead.
        /// </summary>
        int sessionId = 0;
        /// <summary>
        /// Selects which save method both buttons call. It stays empty when there is no intent and
        /// is null when the extra is missing, and either case falls through to the lead path.
        /// </summary>
        private string fromScreenFlag = string.Empty;
        string currentSessionId = string.Empty;
        /// <summary>
        /// Together with currentSessionId and the typed key, this scopes the access-control
        /// duplicate lookup.
        /// </summary>
        string currentSessionName = string.Empty;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Android requires window features to be requested before any content is set, so this
            // call must come before SetContentView.
            Window.RequestFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_add_badgeid);
            this.RequestedOrientation = ScreenOrientation.Portrait;

            utility = new Utility();
            // The connection stays open for the activity's lifetime and is shared by all three
            // save methods.
            db = new SQLiteConnection(utility.GetDBPath(databaseName), true);

            if (Intent != null)
            {
                fromScreenFlag = Intent.GetStringExtra("From");
                currentSessionId = Intent.GetStringExtra("AccessSessionID");
                // Convert.ToInt32 returns 0 for a null extra but throws for text that is not a
                // number. The exception is raised here in OnCreate, which has no catch around it.
                sessionId = Convert.ToInt32(currentSessionId);
                currentSessionName = Intent.GetStringExtra("AccessSessionName");
            }

            // Controls are looked up only after SetContentView, so the layout's views exist; this
            // step also attaches both button handlers.
            FindControlsById();
            showName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);

            // SetStatusBarColor exists from API 21 on, so older devices keep the theme's status
            // bar.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorPrimary));
            }
        }

        //To find controls by id
        void FindControlsById()
        {
            // If a view id is missing from the layout, the exception is logged and any handler
            // attached after the failing line is never wired.
            try
            {
                txtViewHeadingBadgeID = FindViewById<TextView>(Resource.Id.txtViewHeadingBadgeID);
                txtAccessKey = FindViewById<EditText>(Resource.Id.txt_EditAccessKey);
                btnDone = FindViewById<Button>(Resource.Id.btnDone);
                imgHomeButton = FindViewById<ImageButton>(Resource.Id.ImgBtnHomeButton);

                // Only the heading, the input and Done get the custom fonts; the home control is
                // an image button.
                TextView[] txtviews = { txtViewHeadingBadgeID };
                EditText[] editexts = { txtAccessKey };
                Button[] btns = { btnDone };

                utility.SettingFonts(editexts, txtviews, btns);

                btnDone.Click += BtnDone_Click;
                imgHomeButton.Click += ImgHomeButton_Click;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// The home button saves whatever was typed before it navigates away, so leaving by this
        /// route still records the entry. An empty ID is skipped.
        /// </summary>
        private void ImgHomeButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (fromScreenFlag == "1")
                    AddAccessControlBadgeID();
                else if (fromScreenFlag == "2")
                    AddSessionBadgeID();
                else
                    AddBadgeID();

                // HomeActivity is opened even when the field was empty or a duplicate was found,
                // so this route leaves the screen unless a save throws.
                StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        //Done button event
        private void BtnDone_Click(object sender, EventArgs e)
        {
            try
            {
                // This uses the same routing as the home button: "1" saves an access-control
                // entry, "2" a session attendee, and any other value, including empty or null,
                // saves a lead. Unlike the home button, Done stays on this screen when nothing was
                // saved.
                if (fromScreenFlag == "1")
                    AddAccessControlBadgeID();
                else if (fromScreenFlag == "2")
                    AddSessionBadgeID();
                else
                    AddBadgeID();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Builds an AttendeeScanMaster from the typed key. The session name, start time, room,
        /// activation code and show name are copied from the SessionTracking row whose SessionId
        /// equals sessionId, and the contact fields start empty.
        /// </summary>
        private void AddSessionBadgeID()
        {
            // An empty field saves nothing, as for a lead.
            if (string.IsNullOrEmpty(txtAccessKey.Text))
            {
                return;
            }
            // The field reads below need this row to exist. With no match, FirstOrDefault gives
            // null and the resulting exception reaches the calling handler's catch.
            var sessionDetail = db.Table<SessionTracking>().Where(x => x.SessionId == sessionId).FirstOrDefault();

            AttendeeScanMaster attendeeScanInfo = new AttendeeScanMaster();

            // Each scan gets a fresh GUID, so two entries with the same key still get different
            // GUIDs.
            attendeeScanInfo.AttendeeGUId = Convert.ToString(Guid.NewGuid());
            attendeeScanInfo.AttendeeFirstName = string.Empty;
            attendeeScanInfo.AttendeeLastName = string.Empty;
            attendeeScanInfo.AttendeeCompany = string.Empty;
            attendeeScanInfo.AttendeeJobTitle = string.Empty;
            attendeeScanInfo.AttendeeEmail = string.Empty;
            attendeeScanInfo.AttendeeMobile = string.Empty;
            attendeeScanInfo.AttendeePhone = string.Empty;
            attendeeScanInfo.AttendeeKey = txtAccessKey.Text;
            attendeeScanInfo.AttendeeSessionId = currentSessionId;
            attendeeScanInfo.AttendeeSessionName = sessionDetail.SessionName;
            attendeeScanInfo.AttendeeSessionTime = Convert.ToString(sessionDetail.SessionTimeStart);
            attendeeScanInfo.AttendeeRoom = sessionDetail.SessionRoom;
            attendeeScanInfo.AttendeeActCode = sessionDetail.ActivationCode;
            attendeeScanInfo.AttendeeCreatedOn = DateTime.Now;
            attendeeScanInfo.AttendeeShowName = sessionDetail.ShowName;
            attendeeScanInfo.Flag = (int)FalgEnum.Added;

            // Insert returns the number of rows added, so a value of 1 means the record was
            // written.
            int i = db.Insert(attendeeScanInfo);
            if (i >= 1)
            {
                if (!string.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null)))
                {
                    var config_SoundState = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_SoundState", null) == ConfigEntity.UISwitchValues.ElementAt(0);
                }
                txtAccessKey.Text = string.Empty;
                StartActivity(typeof(HomeActivity));
                Finish();
            }
        }

        /// <summary>
        /// Looks up an AccessAttendeeScanMaster row with the same key, session id and session name,
        /// then takes one of three paths. It inserts a new UnAuthorized entry when no row exists,
        /// refreshes the row in place when its AttendeeCreatedOn is "00" or empty, and shows the
        /// duplicate dialog for any other match.
        /// </summary>
        private void AddAccessControlBadgeID()
        {
            string attendeeKey = txtAccessKey.Text;
            // An empty field saves nothing, as for a lead.
            if (string.IsNullOrEmpty(attendeeKey))
            {
                return;
            }

            var attendeeDetails = db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeKey == attendeeKey &&
                                                                        z.AttendeeSessionName == currentSessionName &&
                                                                        z.AttendeeSessionId == currentSessionId).FirstOrDefault();

            if (attendeeDetails == null)
            {
                AccessAttendeeScanMaster accessAttendeeScanMaster = new AccessAttendeeScanMaster();

                accessAttendeeScanMaster.AttendeeGUId = System.Guid.NewGuid().ToString();
                accessAttendeeScanMaster.AttendeeFirstName = string.Empty;
                accessAttendeeScanMaster.AttendeeLastName = string.Empty;
                accessAttendeeScanMaster.AttendeeCompany = string.Empty;
                accessAttendeeScanMaster.AttendeeJobTitle = string.Empty;
                accessAttendeeScanMaster.AttendeeEmail = string.Empty;
                accessAttendeeScanMaster.AttendeeMobile = string.Empty;
                accessAttendeeScanMaster.AttendeePhone = string.Empty;
                accessAttendeeScanMaster.AttendeeKey = attendeeKey;
                accessAttendeeScanMaster.AttendeeSessionId = currentSessionId;
                accessAttendeeScanMaster.AttendeeSessionName = currentSessionName;
                accessAttendeeScanMaster.AttendeeSessionTime = string.Empty;
                accessAttendeeScanMaster.AttendeeRoom = string.Empty;
                accessAttendeeScanMaster.AttendeeActCode = string.Empty;
                // The creation time is stored as text in the sortable "s" pattern
                // (yyyy-MM-ddTHH:mm:ss), whereas the session and lead saves assign DateTime.Now
                // directly.
                accessAttendeeScanMaster.AttendeeCreatedOn = DateTime.Now.ToString("s");
                accessAttendeeScanMaster.AttendeeShowName = string.Empty;
                // A key typed by hand is recorded with entry type "UnAuthorized".
                accessAttendeeScanMaster.AttendeeEntryType = "UnAuthorized";
                accessAttendeeScanMaster.Flag = (int)FalgEnum.Added;

                db.Insert(accessAttendeeScanMaster);
                var ID = db.Table<AccessAttendeeScanMaster>().Max(x => x.AttendeeId);

                txtAccessKey.Text = string.Empty;
                string continueScan = ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_ContinueScan", null);
                StartActivity(typeof(HomeActivity));
                return;
            }

            //Access duplicate entry
            if (attendeeDetails.AttendeeCreatedOn == "00" || string.IsNullOrEmpty(attendeeDetails.AttendeeCreatedOn))
            {
                attendeeDetails.AttendeeGUId = Convert.ToString(Guid.NewGuid());
                attendeeDetails.AttendeeCompany = string.Empty;
                attendeeDetails.AttendeeJobTitle = string.Empty;
                attendeeDetails.AttendeeEmail = string.Empty;
                attendeeDetails.AttendeeMobile = string.Empty;
                attendeeDetails.AttendeePhone = string.Empty;
                attendeeDetails.AttendeeKey = attendeeKey;
                attendeeDetails.AttendeeSessionTime = string.Empty;
                attendeeDetails.AttendeeRoom = string.Empty;
                attendeeDetails.AttendeeCreatedOn = DateTime.Now.ToString("s");
                attendeeDetails.AttendeeShowName = string.Empty;

                // The UPDATE matches on the same key, session id and session name as the lookup,
                // so every row sharing those three values is rewritten and its Flag set back to
                // Added. Query runs the statement, and the list it returns is not used.
                db.Query<AccessAttendeeScanMaster>("update AccessAttendeeScanMaster set AttendeeGUId = ?, AttendeeCompany = ?, AttendeeJobTitle = ?, AttendeeEmail = ?, AttendeeMobile = ?, AttendeePhone = ?, AttendeeRoom = ?, AttendeeCreatedOn = ?, AttendeeShowName = ?, Flag = ? WHERE AttendeeKey = ? and AttendeeSessionId =? and AttendeeSessionName = ?", attendeeDetails.AttendeeGUId, attendeeDetails.AttendeeCompany, attendeeDetails.AttendeeJobTitle, attendeeDetails.AttendeeEmail, attendeeDetails.AttendeeMobile, attendeeDetails.AttendeePhone, attendeeDetails.AttendeeRoom, attendeeDetails.AttendeeCreatedOn, attendeeDetails.AttendeeShowName, (int)FalgEnum.Added, attendeeDetails.AttendeeKey, currentSessionId, currentSessionName);
                txtAccessKey.Text = string.Empty;
                StartActivity(typeof(HomeActivity));
                Finish();
            }
            else
            {
                // The field keeps the typed key, so the user can correct it after dismissing the
                // dialog.
                this.ShowDuplicateDialogPopup();
            }
        }

        /// <summary>
        /// Shows an information dialog whose only button closes it; nothing is saved or cleared.
        /// </summary>
        private void ShowDuplicateDialogPopup()
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(this, Resource.Style.PopupThemeMessage);

            dialog.SetTitle(AppResource.DuplicateScanned);
            dialog.SetMessage(AppResource.AttendeeMessage);

            dialog.SetPositiveButton(AppResource.OkMessage, delegate
            {
                return;
            });

            Dialog scanDialog = dialog.Create();
            scanDialog.Show();
        }

        //Guest scan add button for create contact details
        private void AddBadgeID()
        {
            // Saves the typed key as a LeadScanMaster with empty contact fields, the show name
            // from preferences and the stored activation code. It then records the new row's id
            // under CurrentLeadID.
            if (!string.IsNullOrEmpty(txtAccessKey.Text))
            {
                LeadScanMaster leadScanMaster = new LeadScanMaster();

                leadScanMaster.LeadGUId = Convert.ToString(Guid.NewGuid());
                leadScanMaster.LeadFirstName = string.Empty;
                leadScanMaster.LeadLastName = string.Empty;
                leadScanMaster.LeadCompany = string.Empty;
                leadScanMaster.LeadJobTitle = string.Empty;
                leadScanMaster.LeadPhone = string.Empty;
                leadScanMaster.LeadEmail = string.Empty;
                leadScanMaster.LeadMobile = string.Empty;
                leadScanMaster.LeadKey = txtAccessKey.Text;
                leadScanMaster.LeadPLink = string.Empty;
                leadScanMaster.LeadShowName = showName;
                leadScanMaster.LeadActCode = ActivationActivity.sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                leadScanMaster.LeadExbhitorName = string.Empty;
                leadScanMaster.LeadNotes = null;
                leadScanMaster.LeadCreatedOn = DateTime.Now;
                leadScanMaster.LeadVoiceMemo = string.Empty;
                leadScanMaster.LeadSession = string.Empty;
                leadScanMaster.Flag = (int)FalgEnum.Added;

                if (db.Insert(leadScanMaster) > 0)
                {
                    // Of the three save paths, only this one shows a confirmation toast.
                    Toast.MakeText(this, AppResource.AddBadge, ToastLength.Long).Show();

                    txtAccessKey.Text = string.Empty;
                    // The newest lead is taken to be the one with the highest LeadId: if this
                    // insert gets id 8 and no larger id exists, "8" is saved as CurrentLeadID.
                    var ID = db.Table<LeadScanMaster>().Max(x => x.LeadId);
                    // Commit writes synchronously, so the id is stored before HomeActivity starts.
                    ActivationActivity.sharedPreferences.Edit().PutString("CurrentLeadID", ID.ToString()).Commit();
                    StartActivity(typeof(HomeActivity));
                    Finish();
                }
            }
        }

        /// <summary>
        /// Back does not return to the previous screen; it asks for confirmation instead. The
        /// positive ClosingCancel button only dismisses the dialog, while the negative
        /// ClosingConfirm button ends the whole process with Environment.Exit(0).
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(this, Resource.Style.PopupThemeMessage);
            dialog.SetTitle(AppResource.ClosingHeader);
            dialog.SetMessage(AppResource.ConfirmClosing);

            dialog.SetPositiveButton(AppResource.ClosingCancel, delegate
            {
                return;
            });

            dialog.SetNegativeButton(AppResource.ClosingConfirm, delegate
            {
                System.Environment.Exit(0);
            });

            Dialog leaveApp = dialog.Create();
            leaveApp.Show();
        }
    }
}
