/*
 * Shows the qualifier questions for one lead and saves the answers to the local SQLite database.
 * OnCreate opens the connection, loads the lead's name, reads the current show name from shared
 * preferences and binds a list that SelectQualifierList builds from that show's questions merged
 * with any answers already saved for this lead. The nested adapter draws each question as a text
 * box, a yes/no radio pair, a dropdown or a checkbox group, chosen by its field type. Its event
 * handlers write answers straight into the same QualifierEntity objects held in qualifierList.
 * BtnDone_Click then inserts or updates one QualifierResponseEntity row per question, marks the
 * lead as added and returns to HomeActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using SQLite;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using static Android.Views.View;
using static Android.Widget.CompoundButton;
using static Android.Widget.TextView;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SydeNex.Droid.Activities
{
    /// <summary>
    /// The soft keyboard starts hidden, so it opens only when the user taps a text answer.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateHidden)]
    public class QualifierActivity : Activity
    {
        #region Public Property
        /// <summary>
        /// Parsed from the "LeadId" intent extra. Convert.ToInt32 turns a missing (null) extra into
        /// 0.
        /// </summary>
        public int LeadId { get; set; }
        /// <summary>
        /// Built in FindControlById as the lead's first name, a space, then the last name. It is
        /// shown in the header and copied into every saved response row.
        /// </summary>
        public string LeadName { get; set; }
        #endregion
        #region Private Field
        private TextView txtViewHeadingQualifier;
        private TextView txtViewQualifierName;
        private ListView lstViewQualifiers;
        private AdapterQualifierList adptrQualifierList;
        private Button btnCancel;
        private Button btnDone;
        /// <summary>
        /// Read from shared preferences in OnCreate. SelectQualifierList loads only the questions
        /// whose ShowName equals it.
        /// </summary>
        private string currentShowName;
        #endregion
        #region Private Variable
        /// <summary>
        /// Resolved to a file path by utility.GetDBPath when the connection is opened in OnCreate.
        /// </summary>
        private string databaseName = AppResource.GaltaVelDatabaseName;
        private SQLiteConnection db;
        private Utility utility;
        /// <summary>
        /// The adapter receives this same list instance, so answers typed or picked in the rows
        /// change these entities directly, and BtnDone_Click saves whatever they hold at that
        /// moment.
        /// </summary>
        List<QualifierEntity> qualifierList = new List<QualifierEntity>();
        /// <summary>
        /// Scratch reference that SelectQualifierList reassigns to a new entity on each loop pass
        /// before adding it to qualifierList.
        /// </summary>
        QualifierEntity qualifierEntity;

        #endregion
        /// <summary>
        /// The order matters. The utility and connection must exist before FindControlById queries
        /// LeadScanMaster, and currentShowName must be read before BindQualifierList filters the
        /// questions by it. Any exception is logged and the screen stays as far as it got.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                Window.RequestFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.QualifierScreen);
                // Locks this screen to portrait whatever the device rotation.
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                utility = new Utility();
                // The second argument asks the SQLite library to store DateTime values as ticks.
                // The connection must be open here because FindControlById, called next, already
                // queries it.
                db = new SQLiteConnection(utility.GetDBPath(databaseName), true);
                //Finding Controls By Id
                FindControlById();
                LeadId = Convert.ToInt32(Intent.GetStringExtra("LeadId"));
                // Null if the preference was never written, in which case only questions whose
                // ShowName is null would match.
                currentShowName = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null);
                BindQualifierList();

                // SDK 21 is Lollipop. Setting the status bar colour there requires the
                // DrawsSystemBarBackgrounds flag first.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorPrimary));
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        //Finding Controls By Id
        public void FindControlById()
        {
            // The lead is looked up by the id from the intent extra. If no LeadScanMaster row
            // matches, FirstOrDefault gives null, the next line throws, and OnCreate's catch logs
            // it.
            LeadId = Convert.ToInt32(Intent.GetStringExtra("LeadId"));
            LeadScanMaster leadscanmaster = db.Table<LeadScanMaster>().Where(z => z.LeadId == LeadId).FirstOrDefault();
            LeadName = leadscanmaster.LeadFirstName + " " + leadscanmaster.LeadLastName;
            txtViewQualifierName = FindViewById<TextView>(Resource.Id.txtViewQualifierName);
            txtViewHeadingQualifier = FindViewById<TextView>(Resource.Id.txtViewHeadingQualifier);
            lstViewQualifiers = FindViewById<ListView>(Resource.Id.lstViewQualifiers);
            btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            btnDone = FindViewById<Button>(Resource.Id.btnSubmit);
            TextView[] textViews = { txtViewHeadingQualifier, txtViewQualifierName };
            Button[] buttons = { btnCancel, btnDone };
            // Applies the app's fonts to the heading, the lead name label and both buttons; no
            // edit fields are passed here.
            utility.SettingFonts(null, textViews, buttons);
            btnCancel.Click += BtnCancel_Click;
            btnDone.Click += BtnDone_Click;
            txtViewQualifierName.Text = LeadName;
        }

        #region BtnSave Click
        /// <summary>
        /// Saves every entry of qualifierList for this lead. Answers equal to
        /// AppResource.SelectText or empty are stored as null. On the first save every question is
        /// inserted. On later saves existing rows get their Answer updated and questions added
        /// since then are inserted.
        /// </summary>
        void BtnDone_Click(object sender, EventArgs e)
        {
            QualifierResponseEntity qualifierResponseEntity;
            try
            {
                qualifierResponseEntity = new QualifierResponseEntity();
                // No response rows for this lead means this is its first save, so every question
                // can be inserted without checking for duplicates.
                if (db.Table<QualifierResponseEntity>().Where(t => t.LeadId == LeadId).Count() == 0)
                {
                    foreach (var item in qualifierList)
                    {
                        qualifierResponseEntity.LeadId = LeadId;
                        qualifierResponseEntity.LeadName = LeadName;
                        qualifierResponseEntity.QuestionId = item.QuestionId;
                        qualifierResponseEntity.Question = item.Question;
                        qualifierResponseEntity.Answer = item.Answer;
                        qualifierResponseEntity.FieldType = item.FieldType;
                        qualifierResponseEntity.Options = item.Options;
                        qualifierResponseEntity.ActivationCode = item.ActivationCode;
                        qualifierResponseEntity.ShowName = item.ShowName;
                        qualifierResponseEntity.Flag = item.Flag;
                        // The dropdown's placeholder text and an empty text box both count as no
                        // answer and are saved as null.
                        if (item.Answer == AppResource.SelectText || item.Answer == string.Empty)
                        {
                            qualifierResponseEntity.Answer = null;
                        }
                        // SQLite-net's Insert writes one row from the entity's current property
                        // values each time it is called.
                        db.Insert(qualifierResponseEntity);
                    }
                    // The lead's Flag is set to FalgEnum.Added once all its answers are written.
                    // Query is only used here to run the UPDATE, and its returned rows are
                    // ignored.
                    db.Query<LeadScanMaster>("update LeadScanMaster set Flag = ? WHERE LeadId = ?", (int)FalgEnum.Added, LeadId);
                }
                else
                {
                    //Updating Qualifer
                    foreach (var item in qualifierList)
                    {
                        // Each question is checked on its own, so questions added to the show
                        // after the lead's first save are inserted below instead of updated.
                        if (db.Table<QualifierResponseEntity>().Where(x => x.LeadId == LeadId && x.QuestionId == item.QuestionId).Count() > 0)
                        {
                            if (item.Answer == AppResource.SelectText || item.Answer == string.Empty)
                            {
                                // Only Answer changes for an existing row. The question text,
                                // options and flag stored on the first save are left as they were.
                                db.Query<QualifierResponseEntity>("update QualifierResponseEntity set Answer = ? WHERE LeadId = ? and QuestionId = ?", null, LeadId, item.QuestionId);
                            }
                            else
                            {
                                db.Query<QualifierResponseEntity>("update QualifierResponseEntity set Answer = ? WHERE LeadId = ? and QuestionId = ?", item.Answer, LeadId, item.QuestionId);
                            }
                        }
                        else
                        {
                            qualifierResponseEntity.LeadId = LeadId;
                            qualifierResponseEntity.LeadName = LeadName;
                            qualifierResponseEntity.QuestionId = item.QuestionId;
                            qualifierResponseEntity.Question = item.Question;
                            qualifierResponseEntity.Answer = item.Answer;
                            qualifierResponseEntity.FieldType = item.FieldType;
                            qualifierResponseEntity.Options = item.Options;
                            qualifierResponseEntity.ActivationCode = item.ActivationCode;
                            qualifierResponseEntity.ShowName = item.ShowName;
                            qualifierResponseEntity.Flag = item.Flag;
                            if (item.Answer == AppResource.SelectText || item.Answer == string.Empty)
                            {
                                qualifierResponseEntity.Answer = null;
                            }
                            db.Insert(qualifierResponseEntity);
                        }
                    }
                    db.Query<LeadScanMaster>("update LeadScanMaster set Flag = ? WHERE LeadId = ?", (int)FalgEnum.Added, LeadId);
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite, ex);
                // A failed save keeps the screen and its answers, so the user can try again.
                Toast.MakeText(this, AppResource.TryAgain, ToastLength.Short).Show();
                return;
            }
            // Reads back the saved rows for this lead; the result is not used further in this
            // method.
            var display = db.Table<QualifierResponseEntity>().Where(x => x.LeadId == LeadId).ToList();

            // This runs only when the save succeeded.
            StartActivity(typeof(HomeActivity));
            // Finish removes this screen from the back stack, so going back from HomeActivity does
            // not return here.
            Finish();
        }
        #endregion
        #region BtnCancel Click 
        /// <summary>
        /// Leaves without writing anything. Answers changed on screen live only in qualifierList
        /// and are dropped with this activity.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(HomeActivity));
            Finish();
        }
        #endregion

        #region Bind Qualifier List
        /// <summary>
        /// Fills qualifierList first, then hands that same list to the adapter. Failures are logged
        /// and leave the list view without an adapter.
        /// </summary>
        private void BindQualifierList()
        {
            try
            {
                SelectQualifierList();
                adptrQualifierList = new AdapterQualifierList(this, qualifierList);
                lstViewQualifiers.Adapter = adptrQualifierList;

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        #endregion
        #region Sqlite Query for Select Qualifier List
        /// <summary>
        /// Appends one fresh QualifierEntity per question of the current show, sorted by SortOrder
        /// in memory after ToList. Each entry carries the answer previously saved for this lead and
        /// question, if any. It is only called once from BindQualifierList, so qualifierList starts
        /// empty.
        /// </summary>
        public void SelectQualifierList()
        {
            try
            {
                // With an empty QualifierEntity table the list stays empty and the screen shows no
                // questions.
                if (db.Table<QualifierEntity>().Count() > 0)
                {
                    foreach (var s in db.Table<QualifierEntity>().Where(t => t.ShowName == currentShowName).ToList().OrderBy(x => x.SortOrder))
                    {
                        qualifierEntity = new QualifierEntity();
                        qualifierEntity.QuestionId = s.QuestionId;
                        qualifierEntity.Question = s.Question;
                        qualifierEntity.ID = s.ID;
                        qualifierEntity.Options = s.Options;
                        qualifierEntity.ShowName = s.ShowName;
                        qualifierEntity.FieldType = s.FieldType;
                        qualifierEntity.ActivationCode = s.ActivationCode;
                        qualifierEntity.Flag = s.Flag;
                        qualifierEntity.SortOrder = s.SortOrder;
                        // Looks up the saved answer for this exact lead and question. With none,
                        // Answer is left as the new entity's default.
                        var query = db.Table<QualifierResponseEntity>().Where(a => a.QuestionId == s.QuestionId && a.LeadId == LeadId).FirstOrDefault();
                        if (query != null)
                        {
                            qualifierEntity.Answer = query.Answer;
                        }
                        qualifierList.Add(qualifierEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this + " " + ex.TargetSite, ex);
            }
        }
        #endregion

        #region Alert Dialog Box
        /// <summary>
        /// The back key does not close this screen. It asks for confirmation and on confirm ends
        /// the whole process, not just this activity.
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog.Builder alertDialog = new AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
            alertDialog.SetTitle(AppResource.ClosingHeader);
            alertDialog.SetMessage(AppResource.ConfirmClosing);
            // The button labelled ClosingCancel has an empty handler, so choosing it only
            // dismisses the dialog.
            alertDialog.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {

            });
            alertDialog.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) => {
                // Environment.Exit(0) terminates the app process with exit code 0; unsaved answers
                // are lost.
                System.Environment.Exit(0);
            });

            Dialog dialog = alertDialog.Create();
            dialog.Show();

        }
        #endregion

        #region Adapter class for Bind Qualifier List
        /// <summary>
        /// Draws one row per QualifierEntity and writes the user's input back into those same
        /// entities. Each input view records its row position in TransitionName so that the
        /// handlers can find the entry to update.
        /// </summary>
        public class AdapterQualifierList : BaseAdapter<QualifierEntity>
        {
            #region Private Field 
            /// <summary>
            /// Same list instance as the activity's qualifierList, shared rather than copied, so
            /// edits made here are what BtnDone_Click saves.
            /// </summary>
            private List<QualifierEntity> lstQualifierList;
            private Activity context;
            private LinearLayout multiCheckLayout;
            /// <summary>
            /// Field-level list that the "multi-select" branch of GetView assigns in its
            /// saved-answer case. The no-answer case declares a local of the same name instead.
            /// </summary>
            private List<string> answers1 = new List<string>();
            private TextView txtViewQuestionListItems;
            private RadioButton radioYes, radioNo;
            private RadioGroup radiogroup;
            private Spinner questionSpinner;
            private EditText txtEditTextBoxAnswer;
            private Utility utility;
            #endregion

            #region Adapter Constructor
            /// <summary>
            /// Keeps the activity for inflating rows and creating checkboxes, and keeps the list by
            /// reference.
            /// </summary>
            public AdapterQualifierList(Activity context, List<QualifierEntity> lstQualifierList) : base()
            {
                this.context = context;
                this.lstQualifierList = lstQualifierList;
            }
            #endregion


            #region GetItemid
            /// <summary>
            /// The row position doubles as the item id; entities' own IDs are not used.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }
            #endregion

            public override QualifierEntity this[int position]
            {
                get
                {
                    return lstQualifierList[position];
                }
            }

            #region Return Count
            public override int Count
            {
                get
                {
                    return lstQualifierList.Count;
                }
            }
            #endregion

            #region GetView
            /// <summary>
            /// Hides all four input kinds, then shows only the one matching q.FieldType. An
            /// unrecognised field type shows just the question text. Exceptions are logged and the
            /// possibly partly filled view is still returned.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var view = convertView; // re-use an existing view, if one is available
                try
                {
                    QualifierEntity q = lstQualifierList[position];

                    // A fresh row is inflated only when no recycled view is offered. Otherwise the
                    // same views are reused and must be reset, which is why every input is hidden
                    // below.
                    if (view == null)
                        view = context.LayoutInflater.Inflate(Resource.Layout.Qualifier_List_Items, null);

                    txtViewQuestionListItems = view.FindViewById<TextView>(Resource.Id.txtViewQuestionListItems);
                    txtEditTextBoxAnswer = view.FindViewById<EditText>(Resource.Id.txtEditTextBoxAnswer);
                    questionSpinner = view.FindViewById<Spinner>(Resource.Id.questionSpinner);
                    multiCheckLayout = view.FindViewById<LinearLayout>(Resource.Id.multiCheckLayout);
                    radioYes = view.FindViewById<RadioButton>(Resource.Id.radioYes);
                    radioNo = view.FindViewById<RadioButton>(Resource.Id.radioNo);
                    radiogroup = view.FindViewById<RadioGroup>(Resource.Id.radiogroup);
                    // A new Utility is created for every row drawn, and it is also the one the
                    // catch below logs with.
                    utility = new Utility();
                   
                    utility.SettingFonts(new EditText[] { txtEditTextBoxAnswer }, new TextView[] { txtViewQuestionListItems }, null);
                    txtEditTextBoxAnswer.Visibility = ViewStates.Gone;
                    questionSpinner.Visibility = ViewStates.Gone;
                    multiCheckLayout.Visibility = ViewStates.Gone;
                    radiogroup.Visibility = ViewStates.Gone;
                    txtViewQuestionListItems.Text = q.Question;
                    switch (q.FieldType)
                    {
                        case "text":
                            txtEditTextBoxAnswer.Visibility = ViewStates.Visible;
                            // The row position is stored on the view as text. The handlers read it
                            // back to find which list entry to update, instead of capturing a
                            // position that recycling may make stale. It is set before the text,
                            // whose change runs the handlers of a recycled row.
                            txtEditTextBoxAnswer.TransitionName = position.ToString();
                            txtEditTextBoxAnswer.Text = q.Answer;

                            // Copies the box's full text into the list entry on every change, so
                            // the entity always holds what is on screen.
                            txtEditTextBoxAnswer.TextChanged += (sender, e) =>
                              {
                                  string getname = sender.ToString();
                                  EditText txt = (EditText)sender;
                                  int id = int.Parse(txt.TransitionName);
                                  lstQualifierList[id].Answer = txt.Text;
                              };
                            break;

                        // Answers are stored as the strings "true" and "false". Any non-null value
                        // other than "true" checks No.
                        case "yesno":
                            radiogroup.Visibility = ViewStates.Visible;
                            radioNo.TransitionName = position.ToString();
                            radioYes.TransitionName = position.ToString();
                            // A null answer means unanswered, so neither radio button is set; a
                            // recycled row may still show the previous question's choice.
                            if (lstQualifierList[position].Answer == null)
                            {
                                radioYes.Checked = false;
                                radioNo.Checked = false;
                            }
                            else if (lstQualifierList[position].Answer == "true")
                            {
                                radioYes.Checked = true;
                            }
                            else
                            {
                                radioNo.Checked = true;
                            }
                            // Click fires after the radio group has updated the check, so a
                            // checked sender means this choice was just made.
                            radioYes.Click += (sender, e) =>
                            {
                                RadioButton checkedValue = (RadioButton)sender;
                                int id = int.Parse(checkedValue.TransitionName);
                                if (checkedValue.Checked)
                                {
                                    lstQualifierList[id].Answer = "true";
                                }
                            };
                            radioNo.Click += (sender, e) =>
                            {
                                RadioButton checkedValue = (RadioButton)sender;
                                int id = int.Parse(checkedValue.TransitionName);
                                if (checkedValue.Checked)
                                {
                                    lstQualifierList[id].Answer = "false";
                                }
                            };
                            break;

                        case "combo":
                            questionSpinner.Visibility = ViewStates.Visible;
                            // A placeholder is put in front of the '|'-separated options. For
                            // example, Options "Red|Blue" gives the items "--Select--", "Red" and
                            // "Blue", with the placeholder at index 0.
                            string options = q.Options;
                            options = "--Select--|" + options;
                            string[] spinnerItems = options.Split('|');
                            List<string> spinnerList = new List<string>(spinnerItems);
                            questionSpinner.TransitionName = position.ToString();
                            var dataAdapter = new ArrayAdapter<string>(context,Resource.Layout.qualifier_spinner_style, spinnerItems);
                            questionSpinner.Adapter = dataAdapter;
                            // A previous answer moves the spinner to that item. With no match
                            // GetIndex gives 0, the placeholder.
                            if (lstQualifierList[position].Answer != string.Empty)
                            {
                                questionSpinner.SetSelection(GetIndex(questionSpinner, lstQualifierList[position].Answer));
                            }
                            // Stores the selected item's text, including the placeholder when it
                            // is picked; BtnDone_Click later saves values equal to
                            // AppResource.SelectText as null.
                            questionSpinner.ItemSelected += (sender, e) =>
                            {
                                Spinner spinnerValue = (Spinner)sender;
                                int id = int.Parse(spinnerValue.TransitionName);
                                lstQualifierList[id].Answer = spinnerValue.SelectedItem.ToString();
                            };
                            break;

                        case "multi-select":
                            multiCheckLayout.Visibility = ViewStates.Visible;
                            // Options are separated by '|'. Each option becomes one checkbox,
                            // added to multiCheckLayout after the checkboxes of a recycled row are
                            // removed.
                            multiCheckLayout.RemoveAllViews();
                            // For example, Options "A|B|C" produces three checkboxes labelled A, B
                            // and C in that order.
                            string[] options1 = q.Options.Split('|');
                            List<string> options1List = new List<string>(options1);
                            // With no earlier answer (or every box unticked before the row was
                            // recycled), every box starts unchecked and the selections build up
                            // from an empty list of this row's own.
                            if (string.IsNullOrEmpty(lstQualifierList[position].Answer))
                            {
                                List<string> answers1 = new List<string>();
                                foreach (var s in options1List)
                                {
                                    CheckBox c1 = new CheckBox(context);
                                    c1.SetText(s, TextView.BufferType.Normal);
                                    multiCheckLayout.AddView(c1);
                                    c1.TransitionName = position.ToString();
                                    c1.Checked = false;
                                    // Each tick adds the box's label to this row's list and each
                                    // untick removes it. The answer is then rebuilt by joining the
                                    // list with '|' and cutting the trailing separator. Ticking A
                                    // then C gives "A|C"; unticking both leaves string.Empty.
                                    c1.CheckedChange += (sender, e) =>
                                    {
                                        CheckBox cb = (CheckBox)sender;
                                        int id = int.Parse(cb.TransitionName);
                                        if (cb.Checked)
                                        {
                                            answers1.Add(c1.Text);
                                        }
                                        else
                                        {
                                            answers1.Remove(c1.Text);
                                        }
                                        lstQualifierList[id].Answer = string.Empty;
                                        if (answers1.Count > 0)
                                        {
                                            foreach (string answer in answers1)
                                            {
                                                QualifierEntity qualifier = lstQualifierList[id];
                                                qualifier.Answer += answer + "|";
                                            }
                                            lstQualifierList[id].Answer = lstQualifierList[id].Answer.Substring(0, lstQualifierList[id].Answer.Length - 1);
                                        }
                                    };
                                }
                            }
                            else
                            {
                                // A saved answer such as "A|C" is split back into labels, and
                                // boxes whose label is in that list start checked.
                                string[] answers = q.Answer.Split('|');
                                List<string> answers2 = new List<string>(answers);
                                answers1 = answers2;
                                foreach (var s in options1List)
                                {
                                    CheckBox c1 = new CheckBox(context);
                                    c1.SetText(s, TextView.BufferType.Normal);
                                    multiCheckLayout.AddView(c1);
                                    c1.TransitionName = position.ToString();
                                    if (answers2.Contains(s))
                                    {
                                        c1.Checked = true;
                                    }
                                    else
                                    {
                                        c1.Checked = false;
                                    }
                                    // Works like the no-answer handler above, but starts from the
                                    // saved selections in answers2, so unticking a pre-checked box
                                    // removes it from the rebuilt answer.
                                    c1.CheckedChange += (sender, e) =>
                                    {
                                        CheckBox cb = (CheckBox)sender;
                                        int id = int.Parse(cb.TransitionName);
                                        if (cb.Checked)
                                        {
                                            answers2.Add(c1.Text);
                                        }
                                        else
                                        {
                                            answers2.Remove(c1.Text);
                                        }
                                        lstQualifierList[id].Answer = string.Empty;
                                        if (answers2.Count > 0)
                                        {
                                            foreach (string answer in answers2)
                                            {
                                                QualifierEntity qualifier = lstQualifierList[id];
                                                qualifier.Answer += answer + "|";
                                            }
                                            lstQualifierList[id].Answer = lstQualifierList[id].Answer.Substring(0, lstQualifierList[id].Answer.Length - 1);
                                        }
                                    };
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                }

                // Returned even after a caught exception, so the list always gets a view for this
                // position.
                return view;
            }
            #endregion

            #region Method to Get Current Index of Spinner
            /// <summary>
            /// Checks every item and keeps the index of the last one equal to myString. With no
            /// match it returns 0. For items "--Select--", "Red", "Blue", the answer "Blue" gives
            /// 2.
            /// </summary>
            int GetIndex(Spinner spinner, string myString)
            {
                int index = 0;
                for (int i = 0; i < spinner.Count; i++)
                {
                    // Spinner items come back as Java objects, so the string is cast to
                    // Java.Lang.Object for the Equals comparison.
                    if (spinner.GetItemAtPosition(i).Equals((Java.Lang.Object)myString))
                    {
                        index = i;
                    }
                }
                return index;
            }
            #endregion
        }
        #endregion

    }
}
