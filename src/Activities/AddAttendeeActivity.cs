/*
 * Lets the user type an attendee's name, company, job title, email, phone and mobile, and saves
 * them as one AttendeeScanMaster row in a local SQLite database, stamped with details of the
 * current session. OnCreate reads the session id from shared preferences, wires the controls and
 * opens the connection. The Done and home buttons both run ValidateAll, then
 * InsertRecordInDatabase, whose queryresult field they check before returning to HomeActivity. Two
 * nested text watchers react to typing: one enables the mail, call and text buttons only while the
 * matching field holds text, and the other uppercases the first letter typed. The connection is
 * disposed in OnDestroy.
 */
using System;
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Content.PM;
using Android.Views;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Net;
using Android.Support.V7.App;
using Java.Lang;
using Android.Text;

namespace SydeNex.Droid.Activities
{
    [Activity(WindowSoftInputMode = SoftInput.StateHidden)]
    public class AddAttendeeActivity : Activity
    {
        private TextView txtViewHeading, txtViewShowFirstName, txtViewShowLastName, txtViewShowCompany, txtViewShowJobTitle,
                            txtViewShowEmail, txtViewShowPhone, txtViewShowMobile;
        private EditText txtEditFirstName, txtEditLastName, txtEditCompany, txtEditJobTitle,
                           txtEditEmail, txtEditPhone, txtEditMobile;
        private ImageButton imgbtnMail, imgbtnCall, imgbtnText, imgbtnCall1, imgbtnText1, imgHomeButton;
        private Button btnDone;
        /// <summary>
        /// Opened in OnCreate, written by InsertRecordInDatabase and disposed in OnDestroy.
        /// </summary>
        SQLiteConnection db;
        private string databaseName = AppResource.GaltaVelDatabaseName;
        /// <summary>
        /// Starts at 0 and is written only after Insert succeeds, so a failed insert leaves it
        /// unchanged and the callers' check of at least 1 keeps the screen open.
        /// </summary>
        int queryresult;
        private Utility utility;
        /// <summary>
        /// Parsed once in OnCreate; every saved row is tied to this session and copies its details.
        /// </summary>
        int sessionID;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                Window.RequestFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.AddAttendee);
                RequestedOrientation = ScreenOrientation.Portrait;
                this.utility = new Utility();
                // GetString returns null when the key is absent, and int.Parse then throws, so
                // control jumps to the catch and none of the later setup runs.
                sessionID = int.Parse(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_SessionID", null));
                FindControlsById();
                db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
                // Puts the cursor after any text already in the first-name field.
                this.txtEditFirstName.SetSelection(txtEditFirstName.Text.Length);
                // SetStatusBarColor exists only from API level 21, so older devices keep the
                // default status bar.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.menuGradiatend));
                }
            }
            catch (System.Exception ex)
            {
                this.utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Returns true if at least one of the seven fields has text. For example, a form with only
        /// mobile filled in passes. The format of the text is not checked here.
        /// </summary>
        public bool ValidateAll()
        {
            try
            {
                if (string.IsNullOrEmpty(txtEditCompany.Text)
                 && string.IsNullOrEmpty(txtEditEmail.Text)
                 && string.IsNullOrEmpty(txtEditFirstName.Text)
                 && string.IsNullOrEmpty(txtEditJobTitle.Text)
                 && string.IsNullOrEmpty(txtEditLastName.Text)
                 && string.IsNullOrEmpty(txtEditMobile.Text)
                 && string.IsNullOrEmpty(txtEditPhone.Text)
                )
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                this.utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
                return false;
            }
        }

        /// <summary>
        /// Must run after SetContentView, because FindViewById searches the layout set there.
        /// </summary>
        private void FindControlsById()
        {
            txtViewHeading = FindViewById<TextView>(Resource.Id.textViewSessionTitle);
            txtViewShowFirstName = FindViewById<TextView>(Resource.Id.txtViewShowFirstName);
            txtViewShowLastName = FindViewById<TextView>(Resource.Id.txtViewShowLastName);
            txtViewShowCompany = FindViewById<TextView>(Resource.Id.txtViewShowCompany);
            txtViewShowJobTitle = FindViewById<TextView>(Resource.Id.txtViewShowJobTitle);
            txtViewShowEmail = FindViewById<TextView>(Resource.Id.txtViewShowEmail);
            txtViewShowPhone = FindViewById<TextView>(Resource.Id.txtViewShowPhone);
            txtViewShowMobile = FindViewById<TextView>(Resource.Id.txtViewShowMobile);

            txtEditFirstName = FindViewById<EditText>(Resource.Id.txtEditFirstName);
            txtEditLastName = FindViewById<EditText>(Resource.Id.txtEditLastName);
            txtEditCompany = FindViewById<EditText>(Resource.Id.txtEditCompany);
            txtEditJobTitle = FindViewById<EditText>(Resource.Id.txtEditJobTitle);
            txtEditEmail = FindViewById<EditText>(Resource.Id.txtEditEmail);
            txtEditPhone = FindViewById<EditText>(Resource.Id.txtEditPhone);
            txtEditMobile = FindViewById<EditText>(Resource.Id.txtEditMobile);
            imgbtnMail = FindViewById<ImageButton>(Resource.Id.imgbtnMail);
            imgbtnCall = FindViewById<ImageButton>(Resource.Id.imgbtnCall);
            imgbtnText = FindViewById<ImageButton>(Resource.Id.imgbtnText);
            imgbtnCall1 = FindViewById<ImageButton>(Resource.Id.imgbtnCall1);
            imgbtnText1 = FindViewById<ImageButton>(Resource.Id.imgbtnText1);
            imgHomeButton = FindViewById<ImageButton>(Resource.Id.imgHomeButton);

            btnDone = FindViewById<Button>(Resource.Id.btnDone);

            btnDone.Click += BtnDone_Click;
            imgbtnMail.Click += ImgbtnMail_Click;
            imgbtnCall.Click += ImgbtnCall_Click;
            imgbtnText.Click += ImgbtnText_Click;
            imgHomeButton.Click += ImgHomeButton_Click;
            imgbtnCall1.Click += ImgbtnCall1_Click;
            imgbtnText1.Click += ImgbtnText1_Click;
            // The email watcher gets null for its second button, because its branch in
            // OnTextChanged only touches the first.
            txtEditEmail.AddTextChangedListener(new MyTextWatcher(txtEditEmail, imgbtnMail, null));
            txtEditPhone.AddTextChangedListener(new MyTextWatcher(txtEditPhone, imgbtnCall, imgbtnText));
            txtEditMobile.AddTextChangedListener(new MyTextWatcher(txtEditMobile,imgbtnCall1,imgbtnText1));
            txtEditFirstName.AddTextChangedListener(new AutoCapitaltextWatcher(txtEditFirstName));
            txtEditLastName.AddTextChangedListener(new AutoCapitaltextWatcher(txtEditLastName));
            txtEditCompany.AddTextChangedListener(new AutoCapitaltextWatcher(txtEditCompany));
            txtEditJobTitle.AddTextChangedListener(new AutoCapitaltextWatcher(txtEditJobTitle));
            // The contact buttons start disabled, and MyTextWatcher enables them once their field
            // gets text.
            imgbtnMail.Enabled = false;
            imgbtnCall.Enabled = false;
            imgbtnText.Enabled = false;
            imgbtnCall1.Enabled = false;
            imgbtnText1.Enabled = false;
            TextView[] textViews =
               {
                    txtViewHeading,txtViewShowFirstName,txtViewShowLastName, txtViewShowCompany, txtViewShowJobTitle, txtViewShowEmail, txtViewShowPhone, txtViewShowMobile
                };
            EditText[] edittexts =
                {
                     txtEditFirstName,txtEditLastName,txtEditCompany,txtEditJobTitle, txtEditEmail, txtEditPhone, txtEditMobile
                };
            Button[] buttons =
                {
                    btnDone
                };
            // Passes every label, input and button to the shared font setup in one call.
            this.utility.SettingFonts(edittexts, textViews, buttons);

        }

        /// <summary>
        /// If any field has text, the record is saved first and the screen leaves only when
        /// queryresult shows success. If every field is empty, it goes straight home without
        /// saving.
        /// </summary>
        private void ImgHomeButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateAll())
                {
                    InsertRecordInDatabase();
                    if (queryresult >= 1)
                    {
                        // Clearing LeadId makes the next insert skip the lead-assignment block in
                        // InsertRecordInDatabase.
                        Utility.LeadId = 0;
                        Toast.MakeText(this, AppResource.AddAttendeeSuccessMessage, ToastLength.Short).Show();
                        this.StartActivity(typeof(HomeActivity));
                        Finish();
                    }
                }
                else
                {
                    this.StartActivity(typeof(HomeActivity));
                    Finish();
                }
            }
            catch (System.Exception ex)
            {
                this.utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Unlike the call button, texting demands the phone text be digits only. For example, "+61
        /// 400" is rejected because of the plus sign and the space.
        /// </summary>
        private void ImgbtnText_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtEditPhone.Text) || !txtEditPhone.Text.All(Char.IsDigit))
            {
                Toast.MakeText(this, AppResource.ValidPhoneNumber, ToastLength.Short).Show();
            }
            else
            {
                // The smsto scheme with ACTION_SENDTO opens a messaging app addressed to this
                // number, with an empty body.
                Android.Net.Uri uri = Android.Net.Uri.Parse("smsto:" + txtEditPhone.Text);
                Intent smsIntent = new Intent(Intent.ActionSendto, uri);
                smsIntent.PutExtra("sms_body", string.Empty);
                this.StartActivity(smsIntent);
            }
        }

        private void ImgbtnCall_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtEditPhone.Text))
            {
                Toast.MakeText(this, AppResource.ValidPhoneNumber, ToastLength.Short).Show();
            }
            else
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + txtEditPhone.Text);
                // ACTION_DIAL only fills in the dialer, and the user must still place the call.
                Intent intent = new Intent(Intent.ActionDial, uri);
                this.StartActivity(intent);
            }
        }
        /// <summary>
        /// Checks only that the mobile field is non-empty before opening a message to it.
        /// </summary>
        private void ImgbtnText1_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtEditMobile.Text))
            {
                Toast.MakeText(this, AppResource.validMobileNumber, ToastLength.Short).Show();
            }
            else
            {
                 Android.Net.Uri uri = Android.Net.Uri.Parse("smsto:" + txtEditMobile.Text);
                Intent smsIntent = new Intent(Intent.ActionSendto, uri);
                smsIntent.PutExtra("sms_body", string.Empty);
                this.StartActivity(smsIntent);
            }
        }
        private void ImgbtnCall1_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtEditMobile.Text))
            {
                Toast.MakeText(this, AppResource.validMobileNumber, ToastLength.Short).Show();
            }
            else
            {
                // The scheme prefix comes from the resource CallFeatureText rather than a literal
                // like the phone button's.
                Android.Net.Uri uri = Android.Net.Uri.Parse($"{AppResource.CallFeatureText}{txtEditMobile.Text}");
                Intent intent = new Intent(Intent.ActionDial, uri);
                this.StartActivity(intent);
                
            }
        }
        private void ImgbtnMail_Click(object sender, EventArgs e)
        {
            if (!Regex.Match(txtEditEmail.Text, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Success 
                || string.IsNullOrEmpty(txtEditEmail.Text))
            {
                Toast.MakeText(this, AppResource.ValidationValidEmail, ToastLength.Short).Show();
            }
            else
            {
                Intent emailIntent = new Intent(Intent.ActionSend);
                // ExtraEmail takes an array of addresses; here it holds only the typed one.
                emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, new string[]
               {
                   this.txtEditEmail.Text
               });
                emailIntent.PutExtra(Intent.ExtraSubject, string.Empty);
                // The message/rfc822 type limits the chooser to apps that handle email.
                emailIntent.SetType("message/rfc822");
                this.StartActivity(emailIntent);
            }
        }

        /// <summary>
        /// Works like the home button, except that an all-empty form does nothing and the screen
        /// stays open.
        /// </summary>
        private void BtnDone_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateAll())
                {
                    InsertRecordInDatabase();
                    if (queryresult >= 1)
                    {
                        Utility.LeadId = 0;
                        Toast.MakeText(this, AppResource.AddAttendeeSuccessMessage, ToastLength.Short).Show();
                        var msgcontrols = new EditText[]
                                              {
                                                 txtEditFirstName,
                                                txtEditLastName,
                                                txtEditCompany,
                                                txtEditJobTitle,
                                                txtEditEmail,
                                                txtEditPhone,
                                                txtEditMobile
                                              };
                        this.StartActivity(typeof(HomeActivity));
                        Finish();
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Only Java.Lang.Exception is caught here; other exception types pass on to the caller.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Java.Lang.Exception ex)
            {
                this.utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite.ToString(), ex);
            }
        }

        public void InsertRecordInDatabase()
        {
            try
            {
                // Looks up the session chosen at activation. sessionTracking is read field by field below, so
                // a missing row raises NullReferenceException, which the catch here only logs and
                // no record is inserted.
                var sessionTracking = db.Table<SydeNex.Droid.Model.SessionTracking>().Where(x => x.SessionId == this.sessionID).FirstOrDefault();
                AttendeeScanMaster attendees = new AttendeeScanMaster();

                // Each row gets a fresh GUID string as its own identifier.
                attendees.AttendeeGUId = Convert.ToString(Guid.NewGuid());
                attendees.AttendeeFirstName = txtEditFirstName.Text;
                attendees.AttendeeLastName = txtEditLastName.Text;
                attendees.AttendeeCompany = txtEditCompany.Text;
                attendees.AttendeeJobTitle = txtEditJobTitle.Text;
                attendees.AttendeeEmail = txtEditEmail.Text;
                attendees.AttendeeMobile = txtEditMobile.Text;
                attendees.AttendeePhone = txtEditPhone.Text;
                attendees.AttendeeKey = string.Empty;
                attendees.AttendeeSessionId = this.sessionID.ToString();
                attendees.AttendeeSessionName = sessionTracking.SessionName;
                attendees.AttendeeSessionTime = Convert.ToString(sessionTracking.SessionTimeStart);
                attendees.AttendeeRoom = sessionTracking.SessionRoom;
                attendees.AttendeeActCode = sessionTracking.ActivationCode;
                attendees.AttendeeCreatedOn = DateTime.Now;
                attendees.AttendeeShowName = sessionTracking.ShowName;         
                // Set only when a type id is stored; otherwise the property keeps whatever default
                // AttendeeScanMaster gives it.
                if (Utility.LeadsReturnTypeId != 0)
                {
                    attendees.AttendeeTypeId = Utility.LeadsReturnTypeId;
                }
                attendees.Flag = (int)FalgEnum.Added;
                attendees.AttendeeRegGroup = sessionTracking.RegGroup;
                attendees.AttendeeRegType = sessionTracking.RegType;
                // Lead data is written only when a lead id is set and the list is non-empty. The
                // flag is 0 when the list already holds the id, and 1 when it does not. For
                // example, LeadId 7 with list {3, 7} gives 0, and with list {3} gives 1.
                if (Utility.LeadId != 0 && Utility.LeadIDList != null && Utility.LeadIDList.Count != 0)
                {
                    attendees.LeadId = Utility.LeadId;
                    if (Utility.LeadIDList.Contains(Utility.LeadId))
                    {
                        attendees.LeadIdAssignFlag = 0;
                    }
                    else
                    {
                        attendees.LeadIdAssignFlag = 1;
                    }
                }

                // If Insert throws, the catch below logs it and queryresult is not updated.
                this.db.Insert(attendees);
                // Takes the largest AttendeeId in the whole table, not an id returned by Insert;
                // callers only test that it is at least 1.
                queryresult = this.db.Table<AttendeeScanMaster>().Max(x => x.AttendeeId);
            }
            catch (System.Exception ex)
            {
                this.utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null check covers an OnCreate that failed before the connection was opened.
            db?.Dispose();
        }

        /// <summary>
        /// Base is not called, so Back never closes the screen directly; the dialog decides
        /// instead.
        /// </summary>
        public override void OnBackPressed()
        {
            var AddAlert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.DialogTheme);
            AddAlert.SetTitle(AppResource.ClosingHeader);
            AddAlert.SetMessage(AppResource.ConfirmClosing);
            // The button labelled ClosingCancel has an empty handler, so it only dismisses the
            // dialog.
            AddAlert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) => { });
            AddAlert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                // Ends the whole process, not just this activity, and anything typed but not saved
                // is lost.
                System.Environment.Exit(0);
            });
            var dialog = AddAlert.Create();
            dialog.Show();
        }

        /// <summary>
        /// Switches contact buttons on or off, and swaps their images, as the watched field gains
        /// or loses text.
        /// </summary>
        public class MyTextWatcher : Java.Lang.Object, ITextWatcher
        {
            EditText view;
            ImageButton imgbtnIcon1;
            ImageButton imgbtnIcon2;
            public MyTextWatcher(EditText view,ImageButton imgbtnIcon1, ImageButton imgbtnIcon2)
            {
                this.imgbtnIcon1 = imgbtnIcon1;
                this.imgbtnIcon2 = imgbtnIcon2;
                this.view = view;
            }
            
            public void AfterTextChanged(IEditable s)
            {

            }

            public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
            {

            }
            
            public void OnTextChanged(ICharSequence s, int start, int before, int count)
            {
                // The branch is chosen by the id of the watched field, so a watcher attached to
                // any other field does nothing.
                switch(view.Id)
                {
                    case Resource.Id.txtEditEmail:
                        // True whenever the field holds at least one character, whether or not it
                        // is a valid address.
                        if (s.ToArray().Count() > 0)
                        {
                            imgbtnIcon1.Enabled = true;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.flatbtn_animatemail);
                        }
                        else
                        {
                            imgbtnIcon1.Enabled = false;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.flatlogo_email_inactive);
                        }
                        break;

                    // Phone and mobile use the same pair of images, for the call button and the
                    // text button.
                    case Resource.Id.txtEditPhone:
                        if (s.ToArray().Count() > 0)
                        {
                            imgbtnIcon1.Enabled = true;
                            imgbtnIcon2.Enabled = true;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.flatbtn_animatecall);
                            imgbtnIcon2.SetImageResource(Resource.Drawable.flatbtn_sendtxt);
                        }
                        else
                        {
                            imgbtnIcon1.Enabled = false;
                            imgbtnIcon2.Enabled = false;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.flatlogo_call_inactive);
                            imgbtnIcon2.SetImageResource(Resource.Drawable.flatlogo_sendtxt_inactive);
                        }
                        break;
                    case Resource.Id.txtEditMobile:
                        if (s.ToArray().Count() > 0)
                        {
                            imgbtnIcon1.Enabled = true;
                            imgbtnIcon2.Enabled = true;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.flatbtn_animatecall);
                            imgbtnIcon2.SetImageResource(Resource.Drawable.flatbtn_sendtxt);
                        }
                        else
                        {
                            imgbtnIcon1.Enabled = false;
                            imgbtnIcon2.Enabled = false;
                            imgbtnIcon1.SetImageResource(Resource.Drawable.flatlogo_call_inactive);
                            imgbtnIcon2.SetImageResource(Resource.Drawable.flatlogo_sendtxt_inactive);
                        }
                        break;

                }
            }
        }
        /// <summary>
        /// Uppercases the first character of a field when the field holds exactly one character.
        /// </summary>
        public class AutoCapitaltextWatcher : Java.Lang.Object, ITextWatcher
        {
            EditText editText;

            public AutoCapitaltextWatcher(EditText editText)
            {
                this.editText = editText;
            }

            #region ITextWatcher implementation

            public void AfterTextChanged(IEditable s)
            {
            }

            public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
            {

            }

            public void OnTextChanged(ICharSequence s, int start, int before, int count)
            {
                // Fires when the whole text is one character long. For example, typing "j" into an
                // empty field gives "J", and later letters stay as typed. Deleting "jo" back to
                // "j" also gives "J".
                if (s.Length() == 1)
                {
                    string textString = editText.Text;

                    // SetText fires OnTextChanged again, so the watcher is removed first and added
                    // back afterwards to avoid re-entering itself.
                    editText.RemoveTextChangedListener(this);
                    editText.SetText(Char.ToUpper(textString[0]).ToString(), TextView.BufferType.Normal);
                    editText.AddTextChangedListener(this);

                    // SetText moves the cursor to the start, so it is set after the single
                    // character, at position 1.
                    editText.SetSelection(textString.Length);
                }
            }

            #endregion


        }
    }
}
