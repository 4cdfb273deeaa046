/*
 * Shows the stored access-control sessions as a tappable list grouped under date headers, and lets
 * the user pick which one is active. OnCreate reads the current session ID from the shared
 * preferences held by ActivationActivity and opens the SQLite database. SelectShowList then builds
 * rows in start-time order and highlights the row whose ID matches. Tapping a row writes its ID
 * back under the same preference key and returns to HomeActivity, the home button returns without
 * changing it, and Back asks before ending the whole process.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SQLite;
using System;
using System.Linq;
using Android.Graphics;
using Android.Content.PM;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Support.V7.App;
using Android.Views;
using SydeNex.Droid.Model;

namespace SydeNex.Droid.Activities
{
    [Activity]
    public class AccessSessionListActivity : Activity
    {
        private TextView txtViewShowsHeading;
        private string databaseName = AppResource.GaltaVelDatabaseName;
        private ImageButton imgHomeButton;
        private Typeface font;
        private SQLiteConnection db;
        CultureInfo culture;
        /// <summary>
        /// The currently selected session, read once in OnCreate and compared against each row's
        /// SessionId to decide which row is highlighted.
        /// </summary>
        int sessionID;
        Utility utility;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                Window.RequestFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.AccessSessionListActivity);
                RequestedOrientation = ScreenOrientation.Portrait;
                utility = new Utility();
                // The preference is stored as a string, so it is parsed here. If it is missing or
                // not a number, parsing throws and the catch below logs it, so the controls,
                // database and list after this line are never set up.
                sessionID = int.Parse(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_AccessSessionID", null));
                FindControlsById();
                // The connection must exist before SelectShowList runs, because that method
                // queries it directly.
                db = new SQLite.SQLiteConnection(utility.GetDBPath(databaseName), true);
                SelectShowList();

                // Status bar colouring is applied only on API level 21 and above, where
                // SetStatusBarColor exists.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorAccent));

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
                txtViewShowsHeading = FindViewById<TextView>(Resource.Id.txtViewShowsHeading);

                // Passing null for the first and last arguments applies the utility's fonts to the
                // heading TextView alone.
                utility.SettingFonts(null, new TextView[] { txtViewShowsHeading }, null);

                imgHomeButton.Click += BtnCancel_Click;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Finishing after starting HomeActivity removes this screen from the back stack,
                // so Back from home does not return here.
                StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        public void SelectShowList()
        {
            try
            {
                // With an empty table nothing is added, so the list area stays blank and
                // showList[0] below is never read.
                if (db.Table<AccessControl>().Count() > 0)
                {
                    // Sorting by start time keeps each day's sessions together. Headers are added
                    // only when the date changes, so an unsorted list would repeat headers for the
                    // same day.
                    List<AccessControl> showList = db.Table<AccessControl>().OrderBy(x => x.SessionTimeStart).ToList();
                    culture = CultureInfo.CreateSpecificCulture("en-US");
                    font = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "OpenSans-Regular.ttf");
                    LinearLayout showMainLayout = (LinearLayout)FindViewById(Resource.Id.listMain);
                    int k = 1;
                    // Seeds the date tracker with the first session's date, and the i == 0 check
                    // below still forces a header for that first day.
                    DateTime showDetailModelTimeStartTemp = showList[0].SessionTimeStart.Date;
                    for (int i = 0; i < showList.Count; i++)
                    {
                        View childLayout = LayoutInflater.FromContext(this).Inflate(Resource.Layout.ShowListChild, null);
                        TextView txtViewTimeTag = childLayout.FindViewById<TextView>(Resource.Id.txtViewChildShowTime);
                        ImageView imgViewCheck = childLayout.FindViewById<ImageView>(Resource.Id.imgViewShowCheck);
                        TextView txtViewShowDetail = childLayout.FindViewById<TextView>(Resource.Id.txtViewChildShowDetail);
                        TextView txtViewShowNoHeader = childLayout.FindViewById<TextView>(Resource.Id.txtViewChildShowNo);
                        txtViewShowNoHeader.Visibility = ViewStates.Gone;

                        txtViewShowDetail.SetText(showList[i].SessionName, TextView.BufferType.Normal);
                        // When SessionRoom is null or empty the room reads "N/A", followed by the times.
                        txtViewTimeTag.SetText((string.IsNullOrEmpty(showList[i].SessionRoom) ? "N/A" : showList[i].SessionRoom) + " " + showList[i].SessionTimeStart.ToString("hh:mm tt") + "-" + showList[i].SessionTimeEnd.ToString("hh:mm tt"), TextView.BufferType.Normal);

                        // The selected session gets an orange background with white time text and
                        // keeps its check icon. Every other row hides the icon and uses black on
                        // white.
                        if (sessionID == showList[i].SessionId)
                        {
                            childLayout.SetBackgroundColor(Color.Rgb(253, 107, 9));
                            txtViewTimeTag.SetTextColor(Color.White);
                        }
                        else
                        {
                            imgViewCheck.Visibility = ViewStates.Gone;
                            childLayout.SetBackgroundColor(Color.White);
                            txtViewTimeTag.SetTextColor(Color.Black);
                        }

                        // Full width and a fixed height of 80 pixels. Only the date header uses
                        // these parameters, since the child row is added without them.
                        LinearLayout.LayoutParams contentLayout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 80);
                        contentLayout.LeftMargin = 0;

                        // Example: sessions on Mon 09:00, Mon 14:00 and Tue 10:00 produce a header
                        // before the first and third rows only.
                        if (showDetailModelTimeStartTemp != showList[i].SessionTimeStart.Date || i == 0)
                        {
                            showDetailModelTimeStartTemp = showList[i].SessionTimeStart.Date;
                            
                            TextView txtViewContent = new TextView(this);
                            txtViewContent.Gravity = GravityFlags.CenterVertical;
                            txtViewContent.SetTypeface(font, TypefaceStyle.Bold);
                            txtViewContent.Text = showDetailModelTimeStartTemp.ToString("ddd MM/dd/yyyy");
                            txtViewContent.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
                            txtViewContent.SetBackgroundColor(Color.Rgb(230, 228, 227));
                            txtViewContent.SetPadding(10, 0, 0, 0);
                            txtViewContent.SetTextColor(Color.Black);
                            utility.SettingFonts(null, new TextView[] { txtViewContent }, null);

                            showMainLayout.AddView(txtViewContent, contentLayout);
                        }


                        childLayout.Click += ChildLayout_Click;
                        // TransitionName carries the session ID as text, so the click handler can
                        // recover it from the sender without a lookup.
                        childLayout.TransitionName = showList[i].SessionId.ToString();
                        utility.SettingFonts(null, new TextView[] { txtViewShowDetail }, null);
                        utility.SettingFonts(null, new TextView[] { txtViewTimeTag }, null);
                        showMainLayout.AddView(childLayout);
                        k++;
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ChildLayout_Click(object sender, EventArgs e)
        {
            try
            {
                View button = (View)sender;

                // Commit writes the preference synchronously, so HomeActivity reads the new ID
                // when it starts.
                ActivationActivity.sharedPreferences.Edit().PutString("APIResponseEntity_AccessSessionID", button.TransitionName).Commit();

                StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        public override void OnBackPressed()
        {
            // Back is replaced by a confirmation dialog, so it never simply returns to the
            // previous activity.
            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.MyDialogTheme);
            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
            // The button labelled with ClosingCancel does nothing, and the dialog's default
            // handling dismisses it.
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) => { return; });
            // Confirming ends the whole process with exit code 0, not just this activity.
            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) => { System.Environment.Exit(0); return; });
            alert.Create().Show();
        }
    }
}
