/*
 * Collects a first name, last name and email and stores them as a new DistributionList row for the
 * current show in the local SQLite database. OnCreate creates the Utility, finds the controls and
 * opens the connection. Done runs ValidateAll, then InsertRecordInDatabase, which leaves the
 * inserted row count in queryresult for the handler to check before moving to HomeActivity. Cancel
 * returns to DistributionListActivity, and Back offers to close the app.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;
using System;
using System.Linq.Expressions;
using static Android.Manifest;
using Microsoft.AppCenter.Crashes;
using System.Text.RegularExpressions;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SydeNex.Droid.Activities
{
    /// <summary>
    /// The soft keyboard starts hidden when the screen opens.
    /// </summary>
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.StateHidden)]
    public class AddDistributionListActivity : Activity
    {
        TextView txtViewHeading, txtViewShowFirstName, txtViewShowLastName, txtViewShowEmail;
        EditText txtEditFirstName, txtEditLastName, txtEditEmail;
        Button btnCancel, btnDone;
        private string databaseName = AppResource.GaltaVelDatabaseName;
        SQLiteConnection db;
        string currentShowName;
        /// <summary>
        /// Holds the rows added by the last insert. It stays 0 if the insert threw, so Done then
        /// stays on this screen.
        /// </summary>
        int queryresult;
        Utility utility;
        DistributionList distributionList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.activity_add_distribution_list);
                this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

                utility = new Utility();
                // FindControlsById uses utility for fonts and error logging, so utility must be
                // created first.
                FindControlsById();

                db = new SQLiteConnection(utility.GetDBPath(databaseName), true);

                //get the current show name
                currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);

                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorPrimary));
                }
            }
            catch(Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }


        //Validation on textbox for contact details
        public bool ValidateAll()
        {
            try
            {
                // IsNullOrEmpty lets whitespace through, so a name of only spaces passes here and
                // is saved as empty after trimming.
                if (string.IsNullOrEmpty(txtEditFirstName.Text))
                {
                    Toast.MakeText(this, AppResource.ValidationFirstName, ToastLength.Short).Show();
                    return false;
                }
                if (string.IsNullOrEmpty(txtEditLastName.Text))
                {
                    Toast.MakeText(this, AppResource.ValidationLastName, ToastLength.Short).Show();
                    return false;
                }

                if (string.IsNullOrEmpty(txtEditEmail.Text))
                {
                    Toast.MakeText(this, AppResource.ValidationEmail, ToastLength.Short).Show();
                    return false;
                }
                
                var match = Regex.Match(txtEditEmail.Text, "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$");
                if (!match.Success)
                {
                    Toast.MakeText(this, AppResource.ValidationValidEmail, ToastLength.Short).Show();
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                // Any error counts as a failed validation, so Done neither inserts nor navigates.
                return false;
            }
        }

        //Finds control by Id
        void FindControlsById()
        {
            try
            {
                txtViewHeading = FindViewById<TextView>(Resource.Id.txtViewHeadingContact);
                txtViewShowFirstName = FindViewById<TextView>(Resource.Id.txtViewShowFirstName);
                txtViewShowLastName = FindViewById<TextView>(Resource.Id.txtViewShowLastName);
                txtViewShowEmail = FindViewById<TextView>(Resource.Id.txtViewShowEmail);
                txtEditFirstName = FindViewById<EditText>(Resource.Id.txt_EditFirstName);
                txtEditLastName = FindViewById<EditText>(Resource.Id.txt_EditLastName);
                txtEditEmail = FindViewById<EditText>(Resource.Id.txt_EditEmail);
                // Both name fields get the text watcher defined in AddAttendeeActivity; the email
                // field does not.
                txtEditFirstName.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditFirstName));
                txtEditLastName.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditLastName));

                btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
                btnDone = FindViewById<Button>(Resource.Id.btnDone);

                btnCancel.Click += BtnCancel_Click;
                btnDone.Click += BtnDone_Click;


                //setting fonts
                EditText[] editexts = { txtEditFirstName, txtEditLastName, txtEditEmail };
                // The heading, all three field labels, both inputs and both buttons get the custom
                // fonts.
                TextView[] txtviews = { txtViewHeading, txtViewShowFirstName, txtViewShowLastName, txtViewShowEmail };
                Button[] btns = { btnCancel, btnDone };
                utility.SettingFonts(editexts, txtviews, btns);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        //Done button to add new record in distribution list table
        private void BtnDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateAll())
                {
                    InsertRecordInDatabase();
                    // queryresult is read right after the insert. A failed validation or insert
                    // leaves the screen open with the entered text intact.
                    if (queryresult >= 1)
                    {
                        Toast.MakeText(this, AppResource.ContactMessage, ToastLength.Short).Show();
                        StartActivity(typeof(HomeActivity));
                        Finish();
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        //DB methods for insert values in database
        public void InsertRecordInDatabase()
        {
            try
            {
                // A new object is built on each attempt, so the field only ever holds the latest
                // row tried.
                distributionList = new DistributionList();

                distributionList.FirstName = txtEditFirstName.Text.Trim();
                distributionList.LastName = txtEditLastName.Text.Trim();
                distributionList.Email = txtEditEmail.Text.Trim();
                // A new entry starts with no EVDistributionID and Flag set to Added, and the names
                // and email are stored trimmed.
                distributionList.EVDistributionID = string.Empty;
                distributionList.Showname = currentShowName;
                distributionList.Flag = (int)FalgEnum.Added;


                // Insert returns the number of rows added, which BtnDone_Click reads back from
                // queryresult.
                queryresult = db.Insert(distributionList);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        //Redirect to back screen
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Finish closes this form, discarding anything typed.
                StartActivity(typeof(DistributionListActivity));
                Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Works as on the badge screen: ClosingCancel dismisses the dialog and ClosingConfirm ends
        /// the process with Environment.Exit(0), instead of returning to the list.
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
