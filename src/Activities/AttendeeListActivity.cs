/*
 * Shows the attendees scanned for the current session as a list, read from a local SQLite table,
 * and lets the user reorder them. OnCreate reads the session ID from shared preferences and looks
 * up the views before opening the database, because SetButtons and BindList both use those views.
 * BindList then fills lstAttendeeScanMaster and the adapter. Each sort button highlights itself
 * through SetButtons, replaces the shared list with a reordered copy and attaches a new
 * ListingItemAdapter. Back is routed through a confirmation dialog that can end the whole process.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using SydeNex.Droid.Adapters;
using SQLite;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using SydeNex.Droid.Model;
using System.Collections.Generic;
using SydeNex.Droid.Helpers;
using Android.Content.PM;
using Android.Support.V7.App;

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "AttendeeListActivity")]
    public class AttendeeListActivity : Activity
    {
        /// <summary>
        /// The rows currently on screen, in display order; shared by BindList and all four sort
        /// handlers, each of which replaces it with a freshly sorted list.
        /// </summary>
        List<AttendeeScanMaster> lstAttendeeScanMaster;

        ListView lstViewAttendees;
        ListingItemAdapter adapterListingItem;
        TextView txtViewPageName;
        Button imgbtnName, imgbtnCompany, imgbtnTime, imgbtnFirstName;
        ImageButton imgHomeButton;
        private string databaseName = AppResource.GaltaVelDatabaseName;
        SQLiteConnection db;
        Utility utility;
        int sessionID;
        string sID;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.AttendeeListing_View);

            RequestedOrientation = ScreenOrientation.Portrait;
            utility = new Utility();
            // The preference is stored as a string but round-tripped through int, so a stored
            // "042" becomes sID "42" when matched against AttendeeSessionId; this line sits
            // outside any try block.
            sessionID = int.Parse(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_SessionID", null));
            sID = sessionID.ToString();
            FindControlsById();

            db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
            // Sets the initial highlight for the newest-first time order that BindList applies
            // next.
            SetButtons("Time");
            BindList();

            // Status bar colouring is only available from API level 21, so older devices keep the
            // default bar.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.darkGrayHeaderColor));
            }
        }

        private void FindControlsById()
        {
            try
            {
                txtViewPageName = FindViewById<TextView>(Resource.Id.txtViewPageName);
                lstViewAttendees = FindViewById<ListView>(Resource.Id.listViewAttendees);
                lstViewAttendees.FastScrollEnabled = true;


                imgbtnName = FindViewById<Button>(Resource.Id.imgbtnName);
                imgbtnCompany = FindViewById<Button>(Resource.Id.imgbtnCompany);
                imgbtnTime = FindViewById<Button>(Resource.Id.imgbtnTime);
                imgbtnFirstName = FindViewById<Button>(Resource.Id.imgbtnFirstName);
                imgHomeButton = FindViewById<ImageButton>(Resource.Id.imgbtnHome);

                imgbtnName.Click += ImgbtnName_Click;
                imgbtnCompany.Click += ImgbtnCompany_Click;
                imgbtnTime.Click += ImgbtnTime_Click;
                imgbtnFirstName.Click += ImgbtnFirstName_Click;
                imgHomeButton.Click += ImgHomeButton_Click;

                

                // Fonts are applied in one call to the page title and all four sort buttons.
                TextView[] txtView = { txtViewPageName };
                Button[] btn ={ imgbtnName, imgbtnCompany, imgbtnTime, imgbtnFirstName };
                utility.SettingFonts(null, txtView, btn);

            }
            catch (System.Exception ex)
            {

                // Errors are logged with a timestamp, the message, and the activity plus the
                // failing method, so a missing view leaves later handlers without that view.
                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgHomeButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Finishing after starting HomeActivity removes this screen from the back stack,
                // so Back from Home does not return here.
                Intent _intent = new Intent(this, typeof(HomeActivity));
                this.StartActivity(_intent);
                this.Finish();


            }
            catch (System.Exception ex)
            {

                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Resets all four sort buttons to white with dark grey text, then highlights only the one
        /// matching type; an unrecognised type leaves none highlighted.
        /// </summary>
        private void SetButtons(string type)
        {
            imgbtnCompany.SetBackgroundColor(Color.White);
            imgbtnCompany.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.darkGrayHeaderColor));

            imgbtnName.SetBackgroundColor(Color.White);
            imgbtnName.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.darkGrayHeaderColor));

            imgbtnTime.SetBackgroundColor(Color.White);
            imgbtnTime.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.darkGrayHeaderColor));

            imgbtnFirstName.SetBackgroundColor(Color.White);
            imgbtnFirstName.SetTextColor(ContextCompat.GetColorStateList(this, Resource.Color.darkGrayHeaderColor));

            if (type == AppResource.LastName)
            {
                imgbtnName.SetBackgroundResource(Resource.Color.darkGrayHeaderColor);
                imgbtnName.SetBackgroundResource(Resource.Drawable.filter_color);

                imgbtnName.SetTextColor(Color.White);
            }
            else if (type == AppResource.FirstName)
            {
                imgbtnFirstName.SetBackgroundResource(Resource.Color.darkGrayHeaderColor);
                imgbtnFirstName.SetBackgroundResource(Resource.Drawable.filter_color);

                imgbtnFirstName.SetTextColor(Color.White);
            }
            else if (type == AppResource.Company)
            {
                imgbtnCompany.SetBackgroundResource(Resource.Color.darkGrayHeaderColor);
                imgbtnCompany.SetBackgroundResource(Resource.Drawable.filter_color);

                imgbtnCompany.SetTextColor(Color.White);
            }
            else if (type == AppResource.Time)
            {
                imgbtnTime.SetBackgroundResource(Resource.Color.darkGrayHeaderColor);
                // The time button uses a different drawable from the other three buttons.
                imgbtnTime.SetBackgroundResource(Resource.Drawable.filter_color_left);

                imgbtnTime.SetTextColor(Color.White);
            }
        }

        private void BindList()
        {
            try
            {
                
                // Loads only rows whose AttendeeSessionId string equals sID, then orders them by
                // AttendeeCreatedOn descending so the newest scan is first.
                lstAttendeeScanMaster = db.Table<SydeNex.Droid.Model.AttendeeScanMaster>().Where(z => z.AttendeeSessionId == sID).ToList();
                if(lstAttendeeScanMaster!=null)
                {
                    lstAttendeeScanMaster = lstAttendeeScanMaster.OrderByDescending(x => x.AttendeeCreatedOn).ToList();
                    // A new adapter is built over the new list instead of notifying the old one,
                    // so the view always reflects the current lstAttendeeScanMaster.
                    adapterListingItem = new ListingItemAdapter(this, lstAttendeeScanMaster);
                    lstViewAttendees.Adapter = adapterListingItem;
                }
                    
            }
            catch (System.Exception ex)
            {

                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }


        }

        

        private void ImgbtnFirstName_Click(object sender, System.EventArgs e)
        {
            try
            {
                
                SetButtons(AppResource.FirstName);
                // Sorts the in-memory list without re-reading the database. OrderBy is stable, so
                // after a time sort, attendees sharing a first name stay newest-first. Null names
                // sort ahead of all others.
                lstAttendeeScanMaster = lstAttendeeScanMaster.OrderBy(x => x.AttendeeFirstName).ToList();
                adapterListingItem = new ListingItemAdapter(this, lstAttendeeScanMaster);
                lstViewAttendees.Adapter = adapterListingItem;
            }
            catch (System.Exception ex)
            {

                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        private void ImgbtnTime_Click(object sender, System.EventArgs e)
        {
            try
            {
                SetButtons(AppResource.Time);

                // Also reorders the in-memory list, restoring the same newest-first order that
                // BindList produces.
                lstAttendeeScanMaster = lstAttendeeScanMaster.OrderByDescending(x => x.AttendeeCreatedOn).ToList();
                adapterListingItem = new ListingItemAdapter(this, lstAttendeeScanMaster);

                lstViewAttendees.Adapter = adapterListingItem;
            }
            catch (System.Exception ex)
            {

                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgbtnCompany_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Unlike the first-name and time handlers, this re-reads the session's rows before
                // sorting, so ties on company keep the order the query returned, not the previous
                // on-screen order.
                lstAttendeeScanMaster = db.Table<SydeNex.Droid.Model.AttendeeScanMaster>().Where(z => z.AttendeeSessionId == sID).ToList();

                SetButtons(AppResource.Company);
                
                lstAttendeeScanMaster = lstAttendeeScanMaster.OrderBy(x => x.AttendeeCompany).ToList();
                adapterListingItem = new ListingItemAdapter(this, lstAttendeeScanMaster);
                lstViewAttendees.Adapter = adapterListingItem;
            }
            catch (System.Exception ex)
            {
                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgbtnName_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Re-reads the session's rows, as the company handler does, before ordering by
                // AttendeeLastName.
                lstAttendeeScanMaster = db.Table<SydeNex.Droid.Model.AttendeeScanMaster>().Where(z => z.AttendeeSessionId == sID).ToList();
                SetButtons(AppResource.LastName);
                lstAttendeeScanMaster = lstAttendeeScanMaster.OrderBy(x => x.AttendeeLastName).ToList();
                adapterListingItem = new ListingItemAdapter(this, lstAttendeeScanMaster);
                
                lstViewAttendees.Adapter = adapterListingItem;
            }
            catch (System.Exception ex)
            {

                utility.LogError(System.DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            
        }

        public override void OnBackPressed()
        {
            // Back never navigates directly, because base.OnBackPressed is not called; the dialog
            // decides.
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AppAlertDialogTheme);
            builder.SetTitle(AppResource.ClosingHeader);
            builder.SetMessage(AppResource.ConfirmClosing);
            // The positive button carries the cancel label and does nothing, so tapping it just
            // dismisses the dialog.
            builder.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args)
                                       =>
            {
            return;
            });

            builder.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args)
                                       =>
            {
                // Terminates the whole process with exit code 0, not just this activity.
                System.Environment.Exit(0);                    
                return;
            });


            Dialog diag = builder.Create();
            diag.Show();
            
        }
    }
}
