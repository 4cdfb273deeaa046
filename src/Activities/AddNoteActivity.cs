/*
 * Lets the user view and edit the note stored on one scanned record, and saves it back to the
 * local SQLite database. OnCreate reads the record id from the launching intent through
 * FindControlsById, then opens the database and reads the event mode from shared preferences. Only
 * after that does it load the record, so ShowLeadDetails has all three. The mode string decides
 * which of three tables, LeadScanMaster, AttendeeScanMaster or AccessAttendeeScanMaster, is read
 * and written. Done saves the trimmed note and marks the row with FalgEnum.Added; Done and Cancel
 * both start HomeActivity and finish this activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using SQLite;
using System;
using System.Linq;

namespace SydeNex.Droid.Activities
{
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysVisible)]
    public class AddNoteActivity : Activity
    {
        #region---------------- Variables/Objects----------------------------
        private Button btnCancel,btnDone;
        private TextView txtViewHeadingNote,txtViewNoteName;
        string databaseName = AppResource.GaltaVelDatabaseName;
        private EditText edittxtNote;
        SQLiteConnection db;
        Utility utility;
        /// <summary>
        /// Event mode read in OnCreate and compared with the first three entries of
        /// ConfigEntity.LstEvMode to pick the table. It may be null when the preference was never
        /// stored; then no branch matches and nothing is loaded or saved.
        /// </summary>
        string mode = string.Empty;
        #endregion

        #region ---------------- Properties ----------------------------

        /// <summary>
        /// Id of the record whose note is edited, parsed from the "LeadId" intent extra. For the
        /// two attendee tables it is matched against AttendeeId. Zero skips every load and save
        /// branch.
        /// </summary>
        public int LeadId { get; set; }

        #endregion


        #region ---------------------  Methods Implementation  ----------------------------
        /// <summary>
        /// Initializes the view part of the activity and shows the note of the selected record.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                Window.RequestFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.AddNote);
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                utility = new Utility();
                // Must run before ShowLeadDetails, because it binds the views and sets LeadId.
                FindControlsById();
                db = new SQLite.SQLiteConnection(utility.GetDBPath(databaseName), true);
                 // Returns null if the key was never stored.
                 mode = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null);

                ShowLeadDetails();
                // SetStatusBarColor exists only from API level 21.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorSoftOrange));
                }

              
                // Runs after ShowLeadDetails, so SelectAll replaces the end-of-text cursor set
                // there with a selection of the whole loaded note, and typing then overwrites it.
                edittxtNote.RequestFocus();
                edittxtNote.SelectAll();
                // ShowSoftInput with Forced asks for the keyboard on the note field, on top of the
                // StateAlwaysVisible setting in the Activity attribute.
                Android.Views.InputMethods.InputMethodManager imm = (Android.Views.InputMethods.InputMethodManager)Application.GetSystemService(InputMethodService);                
                imm.ShowSoftInput(edittxtNote, Android.Views.InputMethods.ShowFlags.Forced);
                imm.ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Forced, Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);
            }
            catch (Exception ex)
            {
                // Errors anywhere in set-up are logged with the time, the message, this activity's
                // name and the failing method. The screen stays open in whatever state was
                // reached.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void ShowLeadDetails()
        {
            try
            {
                // Each branch pairs a mode entry with a table: entry 0 reads LeadScanMaster by
                // LeadId, and entries 1 and 2 read AttendeeScanMaster and AccessAttendeeScanMaster
                // by AttendeeId. BtnDone_Click repeats the same pairing, and the two must stay in
                // step.
                if (LeadId != 0 && mode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    // FirstOrDefault yields null when no row has this id. The next line then
                    // throws and the catch logs it, so the name and note fields stay blank.
                    var retrievedItem = db.Table<LeadScanMaster>().Where(z => z.LeadId == this.LeadId).FirstOrDefault();
                    txtViewNoteName.Text = retrievedItem.LeadFirstName + " " + retrievedItem.LeadLastName;
                    edittxtNote.Text = retrievedItem.LeadNotes;                    
                }
                else if(LeadId != 0 && mode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                {
                    var retrievedItem = db.Table<AttendeeScanMaster>().Where(z=>z.AttendeeId== this.LeadId).FirstOrDefault();
                    txtViewNoteName.Text = retrievedItem.AttendeeFirstName + " " + retrievedItem.AttendeeLastName;
                    edittxtNote.Text = retrievedItem.AttendeeNote;
                }
                else if (LeadId != 0 && mode == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                {
                    var retrievedItem = db.Table<AccessAttendeeScanMaster>().Where(z => z.AttendeeId == this.LeadId).FirstOrDefault();
                    txtViewNoteName.Text = retrievedItem.AttendeeFirstName + " " + retrievedItem.AttendeeLastName;
                    edittxtNote.Text = retrievedItem.AttendeeNote;
                }
                // Places the cursor after the last character. When no branch above ran, the text
                // is empty and the cursor goes to position 0.
                edittxtNote.SetSelection(edittxtNote.Text.Length);
            }
            catch (Exception ex)
            { 
                utility.LogError(DateTime.Now.ToString(),ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(),ex);
            }

        }


        /// <summary>
        /// Method to link view components from Xml and other initilaizations.
        /// </summary>
        private void FindControlsById()
        {
            try
            {
                btnCancel = FindViewById<Button>(Resource.Id.btnlNoteCancel);
                txtViewHeadingNote = FindViewById<TextView>(Resource.Id.txtViewHeadingNote);
                btnDone = FindViewById<Button>(Resource.Id.btnNotDone);
                txtViewNoteName = FindViewById<TextView>(Resource.Id.txtViewNoteName);
                edittxtNote = FindViewById<EditText>(Resource.Id.editTextNote);
                btnCancel.Click += BtnCancel_Click;
                btnDone.Click += BtnDone_Click;
                // The arrays group the controls by kind so Utility.SettingFonts can style them in
                // one call.
                EditText[] editText = new EditText[] { edittxtNote };
                TextView[] textView = new TextView[] { txtViewHeadingNote ,txtViewNoteName};
                Button[] button = new Button[] { btnCancel,btnDone };
                utility.SettingFonts(editText, textView, button);
                // Convert.ToInt32 turns a missing extra (null) into 0 and throws FormatException
                // on non-numeric text, which the catch logs.
                LeadId = Convert.ToInt32(Intent.GetStringExtra("LeadId"));
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void BtnDone_Click(object sender, EventArgs e)
        {
            try
            {
                // A note of only spaces counts as empty: the toast is shown, nothing is saved, and
                // the screen stays open.
                if (String.IsNullOrEmpty(edittxtNote.Text.Trim()))
                {
                    Toast.MakeText(this, "Enter note", ToastLength.Short).Show();
                }
                else
                {
                    // The note is saved trimmed, so "  call back  " is stored as "call back", and
                    // Flag is set to FalgEnum.Added in the same statement. Values are bound
                    // through the '?' placeholders, and the list that Query returns is not used.
                    if (LeadId != 0 && mode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                    {
                        db.Query<LeadScanMaster>("update LeadScanMaster set LeadNotes=? , Flag = ? WHERE LeadId = ?", edittxtNote.Text.Trim(),(int)FalgEnum.Added,LeadId);
                        Toast.MakeText(this, AppResource.NoteUpdated, ToastLength.Short).Show();
                    }

                    else if (LeadId != 0 && mode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                    {
                        db.Query<AttendeeScanMaster>("update AttendeeScanMaster set AttendeeNote=? , Flag = ? WHERE AttendeeId = ?", edittxtNote.Text.Trim(),(int)FalgEnum.Added,LeadId);
                        Toast.MakeText(this, AppResource.NoteUpdated, ToastLength.Short).Show();
                    }



                    else if (LeadId != 0 && mode == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                    {
                        db.Query<AccessAttendeeScanMaster>("update AccessAttendeeScanMaster set AttendeeNote=? , Flag = ? WHERE AttendeeId = ?", edittxtNote.Text.Trim(), (int)FalgEnum.Added, LeadId);
                        Toast.MakeText(this, AppResource.NoteUpdated, ToastLength.Short).Show();
                    }
                    // Reached after any branch, including when no mode matched and nothing was
                    // written.
                    StartActivity(typeof(HomeActivity));
                    Finish();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Returns to the home screen without saving the note.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                StartActivity(typeof(HomeActivity));
                Finish();
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

    


        #endregion

        #region  -------------- Page Life Cycle Methods-------------------

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Closes the connection opened in OnCreate.
            db.Dispose();
        }

        /// <summary>
        /// Presents a popup on back button press
        /// </summary>
        public override void OnBackPressed()
        {
            // The positive button, labelled ClosingCancel, only dismisses the dialog. The negative
            // button, labelled ClosingConfirm, ends the whole process with Environment.Exit(0),
            // not just this activity.
            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {

            });
            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                System.Environment.Exit(0);

            });
            alert.Create().Show();
        }
        #endregion
    }
}
