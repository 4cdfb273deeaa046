/*
 * Lists every distinct show found in the local LeadRetrieval table and lets the user pick one as
 * the active show. OnCreate binds the views, opens the database and fills the ListView with one
 * row per show name through the nested ShowsAdaptor. The adaptor highlights the show already
 * stored as current in shared preferences. Tapping a row copies that row's show name, disable
 * date, scan options and address flag, plus the activation code of the first matching database
 * row, into shared preferences, clears the current lead and opens HomeActivity. The add button
 * opens ActivationActivity instead, and Back asks before ending the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media.Audiofx;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;
using Java.Util;
using static Android.Media.Session.MediaSession;
using Android.Support.V7.Widget;

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "ShowsListActivity")]
    public class ShowsListActivity : Activity
    {
        Button btnAdd;
        TextView txtViewHeading;
        ImageButton imgHomeButton;
        private String databaseName = AppResource.GaltaVelDatabaseName;
        ListView lstviewShows;
        Utility utility;
        /// <summary>
        /// Holds one row per show name, and positions from ItemClick index straight into it, so it
        /// must stay the same list, in the same order, that the adapter was given.
        /// </summary>
        List<LeadRetrieval> lstShows = null;
        SQLiteConnection db;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Android requires window features to be requested before SetContentView adds content.
            Window.RequestFeature(WindowFeatures.NoTitle);

            SetContentView(Resource.Layout.activity_showsList);

            // Screen in locked in Portrait mode
            RequestedOrientation = ScreenOrientation.Portrait;

            utility = new Utility();
            // FindControlsById must run first because ShowList assigns the adapter to
            // lstviewShows, and db must be opened before ShowList queries it.
            FindControlsById();
            db = new SQLiteConnection(utility.GetDBPath(databaseName));
            ShowList();

            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorDarkBlue));
            }
        }
        private void ShowList()
        {
            try
            {
                var t = db.Table<LeadRetrieval>().ToList();
                // With no rows the adapter is never set and the list stays empty.
                if (db.Table<LeadRetrieval>().Count() > 0)
                {
                    // Grouping by ShowName and taking one row from each group collapses several
                    // stored rows for the same show into a single entry. For example, three rows
                    // for one show and one row for another give two list items.
                    lstShows = db.Table<LeadRetrieval>().GroupBy(lr => lr.ShowName).Select(x => x.OrderBy(y => y.ShowName).First()).ToList();

                    ShowsAdaptor adapter =new ShowsAdaptor(this, lstShows);                                    
                    lstviewShows.Adapter = adapter;
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void FindControlsById()
        {
            btnAdd = FindViewById<Button>(Resource.Id.btnAdd);
            txtViewHeading = FindViewById<TextView>(Resource.Id.txtViewHeading);
            imgHomeButton = FindViewById<ImageButton>(Resource.Id.imgHomeButton);
            lstviewShows = FindViewById<ListView>(Resource.Id.list);
            lstviewShows.ItemClick += LstviewShows_ItemClick;
            // Both divider settings together remove the default separator line between rows.
            lstviewShows.Divider = null;
            lstviewShows.DividerHeight = 0;


            TextView[] txtViews = { txtViewHeading };
            Button[] buttons = { btnAdd };

            utility.SettingFonts(null, txtViews, buttons);

            btnAdd.Click += BtnAdd_Click;
            imgHomeButton.Click += ImgHomeButton_Click;
        }

        private void LstviewShows_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            try
            {
                var position = e.Position;
                var selectedShow = lstShows[position].ShowName;
                var scanOptions = lstShows[position].ScanOptions;
                var disableDate = lstShows[position].DisableDate;
                var displayAddress = lstShows[position].DispalyAddress;

                // Each value is written with its own Edit and Commit, and Commit writes
                // synchronously, so every key is saved before the next line runs.
                ActivationActivity.sharedPreferences.Edit().PutString("APIResponseEntity_Show_Name", selectedShow).Commit();
                ActivationActivity.sharedPreferences.Edit().PutString("APIResponseEntity_Disable_Date", disableDate).Commit();
                // Switching shows resets the current lead to null.
                ActivationActivity.sharedPreferences.Edit().PutString("CurrentLeadID", null).Commit();
                ActivationActivity.sharedPreferences.Edit().PutString("APIResponseEntity_Scan_Options", scanOptions).Commit();
                ActivationActivity.sharedPreferences.Edit().PutBoolean("EPConfigurationSetting_display_address", displayAddress).Commit();
                // The activation code is looked up again by show name and taken from the first
                // matching row. If no row matched, showCode is null, the next line throws, and the
                // catch logs it before any navigation happens.
                var showCode = db.Table<LeadRetrieval>().Where(x => x.ShowName == selectedShow).FirstOrDefault();
                ActivationActivity.sharedPreferences.Edit().PutString("ActivationInfo_ActivationCode", showCode.ActivationCode).Commit();
                StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        #region click event
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                // Sets the static Utility.pageFromAddEvent marker before ActivationActivity opens,
                // then this screen is finished.
                Utility.pageFromAddEvent = "fromAddEvent";
                StartActivity(typeof(ActivationActivity));
                Finish();

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgHomeButton_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(HomeActivity));
            Finish();
        }

        #endregion
        #region adaptor


        /// <summary>
        /// Builds one card per show from the list it is given, and colours the card whose show name
        /// matches the current show stored in shared preferences.
        /// </summary>
        public class ShowsAdaptor : BaseAdapter<LeadRetrieval>
        {
            List<LeadRetrieval> lstShows;
            Activity context;
            Utility utility;
            View view;
            Android.Support.V7.Widget.CardView showLayout;
            TextView txtShowName, txtDate, txtLocation;
            string currentShow = string.Empty;



            public ShowsAdaptor(Activity context, List<LeadRetrieval> lstSelectShows)
            {
                this.context = context;
                utility = new Utility();
                lstShows = lstSelectShows;
                // Read only once, so the highlight reflects the show that was current when the
                // adapter was built.
                currentShow = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override LeadRetrieval this[int position]
            {
                get { return lstShows[position]; }
            }

            public override int Count
            {
                get { return lstShows.Count; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    // A fresh view is inflated on every call and convertView is not reused, so
                    // highlight colours set for one show cannot carry over to a row for another.
                    view = context.LayoutInflater.Inflate(Resource.Layout.listitem_show, null);
                    txtShowName = view.FindViewById<TextView>(Resource.Id.txtShowName);
                    txtDate = view.FindViewById<TextView>(Resource.Id.txtDate);
                    txtLocation = view.FindViewById<TextView>(Resource.Id.txtLocation);
                    showLayout = view.FindViewById<Android.Support.V7.Widget.CardView>(Resource.Id.showsLayout);

                    // Only the matching show gets the highlight background and white text, and the
                    // other rows keep the layout's defaults.
                    if (lstShows[position].ShowName == currentShow)
                    {
                        showLayout.SetBackgroundResource(Resource.Color.CurrentShowBg);
                        txtShowName.SetTextColor(Android.Graphics.Color.White);
                        txtDate.SetTextColor(Android.Graphics.Color.White);
                        txtLocation.SetTextColor(Android.Graphics.Color.White);
                    }

                    txtShowName.Text = lstShows[position].ShowName;
                    txtDate.Text = AppResource.DateText + lstShows[position].show_dates;
                    txtLocation.Text = AppResource.LocationText + lstShows[position].show_location;

                    utility = new Utility();
                    TextView[] txtViews = { txtShowName, txtDate, txtLocation };

                    utility.SettingFonts(null, txtViews, null);
                }
                catch (Java.Lang.Exception ex)
                {
                    // This handler catches only Java.Lang.Exception, so any other exception leaves
                    // GetView uncaught.
                    utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                }

                return view;
            }
        }
        #endregion
        /// <summary>
        /// Same confirm-before-exit dialog as SessionListActivity: the cancel-labelled button just
        /// dismisses it, and the confirm button ends the process.
        /// </summary>
        public override void OnBackPressed()
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AlertDialogStyle);

            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {
                return;
            });

            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                System.Environment.Exit(0);
            });
            alert.Create().Show();
        }
    }
}
