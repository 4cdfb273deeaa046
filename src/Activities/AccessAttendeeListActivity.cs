/*
 * Shows the attendee list for the current access-control session by downloading it from a web
 * service, merging it into a local SQLite table and listing the session's rows from that table.
 * OnCreate opens the database, reads the session id from shared preferences, looks up the session
 * name and starts the asynchronous download, and the refresh button reruns the same download. Each
 * download inserts unseen access keys, updates the entry time of known ones, then reloads, filters
 * and sorts the rows before rebuilding the letter index and the list adapter. The All, Checked and
 * UnChecked tabs filter the in-memory list from the last download, and each view rebuilds mapIndex
 * before DisplayIndex and the index taps read it.
 */
using System;
using Android.App;
using Android.Widget;
using Android.Content;
using Android.OS;
using SydeNex.Droid.Model;
using SQLite;
using System.Linq;
using Android.Graphics;
using SydeNex.Droid.Adapters;
using System.Collections.Generic;
using Android.Views;
using Newtonsoft.Json.Linq;
using SydeNex.Droid.Helpers;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V4.Content;

namespace SydeNex.Droid.Activities
{
    /// <summary>
    /// Screen that lists one session's authorized attendees with a tappable first-letter side index
    /// and three filter tabs.
    /// </summary>
    [Activity(Label = "AccessAttendeeListActivity")]
    public class AccessAttendeeListActivity : Activity, IDialogInterfaceOnDismissListener
    {
        /// <summary>
        /// The session's attendees with a non-empty first name, sorted by first name, as loaded by
        /// the last download; the tab handlers filter this list instead of querying the database
        /// again.
        /// </summary>
        private List<AccessAttendeeScanMaster> lstAccessAttendeeScanMaster;
        private ListView lstAccessAttendees;
        /// <summary>
        /// Maps each first letter to the position of the first name starting with it in the list
        /// currently shown; rebuilt for every view so positions match the adapter.
        /// </summary>
        Dictionary<string, int> mapIndex;
        AccessAttendeeAdaptor adapterListingItem;
        private string databaseName = AppResource.GaltaVelDatabaseName;
        private ImageButton btnRefresh, imgHomeButton;
        /// <summary>
        /// First names of the rows in the current adapter, in display order, so index positions
        /// line up with list positions.
        /// </summary>
        private string[] accessList;
        private TextView txtViewPageName, txtViewAll, txtViewChecked, txtViewUnChecked;
        /// <summary>
        /// Opened once in OnCreate and shared by every query and write in this activity.
        /// </summary>
        private SQLiteConnection db;
        private Utility utility;
        private int sessionID;
        /// <summary>
        /// Text form of sessionID, compared against the string AttendeeSessionId column.
        /// </summary>
        private string strSessionID;
        /// <summary>
        /// Stays null when no AccessControl row matches the session id.
        /// </summary>
        private string CurrentSessionName;
        /// <summary>
        /// Replaced by each Show_Overlay call; the finally in the download dismisses whichever
        /// dialog it holds at that point.
        /// </summary>
        private ProgressDialog pd;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.AccessAttendeeListActivity);
            utility = new Utility();
            FindControlsById();
            lstAccessAttendeeScanMaster = new List<AccessAttendeeScanMaster>();
            // The second argument tells sqlite-net to store DateTime values as ticks.
            db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
            // The preference must already hold the session id as an integer string, because
            // int.Parse throws on a missing or non-numeric value and OnCreate has no catch.
            sessionID = int.Parse(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_AccessSessionID", null));
            AccessControl ac = db.Table<AccessControl>().Where(t => t.SessionId == sessionID).FirstOrDefault();
            if (ac != null)
            {
                this.CurrentSessionName = ac.SessionName;
            }
            strSessionID = sessionID.ToString();
            // The download is async void, so OnCreate returns at its first await and the list
            // stays empty until the continuation fills it; without a connection nothing is loaded.
            GetAPIAttendeesListIntoDatabase();
            // The status bar colour calls are only made on Lollipop and later.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.attendeeList_buttonBackground));
            }

        }
        /// <summary>
        /// Must run after SetContentView so the views exist and after utility is created, because
        /// both the font setup and the catch use it.
        /// </summary>
        protected void FindControlsById()
        {
            try
            {
                txtViewPageName = FindViewById<TextView>(Resource.Id.txtViewAccessAttendee);
                btnRefresh = FindViewById<ImageButton>(Resource.Id.btnRefreshAccessAttendeeList);
                imgHomeButton = FindViewById<ImageButton>(Resource.Id.imgbtnHomeAccessAttendeeList);
                lstAccessAttendees = FindViewById<ListView>(Resource.Id.lstViewAccessAttendees);
                txtViewChecked = FindViewById<TextView>(Resource.Id.txtViewCheckedAttendee);
                txtViewAll = FindViewById<TextView>(Resource.Id.txtViewAllAttendee);
                txtViewUnChecked = FindViewById<TextView>(Resource.Id.txtViewunCheckedAttendee);
                btnRefresh.Visibility = ViewStates.Visible;
                btnRefresh.SetBackgroundResource(Resource.Drawable.ic_navigation_refresh);
                txtViewPageName.Text = AppResource.AttendeesText;
                // Handlers are attached only here, and this runs once from OnCreate, so each tap
                // fires its handler once.
                btnRefresh.Click += BtnRefresh_Click;
                txtViewAll.Click += TxtViewAll_Click;
                txtViewChecked.Click += TxtViewChecked_Click;
                imgHomeButton.Click += ImgHomeButton_Click; ;
                txtViewUnChecked.Click += TxtViewUnChecked_Click;
                utility.SettingFonts(null, new TextView[] { txtViewAll, txtViewChecked, txtViewUnChecked, txtViewPageName }, null);
            }
            catch (Exception e)
            {
                utility.LogError(DateTime.Now.ToString(), e.Message.ToString(), this.ToString() + " " + e.TargetSite.ToString(), e);
            }
        }
        private void ImgHomeButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Finishing after starting home keeps this screen off the back stack.
                StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        private void BtnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                // Reruns the whole download and merge; failures inside it are logged by that
                // method's own catch.
                GetAPIAttendeesListIntoDatabase();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        #region GetAttendeesListIntoDatabase
        /// <summary>
        /// Needs a connection and an AccessControl row for the session, since its device key,
        /// activation code and show name feed the request and every new row.
        /// </summary>
        public async void GetAPIAttendeesListIntoDatabase()
        {
            try
            {
                if (utility.CheckInternetConnection(this))
                {
                    // The overlay cannot be cancelled. The finally below dismisses it once the list
                    // is rebuilt or an exception is thrown.
                    Show_Overlay();
                    AccessControl accessController = db.Table<AccessControl>().Where(t => t.SessionId == sessionID).FirstOrDefault();
                    string activationCode = accessController.ActivationCode;
                    var apiHelper = new ServiceHelper();
                    var attendeeListJson = string.Empty;
                    // For a device key "abc" and session 42 the path is "/abc/42", sent with the
                    // "authorized_attendees" endpoint name.
                    string url = "/" + accessController.DeviceKey + "/" + Convert.ToString(this.sessionID);
                    attendeeListJson = await apiHelper.GetRequest(url, "authorized_attendees", true);
                    // A null, empty or error-page response skips the merge, but the list below is
                    // still rebuilt from rows already stored.
                    if (attendeeListJson != null && attendeeListJson!=string.Empty)
                    {
                        if (!attendeeListJson.Contains(AppResource.ErrorPageNotFound) && !attendeeListJson.Contains(AppResource.ErrorInternalServerError))
                        { JObject attendeesList = JObject.Parse(attendeeListJson);
                            // A response without an "attendees" array merges nothing.
                            if (attendeesList["attendees"] != null)
                            {
                                foreach (JToken authorized_attendees in attendeesList["attendees"])
                                {

                                    // Only fname, lname, access_key and entry_time come from the
                                    // JSON; the session fields come from this activity and the
                                    // rest are blank.
                                    AccessAttendeeScanMaster accessAttendeelist = new AccessAttendeeScanMaster();
                                    accessAttendeelist.AttendeeGUId = string.Empty;
                                    accessAttendeelist.AttendeeFirstName = (string)authorized_attendees["fname"];
                                    accessAttendeelist.AttendeeLastName = (string)authorized_attendees["lname"];
                                    accessAttendeelist.AttendeeCompany = string.Empty;
                                    accessAttendeelist.AttendeeJobTitle = string.Empty;
                                    accessAttendeelist.AttendeeEmail = string.Empty;
                                    accessAttendeelist.AttendeeMobile = string.Empty;
                                    accessAttendeelist.AttendeePhone = string.Empty;
                                    accessAttendeelist.AttendeeKey = (string)authorized_attendees["access_key"];
                                    accessAttendeelist.AttendeeSessionId = this.sessionID.ToString();
                                    accessAttendeelist.AttendeeSessionName = this.CurrentSessionName;
                                    accessAttendeelist.AttendeeSessionTime = string.Empty;
                                    accessAttendeelist.AttendeeRoom = string.Empty;
                                    accessAttendeelist.AttendeeActCode = activationCode;
                                    accessAttendeelist.AttendeeCreatedOn = (string)authorized_attendees["entry_time"];
                                    accessAttendeelist.AttendeeShowName = accessController.ShowName;
                                    accessAttendeelist.AttendeeEntryType = AppResource.EntryType;
                                    accessAttendeelist.Flag = (int)FalgEnum.NoAction;
                                    // An existing row is matched on session name, session id and
                                    // access key together, so the same key in another session is a
                                    // separate row.
                                    AccessAttendeeScanMaster attendeeData = db.Table<AccessAttendeeScanMaster>().Where(t => t.AttendeeSessionName == this.CurrentSessionName && t.AttendeeSessionId == this.strSessionID && t.AttendeeKey == accessAttendeelist.AttendeeKey).FirstOrDefault();
                                    if (attendeeData == null)
                                    {
                                        db.Insert(accessAttendeelist);
                                    }
                                    else if(!string.IsNullOrEmpty(accessAttendeelist.AttendeeCreatedOn))
                                    {
                                        // Known attendees are only updated when the server sends a
                                        // non-empty entry time, which also resets Flag to
                                        // NoAction; rows missing from the response are never
                                        // deleted.
                                        db.Query<AccessAttendeeScanMaster>("update AccessAttendeeScanMaster set AttendeeCreatedOn = ?, Flag = ? WHERE AttendeeKey = ? and AttendeeSessionName = ? and AttendeeSessionId = ?", accessAttendeelist.AttendeeCreatedOn, (int)FalgEnum.NoAction, accessAttendeelist.AttendeeKey, this.CurrentSessionName, this.strSessionID);
                                    }
                                }
                            }

                        }
                    }
                    // The rebuilt list is unfiltered, so the All tab is highlighted to match.
                    SetTextViews(AppResource.AttendeeListAll);
                    // Loads every stored row for the session, including rows merged by earlier
                    // downloads.
                    lstAccessAttendeeScanMaster = db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeSessionId == strSessionID).ToList();

                    // Rows with an empty or null first name are dropped here, so the All view, the
                    // letter index and both filters only ever see named attendees. This also keeps
                    // Substring(0, 1) in GetIndexList from failing on a missing name.
                    lstAccessAttendeeScanMaster = lstAccessAttendeeScanMaster.Where(x => !string.IsNullOrEmpty(x.AttendeeFirstName)).OrderBy(x => x.AttendeeFirstName).ToList();

                    // accessList, GetIndexList and DisplayIndex must run in this order, since the
                    // index is built from these names.
                    accessList = lstAccessAttendeeScanMaster.Select(x => x.AttendeeFirstName).ToArray();

                    GetIndexList(accessList);

                    DisplayIndex();

                    // A new adapter is built from the freshly loaded list each time.
                    adapterListingItem = new AccessAttendeeAdaptor(this, lstAccessAttendeeScanMaster);
                    lstAccessAttendees.Adapter = adapterListingItem;
                    accessController = null;
                    activationCode = null;
                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            finally
            {
                // Runs whether the merge finished or threw, so the dialog in pd is dismissed after
                // a download attempt.
                if (pd != null)
                {
                    pd.Dismiss();
                }
            }
        }

        #endregion

        #region Show_Overlay_Refresh_AttendeeList
        /// <summary>
        /// Shows an indeterminate spinner that back presses and outside taps cannot close while the
        /// download runs.
        /// </summary>
        public void Show_Overlay()
        {
            try
            {
                pd = new ProgressDialog(this);
                pd.SetMessage(AppResource.RefreshAttendeeListOverlayMessage);
                pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                pd.Indeterminate = true;
                pd.SetCanceledOnTouchOutside(false);
                pd.SetCancelable(false);
                pd.Show();
            }
            catch (Exception e)
            {
                utility.LogError(DateTime.Now.ToString(), e.Message.ToString(), this.ToString() + " " + e.TargetSite.ToString(), e);
            }
        }
        #endregion

        /// <summary>
        /// Empty implementation of the dismiss-listener interface.
        /// </summary>
        public void OnDismiss(IDialogInterface dialog)
        {
        }
        #region SetTextViews
        /// <summary>
        /// Resets all three tabs to white with the accent text colour, then inverts the one
        /// matching type; an unmatched type leaves none highlighted.
        /// </summary>
        private void SetTextViews(string type)
        {
            txtViewAll.SetBackgroundColor(Color.White);
            txtViewAll.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.attendeeList_buttonBackground));
            txtViewChecked.SetBackgroundColor(Color.White);
            txtViewChecked.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.attendeeList_buttonBackground));
            txtViewUnChecked.SetBackgroundColor(Color.White);
            txtViewUnChecked.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.attendeeList_buttonBackground));
            if (type == AppResource.AttendeeListAll)
            {
                txtViewAll.SetBackgroundResource(Resource.Color.attendeeList_buttonBackground);
                txtViewAll.SetTextColor(Color.White);
            }
            else if (type == AppResource.Checked)
            {
                txtViewChecked.SetBackgroundResource(Resource.Color.attendeeList_buttonBackground);
                txtViewChecked.SetTextColor(Color.White);
            }
            else if (type == AppResource.UnChecked)
            {
                txtViewUnChecked.SetBackgroundResource(Resource.Color.attendeeList_buttonBackground);
                txtViewUnChecked.SetTextColor(Color.White);
            }
        }
        #endregion

        /// <summary>
        /// Records the first index of each leading character, so ["Adam", "Alice", "Bob"] gives
        /// {"A": 0, "B": 2}; keys are case-sensitive and every name needs at least one character.
        /// </summary>
        private void GetIndexList(string[] accessList)
        {
            mapIndex = new Dictionary<string, int>();
            for (int i = 0; i < accessList.Length; i++)
            {
                string firstChar = accessList[i].Substring(0, 1);
                if (!mapIndex.ContainsKey(firstChar))
                {
                    mapIndex.Add(firstChar, i);
                }
            }
        }

        /// <summary>
        /// Clears the side index and adds one TextView per key in mapIndex, so it must follow
        /// GetIndexList.
        /// </summary>
        private void DisplayIndex()
        {
            LinearLayout indexLayout = (LinearLayout)FindViewById(Resource.Id.side_index);

            indexLayout.RemoveAllViewsInLayout();

            List<string> indexList = new List<string>(mapIndex.Keys);
            foreach (string index in indexList)
            {
                TextView textView = new TextView(this);
                textView.SetText(index, TextView.BufferType.Normal);
                // Wired to Touch rather than Click, so the handler runs for each touch event of a
                // gesture.
                textView.Touch += TextViewClick;
                indexLayout.AddView(textView);
            }
        }

        /// <summary>
        /// Scrolls the list to the first row whose name starts with the touched letter and flashes
        /// that letter in a toast.
        /// </summary>
        public void TextViewClick(object sender, EventArgs e)
        {
            TextView selectedIndex = (TextView)sender;
            lstAccessAttendees.SetSelection(mapIndex[selectedIndex.Text]);
            Toast toast = Toast.MakeText(this, selectedIndex.Text, ToastLength.Short);
            toast.Show();

            Android.OS.Handler handler = new Android.OS.Handler();
            Action runnable = () =>
            {
                toast.Cancel();
            };
            // Cancels the toast after 300 ms, shorter than a normal short toast.
            handler.PostDelayed(runnable, 300);
        }

        /// <summary>
        /// Shows the full list from the last download again without contacting the server.
        /// </summary>
        private void TxtViewAll_Click(object sender, EventArgs e)
        {
            try
            {
                SetTextViews(AppResource.AttendeeListAll);
                accessList = lstAccessAttendeeScanMaster.Select(x => x.AttendeeFirstName).ToArray();
                GetIndexList(accessList);
                DisplayIndex();
                adapterListingItem = new AccessAttendeeAdaptor(this, lstAccessAttendeeScanMaster);
                lstAccessAttendees.Adapter = adapterListingItem;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void TxtViewUnChecked_Click(object sender, EventArgs e)
        {
            try
            {
                SetTextViews(AppResource.UnChecked);
                // Attendees whose entry time is exactly "00" or null count as unchecked.
                var accessAttendee = lstAccessAttendeeScanMaster.Where(y => y.AttendeeCreatedOn == "00" || y.AttendeeCreatedOn == null).ToList();
                // Re-sorting keeps the index positions matching this filtered list.
                accessAttendee = accessAttendee.OrderBy(x => x.AttendeeFirstName).ToList();
                accessList = accessAttendee.Select(x => x.AttendeeFirstName).ToArray();
                GetIndexList(accessList);
                DisplayIndex();
                adapterListingItem = new AccessAttendeeAdaptor(this, accessAttendee);
                lstAccessAttendees.Adapter = adapterListingItem;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void TxtViewChecked_Click(object sender, EventArgs e)
        {
            try
            {
                SetTextViews(AppResource.Checked);
                // The complement of the unchecked filter, so an empty entry time counts as
                // checked.
                var accessAttendee = lstAccessAttendeeScanMaster.Where(y => y.AttendeeCreatedOn != "00" && y.AttendeeCreatedOn != null).ToList();
                accessAttendee = accessAttendee.OrderBy(x => x.AttendeeFirstName).ToList();
                accessList = accessAttendee.Select(x => x.AttendeeFirstName).ToArray();
                GetIndexList(accessList);
                DisplayIndex();
                adapterListingItem = new AccessAttendeeAdaptor(this, accessAttendee);
                lstAccessAttendees.Adapter = adapterListingItem;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Back does not simply finish the activity; it asks for confirmation first.
        /// </summary>
        public override void OnBackPressed()
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {
                //do nothing
            });

            // The negative button, labelled with the confirm text, ends the whole process through
            // Environment.Exit rather than finishing the activity; the positive button only closes
            // the dialog.
            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                System.Environment.Exit(0);   //close the app
            });

            alert.Create().Show();
        }
    }
}
