/*
 * Shows a confirmation screen after a session is activated, then moves on to HomeActivity by
 * itself. OnCreate builds the layout, opens a SQLite connection and calls FindControlById. That
 * method binds and styles the text views, reads the mode from ActivationActivity's shared
 * preferences, fills show, session and room from a SessionTracking or AccessControl row, and then
 * disposes the connection. LoadProfileActivity waits three seconds and starts HomeActivity with
 * the same IsRegister extra as the registration screen.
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
    /// NoHistory keeps this screen out of the back stack once the next activity is started.
    /// </summary>
    [Activity(NoHistory = true)]
    public class SessionActivatedActivity : Activity
    {
        TextView txtViewActivated;
        TextView txtViewShowShowName;
        TextView txtViewShowName;
        TextView txtViewShowSessionName;
        TextView txtViewSessionName;
        TextView txtViewShowRoom;
        TextView txtViewRoom;
        
        Utility utility;
        SQLiteConnection db;
        string databaseName = AppResource.GaltaVelDatabaseName;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                Window.RequestFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.activity_session_activated);
                RequestedOrientation = ScreenOrientation.Portrait;
                utility = new Utility();
                // Disposed when FindControlById ends, whatever the mode.
                db = new SQLiteConnection(utility.GetDBPath(databaseName));
                // Needs the layout set above for FindViewById and the connection just created,
                // which its finally block disposes.
                FindControlById();
                // Not awaited: OnCreate continues to the status bar code while the delay runs.
                LoadProfileActivity();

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
        /// Exceptions are caught and logged here, which matters because an async void method has no
        /// caller to receive them.
        /// </summary>
        public async void LoadProfileActivity()
        {

            try
            {
                await Task.Delay(3000);
                var intent = new Intent(this, typeof(HomeActivity));
                intent.PutExtra("IsRegister", "true");
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
            }
        }

        void FindControlById()
        {
            try
            {
                txtViewActivated = FindViewById<TextView>(Resource.Id.txtViewActivated);
                txtViewShowShowName = FindViewById<TextView>(Resource.Id.txtViewShowShowName);
                txtViewShowName = FindViewById<TextView>(Resource.Id.txtViewShowName);
                txtViewShowSessionName = FindViewById<TextView>(Resource.Id.txtViewShowSessionName);
                txtViewSessionName = FindViewById<TextView>(Resource.Id.txtViewSessionName);
                txtViewShowRoom = FindViewById<TextView>(Resource.Id.txtViewShowRoom);
                txtViewRoom = FindViewById<TextView>(Resource.Id.txtViewRoom);

                utility.SettingFonts(null, new TextView[] { txtViewActivated, txtViewShowShowName, txtViewShowName, txtViewShowSessionName, txtViewSessionName, txtViewShowRoom, txtViewRoom }, null);
                // Read once and compared against entries 1 and 2 of LstEvMode. A null or any other
                // value skips both lookups and leaves the layout text.
                string config = ActivationActivity.sharedPreferences.GetString(ConfigEntity.SharedPreferences_EPMode, null);

                if (config == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                {
                    // The ID is stored as a string. For example, "42" parses to 42 and selects the
                    // first SessionTracking row with SessionId 42. A null or non-numeric value
                    // makes int.Parse throw; the catch below logs it, and then the finally
                    // disposes db.
                    int sessionID = int.Parse(ActivationActivity.sharedPreferences.GetString(ConfigEntity.SharedPreferences_SessionID, null));
                    SessionTracking sessionTracking = db.Table<SessionTracking>().Where(x => x.SessionId == sessionID).FirstOrDefault();
                    if (sessionTracking != null)
                    {
                        txtViewShowName.Text = sessionTracking.ShowName;
                        txtViewSessionName.Text = sessionTracking.SessionName;
                        txtViewRoom.Text = sessionTracking.SessionRoom;
                    }
                }
                else if (config == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                {
                    // Same pattern with a separate preference key, looking the session up in the
                    // AccessControl table instead.
                    int accessID = int.Parse(ActivationActivity.sharedPreferences.GetString(ConfigEntity.SharedPreferences_AccessSessionID, null));
                    AccessControl accessControl = db.Table<AccessControl>().Where(x => x.SessionId == accessID).FirstOrDefault();
                    if (accessControl != null)
                    {
                        txtViewShowName.Text = accessControl.ShowName;
                        txtViewSessionName.Text = accessControl.SessionName;
                        txtViewRoom.Text = accessControl.SessionRoom;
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
    }
}
