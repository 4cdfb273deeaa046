/*
 * Shows tracked sessions from the local SQLite table in a RecyclerView, either only the ones
 * running now or starting within the next hour, or all of them. OnCreate reads the session ID
 * saved in shared preferences, binds the views, opens the database and calls SelectShowList to
 * fill the list with the time-windowed set. The checkbox handler rebuilds the adapter with either
 * the windowed list or the full list, each sorted by start time. Every adapter it creates gets the
 * same session ID. Back asks for confirmation and ends the whole process.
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
using Android.Views;
using Android.Widget;
using Java.Util;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using SQLite;
using System.Globalization;
using SydeNex.Droid.Helpers;
using SydeNex;
using SydeNex.Droid;
using SydeNex.Droid.Adapters;
using SydeNex.Droid.Model;

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "SessionListActivity")]
    public class SessionListActivity : AppCompatActivity
    {
        TextView txtViewShowsHeading;
        ImageButton imgHomeButton;
        Typeface font;
        CheckBox chkChangeSession;
        SQLiteConnection db;
        CultureInfo culture = null;
        RecyclerView SessionRecycler;

        public string LastSelectShowName { get; set; }
        private String databaseName = AppResource.GaltaVelDatabaseName;
        /// <summary>
        /// Parsed from shared preferences in OnCreate and handed to every SessionListAdapter this
        /// activity creates.
        /// </summary>
        private int sessionID;
        Utility utility;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.activity_sessionList);

                // Screen in locked in Portrait mode
                RequestedOrientation = ScreenOrientation.Portrait;

                utility = new Utility();
                // The preference is stored as a string, so if it is missing or not numeric,
                // int.Parse throws, the catch below logs it and the rest of setup is skipped.
                sessionID = int.Parse(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_SessionID", null)); 

                // Order matters here: SelectShowList uses both SessionRecycler and db, so the
                // views must be bound and the database opened before it runs.
                FindControlsById();
                db = new SQLiteConnection(utility.GetDBPath(databaseName));
                SelectShowList();

                // SetStatusBarColor needs API 21 or higher, so older devices keep the default
                // status bar.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorDarkBlue));
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void FindControlsById()
        {
            try
            {
                imgHomeButton = FindViewById<ImageButton>(Resource.Id.imgHomeButton);
                chkChangeSession = FindViewById<CheckBox>(Resource.Id.chkChangeSession);
                txtViewShowsHeading = FindViewById<TextView>(Resource.Id.txtViewShowsHeading);

                SessionRecycler = FindViewById<RecyclerView>(Resource.Id.SessionRecycler);
                // The RecyclerView needs a layout manager before it can lay out any adapter set
                // later.
                SessionRecycler.SetLayoutManager(new LinearLayoutManager(this));

                TextView[] txtViews = { txtViewShowsHeading };
                utility.SettingFonts(null, txtViews, null);

                imgHomeButton.Click += BtnCancel_Click;
                chkChangeSession.CheckedChange += ChkChangeSession_CheckedChange;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(HomeActivity));
            Finish();
        }

        /// <summary>
        /// Checked shows only current and upcoming sessions, and unchecked shows every stored
        /// session. In both cases a new adapter replaces the old one, but when the table is empty
        /// the existing adapter is left as it was.
        /// </summary>
        private void ChkChangeSession_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                if (db.Table<SessionTracking>().Count() > 0)
                {
                    DateTime localTime = DateTime.Now.AddHours(1);
                    DateTime currentTime = DateTime.Now;
                    var localSessionList = db.Table<SessionTracking>().Where(p => ((p.SessionTimeStart <= localTime && p.SessionTimeStart >= currentTime) || (p.SessionTimeEnd >= currentTime && p.SessionTimeStart <= currentTime))).ToList();
                    var localSessionListOrdered = localSessionList.OrderBy(x => x.SessionTimeStart).ToList();
                    SessionRecycler.SetAdapter(new SessionListAdapter(localSessionListOrdered, this, sessionID));
                }
            }
            else
            {
                if (db.Table<SessionTracking>().Count() > 0)
                {
                    var localSessionList = db.Table<SessionTracking>().ToList();
                    var localSessionListOrdered = localSessionList.OrderBy(x => x.SessionTimeStart).ToList();
                    SessionRecycler.SetAdapter(new SessionListAdapter(localSessionListOrdered, this, sessionID));
                }
            }
        }

        public void SelectShowList()
        {
            try
            {
                if (db.Table<SessionTracking>().Count() > 0)
                {
                    DateTime localTime = DateTime.Now.AddHours(1);
                    DateTime currentTime = DateTime.Now;
                    // A session is kept if it starts within the next hour, or if it has already
                    // started and not yet ended. Example at 10:00: a session starting at 10:30
                    // passes the first test and one running 9:00–10:30 passes the second, while
                    // 9:00–9:30 and an 11:30 start are dropped.
                    List<SessionTracking> localSessionList = db.Table<SessionTracking>().Where(p => ((p.SessionTimeStart <= localTime && p.SessionTimeStart >= currentTime) || (p.SessionTimeEnd >= currentTime && p.SessionTimeStart <= currentTime))).ToList();
                    // Sorting happens after the rows are loaded, so the earliest start is listed
                    // first.
                    var localSessionListOrdered = localSessionList.OrderBy(x => x.SessionTimeStart).ToList();
                    SessionRecycler.SetAdapter(new SessionListAdapter(localSessionListOrdered, this, sessionID));
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// The base method is not called, so Back never simply closes this screen. The positive
        /// button, labelled as cancel, only dismisses the dialog, and the negative one ends the
        /// process with exit code 0.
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
