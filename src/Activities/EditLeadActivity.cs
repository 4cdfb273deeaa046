/*
 * Shows one stored lead in editable fields, lets the user change and save it, and offers mail,
 * call and text shortcuts for its contact fields. OnCreate binds the controls and listeners, then
 * loads the lead named by the "LeadId" intent extra into the fields. After loading, it shows or
 * hides the address rows from a shared preference. The text watchers keep each action button
 * enabled only while its field has text, and GetEditLeadDetails sets the same state once after
 * loading. Done writes every field back to the LeadScanMaster row through the connection opened at
 * load time, and OnDestroy disposes that connection.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using Android.Text;
using Android.Views;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;

namespace SydeNex.Droid.Activities
{
    /// <summary>
    /// StateHidden keeps the soft keyboard closed when the screen opens, even though the first name
    /// field gets the cursor.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateHidden)]
    public class EditLeadActivity : Activity
    {
        #region Variables/Controls
        /// <summary>
        /// Heading plus the label beside each field; these are only read for font setup, never
        /// changed.
        /// </summary>
        TextView txtViewHeading;
        TextView txtViewShowFirstName, txtViewShowLastName, txtViewShowCompany, txtViewShowJobTitle, txtViewShowEmail;
        TextView txtViewShowPhone, txtViewShowMobile, txtViewShowAddress1, txtViewShowAddress2, txtViewShowCity;
        TextView txtViewShowState, txtViewShowZip, txtViewShowCountry;
        /// <summary>
        /// One editable field per LeadScanMaster column that UpdateLeadScanMaster writes; all
        /// thirteen must be bound before GetEditLeadDetails assigns text.
        /// </summary>
        EditText txtEditFirstName, txtEditLastName, txtEditCompany, txtEditJobTitle, txtEditEmail;
        EditText txtEditPhone, txtEditMobile, txtEditAddress1, txtEditAddress2, txtEditCity;
        EditText txtEditState, txtEditZip, txtEditCountry;
        /// <summary>
        /// Mail, call and text for the phone field, then call and text for the mobile field; the
        /// "1" suffix marks the mobile pair.
        /// </summary>
        ImageButton imgbtnMail, imgbtnCall, imgbtnText, imgbtnCall1, imgbtnText1;
        Button btnCancel, btnDone;

        /// <summary>
        /// Rows for the six address fields, shown or hidden together in OnCreate by the display
        /// address preference.
        /// </summary>
        TableRow tblRowAddress1, tblRowAddress2, tblRowCity, tblRowState, tblRowZip, tblRowCountry;

        /// <summary>
        /// Name of the database file, turned into a full path by utility.GetDBPath when the
        /// connection is opened.
        /// </summary>
        string databaseName = AppResource.GaltaVelDatabaseName;
        /// <summary>
        /// Opened in GetEditLeadDetails, used again by UpdateLeadScanMaster, and disposed in
        /// OnDestroy, so it stays open for the life of the activity.
        /// </summary>
        SQLiteConnection db;
        Utility utility;
        /// <summary>
        /// Zero means no lead was passed; UpdateLeadScanMaster then shows the not-updated message
        /// instead of writing.
        /// </summary>
        public int LeadId { get; set; }
        /// <summary>
        /// Cached copy of the address preference read in OnCreate.
        /// </summary>
        bool displayAddress;
        #endregion
        /// <summary>
        /// Order matters here: controls are bound before the lead is loaded, and the lead is loaded
        /// before the cursor is placed. Any exception inside the try is logged rather than thrown,
        /// which leaves the screen partly set up.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // Android accepts window features only before content is added, so this must stay
                // ahead of SetContentView.
                Window.RequestFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.EditLeadLayout);
                RequestedOrientation = ScreenOrientation.Portrait;
                // Created before FindControlsById because that method and every catch block use it
                // for fonts and logging.
                utility = new Utility();
                FindControlsById();
                GetEditLeadDetails();
                // Moves the cursor to the end of the loaded first name, so this must run after
                // GetEditLeadDetails has filled the field.
                txtEditFirstName.SetSelection(txtEditFirstName.Text.Length);

                // Static preferences owned by ActivationActivity; when the key is missing the
                // default false hides all address rows, though their fields are still loaded and
                // saved.
                displayAddress = ActivationActivity.sharedPreferences.GetBoolean("EPConfigurationSetting_display_address", false);
                if (displayAddress == true)
                {
                    tblRowAddress1.Visibility = ViewStates.Visible;
                    tblRowAddress2.Visibility = ViewStates.Visible;
                    tblRowCity.Visibility = ViewStates.Visible;
                    tblRowState.Visibility = ViewStates.Visible;
                    tblRowZip.Visibility = ViewStates.Visible;
                    tblRowCountry.Visibility = ViewStates.Visible;

                }
                else
                {
                    tblRowAddress1.Visibility = ViewStates.Gone;
                    tblRowAddress2.Visibility = ViewStates.Gone;
                    tblRowCity.Visibility = ViewStates.Gone;
                    tblRowState.Visibility = ViewStates.Gone;
                    tblRowZip.Visibility = ViewStates.Gone;
                    tblRowCountry.Visibility = ViewStates.Gone;
                }
                // Status bar colouring exists only from Lollipop (API 21) on, so older devices
                // keep the theme's default bar.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    Android.Views.Window window = Window;
                    window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    window.SetStatusBarColor(Resources.GetColor(Resource.Color.statusBarColor));
                }
            }
            catch (Exception ex)
            {
                // Logs the time, the message, and this activity plus the failing method, then
                // carries on without rethrowing.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        #region Methods
        /// <summary>
        /// Binds every control and wires the listeners. The text watchers are attached here, before
        /// GetEditLeadDetails sets any text, so loading a lead also runs them.
        /// </summary>
        void FindControlsById()
        {
            try
            {
                txtViewHeading = FindViewById<TextView>(Resource.Id.txtViewHeading);

                txtViewShowFirstName = FindViewById<TextView>(Resource.Id.txtViewShowFirstName);
                txtViewShowLastName = FindViewById<TextView>(Resource.Id.txtViewShowLastName);
                txtViewShowCompany = FindViewById<TextView>(Resource.Id.txtViewShowCompany);
                txtViewShowJobTitle = FindViewById<TextView>(Resource.Id.txtViewShowJobTitle);
                txtViewShowEmail = FindViewById<TextView>(Resource.Id.txtViewShowEmail);

                txtViewShowPhone = FindViewById<TextView>(Resource.Id.txtViewShowPhone);
                txtViewShowMobile = FindViewById<TextView>(Resource.Id.txtViewShowMobile);
                txtViewShowAddress1 = FindViewById<TextView>(Resource.Id.txtViewShowAddress1);
                txtViewShowAddress2 = FindViewById<TextView>(Resource.Id.txtViewShowAddress2);
                txtViewShowCity = FindViewById<TextView>(Resource.Id.txtViewShowCity);

                txtViewShowState = FindViewById<TextView>(Resource.Id.txtViewShowState);
                txtViewShowZip = FindViewById<TextView>(Resource.Id.txtViewShowZip);
                txtViewShowCountry = FindViewById<TextView>(Resource.Id.txtViewShowCountry);

                txtEditFirstName = FindViewById<EditText>(Resource.Id.txtEditFirstName);
                txtEditLastName = FindViewById<EditText>(Resource.Id.txtEditLastName);
                txtEditCompany = FindViewById<EditText>(Resource.Id.txtEditCompany);
                txtEditJobTitle = FindViewById<EditText>(Resource.Id.txtEditJobTitle);
                txtEditEmail = FindViewById<EditText>(Resource.Id.txtEditEmail);

                txtEditPhone = FindViewById<EditText>(Resource.Id.txtEditPhone);
                txtEditMobile = FindViewById<EditText>(Resource.Id.txtEditMobile);
                txtEditAddress1 = FindViewById<EditText>(Resource.Id.txtEditAddress1);
                txtEditAddress2 = FindViewById<EditText>(Resource.Id.txtEditAddress2);
                txtEditCity = FindViewById<EditText>(Resource.Id.txtEditCity);

                txtEditState = FindViewById<EditText>(Resource.Id.txtEditState);
                txtEditZip = FindViewById<EditText>(Resource.Id.txtEditZip);
                txtEditCountry = FindViewById<EditText>(Resource.Id.txtEditCountry);

                imgbtnMail = FindViewById<ImageButton>(Resource.Id.imgbtnMail);
                imgbtnCall = FindViewById<ImageButton>(Resource.Id.imgbtnCall);
                imgbtnText = FindViewById<ImageButton>(Resource.Id.imgbtnText);
                imgbtnCall1 = FindViewById<ImageButton>(Resource.Id.imgbtnCall1);
                imgbtnText1 = FindViewById<ImageButton>(Resource.Id.imgbtnText1);

                btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
                btnDone = FindViewById<Button>(Resource.Id.btnDone);

                tblRowAddress1 = FindViewById<TableRow>(Resource.Id.tblRowAddress1);
                tblRowAddress2 = FindViewById<TableRow>(Resource.Id.tblRowAddress2);
                tblRowCity = FindViewById<TableRow>(Resource.Id.tblRowCity);
                tblRowState = FindViewById<TableRow>(Resource.Id.tblRowState);
                tblRowZip = FindViewById<TableRow>(Resource.Id.tblRowZip);
                tblRowCountry = FindViewById<TableRow>(Resource.Id.tblRowCountry);

                // Each name, job and address field gets its own watcher instance bound to that
                // field; email, phone and mobile get MyTextWatcher below instead.
                txtEditFirstName.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditFirstName));
                txtEditLastName.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditLastName));
                txtEditCompany.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditCompany));
                txtEditJobTitle.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditJobTitle));
                txtEditAddress1.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditAddress1));
                txtEditAddress2.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditAddress2));
                txtEditCity.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditCity));
                txtEditState.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditState));
                txtEditZip.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditZip));
                txtEditCountry.AddTextChangedListener(new AddAttendeeActivity.AutoCapitaltextWatcher(txtEditCountry));
                btnCancel.Click += BtnCancel_Click;
                btnDone.Click += BtnDone_Click;
                imgbtnMail.Click += ImgbtnMail_Click;
                imgbtnCall.Click += ImgbtnCall_Click;
                imgbtnText.Click += ImgbtnText_Click;
                imgbtnCall1.Click += ImgbtnCall1_Click;
                imgbtnText1.Click += ImgbtnText1_Click;

                // Email drives only the mail button, so no second icon is passed; MyTextWatcher's
                // email case never touches imgbtnIcon2.
                txtEditEmail.AddTextChangedListener(new MyTextWatcher(txtEditEmail, imgbtnMail, null));
                txtEditPhone.AddTextChangedListener(new MyTextWatcher(txtEditPhone, imgbtnCall, imgbtnText));
                txtEditMobile.AddTextChangedListener(new MyTextWatcher(txtEditMobile, imgbtnCall1, imgbtnText1));

                // Action buttons start disabled. GetEditLeadDetails and the watchers turn them on
                // once their field has text.
                imgbtnMail.Enabled = false;
                imgbtnCall.Enabled = false;
                imgbtnText.Enabled = false;
                imgbtnCall1.Enabled = false;
                imgbtnText1.Enabled = false;

                // Collects every text control of each kind so fonts are applied in a single call.
                EditText[] editTextList = { txtEditFirstName, txtEditLastName, txtEditCompany, txtEditJobTitle, txtEditEmail, txtEditPhone, txtEditMobile, txtEditAddress1, txtEditAddress2, txtEditCity, txtEditState, txtEditZip, txtEditCountry };
                TextView[] txtViewList = { txtViewHeading, txtViewShowFirstName, txtViewShowLastName, txtViewShowCompany, txtViewShowJobTitle, txtViewShowEmail, txtViewShowPhone, txtViewShowMobile, txtViewShowAddress1, txtViewShowAddress2, txtViewShowCity, txtViewShowState, txtViewShowZip, txtViewShowCountry };
                Button[] btnList = { btnCancel, btnDone };
                utility.SettingFonts(editTextList, txtViewList, btnList);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Enables or disables the action icons tied to one field as its text changes. The case is
        /// chosen by the field's resource id, so one class serves email, phone and mobile. Only
        /// OnTextChanged does work; the other two handlers stay empty because ITextWatcher requires
        /// all three.
        /// </summary>
        public class MyTextWatcher : Java.Lang.Object, ITextWatcher
        {
            /// <summary>
            /// imgbtnIcon1 is the mail or call button and imgbtnIcon2 the text button; imgbtnIcon2
            /// is null for the email watcher.
            /// </summary>
            ImageButton imgbtnIcon1, imgbtnIcon2;
            EditText view;

            public MyTextWatcher(EditText view, ImageButton imgbtnIcon1, ImageButton imgbtnIcon2)
            {
                this.imgbtnIcon1 = imgbtnIcon1;
                this.imgbtnIcon2 = imgbtnIcon2;
                this.view = view;
            }

            public void AfterTextChanged(IEditable s)
            {

            }

            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
            {

            }

            /// <summary>
            /// Runs after every edit, including the Text assignments in GetEditLeadDetails. For
            /// example, deleting the last digit of the phone field leaves zero characters, so call
            /// and text are disabled and switched to their greyed images. Typing one character
            /// reverses that.
            /// </summary>
            public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
            {
                // A field whose id matches no case leaves the buttons unchanged.
                switch (view.Id)
                {
                    case Resource.Id.txtEditEmail:
                        // Counts the characters of the new text, so a field holding only spaces
                        // still counts as filled.
                        if (s.ToArray().Count() > 0)
                        {
                            imgbtnIcon1.Enabled = true;
                            imgbtnIcon1.SetImageResource(Resource.Mipmap.email);
                        }
                        else
                        {
                            imgbtnIcon1.Enabled = false;
                            imgbtnIcon1.SetImageResource(Resource.Mipmap.email_icon_disable);
                        }

                        break;
                    case Resource.Id.txtEditPhone:
                        if (s.ToArray().Count() > 0)
                        {
                            imgbtnIcon1.Enabled = true;
                            imgbtnIcon2.Enabled = true;
                            imgbtnIcon1.SetImageResource(Resource.Mipmap.phone);
                            imgbtnIcon2.SetImageResource(Resource.Mipmap.message);
                        }
                        else
                        {
                            imgbtnIcon1.Enabled = false;
                            imgbtnIcon2.Enabled = false;
                            imgbtnIcon1.SetImageResource(Resource.Mipmap.phone_icon_disable);
                            imgbtnIcon2.SetImageResource(Resource.Mipmap.msg_icon_disable);
                        }
                        break;
                    case Resource.Id.txtEditMobile:
                        if (s.ToArray().Count() > 0)
                        {
                            imgbtnIcon1.Enabled = true;
                            imgbtnIcon2.Enabled = true;
                            imgbtnIcon1.SetImageResource(Resource.Mipmap.phone);
                            imgbtnIcon2.SetImageResource(Resource.Mipmap.message);
                        }
                        else
                        {
                            imgbtnIcon1.Enabled = false;
                            imgbtnIcon2.Enabled = false;
                            imgbtnIcon1.SetImageResource(Resource.Mipmap.phone_icon_disable);
                            imgbtnIcon2.SetImageResource(Resource.Mipmap.msg_icon_disable);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The extra arrives as a string. Convert.ToInt32 turns a missing (null) value into 0,
        /// which skips loading and leaves every field empty. After the fields are filled, the icon
        /// state is set directly for all three contact fields. This covers the empty case, where no
        /// watcher ever fired because no text was assigned.
        /// </summary>
        private void GetEditLeadDetails()
        {
            db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
            // Also stored in the LeadId property, which UpdateLeadScanMaster uses later as the
            // WHERE key.
            LeadId = Convert.ToInt32(Intent.GetStringExtra("LeadId"));
            if (LeadId != 0)
            {
                // Reads the single row whose LeadId matches; the columns are copied field by field
                // below.
                var person = db.Table<LeadScanMaster>().Where(z => z.LeadId == LeadId).FirstOrDefault();
                txtEditFirstName.Text = person.LeadFirstName;
                txtEditLastName.Text = person.LeadLastName;
                txtEditCompany.Text = person.LeadCompany;
                txtEditJobTitle.Text = person.LeadJobTitle;
                txtEditEmail.Text = person.LeadEmail;
                txtEditPhone.Text = person.LeadPhone;
                txtEditMobile.Text = person.LeadMobile;

                // LeadAddress feeds the first address line; UpdateLeadScanMaster writes it back to
                // the same column.
                txtEditAddress1.Text = person.LeadAddress;
                txtEditAddress2.Text = person.LeadAddress2;
                txtEditCity.Text = person.LeadCity;
                txtEditState.Text = person.LeadState;
                txtEditZip.Text = person.LeadZip;
                txtEditCountry.Text = person.LeadCountry;
            }

            // Mirrors MyTextWatcher's email case so the mail icon matches the loaded value.
            if (string.IsNullOrEmpty(txtEditEmail.Text))
            {
                imgbtnMail.Enabled = false;
                imgbtnMail.SetImageResource(Resource.Mipmap.email_icon_disable);
            }
            else
            {
                imgbtnMail.Enabled = true;
                imgbtnMail.SetImageResource(Resource.Mipmap.email);
            }

            if (string.IsNullOrEmpty(txtEditPhone.Text))
            {
                imgbtnCall.Enabled = false;
                imgbtnText.Enabled = false;
                imgbtnCall.SetImageResource(Resource.Mipmap.phone_icon_disable);
                imgbtnText.SetImageResource(Resource.Mipmap.msg_icon_disable);
            }
            else
            {
                imgbtnCall.Enabled = true;
                imgbtnText.Enabled = true;
                imgbtnCall.SetImageResource(Resource.Mipmap.phone);
                imgbtnText.SetImageResource(Resource.Mipmap.message);
            }

            if (string.IsNullOrEmpty(txtEditMobile.Text))
            {

                imgbtnCall1.Enabled = false;
                imgbtnText1.Enabled = false;
                imgbtnCall1.SetImageResource(Resource.Mipmap.phone_icon_disable);
                imgbtnText1.SetImageResource(Resource.Mipmap.msg_icon_disable);
            }
            else
            {
                imgbtnCall1.Enabled = true;
                imgbtnText1.Enabled = true;
                imgbtnCall1.SetImageResource(Resource.Mipmap.phone);
                imgbtnText1.SetImageResource(Resource.Mipmap.message);
            }



        }



        /// <summary>
        /// Writes the current text of all thirteen fields back over the stored row. It also sets
        /// Flag to FalgEnum.Added, so every save marks the row that way whatever its flag was
        /// before. Empty fields are saved as empty strings, replacing any earlier value.
        /// </summary>
        public void UpdateLeadScanMaster()
        {
            if (LeadId != 0)
            {
                // The ? markers bind positionally: the thirteen field values and the flag fill the
                // SET list, and LeadId, the last argument, fills the WHERE. Adding a column means
                // adding a marker and an argument at the same position.
                db.Query<LeadScanMaster>("update LeadScanMaster set LeadFirstName = ?, LeadLastName = ?, LeadCompany = ?, LeadJobTitle = ?, LeadEmail = ?, LeadPhone = ?, LeadMobile = ?, Flag = ? , LeadAddress=?, LeadAddress2=?, LeadCity=?, LeadState=?,LeadZip=?,LeadCountry=? WHERE LeadId = ?", txtEditFirstName.Text, txtEditLastName.Text, txtEditCompany.Text, txtEditJobTitle.Text, txtEditEmail.Text, txtEditPhone.Text, txtEditMobile.Text, (int)FalgEnum.Added, txtEditAddress1.Text, txtEditAddress2.Text, txtEditCity.Text, txtEditState.Text, txtEditZip.Text, txtEditCountry.Text, LeadId);
                Toast.MakeText(this, AppResource.LeadDetailsMessage, ToastLength.Short).Show();
            }
            else
            {
                Toast.MakeText(this, AppResource.LeadDetailNotUpdatedMessage, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Returns false only when all thirteen fields are empty; one filled field, such as a lone
        /// zip code, is enough to pass.
        /// </summary>
        public bool ValidateAll()
        {
            if (string.IsNullOrEmpty(txtEditCompany.Text)
                && string.IsNullOrEmpty(txtEditEmail.Text)
                && string.IsNullOrEmpty(txtEditFirstName.Text)
                && string.IsNullOrEmpty(txtEditJobTitle.Text)
                && string.IsNullOrEmpty(txtEditLastName.Text)
                && string.IsNullOrEmpty(txtEditMobile.Text)
                && string.IsNullOrEmpty(txtEditPhone.Text)
                && string.IsNullOrEmpty(txtEditAddress1.Text)
                && string.IsNullOrEmpty(txtEditAddress2.Text)
                && string.IsNullOrEmpty(txtEditCity.Text)
                && string.IsNullOrEmpty(txtEditState.Text)
                && string.IsNullOrEmpty(txtEditZip.Text)
                && string.IsNullOrEmpty(txtEditCountry.Text))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Releases the connection opened by GetEditLeadDetails.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            db.Dispose();
        }

        /// <summary>
        /// Replaces the default back action with a confirmation dialog, so back never just closes
        /// this screen.
        /// </summary>
        public override void OnBackPressed()
        {
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.GaltaVelAlertDialogTheme);
            builder.SetTitle(AppResource.ClosingHeader);
            builder.SetMessage(AppResource.ConfirmClosing);

            // The positive button, labelled ClosingCancel, only dismisses the dialog and leaves
            // the user on this screen.
            builder.SetPositiveButton(AppResource.ClosingCancel, delegate
            { // users click listener
                return;
            });

            builder.SetNegativeButton(AppResource.ClosingConfirm, delegate
            {
                // Ends the whole process with exit code 0, not only this activity, so unsaved
                // edits are dropped.
                System.Environment.Exit(0);//Close the application
            });

            builder.Create().Show();
        }
        #endregion

        #region EventMethods
        /// <summary>
        /// Saving happens only when ValidateAll passes; otherwise the click does nothing and shows
        /// no message. After saving, HomeActivity is started and this activity finishes, so back
        /// from home does not return here.
        /// </summary>
        private void BtnDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateAll())
                {
                    UpdateLeadScanMaster();
                    StartActivity(typeof(HomeActivity));
                    Finish();
                }
            }
            catch (Java.Lang.Exception ex)
            {
                // Only Java exceptions are caught here, so a .NET exception thrown by the SQLite
                // call is not handled by this block.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Leaves without saving, going to HomeActivity the same way Done does.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ImgbtnMail_Click(object sender, EventArgs e)
        {
            try
            {
                var ismatch = Regex.Match(txtEditEmail.Text, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
                if (!ismatch.Success || string.IsNullOrEmpty(txtEditEmail.Text))
                {
                    Toast.MakeText(this, AppResource.ValidationEmail, ToastLength.Short).Show();
                }
                else
                {
                    // ActionSend with the message/rfc822 type asks Android for a mail app;
                    // ExtraEmail takes an array of recipients, here the single typed address.
                    var email = new Intent(Intent.ActionSend);
                    email.PutExtra(Intent.ExtraEmail, new[] { txtEditEmail.Text });
                    email.PutExtra(Intent.ExtraSubject, string.Empty);
                    email.SetType("message/rfc822");
                    StartActivity(email);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Sends the phone text unchanged, so it is not limited to digits the way the mobile text
        /// button is.
        /// </summary>
        private void ImgbtnText_Click(object sender, EventArgs e)
        {
            //Text without country code
            try
            {
                if (string.IsNullOrEmpty(txtEditPhone.Text))
                {
                    Toast.MakeText(this, AppResource.ValidPhoneNumber, ToastLength.Short).Show();
                }
                else
                {
                    // The smsto: scheme opens a messaging app addressed to the number, with an
                    // empty body.
                    var uri = Android.Net.Uri.Parse("smsto:" + txtEditPhone.Text);
                    var sms = new Intent(Intent.ActionSendto, uri);
                    sms.PutExtra("sms_body", string.Empty);
                    StartActivity(sms);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

        }

        /// <summary>
        /// ActionDial opens the dialer with the number filled in but does not place the call
        /// itself.
        /// </summary>
        private void ImgbtnCall_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtEditPhone.Text))
                {
                    Toast.MakeText(this, AppResource.ValidationPhoneNumber, ToastLength.Short).Show();
                }
                else
                {
                    // CallFeatureText is prepended as the URI prefix, so its value decides the
                    // scheme the dialer receives.
                    var uri = Android.Net.Uri.Parse(AppResource.CallFeatureText + txtEditPhone.Text);
                    var intent = new Intent(Intent.ActionDial, uri);
                    StartActivity(intent);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        /// <summary>
        /// Texting the mobile number needs every character to be a digit. For example "5551234" is
        /// accepted, while "555-1234" or "+15551234" shows the invalid mobile message.
        /// </summary>
        private void ImgbtnText1_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtEditMobile.Text) || !txtEditMobile.Text.ToArray().All(Char.IsDigit))
                {
                    Toast.MakeText(this, AppResource.validMobileNumber, ToastLength.Short).Show();
                }
                else
                {
                    var uri = Android.Net.Uri.Parse("smsto:" + txtEditMobile.Text);
                    var sms = new Intent(Intent.ActionSendto, uri);
                    sms.PutExtra("sms_body", String.Empty);
                    StartActivity(sms);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

        }
        /// <summary>
        /// Unlike the mobile text button, this one does not check for digits, so any non-empty
        /// mobile text is passed to the dialer.
        /// </summary>
        private void ImgbtnCall1_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtEditMobile.Text))
                {
                    Toast.MakeText(this, AppResource.validMobileNumber, ToastLength.Short).Show();
                }
                else
                {
                    var uri = Android.Net.Uri.Parse(AppResource.CallFeatureText + txtEditMobile.Text);
                    var intent = new Intent(Intent.ActionDial, uri);
                    StartActivity(intent);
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
