/*
 * Shows a web-hosted qualifier form for the current show's lead retrieval device and syncs data
 * when the form reports success. OnCreate opens the SQLite database before looking up controls,
 * because that lookup queries the LeadRetrieval row whose ShowName matches the show name stored in
 * shared preferences. The row's DeviceKey is appended to the qualifier URL. The nested
 * WebViewClient keeps every navigation inside the view. When it sees the success URL it runs three
 * sync tasks in sequence, saves a formatted last-sync time to shared preferences and returns to
 * HomeActivity.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using SydeNex.Droid.Helper;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "EditQualifierActivity")]
    public class EditQualifierActivity : Activity
    {
        WebView editQualifierWebview;
        private string databaseName = AppResource.GaltaVelDatabaseName;
        SQLiteConnection db;
        Button btnCancel;
        TextView txtViewHeadingQualifier;
        Utility utility;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Create your application here
            this.Window.RequestFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.EditQualifier);
            RequestedOrientation = ScreenOrientation.Portrait;
            utility = new Utility();
            // Opened here, before FindControlsById, which reads from it. The utility must exist
            // first, because GetDBPath and every catch block's LogError use it.
            db = new SQLite.SQLiteConnection(utility.GetDBPath(databaseName));
            FindControlsById();

            // SetStatusBarColor exists only from API level 21, so older devices keep the default
            // status bar.
            if((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.headerbckgrd));
            }
        }

        void FindControlsById()
        {
            try
            {
                editQualifierWebview = FindViewById<WebView>(Resource.Id.editQualifierWebview);
                btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
                txtViewHeadingQualifier = FindViewById<TextView>(Resource.Id.txtViewHeadingQualifier);

                string currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
                // The row found here decides whether the form loads at all. With no match the
                // WebView stays blank, though the fonts and the Cancel handler are still set up.
                LeadRetrieval leadRetrieval = db.Table<LeadRetrieval>().Where(x => x.ShowName == currentShowName).FirstOrDefault();
                if (leadRetrieval != null)
                {
                    // The client is attached before LoadUrl so that its spinner callbacks also
                    // fire for the first page.
                    editQualifierWebview.Settings.JavaScriptEnabled = true;
                    // Use subclassed WebViewClient to intercept hybrid native calls
                    editQualifierWebview.SetWebViewClient(new QualifierWebViewClient(this));
                    // The URL is QualifierURL followed directly by the device key, with no
                    // separator added.
                    editQualifierWebview.LoadUrl(AppResource.QualifierURL + leadRetrieval.DeviceKey);
                }

                utility.SettingFonts(null, new TextView[] { txtViewHeadingQualifier }, new Button[] { btnCancel });

                btnCancel.Click += BtnCancel_Click;
            }
            catch (Exception ex)
            {
                // Failures are only logged, with a timestamp, the message and this activity plus
                // the failing method. The screen stays in whatever partial state it reached.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Home is started before Finish, so this screen leaves the back stack instead of
                // being returned to.
                StartActivity(typeof(HomeActivity));
                Finish();

            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Back does not navigate to the previous screen; it asks whether to close the whole app.
        /// </summary>
        public override void OnBackPressed()
        {
            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.SessionConfirmExitAppDialogTheme);
            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
            // The positive button carries the cancel text and only dismisses the dialog. The
            // negative button confirms and ends the whole process through Environment.Exit(0), not
            // just this activity.
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {
                return;
            });
            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                System.Environment.Exit(0);
                return;
            });
            Dialog dialog = alert.Create();
            dialog.Show();
        }

        /// <summary>
        /// Keeps the hosting activity so it can find the spinner, show the progress dialog and
        /// navigate away after a sync. Its db field stays null until SyncDataNow assigns it.
        /// </summary>
        public class QualifierWebViewClient : WebViewClient
        {
            Activity activity;
            private string databaseName = AppResource.GaltaVelDatabaseName;
            ProgressBar loadingSpinner;
            Utility utility;
            SQLiteConnection db;
            LeadRetrievalAPITask lp;
            ProgressDialog pd;
            public QualifierWebViewClient(Activity activity)
            {
                this.activity = activity;
                // The spinner is looked up in the activity's layout, so this client must be
                // created after SetContentView.
                this.loadingSpinner = this.activity.FindViewById<ProgressBar>(Resource.Id.progBar);
                this.utility = new Utility();

                lp = new LeadRetrievalAPITask();

            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                this.loadingSpinner.Visibility = ViewStates.Visible;
            }

            /// <summary>
            /// Always returns true, so the WebView never follows a link on its own. Ordinary URLs
            /// are reloaded into the same view, keeping the user inside the app. An exact match on
            /// the success URL starts the sync instead, and that page is never loaded. The sync
            /// task is started without awaiting, so this callback returns at once.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (url == AppResource.QualifierSuccessURL)
                {
                    SyncDataNow();
                }
                else
                    view.LoadUrl(url);

                return true;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                this.loadingSpinner.Visibility = ViewStates.Gone;
            }
            /// <summary>
            /// Counts sqlite_master rows of type table with the given name. A count of 0 gives
            /// false and 1 gives true; any other count, or a logged exception, also leaves false.
            /// It reads the db field, which only SyncDataNow assigns.
            /// </summary>
            public bool CheckTableExistsOrNot(string tableName)
            {
                bool b = false;
                try
                {
                    SQLite.TableMapping t = new TableMapping(typeof(System.Data.SqlDbType), (CreateFlags)0);
                    System.Object[] args = new System.Object[]{ tableName };
                    var s = db.Query(t, "SELECT * FROM sqlite_master WHERE type = 'table' AND name = ?", args).Count;
                    if (s == 0)
                    {
                        b = false;
                    }
                    else if (s == 1)
                    {
                        b = true;
                    }
                }
                catch (Exception ex)
                {
                    utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                }
                return b;
            }
            /// <summary>
            /// The dialog is indeterminate and cannot be cancelled or dismissed by touching
            /// outside, so it blocks input until the finally block dismisses it, whether the sync
            /// succeeds or throws.
            /// </summary>
            public async Task SyncDataNow()
            {
                try
                {
                    pd = new ProgressDialog(this.activity);
                    pd.SetMessage(AppResource.SyncDataManuallyMessage);
                    pd.SetProgressStyle(ProgressDialogStyle.Spinner);
                    pd.Indeterminate = true;
                    pd.Progress = 0;
                    pd.SetCanceledOnTouchOutside(false);
                    pd.SetCancelable(false);
                    pd.Show();
                    db = new SQLiteConnection(utility.GetDBPath(databaseName));
                    // The three calls run strictly one after another. If any throws, the rest are
                    // skipped, no sync time is stored and the user stays on the form.
                    await lp.LeadRetrievalTask();
                    await lp.UploadDeviceProfileDataAPI();
                    await lp.PostLeadScannedJson();
                    // The hour comes from "hh" parsed as an int, which drops the leading zero, so
                    // 09 becomes 9. Minutes keep two digits, and tt appends the AM/PM designator
                    // with no space. The month name follows the current culture.
                    string lastSyncTime = ToMonthName() + " " + DateTime.Now.Day.ToString() + "," + " " + DateTime.Now.Year.ToString() + AppResource.TimeFormatAt + int.Parse(DateTime.Now.ToString("hh")).ToString()
                    + ":" + DateTime.Now.ToString("mm") + DateTime.Now.ToString("tt");
                    // Commit writes synchronously, so the timestamp is stored before navigation to
                    // HomeActivity begins.
                    ActivationActivity.sharedPreferences.Edit().PutString("EP_LastSyncDateTime", lastSyncTime).Commit();
                    
                    activity.StartActivity(typeof(HomeActivity));
                    activity.Finish();
                }
                catch (Exception ex)
                {
                    utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                }
                finally
                {
                    if (pd != null)
                    {
                        pd.Dismiss();
                    }
                }
            }
            /// <summary>
            /// Returns the current month's full name in the device's current culture, so the sync
            /// label follows the user's language.
            /// </summary>
            public string ToMonthName()
            {
                return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.Month);

            }

        }
    }
}
