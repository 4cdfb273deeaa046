/*
 * Provides a form for entering a trade-show lead by hand and saving it to the local SQLite
 * database. OnCreate inflates the layout and calls FindControlsById, which binds the widgets,
 * wires handlers and watchers, and may block the screen with an expiry dialog. Text watchers
 * switch the mail, call and text buttons on or off as their fields fill or empty, and those
 * buttons hand the typed address or number to other apps through intents. The done button and the
 * home icon both call ValidateAll and then InsertRecordInDatabase. They read the new lead id that
 * InsertRecordInDatabase leaves in the shared queryresult field, and use it to open either the
 * qualifier screen or the home screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;
using SydeNex.Droid;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SydeNex.Droid.Activities
{
    /// <summary>
    /// The soft keyboard stays hidden when the screen opens, so it only appears once the user taps
    /// a field.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateHidden)]
    public class AddLeadActivity : Activity
    {
        /// <summary>
        /// Label views whose only use here is to have the shared font applied to them in
        /// FindControlsById.
        /// </summary>
        TextView txtViewHeading, txtViewShowFirstName, txtViewShowLastName, txtViewShowCompany, txtViewShowJobTitle, txtViewShowEmail, txtViewShowPhone, txtViewShowMobile;
        EditText txtEditFirstName, txtEditLastName, txtEditCompany, txtEditJobTitle, txtEditEmail, txtEditPhone, txtEditMobile;
        ImageButton imgbtnMail, imgbtnCall, imgbtnText, imgbtnCall1, imgbtnText1, imgHome;
        Button btnDone;
        /// <summary>
        /// Opened in OnCreate and used by InsertRecordInDatabase, so a lead can only be saved after
        /// OnCreate has run.
        /// </summary>
        SQLiteConnection db;
        String currentShowName;
        /// <summary>
        /// Written by InsertRecordInDatabase with the largest LeadId in the table, then read by
        /// both save handlers to decide whether to navigate and which id to pass on.
        /// </summary>
        int queryresult;
        string databaseName = AppResource.GaltaVelDatabaseName;
        Utility utility;
        LeadScanMaster leadscanmaster;

        /// <summary>
        /// The order matters: RequestFeature must run before SetContentView, because Android
        /// rejects window features requested after content is set. FindControlsById must run before
        /// any field is touched, because the widget fields are null until it binds them.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                Window.RequestFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.activity_addlead);
                RequestedOrientation = ScreenOrientation.Portrait;
                utility = new Utility();
                FindControlsById();
                // In sqlite-net, the second argument stores DateTime values as ticks, which
                // affects how LeadCreatedOn is written.
                db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
                // Places the cursor at the end of any text already in the first-name field.
                txtEditFirstName.SetSelection(txtEditFirstName.Text.Length);

                // SetStatusBarColor only exists from API 21. The DrawsSystemBarBackgrounds flag is
                // also needed, or the colour is not drawn.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.secondaryColour));

                }
            }
            catch (Java.Lang.Exception ex)
            {
                // Only Java.Lang.Exception is caught here and in the other handlers; any other
                // exception type passes up to the caller.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Returns false only when all seven fields are empty, so a single non-empty field is
        /// enough to save. For example, a form with just the phone set to 5551234 returns true. It
        /// also returns true if an exception is logged during the check.
        /// </summary>
        public bool ValidateAll()
        {
            try
            {
                // IsNullOrEmpty treats a single space as content, so a field holding only
                // whitespace still counts as filled.
                if (string.IsNullOrEmpty(txtEditCompany.Text) && string.IsNullOrEmpty(txtEditEmail.Text) && string.IsNullOrEmpty(txtEditFirstName.Text) &&
                    string.IsNullOrEmpty(txtEditJobTitle.Text) && string.IsNullOrEmpty(txtEditLastName.Text) && string.IsNullOrEmpty(txtEditMobile.Text) &&
                   string.IsNullOrEmpty(txtEditPhone.Text))
                {
                    return false;
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

            return true;
        }

        /// <summary>
        /// Binds every widget, attaches the listeners, applies fonts, and then checks the stored
        /// date that controls whether the screen may be used at all.
        /// </summary>
        private void FindControlsById()
        {
            try
            {
                txtViewHeading = FindViewById<TextView>(Resource.Id.viewHeading);
                txtViewShowFirstName = FindViewById<TextView>(Resource.Id.txtViewAddLeadFirstName);
                txtViewShowLastName = FindViewById<TextView>(Resource.Id.txtViewAddLeadLastName);
                txtViewShowCompany = FindViewById<TextView>(Resource.Id.txtViewAddLeadCompany);
                txtViewShowJobTitle = FindViewById<TextView>(Resource.Id.txtViewAddLeadJobTitle);
                txtViewShowEmail = FindViewById<TextView>(Resource.Id.txtViewAddLeadEmail);
                txtViewShowPhone = FindViewById<TextView>(Resource.Id.txtViewAddLeadPhone);
                txtViewShowMobile = FindViewById<TextView>(Resource.Id.txtViewAddLeadMobile);

                txtEditFirstName = FindViewById<EditText>(Resource.Id.txtEditAddLeadFirstName);
                txtEditLastName = FindViewById<EditText>(Resource.Id.txtEditAddLeadLastName);
                txtEditCompany = FindViewById<EditText>(Resource.Id.txtEditAddLeadCompany);
                txtEditJobTitle = FindViewById<EditText>(Resource.Id.txtEditAddLeadJobTitle);
                txtEditEmail = FindViewById<EditText>(Resource.Id.txtEditAddLeadEmail);
                txtEditPhone = FindViewById<EditText>(Resource.Id.txtEditAddLeadPhone);
                txtEditMobile = FindViewById<EditText>(Resource.Id.txtEditAddLeadMobile);

                imgbtnMail = FindViewById<ImageButton>(Resource.Id.imgbtnAddLeadMail);
                imgbtnCall = FindViewById<ImageButton>(Resource.Id.imgbtnAddLeadCall);
                imgbtnText = FindViewById<ImageButton>(Resource.Id.imgbtnAddLeadText);
                imgbtnCall1 = FindViewById<ImageButton>(Resource.Id.imgbtnAddLeadCall1);
                imgbtnText1 = FindViewById<ImageButton>(Resource.Id.imgbtnAddLeadText1);
                imgHome = FindViewById<ImageButton>(Resource.Id.imgHome);

                btnDone = FindViewById<Button>(Resource.Id.btnDone);

                // Reuses the watcher class nested in AddAttendeeActivity for the three name-like
                // fields.
                txtEditFirstName.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditFirstName));
                txtEditLastName.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditLastName));
                txtEditCompany.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditCompany));

                // The home icon shares the save logic, so leaving through it still stores a lead
                // when any field has text.
                imgHome.Click += BtnCancel_Click;
                btnDone.Click += BtnDone_Click;
                imgbtnMail.Click += ImgbtnMail_Click;
                imgbtnCall.Click += ImgbtnCall_Click;
                imgbtnText.Click += ImgbtnText_Click;
                imgbtnCall1.Click += ImgbtnCall1_Click;
                imgbtnText1.Click += ImgbtnText1_Click;
                // The email field drives only the mail button, so the second icon is null. This is
                // safe because the email branch of the watcher never touches the second icon.
                txtEditEmail.AddTextChangedListener(new MyTextWatcher(txtEditEmail, imgbtnMail, null));
                txtEditPhone.AddTextChangedListener(new MyTextWatcher(txtEditPhone, imgbtnCall, imgbtnText));
                txtEditMobile.AddTextChangedListener(new MyTextWatcher(txtEditMobile, imgbtnCall1, imgbtnText1));

                // The action buttons start disabled to match the empty fields. Only the watchers
                // turn them back on.
                imgbtnMail.Enabled = false;
                imgbtnCall.Enabled = false;
                imgbtnText.Enabled = false;
                imgbtnCall1.Enabled = false;
                imgbtnText1.Enabled = false;

                EditText[] editText = { txtEditFirstName, txtEditLastName, txtEditCompany, txtEditJobTitle, txtEditEmail, txtEditPhone, txtEditMobile };
                TextView[] textView = { txtViewHeading, txtViewShowFirstName, txtViewShowLastName, txtViewShowCompany, txtViewShowJobTitle, txtViewShowEmail, txtViewShowPhone, txtViewShowMobile };
                Button[] button = { btnDone };
                utility.SettingFonts(editText, textView, button);

                // An empty stored date gives a null start. A lifted comparison with null is false,
                // so the dialog is then skipped.
                var startDate = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Disable_Date", string.Empty);
                var Todaydate = DateTime.Now;
                // Today's date is formatted to year-month-day and parsed again, which drops the
                // time of day, so current is today's midnight.
                var currDate = Todaydate.ToString("yyyy-MM-dd");
                var start = !string.IsNullOrEmpty(startDate) ? DateTime.Parse(startDate) : (DateTime?)null;
                var current = !string.IsNullOrEmpty(currDate) ? DateTime.Parse(currDate) : (DateTime?)null;
                // If the stored date is yesterday, start is less than current and the dialog
                // appears. If it equals today's midnight, the comparison is false and the form
                // stays usable.
                if (start < current)
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
                    alert.SetTitle(AppResource.ClosingHeaderDisbaleScanning);
                    alert.SetMessage(AppResource.ConfirmClosingDisbaleScanning);
                    // The dialog's only button goes to ShowsListActivity and finishes this one, so
                    // the form cannot be reached while the dialog is up.
                    alert.SetNegativeButton(AppResource.ClosingConfirmDisableScanning, (senderAlert, args) =>
                    {
                        StartActivity(typeof(ShowsListActivity));
                        Finish();
                    });
                    Dialog dialog = alert.Create();
                    dialog.Show();
                    // Because the dialog is not cancelable, back presses and outside taps cannot
                    // dismiss it.
                    dialog.SetCancelable(false);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Replaces the default back behaviour with a confirmation dialog instead of returning to
        /// the previous screen.
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
            // The empty handler just lets the dialog close and leaves the form as it is.
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {

            });
            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                // Terminates the whole process, not only this activity.
                System.Environment.Exit(0);
            });
            Dialog dialog = alert.Create();
            dialog.Show();
        }
        /// <summary>
        /// Builds a LeadScanMaster from the seven fields plus show and activation data held in
        /// shared preferences, inserts it, and records the resulting id in queryresult and under
        /// CurrentLeadID.
        /// </summary>
        public void InsertRecordInDatabase()
        {
            try
            {
                var showMode = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null);
                currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
                // Takes the first LeadRetrieval row stored for the current show name; its
                // ExhibitorName is copied onto the lead.
                var retrievalDetails = db.Table<LeadRetrieval>().Where(x => x.ShowName == currentShowName).FirstOrDefault();

                leadscanmaster = new LeadScanMaster();
                leadscanmaster.LeadFirstName = txtEditFirstName.Text;
                // Marks the row as added, as opposed to any other FalgEnum state.
                leadscanmaster.Flag = (int)FalgEnum.Added;
                leadscanmaster.LeadLastName = txtEditLastName.Text;
                // Each lead gets a fresh GUID string alongside its numeric LeadId.
                leadscanmaster.LeadGUId = Convert.ToString(Guid.NewGuid());
                leadscanmaster.LeadCompany = txtEditCompany.Text;
                leadscanmaster.LeadJobTitle = txtEditJobTitle.Text;
                leadscanmaster.LeadEmail = txtEditEmail.Text;
                leadscanmaster.LeadPhone = txtEditPhone.Text;
                leadscanmaster.LeadMobile = txtEditMobile.Text;
                leadscanmaster.LeadKey = string.Empty;
                leadscanmaster.LeadPLink = string.Empty;
                leadscanmaster.LeadShowName = currentShowName;
                leadscanmaster.LeadActCode = ActivationActivity.sharedPreferences.GetString("ActivationInfo_ActivationCode", null);
                leadscanmaster.LeadExbhitorName = retrievalDetails.ExhibitorName;
                leadscanmaster.LeadNotes = null;
                leadscanmaster.LeadCreatedOn = DateTime.Now;
                // The voice memo and session are set to a single space rather than empty. LeadKey
                // and LeadPLink are set to empty, and LeadNotes to null.
                leadscanmaster.LeadVoiceMemo = " ";

                leadscanmaster.LeadSession = " ";

                // The return value of Insert is overwritten on the next line, so only the maximum
                // LeadId reaches the callers.
                queryresult = db.Insert(leadscanmaster);
                // The largest LeadId in the whole table is taken as the new lead's id. If Insert
                // throws, this line is skipped and queryresult keeps its previous value, which
                // starts at 0.
                queryresult = db.Table<LeadScanMaster>().Max(x => x.LeadId);
                // Commit writes the preference synchronously, so the id is stored before the
                // activity moves on.
                ActivationActivity.sharedPreferences.Edit().PutString("CurrentLeadID", queryresult.ToString()).Commit();
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }



        }

        #region ClickEvents

        /// <summary>
        /// Enables or disables the action icons tied to one field, switching on that field's
        /// resource id so one class can serve the email, phone and mobile fields.
        /// </summary>
        public class MyTextWatcher : Java.Lang.Object, ITextWatcher
        {
            private EditText view;
            private ImageButton imgbtnIcon1;
            private ImageButton imgbtnIcon2;

            public MyTextWatcher(EditText view, ImageButton imgbtnIcon1, ImageButton imgbtnIcon2)
            {
                this.imgbtnIcon1 = imgbtnIcon1;
                this.imgbtnIcon2 = imgbtnIcon2;
                this.view = view;
            }

            public void AfterTextChanged(IEditable s)
            {

            }
            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after) { }

            /// <summary>
            /// Any character, even a space, enables the icons. Clearing the field to zero
            /// characters disables them again and swaps in the inactive images.
            /// </summary>
            public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
                switch (view.Id)
                {
                    case Resource.Id.txtEditAddLeadEmail:
                        if (s.ToArray().Count() > 0)
                        {
                            imgbtnIcon1.Enabled = true;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.addleadmail);
                        }
                        else
                        {
                            imgbtnIcon1.Enabled = false;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.addleadmailinactive);
                        }
                        break;
                    // The phone and mobile branches behave the same; each controls its own call
                    // and text buttons, passed in by the constructor.
                    case Resource.Id.txtEditAddLeadPhone:
                        if (s.ToArray().Count() > 0)
                        {
                            imgbtnIcon1.Enabled = true;
                            imgbtnIcon2.Enabled = true;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.addleadstar);
                            imgbtnIcon2.SetImageResource(Resource.Drawable.addleadmsg);
                        }
                        else
                        {
                            imgbtnIcon1.Enabled = false;
                            imgbtnIcon2.Enabled = false;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.addleadstarinactive);
                            imgbtnIcon2.SetImageResource(Resource.Drawable.addleadmsgactive);
                        }
                        break;
                    case Resource.Id.txtEditAddLeadMobile:
                        if (s.ToArray().Count() > 0)
                        {
                            imgbtnIcon1.Enabled = true;
                            imgbtnIcon2.Enabled = true;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.addleadstar);
                            imgbtnIcon2.SetImageResource(Resource.Drawable.addleadmsg);
                        }
                        else
                        {
                            imgbtnIcon1.Enabled = false;
                            imgbtnIcon2.Enabled = false;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.addleadstarinactive);
                            imgbtnIcon2.SetImageResource(Resource.Drawable.addleadmsgactive);
                        }
                        break;
                }
            }
        }



        /// <summary>
        /// Opens an SMS composer addressed to the phone number, with an empty body.
        /// </summary>
        private void ImgbtnText_Click(object sender, EventArgs e)
        {
            try
            {
                // Every character must be a digit, so a number such as +1 555 is rejected because
                // of the plus sign and the space.
                if (string.IsNullOrEmpty(txtEditPhone.Text) || !txtEditPhone.Text.All(char.IsDigit))
                {
                    Toast.MakeText(this, AppResource.ValidPhoneNumber, ToastLength.Short).Show();
                }
                else
                {
                    // The smsto scheme with ActionSendto limits the chooser to messaging apps.
                    String uri = "smsto:" + txtEditPhone.Text;
                    Android.Net.Uri ui = Android.Net.Uri.Parse(uri);
                    Intent smsIntent = new Intent(Intent.ActionSendto, ui);
                    smsIntent.PutExtra("sms_body", string.Empty);
                    this.StartActivity(smsIntent);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Uses ActionDial, which opens the dialer with the number filled in but does not place the
        /// call.
        /// </summary>
        private void ImgbtnCall_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtEditPhone.Text) || !txtEditPhone.Text.All(char.IsDigit))
                {
                    Toast.MakeText(this, AppResource.ValidPhoneNumber, ToastLength.Short).Show();
                }
                else
                {
                    String uri = AppResource.CallFeatureText + txtEditPhone.Text;
                    Android.Net.Uri ui = Android.Net.Uri.Parse(uri);
                    Intent callintent = new Intent(Intent.ActionDial, ui);
                    this.StartActivity(callintent);
                }

            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Same as the phone text handler, but uses the mobile field and the mobile-specific
        /// message.
        /// </summary>
        private void ImgbtnText1_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtEditMobile.Text) || !txtEditMobile.Text.All(char.IsDigit))
                {
                    Toast.MakeText(this, AppResource.validMobileNumber, ToastLength.Short).Show();
                }
                else
                {
                    String uri = "smsto:" + txtEditMobile.Text;
                    Android.Net.Uri ui = Android.Net.Uri.Parse(uri);
                    Intent smsIntent = new Intent(Intent.ActionSendto, ui);
                    smsIntent.PutExtra("sms_body", string.Empty);
                    this.StartActivity(smsIntent);
                }
            }

            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Same as the phone call handler, but dials the mobile field.
        /// </summary>
        private void ImgbtnCall1_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtEditMobile.Text) || !txtEditMobile.Text.All(char.IsDigit))
                {
                    Toast.MakeText(this, AppResource.validMobileNumber, ToastLength.Short).Show();
                }
                else
                {
                    String uri = AppResource.CallFeatureText + txtEditMobile.Text;
                    Android.Net.Uri ui = Android.Net.Uri.Parse(uri);
                    Intent callintent = new Intent(Intent.ActionDial, ui);
                    this.StartActivity(callintent);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Opens an email composer addressed to the typed address, with an empty subject.
        /// </summary>
        private void ImgbtnMail_Click(object sender, EventArgs e)
        {
            try
            {
                // check format validation for the selected email address 
                if (!(utility.IsValidEmail(txtEditEmail.Text.Trim()) && !(string.IsNullOrEmpty(txtEditEmail.Text))))
                {
                    Toast.MakeText(this, AppResource.ValidationEmail, ToastLength.Short).Show();
                }
                else
                {
                    var emailIntent = new Intent(Intent.ActionSend);
                    // ExtraEmail expects an array, here holding just the one recipient.
                    emailIntent.PutExtra(Intent.ExtraEmail, new String[] { txtEditEmail.Text });
                    emailIntent.PutExtra(Intent.ExtraSubject, string.Empty);
                    // The message/rfc822 type asks Android for apps that handle email.
                    emailIntent.SetType("message/rfc822");
                    this.StartActivity(emailIntent);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        // done button click event
        private void BtnDone_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens when every field is empty, so the user stays on the form with no
                // message.
                if (ValidateAll())
                {
                    InsertRecordInDatabase();
                    // Navigation depends on queryresult being at least 1, meaning the table holds
                    // at least one lead after the insert.
                    if (queryresult >= 1)
                    {
                        // Resets the static lead id in Utility before leaving this screen.
                        Utility.LeadId = 0;
                        Toast.MakeText(this, AppResource.AddLeadSuccessMessage, ToastLength.Short).Show();
                        EditText[] txtEditcontrols = { txtEditFirstName, txtEditLastName, txtEditCompany, txtEditJobTitle, txtEditEmail, txtEditPhone, txtEditMobile };
                        // When the qualifier setting equals the first UISwitchValues entry, the
                        // new lead is passed to QualifierActivity as a string extra; otherwise the
                        // user returns home.
                        if (ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_QualifierState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                        {
                            Intent qualifier = new Intent(this, typeof(QualifierActivity));
                            qualifier.PutExtra("LeadId", Convert.ToString(queryresult));
                            StartActivity(qualifier);
                            Finish();
                        }
                        else
                        {
                            StartActivity(typeof(HomeActivity));
                            Finish();
                        }

                    }
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Wired to the home icon rather than a cancel button. It saves like the done button when
        /// any field is filled, and otherwise goes straight home without saving.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateAll())
                {
                    InsertRecordInDatabase();
                    if (queryresult >= 1)
                    {
                        Utility.LeadId = 0;
                        Toast.MakeText(this, AppResource.AddLeadSuccessMessage, ToastLength.Short).Show();
                        if (ActivationActivity.sharedPreferences.GetString("EPConfigurationSetting_QualifierState", null) == ConfigEntity.UISwitchValues.ElementAt(0))
                        {
                            Intent qualifier = new Intent(this, typeof(QualifierActivity));
                            qualifier.PutExtra("LeadId", Convert.ToString(queryresult));
                            StartActivity(qualifier);
                            Finish();
                        }
                        else
                        {
                            StartActivity(typeof(HomeActivity));
                            Finish();
                        }
                    }
                }
                else
                {
                    // An empty form is discarded and no row is written.
                    StartActivity(typeof(HomeActivity));
                    Finish();
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        #endregion
    }
}
