/*
 * Shows help text for the event mode the app was activated in, rendered as HTML in a WebView.
 * OnCreate creates the utility and opens the database, then finds the views, and only then binds
 * the HTML, because binding needs both the database and the WebView. The mode string from shared
 * preferences is compared with the first three entries of ConfigEntity.LstEvMode to choose which
 * table's help_text to read. The connection is disposed in OnDestroy.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;
using System.Linq;

namespace SydeNex.Droid.Activities
{
    [Activity(Label = "HelpActivity")]
    public class HelpActivity : Activity
    {

        TextView txtProvidedBy, txtLeadRetrieval, txtSessionTracking, txtAccessControl, txtEmail, txtNeedHelp, txtViewHeadinghelp;
        WebView helpWebview;
        ImageButton imgHomeButton;
        SQLiteConnection db;
        private string databaseName = AppResource.GaltaVelDatabaseName;
        Utility utility;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            this.Window.RequestFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Help);
            RequestedOrientation = ScreenOrientation.Portrait;
            //Used For Find Path of Database 
            utility = new Utility();
            // Must come before BindHtmlString, which queries it. It stays open until OnDestroy.
            db = new SQLiteConnection(utility.GetDBPath(databaseName));
            FindControlsById();
            
            BindHtmlString();

            // SetStatusBarColor needs API level 21, so earlier versions keep the default status
            // bar.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Resources.GetColor(Resource.Color.headerbckgrd));
            }
        }

        private void BindHtmlString()
        {
            try
            {
                string htmlDocumentHelpText = string.Empty;
                var epConfigItem = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null);
                // With no stored mode nothing is loaded, and the WebView stays blank.
                if (!string.IsNullOrEmpty(epConfigItem))
                {
                    // The three checks are separate ifs on the same string, so at most one
                    // matches. If none does, the page is still loaded, with an empty body.
                    if (epConfigItem == ConfigEntity.LstEvMode.ElementAt(0).ToString())//Lead Retrieval
                    {
                        string currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
                        // Lead retrieval rows are matched by show name; the other two modes use a
                        // numeric session id.
                        LeadRetrieval leadRetrieval = db.Table<LeadRetrieval>().FirstOrDefault(x => x.ShowName == currentShowName);
                        if (leadRetrieval != null)
                        {
                            htmlDocumentHelpText = leadRetrieval.help_text;
                        }
                    }
                    if (epConfigItem == ConfigEntity.LstEvMode.ElementAt(1).ToString())//Session Tracking
                    {
                        // Int32.Parse throws when the stored id is missing or not numeric. The
                        // catch below then logs it, and no page is loaded.
                        int currentSessionID = Int32.Parse(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_SessionID", null));
                        SessionTracking SessionTrackingData = db.Table<SessionTracking>().FirstOrDefault(x => x.SessionId == currentSessionID);
                        if (SessionTrackingData != null)
                        {
                            htmlDocumentHelpText = SessionTrackingData.help_text;
                        }
                    }
                    if (epConfigItem == ConfigEntity.LstEvMode.ElementAt(2).ToString())//Access Control
                    {
                        int currentSessionID = Int32.Parse(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_AccessSessionID", null));
                        AccessControl AccessControlData = db.Table<AccessControl>().FirstOrDefault(x => x.SessionId == currentSessionID);
                        if (AccessControlData != null)
                        {
                            htmlDocumentHelpText = AccessControlData.help_text;
                        }
                    }
                    // The help text is inserted as raw HTML into a body styled with the bundled
                    // OpenSans-Regular font, so any markup in help_text renders as formatting
                    // instead of showing as text.
                    var htmlFixedFontTagDocument = "<html><head><style type=\"text/css\">@font-face {font-family: OpenSans-Regular;src: url(\"file:///android_asset/fonts/OpenSans-Regular.ttf\")}body {font-family: OpenSans-Regular;font-size: medium;text-align: left;}</style></head><body>" + htmlDocumentHelpText + "</body></html>";
                    helpWebview.LoadDataWithBaseURL("file:///android_asset", htmlFixedFontTagDocument, "text/html", "UTF-8", null);
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        void FindControlsById()
        {
            try
            {
                txtAccessControl = FindViewById<TextView>(Resource.Id.txtAccessControl);
                txtLeadRetrieval = FindViewById<TextView>(Resource.Id.txtLeadRetrieval);
                txtSessionTracking = FindViewById<TextView>(Resource.Id.txtSessionTracking);
                txtEmail = FindViewById<TextView>(Resource.Id.txtEmail);
                txtNeedHelp = FindViewById<TextView>(Resource.Id.txtNeedHelp);
                txtViewHeadinghelp = FindViewById<TextView>(Resource.Id.txtViewHeadinghelp);
                txtProvidedBy = FindViewById<TextView>(Resource.Id.txtProvidedBy);

                helpWebview = FindViewById<WebView>(Resource.Id.helpWebview);
                imgHomeButton = FindViewById<ImageButton>(Resource.Id.homeButton);

                // All seven text views get fonts. The button group is null because the only
                // control here is an ImageButton.
                utility.SettingFonts(null, new TextView[] { txtAccessControl, txtEmail, txtLeadRetrieval, txtNeedHelp, txtProvidedBy, txtSessionTracking,
                                                           txtViewHeadinghelp }, null);

                imgHomeButton.Click += ImgHomeButton_Click;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgHomeButton_Click(object sender, EventArgs e)
        {
            // Home is started before Finish, so Help is removed from the back stack.
            StartActivity(typeof(HomeActivity));
            Finish();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The connection is disposed after base.OnDestroy, so nothing in this activity may use
            // db afterwards.
            db.Dispose();
        }

        public override void OnBackPressed()
        {
            // Back asks whether to exit instead of returning to the previous screen. The
            // cancel-labelled button just closes the dialog, and the confirm button ends the whole
            // process with Environment.Exit(0).
            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.SessionConfirmExitAppDialogTheme);
            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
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
    }
}
