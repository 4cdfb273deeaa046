/*
 * Lists the leads scanned for the current show and lets the user re-sort them by first name, last
 * name, company or creation time. OnCreate looks up the controls, reads the show name from
 * ActivationActivity.sharedPreferences, opens the SQLite connection, highlights the Time button
 * and binds the list newest first. Each sort button re-queries the LeadScanMaster table filtered
 * by that show name, sorts the rows in memory and builds a new AgencyAdapter over them. lstAgency
 * and the adapter always hold the same list, because a tapped row is looked up in lstAgency by
 * position. Tapping a lead saves its id under "CurrentLeadID" and returns to HomeActivity, while
 * Back asks before ending the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "LeadsListActivity")]
    public class LeadsListActivity : Activity
    {
        Utility utility;
        /// <summary>
        /// The rows currently shown, in display order. It is the same list instance handed to the
        /// adapter, so it must be reassigned together with the adapter or item clicks would pick
        /// the wrong lead.
        /// </summary>
        List<LeadScanMaster> lstAgency;
        ListView lstViewLeadName;
        AgencyAdapter adptrAgency;
        TextView txtViewPageName;
        ImageButton imgHomeButton;
        Button imgbtnFirstName, imgbtnCompany, imgbtnTime, imgbtnLastName;
        string databaseName = AppResource.GaltaVelDatabaseName;
        /// <summary>
        /// Read once in OnCreate and used as the filter for every query, so a show change is only
        /// picked up when the activity is created again.
        /// </summary>
        string currentShowName;
        SQLiteConnection db;
        /// <summary>
        /// The lead most recently tapped in the list.
        /// </summary>
        LeadScanMaster leadscanmaster;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // RequestWindowFeature must come before SetContentView, and FindControlsById must run
            // before SetButtons and BindList, which use the controls it assigns.
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_leads);
            RequestedOrientation = ScreenOrientation.Portrait;
            utility = new Utility(); // For error logging if required 
            FindControlsById();
            currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
            // The second argument makes sqlite-net store DateTime values as ticks, which
            // LeadCreatedOn is read back from for sorting and display.
            db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
            // Time is highlighted because BindList orders by LeadCreatedOn descending, which
            // matches what the Time button does.
            SetButtons(AppResource.Time);
            BindList();

            // Window.SetStatusBarColor exists only from API 21, so older devices keep the default
            // status bar.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
            }
        }

        private void FindControlsById()
        {
            try
            {
                txtViewPageName = FindViewById<TextView>(Resource.Id.txtLeads);
                imgHomeButton = FindViewById<ImageButton>(Resource.Id.imgButton_HomeHeader);
                lstViewLeadName = FindViewById<ListView>(Resource.Id.listViewLeadName);
                lstViewLeadName.FastScrollEnabled = true;
                imgbtnFirstName = FindViewById<Button>(Resource.Id.imgbtnFirstName);
                imgbtnLastName = FindViewById<Button>(Resource.Id.imgbtnLastName);
                imgbtnCompany = FindViewById<Button>(Resource.Id.imgbtnCompany);
                imgbtnTime = FindViewById<Button>(Resource.Id.imgbtnTime);

                imgbtnFirstName.Click += ImgbtnName_Click;
                imgbtnLastName.Click += ImgbtnLastName_Click;
                imgbtnCompany.Click += ImgbtnCompany_Click;
                imgbtnTime.Click += ImgbtnTime_Click;
                imgHomeButton.Click += ImgHomeButton_Click;
                // The four sort buttons are passed as the button group to SettingFonts, with the
                // page title as the only text view.
                Button[] btndefault = { imgbtnLastName, imgbtnFirstName, imgbtnCompany, imgbtnTime };
                utility.SettingFonts(null, new TextView[] { txtViewPageName }, btndefault);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgHomeButton_Click(object sender, EventArgs e)
        {
            // Finishing after starting HomeActivity keeps this list off the back stack.
            StartActivity(typeof(HomeActivity));
            Finish();
        }

        /// <summary>
        /// Each sort handler re-reads the table, so leads saved since the last bind appear. The
        /// ordering runs in memory with the default string comparer, which is culture-sensitive and
        /// places null names first, so "beth", null, "Adam" shows as null, "Adam", "beth".
        /// </summary>
        private void ImgbtnLastName_Click(object sender, EventArgs e)
        {
            try
            {
                SetButtons(AppResource.LastName);
                lstAgency = db.Table<LeadScanMaster>().Where(z => z.LeadShowName == currentShowName).ToList();
                lstAgency = lstAgency.OrderBy(x => x.LeadLastName).ToList();
                adptrAgency = new AgencyAdapter(this, lstAgency);
                lstViewLeadName.Adapter = adptrAgency;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgbtnTime_Click(object sender, EventArgs e)
        {
            try
            {
                // Newest first, the same order BindList uses on entry.
                SetButtons(AppResource.Time);
                lstAgency = db.Table<LeadScanMaster>().Where(z => z.LeadShowName == currentShowName).ToList();
                lstAgency = lstAgency.OrderByDescending(x => x.LeadCreatedOn).ToList();
                adptrAgency = new AgencyAdapter(this, lstAgency);
                lstViewLeadName.Adapter = adptrAgency;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgbtnCompany_Click(object sender, EventArgs e)
        {
            try
            {
                SetButtons(AppResource.Company);
                lstAgency = db.Table<LeadScanMaster>().Where(z => z.LeadShowName == currentShowName).ToList();
                lstAgency = lstAgency.OrderBy(x => x.LeadCompany).ToList();
                adptrAgency = new AgencyAdapter(this, lstAgency);
                lstViewLeadName.Adapter = adptrAgency;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgbtnName_Click(object sender, EventArgs e)
        {
            try
            {
                SetButtons(AppResource.FirstName);
                lstAgency = db.Table<LeadScanMaster>().Where(z => z.LeadShowName == currentShowName).ToList();
                lstAgency = lstAgency.OrderBy(x => x.LeadFirstName).ToList();
                adptrAgency = new AgencyAdapter(this, lstAgency);
                lstViewLeadName.Adapter = adptrAgency;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Resets all four buttons to a white background with primary-coloured text, then
        /// highlights only the button whose AppResource value equals type. A type matching none of
        /// them leaves every button in the plain state.
        /// </summary>
        private void SetButtons(string type)
        {
            imgbtnCompany.SetBackgroundColor(Color.White);
            imgbtnCompany.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.primaryColour));
            imgbtnFirstName.SetBackgroundColor(Color.White);
            imgbtnFirstName.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.primaryColour));
            imgbtnLastName.SetBackgroundColor(Color.White);
            imgbtnLastName.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.primaryColour));
            imgbtnTime.SetBackgroundColor(Color.White);
            imgbtnTime.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.primaryColour));

            if (type == AppResource.FirstName)
            {
                imgbtnFirstName.SetBackgroundResource(Resource.Color.primaryColour);
                imgbtnFirstName.SetBackgroundResource(Resource.Drawable.LeadFilterLRCorner);
                imgbtnFirstName.SetTextColor(Color.White);
            }
            else if (type == AppResource.Company)
            {
                imgbtnCompany.SetBackgroundResource(Resource.Color.primaryColour);
                imgbtnCompany.SetBackgroundResource(Resource.Drawable.LeadFilterLRCorner);
                imgbtnCompany.SetTextColor(Color.White);
            }
            else if (type == AppResource.Time)
            {
                imgbtnTime.SetBackgroundResource(Resource.Color.primaryColour);
                // The Time button gets the LeadFilterRCorner drawable, while the other three use
                // LeadFilterLRCorner.
                imgbtnTime.SetBackgroundResource(Resource.Drawable.LeadFilterRCorner);
                imgbtnTime.SetTextColor(Color.White);
            }
            else if (type == AppResource.LastName)
            {
                imgbtnLastName.SetBackgroundResource(Resource.Color.primaryColour);
                imgbtnLastName.SetBackgroundResource(Resource.Drawable.LeadFilterLRCorner);
                imgbtnLastName.SetTextColor(Color.White);
            }
        }
        /// <summary>
        /// Initial binding on entry. It is also the only place ItemClick is attached, so the
        /// handler is subscribed once even though the sort handlers replace the adapter many times.
        /// </summary>
        private void BindList()
        {
            try
            {
                lstAgency = db.Table<LeadScanMaster>().Where(z => z.LeadShowName == currentShowName).ToList();
                lstAgency = lstAgency.OrderByDescending(x => x.LeadCreatedOn).ToList();
                adptrAgency = new AgencyAdapter(this, lstAgency);
                lstViewLeadName.Adapter = adptrAgency;
                lstViewLeadName.ItemClick += LstViewLeadName_ItemClick;

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void LstViewLeadName_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try

            {
                // e.Position indexes lstAgency, which is the exact list the current adapter
                // displays, so the position matches whatever sort order is showing.
                leadscanmaster = lstAgency[e.Position];
                // Commit writes the preference synchronously, so the id is stored before
                // HomeActivity starts and reads it.
                ActivationActivity.sharedPreferences
                 .Edit()
                 .PutString("CurrentLeadID", leadscanmaster.LeadId.ToString())
                 .Commit();
                StartActivity(typeof(HomeActivity));
                Finish();

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Does not call the base method, so Back never simply closes this screen. It only shows a
        /// confirmation dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.MyAlertDialogStyle);
            builder.SetTitle(AppResource.ClosingHeader);
            builder.SetMessage(AppResource.ConfirmClosing);
            // The positive button carries the ClosingCancel text and only dismisses the dialog.
            builder.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) => { return; });
            // The negative button carries the ClosingConfirm text and ends the whole process with
            // exit code 0, not just this activity.
            builder.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) => { System.Environment.Exit(0); });
            Dialog dialog = builder.Create();
            dialog.Show();
        }

        /// <summary>
        /// Adapter over the list it is given. It keeps the caller's list reference rather than a
        /// copy, which is why the activity builds a new adapter whenever lstAgency is reassigned.
        /// </summary>
        public class AgencyAdapter : BaseAdapter<LeadScanMaster>
        {
            List<LeadScanMaster> lstLeads;
            private Activity context;
            Utility utility;
            View view;
            TextView txtViewLeadName, txtViewDateTime, txtViewCompany;

            public AgencyAdapter(Activity context, List<LeadScanMaster> lstLeadScanMaster) : base()
            {
                this.context = context;
                utility = new Utility(); // For error logging if required 
                lstLeads = lstLeadScanMaster;
            }

            public override long GetItemId(int position)
            {
                // The row position doubles as the item id, so ids change whenever the list is
                // re-sorted.
                return position;
            }

            public override LeadScanMaster this[int position]
            {
                get { return lstLeads[position]; }
            }

            public override int Count
            {
                get { return lstLeads.Count; }
            }

            /// <summary>
            /// Inflates a new row layout on every call and ignores convertView. The row views are
            /// held in fields that are overwritten on each call. Only Java.Lang.Exception is caught
            /// here, so .NET exceptions pass to the caller.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                try
                {
                    view = context.LayoutInflater.Inflate(Resource.Layout.inflater_LeadItem, null);
                    txtViewLeadName = view.FindViewById<TextView>(Resource.Id.txtViewLeadName);
                    txtViewCompany = view.FindViewById<TextView>(Resource.Id.txtViewCompany);
                    txtViewDateTime = view.FindViewById<TextView>(Resource.Id.txtViewAgencyPhone);

                    // Convert.ToString turns a null name part into an empty string, so a lead with
                    // no last name shows as "Ann " with a trailing space.
                    txtViewLeadName.Text = Convert.ToString(lstLeads[position].LeadFirstName) + " " + Convert.ToString(lstLeads[position].LeadLastName);
                    txtViewCompany.Text = Convert.ToString(lstLeads[position].LeadCompany);

                    DateTime currentDate = lstLeads[position].LeadCreatedOn;

                    // Built from the day, the month name from ToMonthName, the year and a 12-hour
                    // time. For a lead created on day 5 of the third month at 14:07 under an
                    // English culture, the text is "5 March, " followed by the year, then " at
                    // 02:07 PM". The AM/PM designator follows the current culture.
                    txtViewDateTime.Text = currentDate.Day.ToString() + " " + ToMonthName(currentDate) + ", " + currentDate.Year.ToString() + " at " + currentDate.ToString("hh:mm tt");
                    // Replaces the Utility created in the constructor, so each GetView call
                    // creates a new instance before SettingFonts runs.
                    utility = new Utility(); // For error logging if required 
                    utility.SettingFonts(null, new TextView[] { txtViewCompany, txtViewDateTime, txtViewLeadName }, null);
                }
                catch (Java.Lang.Exception ex)
                {
                    utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);

                }
                return view;
            }
            public string ToMonthName(DateTime dateTime)
            {
                // Returns the full month name for Month (1 to 12) in the device's current culture,
                // so the label follows the user's language rather than a fixed one.
                return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dateTime.Month);
            }
        }
    }
}
