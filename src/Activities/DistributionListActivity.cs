/*
 * Shows the distribution entries stored for the current show in a local SQLite database, after
 * first pulling new entries from the "distribution_list" service when the device is online.
 * OnCreate sets up the views and opens the database. It then reads the show name from shared
 * preferences, looks up that show's device key and starts the asynchronous fetch. The fetch
 * inserts each returned entry not yet stored for the show and then binds that show's stored rows
 * through the nested adapter. A spinner dialog held in a field covers the fetch. Home and Add
 * leave the screen, and Back asks before ending the process.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helper;
using SydeNex.Droid.Helpers;
using SQLite;
using Android.Support.V7.App;
using SydeNex.Droid.Model;
using Plugin.CurrentActivity;
using Android;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Newtonsoft.Json.Linq;
using System.Linq;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using System.Text;
using static Android.Util.Xml;

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "DistributionListActivity")]
    public class DistributionListActivity : Activity
    {
        #region "variables declaration"
        private string databaseName = AppResource.GaltaVelDatabaseName;
        private TextView txtPageHeading, txtDistributionInfo;
        private ImageButton imgHomeButton;
        private Button btnAdd;
        private Utility utility;
        private SQLiteConnection db;
        /// <summary>
        /// Both are filled during OnCreate; deviceKey stays null when no LeadRetrieval row matches
        /// the show name.
        /// </summary>
        private string currentShowName, deviceKey;
        private ServiceHelper objServicehelper;
        /// <summary>
        /// Created only by Show_Overlay, which runs only on the online path, so it can still be
        /// null when the fetch ends.
        /// </summary>
        private ProgressDialog pd;
        private AdapterDistributionList adptrDistributionList;
        private ListView lstDistributionList;
        #endregion
        #region "on create event"
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.Window.RequestFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.DistributionListView);
            RequestedOrientation = ScreenOrientation.Portrait;
           
            utility = new Utility();
            // Must follow the Utility construction, because FindControlsById applies fonts through
            // utility, and must precede the fetch, which binds into lstDistributionList.
            FindControlsById();
            // The database has to be open before GetDeviceKey and the fetch, since both query it.
            db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
            currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
            // Runs before the fetch because the request query string is built from deviceKey.
            GetDeviceKey();
            // The method is async void, so OnCreate does not wait for it: it returns at the first
            // await and the remaining lines run while the request is pending.
            GetAPIDistributionListIntoDatabaseList();
            var count = db.Table<LeadRetrieval>().Select(a => a).Count();
            LeadRetrievalAPITask leadRetrievalAPITask = new LeadRetrievalAPITask();
            leadRetrievalAPITask.LeadRetrievalTask();
            // Version 21 is the first Android API level with Window.SetStatusBarColor, so older
            // devices keep the default status bar.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                this.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                this.Window.SetStatusBarColor(Resources.GetColor(Resource.Color.theme_color));             
            }
        }
        #endregion
        #region "Get Distribution List to Database List"
        /// <summary>
        /// Requests the list with the device key, parses the JSON and inserts unseen entries before
        /// rebinding the ListView; every exception is logged rather than thrown, and the finally
        /// block dismisses the spinner.
        /// </summary>
        public async void GetAPIDistributionListIntoDatabaseList()
        {
            try
            {
                if (utility.CheckInternetConnection(this))
                {
                    Show_Overlay();
                    JObject jsonResponse = null;
                    // If no row matches the show, item is null and reading ActivationCode throws;
                    // the catch logs it, the spinner is dismissed and the list is not bound.
                    var item = db.Table<LeadRetrieval>().Where(t => t.ShowName == currentShowName).FirstOrDefault();
                    var activationCode = item.ActivationCode;
                    objServicehelper = new ServiceHelper();
                    // With deviceKey null this yields "?device_key=", which is still sent.
                    string strapiUrl = "?device_key=" + deviceKey;
                    string result = await objServicehelper.GetRequest(strapiUrl, "distribution_list", true);
                    // A null or empty response skips parsing, but the list is still bound from
                    // what is already stored.
                    if (result != null && result != string.Empty)
                    {
                        jsonResponse = JObject.Parse(result);
                        // Any "authorized" key takes precedence over "distribution": a response of
                        // {"authorized": true, "distribution": [...]} inserts nothing because the
                        // else-if is never reached.
                        if (jsonResponse["authorized"] != null)
                        {
                            if (!(bool)jsonResponse["authorized"])
                            {
                                pd.Dismiss();
                                Toast.MakeText(this, (string)(jsonResponse["error_message"]), ToastLength.Short).Show();
                            }
                        }
                        else if (jsonResponse["distribution"] != null)
                        {
                            foreach (var results in jsonResponse["distribution"])
                            {
                                DistributionList dislist = new DistributionList();

                                dislist.FirstName = (string)results["fname"];
                                dislist.LastName = (string)results["lname"];
                                dislist.Email = (string)results["email"];
                                // Every entry coming from the service starts with the NoAction
                                // flag.
                                dislist.Flag = (int)FalgEnum.NoAction;

                                // Duplicates are detected on show name, first name, last name and
                                // email together; a second "Ann Lee ann@x" for the same show is
                                // skipped even if its activation code differs.
                                if (db.Table<DistributionList>().Where(t => t.Showname == currentShowName && t.FirstName == dislist.FirstName && t.LastName == dislist.LastName && t.Email == dislist.Email).Count() == 0)
                                {
                                    // Show name and activation code are set only on rows about to
                                    // be inserted; the duplicate query compares the show name
                                    // against currentShowName directly.
                                    dislist.Showname = currentShowName;
                                    dislist.ActivationCode = activationCode;
                                    db.Insert(dislist);
                                }
                            }
                            pd.Dismiss();
                        }
                        else
                        {
                            pd.Dismiss();
                        }
                    }
                    activationCode = null;
                    // Reached after any parsed response, including an unauthorized one, so stored
                    // rows are shown in every case.
                    BindDistributionList();
                }
                else
                {
                    // Offline, neither the request nor BindDistributionList runs, so the ListView
                    // has no adapter.
                    Toast.MakeText(this, AppResource.NetworkError, ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                // The log entry records the time, the message, and this activity's name joined to
                // the failing method.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            finally
            {
                // Covers the offline path, where the spinner was never created, and the exception
                // path, where it may still be showing.
                if (pd != null)
                {
                    pd.Dismiss();
                }
            }
        }
        #endregion
        #region "Find Controls By Id"
        /// <summary>
        /// Besides looking up views, sets the static texts and fonts and attaches the two click
        /// handlers; utility must already exist.
        /// </summary>
        private void FindControlsById()
        {
            imgHomeButton = FindViewById<ImageButton>(Resource.Id.imgHomeButton);
            lstDistributionList = FindViewById<ListView>(Resource.Id.lstDistributionList);
            btnAdd = FindViewById<Button>(Resource.Id.btnAdd);
            txtPageHeading = FindViewById<TextView>(Resource.Id.txtPageHeading);
            txtDistributionInfo = FindViewById<TextView>(Resource.Id.txtDistributionInfo);
            txtDistributionInfo.Text = AppResource.DistributionInfo;
            btnAdd.Text = AppResource.BtnAdd;
            var textControls = new[] { txtDistributionInfo, txtPageHeading };
            var textButtons = new[] { btnAdd };
            utility.SettingFonts(null, textControls, textButtons);
            imgHomeButton.Click += ImgHomeButton_Click;
            btnAdd.Click += BtnAdd_Click;
        }
        #endregion
        #region "Add button click event"
        /// <summary>
        /// This screen finishes as the add screen opens, so it is not kept on the back stack.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(AddDistributionListActivity));
            StartActivity(intent);
            Finish();
        }
        #endregion
        #region "Home button click event"
        private void ImgHomeButton_Click(object sender, EventArgs e)
        {
            this.StartActivity(typeof(HomeActivity));
            Finish();
        }
        #endregion
        #region "Get Device Key"
        /// <summary>
        /// Leaves deviceKey unchanged when the table is empty or no row has the current show name;
        /// a failed query is only logged.
        /// </summary>
        private void GetDeviceKey()
        {
            try
            {
                if (db.Table<LeadRetrieval>().Count() > 0)
                {
                    var item = db.Table<LeadRetrieval>().Where(z => z.ShowName == currentShowName).FirstOrDefault();
                    if (item != null)
                    {
                        deviceKey = item.DeviceKey;
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        #endregion
        #region "Show loader"
        /// <summary>
        /// The dialog cannot be dismissed by touch or Back, so it stays until code calls Dismiss.
        /// </summary>
        private void Show_Overlay()
        {
            try
            {
                pd = new ProgressDialog(this);
                pd.SetMessage(AppResource.DistributionListOverlayMessage);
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
        #endregion 
        #region "Bind Distribution List"
        /// <summary>
        /// Shows only rows whose Showname equals currentShowName, in the order the table query
        /// returns them.
        /// </summary>
        private void BindDistributionList()
        {
            try
            {
                var list = db.Table<DistributionList>().ToList();
                List<DistributionList> lst;
                lst = db.Table<DistributionList>().Where(x => x.Showname == currentShowName).ToList();
                adptrDistributionList = new AdapterDistributionList(this, lst);
                lstDistributionList.Adapter = adptrDistributionList;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        #endregion
        #region Adapter class to bind the distribution list
        /// <summary>
        /// Adapts a fixed list handed in by the activity; item ids are simply positions, so they
        /// change if the list order changes.
        /// </summary>
        public class AdapterDistributionList : BaseAdapter<DistributionList>
        {
            List<DistributionList> lstDistributionList;
            Activity context;
            private Utility utility;
            TextView txtViewDistributionListItems, txtViewDistributionEmail;
            public AdapterDistributionList(Activity context, List<DistributionList> lstDistributionList) : base()
            {
                this.context = context;
                utility = new Utility();
                this.lstDistributionList = lstDistributionList;
            }
            public override long GetItemId(int position)
            {
                return position;
            }
            public override DistributionList this[int position]
            {
                get { return lstDistributionList[position]; }
            }

            public override int Count
            {
                get { return lstDistributionList.Count; }
            }
            /// <summary>
            /// Reuses convertView when given and inflates the row layout only when it is null; the
            /// text views are looked up again on every call.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView;
                // Only Java.Lang.Exception is caught here, so .NET exceptions from this block
                // reach the caller.
                try
                {
                    if (view == null)
                        view = context.LayoutInflater.Inflate(Resource.Layout.DistributionListAdapter, null);
                    txtViewDistributionListItems = view.FindViewById<TextView>(Resource.Id.Txt_Distribution_List_Name);                   
                    txtViewDistributionEmail = view.FindViewById<TextView>(Resource.Id.Txt_Distribution_Email);
                    // The first and last names are joined with one space, so "Ann" and "Lee" give
                    // "Ann Lee", and a null last name leaves "Ann ".
                    txtViewDistributionListItems.Text =lstDistributionList[position].FirstName + " " + lstDistributionList[position].LastName;
                    txtViewDistributionEmail.Text = lstDistributionList[position].Email; 
                    utility = new Utility();
                    var textControls = new[] { txtViewDistributionListItems, txtViewDistributionEmail };                   
                    utility.SettingFonts(null, textControls, null);
                }
                catch (Java.Lang.Exception ex)
                {
                    utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);

                }
                return view;
            }
        }
        #endregion
        #region "on back pressed"
        /// <summary>
        /// Replaces normal Back navigation with a confirmation dialog; the positive button is
        /// labelled with the cancel text and does nothing, while the negative button ends the whole
        /// process through Environment.Exit(0).
        /// </summary>
        public override void OnBackPressed()
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.MyAlertDialogStyle);
            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {
                //When click on cancel, do nothing
            });

            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                System.Environment.Exit(0);
            });
            alert.Create().Show();
        }
        #endregion
    }
}
