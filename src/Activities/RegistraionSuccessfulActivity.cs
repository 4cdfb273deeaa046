/*
 * Shows a confirmation screen after registration, then moves on to HomeActivity by itself.
 * OnCreate builds the layout, opens a SQLite connection to the app database and calls
 * FindControlById. That method binds and styles the text views, fills them from a LeadRetrieval
 * row when the stored mode matches the first entry of ConfigEntity.LstEvMode, and then disposes
 * the connection. LoadProfileActivity waits three seconds and starts HomeActivity, and a back
 * press asks whether to close the whole app.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;

namespace SydeNex.Droid.Activities
{
    /// <summary>
    /// NoHistory keeps this screen out of the back stack, so going back from HomeActivity does not
    /// return here.
    /// </summary>
    [Activity(NoHistory = true)]
    public class RegistraionSuccessfulActivity : Activity
    {
        TextView txtViewRegistrationSuccessful;
        TextView txtViewShowUserName;
        TextView txtViewUserName;
        TextView txtViewShowExhibitorName;
        TextView txtViewExhibitorName;
        TextView txtViewShowDeviceName;
        TextView txtViewDeviceName;
       
        Utility utility;
        SQLiteConnection db;
        string databaseName = AppResource.GaltaVelDatabaseName;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // The title feature must be requested before SetContentView adds content, or
                // Android rejects the request.
                Window.RequestFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.activity_registration_successful);
                RequestedOrientation = ScreenOrientation.Portrait;
                utility = new Utility();
                // The connection is opened here and disposed when FindControlById ends.
                db = new SQLiteConnection(utility.GetDBPath(databaseName));
                
                // Must follow SetContentView, because the views are looked up in that layout, and
                // must follow the connection assignment, because its finally block disposes db.
                FindControlById();
                // Not awaited: OnCreate goes on to the status bar code at once, and the
                // three-second delay runs after it returns.
                LoadProfileActivity();

                // Status bar colouring needs API level 21 or newer, so older devices keep the
                // default bar.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.App_green_color));
                }
            }

            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }





        /// <summary>
        /// Async void, so no caller can wait for it. After a three-second pause it opens
        /// HomeActivity with the string extra IsRegister set to "true".
        /// </summary>
        public async void LoadProfileActivity()
        {
            await Task.Delay(3000);
            var intent = new Intent(this, typeof(HomeActivity));
            intent.PutExtra("IsRegister", "true");
            StartActivity(intent);
        }

        void FindControlById()
        {
            try
            {
                txtViewRegistrationSuccessful = FindViewById<TextView>(Resource.Id.txtViewRegistrationSuccessful);
                txtViewShowUserName = FindViewById<TextView>(Resource.Id.txtViewShowUserName);
                txtViewUserName = FindViewById<TextView>(Resource.Id.txtViewUserName);
                txtViewShowExhibitorName = FindViewById<TextView>(Resource.Id.txtViewShowExhibitorName);
                txtViewExhibitorName = FindViewById<TextView>(Resource.Id.txtViewExhibitorName);
                txtViewShowDeviceName = FindViewById<TextView>(Resource.Id.txtViewShowDeviceName);
                txtViewDeviceName = FindViewById<TextView>(Resource.Id.txtViewDeviceName);

                utility.SettingFonts(null, new TextView[] { txtViewRegistrationSuccessful, txtViewShowUserName, txtViewUserName, txtViewShowExhibitorName, txtViewExhibitorName, txtViewShowDeviceName, txtViewDeviceName }, null);
                // Only the first entry of LstEvMode loads details. Any other mode, or a missing
                // one where GetString returns null, leaves the value views with their layout text.
                if (ActivationActivity.sharedPreferences.GetString(ConfigEntity.SharedPreferences_EPMode, null) == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    string currentShowName = ActivationActivity.sharedPreferences.GetString(ConfigEntity.SharedPreferences_Show_Name, null);
                    // FirstOrDefault takes the first row whose ShowName equals the stored show
                    // name, or null when no row matches.
                    LeadRetrieval leadRetrieval = db.Table<LeadRetrieval>().Where(x => x.ShowName == currentShowName).FirstOrDefault();
                    if (leadRetrieval != null)
                    {
                        txtViewUserName.Text = leadRetrieval.ShowName;
                        txtViewExhibitorName.Text = leadRetrieval.ExhibitorName;
                        txtViewDeviceName.Text = leadRetrieval.DeviceName;
                    }
                }
            }

            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            finally
            {
                db.Dispose();
            }
        }

        public override void OnBackPressed()
        {
            // Back does not leave the screen directly; it asks for confirmation in a dialog styled
            // with myDialog.
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.myDialog);
            builder.SetTitle(AppResource.ClosingHeader);
            builder.SetMessage(AppResource.ConfirmClosing);
            // The ClosingCancel button has an empty handler, so it only closes the dialog.
            builder.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) => { });
            builder.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                // Ends the whole process with exit code 0, not just this activity.
                System.Environment.Exit(0);
            });

            Dialog dialog = builder.Create();
            dialog.Show();
        }
    }
}
