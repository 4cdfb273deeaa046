/*
 * Drives the lead-retrieval app through its screens with Host and checks each result in three
 * places: the device's database rows (Leads, Rows), the shared preferences, and the test server's
 * Server.Store (ServerScan, ServerDevice, outbox). Every test starts with ActivateLead, and most
 * then scan a lead so there is a pending row to upload. A sync runs when a test taps the sync
 * status text on Home or Sync Now on the configuration screen. The flag convention checked
 * throughout is 1 for a row waiting to upload and 0 once the server has taken it. Tests that
 * change server data make the change under a lock on Server.Store and undo it in a finally block,
 * so later tests see the original data.
 */
using System;
using System.Linq;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using LeadServer;
using SydeNex.Droid;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Helper;
using SydeNex.Droid.Model;
using Xunit;

namespace SydeNex.Tests
{
    /// <summary>Lead retrieval jobs L12-L19: sync now, distribution list, send leads, edit qualifiers, shows, profile.</summary>
    public class LeadSyncTests : DeviceTest
    {
        /// <summary>
        /// Show names of the two activations used here. DeviceKey finds each show's LeadRetrieval
        /// row by this exact name, so they must match what activation stores.
        /// </summary>
        const string Alpha = "Alpha Tech Expo";
        const string Beta = "Beta Health Summit";

        // --- L12 .. L19, one test each ---

        [Fact]
        public void L12_SyncNowSendsThePendingLeadWithNoteMemoPhotoAndAnswers()
        {
            // The lead collects a note, a voice memo of about one second, a photo and two
            // qualifier answers before the sync, so one upload carries every kind of attachment.
            ActivateLead();
            ScanLead("A1001");
            Host.Tap("ImgbtnAddNote");
            Host.Type("editTextNote", "Wants a demo");
            Host.Tap("btnNotDone");
            Host.Tap("ImgbtnVoiceNote");
            Host.Tap("imgbtnRecord");
            Host.Wait(1);
            Host.Tap("imgbtnStop");
            Host.Tap("btnDoneVoice");
            Host.Tap("ImgbtnPhoto");
            Host.Camera(QrPicture("photo"));
            Host.Tap("ImgbtnQualifier");
            // The Yes radio answers question 101, and the free text answers question 104, as the
            // assertions below expect.
            Host.Check("radioYes");
            Host.Type("txtEditTextBoxAnswer", "Call back");
            Host.Tap("btnSubmit");
            // Until a sync succeeds, the status text on Home shows the pending label.
            Assert.Equal(AppResource.LabelSyncPending, Text("txtViewSyncingStatus"));

            // Tapping the status text runs the sync. The assertions read its results straight
            // after the tap.
            Host.Tap("txtViewSyncingStatus");

            var lead = Leads().Single();
            // Flag 0 means the server accepted the lead.
            Assert.Equal(0, lead.Flag);
            var posted = ServerScan(lead.LeadGUId);
            Assert.Equal("A1001", posted.access_key);
            Assert.Equal("Wants a demo", posted.note);
            // Attachments are posted as strings that begin with their MIME type text, so only the
            // prefix is compared.
            Assert.StartsWith(AppResource.MimeTypeAac, posted.voice_note);
            Assert.StartsWith(AppResource.MimeTypePng, posted.photo);
            // The Yes choice reaches the server as the string "true".
            Assert.Contains(posted.answers, a => a.question_id == 101 && a.answer == "true");
            Assert.Contains(posted.answers, a => a.question_id == 104 && a.answer == "Call back");
            Assert.Equal(AppResource.Synced, Text("txtViewSyncingStatus"));
            // The last-sync time is stored in shared preferences as text that contains the
            // TimeFormatAt word.
            Assert.Contains(AppResource.TimeFormatAt, ActivationActivity.sharedPreferences.GetString("EP_LastSyncDateTime", null));
        }

        [Fact]
        public void L13_DistributionListShowsTheServersRecipients()
        {
            ActivateLead();
            // Menu(2) opens the distribution list in these tests.
            Menu(2);
            Assert.IsType<DistributionListActivity>(Host.Activity);
            var screen = Host.Screen();
            // Screen() prints each text in quotes, so the quotes around the expected strings stop
            // a name from matching inside a longer one.
            foreach (var r in ServerDevice(DeviceKey(Alpha)).distribution)
            {
                Assert.Contains("\"" + r.fname + " " + r.lname + "\"", screen);
                Assert.Contains("\"" + r.email + "\"", screen);
            }
            // Opening the list stores this show's two server recipients as synced rows (Flag 0).
            Assert.Equal(2, Rows<DistributionList>().Count(d => d.Showname == Alpha && d.Flag == 0));
        }

        [Fact]
        public void L14_AddRecipientValidatesStoresAndPostsIt()
        {
            ActivateLead();
            ScanLead("A1001");
            Menu(2);
            // Each Done tap fails on the first missing or bad field. The toasts come in the order
            // first name, last name, missing e-mail, then invalid "kim@".
            Host.Tap("btnAdd");
            Host.Tap("btnDone");
            Host.Type("txt_EditFirstName", "Kim");
            Host.Tap("btnDone");
            Host.Type("txt_EditLastName", "Park");
            Host.Tap("btnDone");
            Host.Type("txt_EditEmail", "kim@");
            Host.Tap("btnDone");
            // Only the last four toasts are compared, because activation and the scan may have
            // raised earlier ones.
            Assert.Equal(new[] { AppResource.ValidationFirstName, AppResource.ValidationLastName, AppResource.ValidationEmail, AppResource.ValidationValidEmail },
                Host.Toasts.Skip(Host.Toasts.Count - 4));
            Host.Type("txt_EditEmail", "acme.com");
            Host.Tap("btnDone");
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Equal(AppResource.ContactMessage, Host.Toasts.Last());
            // A recipient added on the device is stored with Flag 1 until it is posted.
            Assert.Equal(1, Rows<DistributionList>().Single(d => d.Email == "kim@acme.com").Flag);

            // Sync now posts it (opening the list would too, without waiting for the reply).
            Host.Tap("txtViewSyncingStatus");
            // The server's list for Alpha now holds the new recipient.
            Assert.Contains(ServerDevice(DeviceKey(Alpha)).distribution, r => r.email == "kim@acme.com" && r.fname == "Kim");
            // The server accepted the row, so its flag drops to 0.
            Assert.Equal(0, Rows<DistributionList>().Single(d => d.Email == "kim@acme.com").Flag);
            Menu(2);
            Assert.Contains("\"Kim Park\"", Host.Screen());
        }

        [Fact]
        public void L15_SendLeadsIsRecordedAndNotMyEmailOpensTheProfile()
        {
            ActivateLead();
            Menu(3);
            // The Send Leads screen shows the owner's e-mail from the activation.
            Assert.Equal("alex.rivera@acme-robotics.com", Text("txtProfileEmail"));
            Host.Tap("btnSendLeads");
            Assert.Equal(AppResource.SendLeadsSuccess, Host.Toasts.Last());
            OutboxEntry mail;
            // The newest outbox entry is the one this tap produced; it is read under the store
            // lock.
            lock (Server.Store)
                mail = Server.Store.outbox.Last();
            Assert.Equal(DeviceKey(Alpha), mail.device_key);
            // The mail goes to the owner option, addressed to the e-mail shown on this screen.
            Assert.Equal(AppResource.AlertBoxSendLeadOptionOwner, mail.send_to);
            Assert.Equal("alex.rivera@acme-robotics.com", mail.recipient);

            // Not my email leads to the profile with the e-mail field focused, ready for
            // correction.
            Host.Tap("txtNotMyEmail");
            Assert.IsType<ProfileActivity>(Host.Activity);
            Assert.Same(Host.View<EditText>("profile_txtEditEmail"), Host.Activity.CurrentFocus);
        }

        [Fact]
        public void L16_EditQualifiersOpensTheFormAndItsSuccessPageSyncs()
        {
            ActivateLead();
            ScanLead("A1001");
            Menu(4);
            // The web view loads the qualifier editor URL with the current show's device key
            // appended.
            Assert.Equal(AppResource.QualifierURL + DeviceKey(Alpha), Host.View<WebView>("editQualifierWebview").Url);
            // Loading the success URL in the web view returns to Home and runs a sync, as the next
            // checks confirm.
            Host.Open(AppResource.QualifierSuccessURL);
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Equal(0, Leads().Single().Flag);
            Assert.NotNull(ServerScan(Leads().Single().LeadGUId));
            Assert.Equal(AppResource.Synced, Text("txtViewSyncingStatus"));
            Assert.NotNull(ActivationActivity.sharedPreferences.GetString("EP_LastSyncDateTime", null));
        }

        [Fact]
        public void L17_ShowsListSwitchesShowsAndAddsASecondOne()
        {
            ActivateLead();
            ScanLead("A1001");
            Menu(6);
            // Cancelling the add-show activation returns to Home and changes nothing.
            Host.Tap("btnAdd");
            Assert.IsType<ActivationActivity>(Host.Activity);
            Host.Tap("btnCancel");
            Assert.IsType<HomeActivity>(Host.Activity);

            Menu(6);
            Host.Tap("btnAdd");
            // The second activation makes Beta the current show, and its lead count starts at the
            // NoLead text.
            ActivateLead("LRB200002");
            Assert.Equal(Beta, Text("txtView"));
            Assert.Equal(AppResource.NoLead, Text("btnLeadCount"));

            Menu(6);
            // Each show card is one screen line containing showsLayout. The current show's card
            // carries the CurrentShowBg background, which after adding Beta is the second card.
            var cards = Host.Screen().Split('\n').Where(l => l.Contains("showsLayout")).ToList();
            Assert.Equal(2, cards.Count);
            Assert.DoesNotContain("CurrentShowBg", cards[0]);
            Assert.Contains("CurrentShowBg", cards[1]);
            // Picking the first card switches back to Alpha, restoring its title, its name line
            // and the stored show name preference.
            Host.Item("list", 0);
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Equal(Alpha, Text("txtView"));
            Assert.Equal("Jane Doe", Text("txtViewName"));
            Assert.Equal(Alpha, ActivationActivity.sharedPreferences.GetString("APIResponseEntity_Show_Name", null));
        }

        [Fact]
        public void L18_ProfileValidatesEachFieldAndSavesToTheServer()
        {
            ActivateLead();
            Menu(7);
            // After Not me the test also clears the company, so each required field starts empty.
            Host.Tap("profile_btnNotMe");
            Clear("profile_txtEditCompany");
            // Each step taps Done while its field is still empty, expects that field's toast, then
            // fills it. The array order is the order in which the screen validates.
            var steps = new[]
            {
                ("profile_txtEditFirstName", "Pat", AppResource.ValidationFirstName),
                ("profile_txtEditLastName", "Morgan", AppResource.ValidationLastName),
                ("profile_txtEditCompany", "Acme Robotics", AppResource.ValidationCompanyName),
                ("profile_txtEditCellPhone", "555-0121", AppResource.ValidationPhoneNumber),
                ("profile_txtEditEmail", "pat@", AppResource.ValidationEmail)
            };
            foreach (var (field, value, message) in steps)
            {
                Host.Tap("profile_btnDone");
                Assert.Equal(message, Host.Toasts.Last());
                Host.Type(field, value);
            }
            // "pat@" is present but not a valid address.
            Host.Tap("profile_btnDone");
            Assert.Equal(AppResource.ValidationValidEmail, Host.Toasts.Last());
            Host.Type("profile_txtEditEmail", "acme.example.com");
            Host.Tap("profile_btnDone");

            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Equal(AppResource.ProfileUpdate, Host.Toasts.Last());
            var profile = Rows<ProfileMaster>().Single();
            // The local profile keeps the show name and is marked 0 once the server takes it.
            Assert.Equal(("Pat", Alpha, 0), (profile.FirstName, profile.ShowName, profile.Flag));
            var sent = ServerDevice(DeviceKey(Alpha)).profile;
            Assert.Equal(("Pat", "Morgan", "pat@acme.example.com", "555-0121"), (sent.fname, sent.lname, sent.email, sent.mobile));
        }

        [Fact]
        public void L19_ScanningABadgeFillsTheProfileForm()
        {
            ActivateLead();
            Menu(7);
            Host.Tap("profile_imgScan");
            // Scanning badge S2001 fills each form field from the badge's contents.
            Host.Scan(QrPicture(Badge("S2001")));
            Assert.Equal("Pat", Text("profile_txtEditFirstName"));
            Assert.Equal("Morgan", Text("profile_txtEditLastName"));
            Assert.Equal("Acme Robotics", Text("profile_txtEditCompany"));
            Assert.Equal("pat.morgan@acme-robotics.com", Text("profile_txtEditEmail"));
            Assert.Equal("555-0121", Text("profile_txtEditCellPhone"));
            // The stored profile still has the old first name: the scan only fills the form, and
            // nothing has been saved.
            Assert.Equal("Alex", Rows<ProfileMaster>().Single().FirstName);
        }

        // --- the rules these rest on ---

        [Fact]
        public void PendingLeadAndProfileClearOnlyWhenTheServerTakesThemAndAChangeMakesThemPendingAgain()
        {
            ActivateLead();
            ScanLead("A1001");
            // A fresh scan is pending.
            Assert.Equal(1, Leads().Single().Flag);

            var key = DeviceKey(Alpha);
            // While the device status is "reset", the sync clears nothing: both the profile edit
            // and the lead stay at 1. The finally block restores "active" so the rest of the test
            // and later tests can sync.
            SetDeviceStatus(key, "reset");
            try
            {
                Menu(7);
                // Typing appends, so the last name becomes Rivera-Diaz, as checked after the later
                // sync.
                Host.Type("profile_txtEditLastName", "-Diaz");
                Host.Tap("profile_btnDone");
                Host.Tap("txtViewSyncingStatus");
                Assert.Equal(1, Rows<ProfileMaster>().Single().Flag);
                Assert.Equal(1, Leads().Single().Flag);
                Assert.Equal(AppResource.LabelSyncPending, Text("txtViewSyncingStatus"));
            }
            finally
            {
                SetDeviceStatus(key, "active");
            }

            Menu(3);
            // The configuration screen shows Pending and offers Sync Now only while something is
            // waiting. After a successful sync the button is gone.
            Assert.Equal(AppResource.StatusPending, Text("txtSyncStatus"));
            Assert.Contains("btnSyncNow", Host.Screen());
            Host.Tap("btnSyncNow");
            Assert.Equal(AppResource.StatusSynced, Text("txtSyncStatus"));
            Assert.DoesNotContain("btnSyncNow", Host.Screen());
            Assert.Equal(0, Leads().Single().Flag);
            Assert.Equal(0, Rows<ProfileMaster>().Single().Flag);
            Assert.Equal("Rivera-Diaz", ServerDevice(key).profile.lname);

            // Going back Home and adding a note to the same lead makes it pending again.
            Host.Tap("imgbDownloadLeadsHomeButton");
            Host.Tap("ImgbtnAddNote");
            Host.Type("editTextNote", "Second visit");
            Host.Tap("btnNotDone");
            Assert.Equal(1, Leads().Single().Flag);
            Assert.Equal(AppResource.LabelSyncPending, Text("txtViewSyncingStatus"));
        }

        [Fact]
        public void SyncSendsThePendingLeadsOfEveryShowUnderItsOwnDeviceKey()
        {
            ActivateLead();
            ScanLead("A1001");
            Menu(6);
            Host.Tap("btnAdd");
            ActivateLead("LRB200002");
            // Beta's lead is entered by badge ID, so it has no contact details until a sync reply
            // fills them in.
            Host.Tap("btnBadgeID");
            Host.Type("txt_EditAccessKey", "A1002");
            Host.Tap("btnDone");
            // The second show also gets the qualifier changes made since the last run.
            var old = Server.Store.Qualifier(202).field_name;
            lock (Server.Store)
                Server.Store.EditQualifier(202, "Budget signed off?");
            try
            {
                Host.Tap("txtViewSyncingStatus");
            }
            finally
            {
                lock (Server.Store)
                    Server.Store.EditQualifier(202, old);
            }

            // The local qualifier 202 now holds the text changed on the server, taken from this
            // sync.
            Assert.Equal("Budget signed off?", Rows<QualifierEntity>().Single(q => q.QuestionId == 202).Question);
            Assert.All(Leads(), l => Assert.Equal(0, l.Flag));
            var alpha = Leads().Single(l => l.LeadShowName == Alpha);
            var beta = Leads().Single(l => l.LeadShowName == Beta);
            // Each lead is posted under its own show's device key, not the current show's.
            Assert.Equal(DeviceKey(Alpha), ServerScan(alpha.LeadGUId).device_key);
            Assert.Equal(DeviceKey(Beta), ServerScan(beta.LeadGUId).device_key);
            // The reply's contact info fills in the lead typed by badge ID.
            Assert.Equal(("John", "Smith", "Contoso Ltd"), (beta.LeadFirstName, beta.LeadLastName, beta.LeadCompany));
        }

        [Fact]
        public void QualifiersChangedOnTheServerAreMergedFromTheSyncReply()
        {
            ActivateLead();
            ScanLead("A1001");
            // Snapshot of the qualifiers keyed by question id, to compare with the rows after the
            // merge.
            var before = Rows<QualifierEntity>().ToDictionary(q => q.QuestionId);
            var exhibitor = Server.Store.Exhibitor("EXH-A");
            var old = Server.Store.Qualifier(102);
            var (oldName, oldOptions) = (old.field_name, old.options);
            try
            {
                lock (Server.Store)
                {
                    // Renames question 102 with new options and adds question 9105 for exhibitor
                    // EXH-A. The finally block reverses both.
                    Server.Store.EditQualifier(102, "Buying when?", null, new[] { "Now", "Later" });
                    exhibitor.qualifiers.Add(new QualifierDef { id = 9105, field_name = "Budget", field_type = "text", reservation_id = "A-101",
                        sort_order = 5, created_at = DateTimeOffset.Now, updated_at = DateTimeOffset.Now });
                }
                Menu(3);
                Host.Tap("btnSyncNow");
            }
            finally
            {
                lock (Server.Store)
                {
                    exhibitor.qualifiers.RemoveAll(q => q.id == 9105);
                    Server.Store.EditQualifier(102, oldName, null, oldOptions);
                }
            }

            var after = Rows<QualifierEntity>().ToDictionary(q => q.QuestionId);
            // An edited question keeps its local row ID and sort order. Its options are stored
            // joined with '|', so {"Now","Later"} becomes "Now|Later".
            Assert.Equal(("Buying when?", "Now|Later", before[102].SortOrder, before[102].ID), (after[102].Question, after[102].Options, after[102].SortOrder, after[102].ID));
            // The new question is stored under the current show with Flag 0.
            Assert.Equal(("Budget", "text", Alpha, 0), (after[9105].Question, after[9105].FieldType, after[9105].ShowName, after[9105].Flag));
            Assert.Equal(before[101].Question, after[101].Question);
            // Only one row was added; all others were merged in place.
            Assert.Equal(before.Count + 1, after.Count);
        }

        [Fact]
        public void DistributionListKeepsOneRowPerRecipient()
        {
            ActivateLead();
            ScanLead("A1001");
            // Opening the list twice must not duplicate its two rows.
            Menu(2);
            Host.Tap("imgHomeButton");
            Menu(2);
            Assert.Equal(2, Rows<DistributionList>().Count);
            // AddRecipient ends on Home, where the status tap syncs Kim.
            AddRecipient("Kim", "Park", "kim@acme.com");
            Host.Tap("txtViewSyncingStatus");
            ScanLead("A1002");
            Menu(2);
            // Kim is kept as a third row after another scan and reopening the list.
            Assert.Equal(3, Rows<DistributionList>().Count);

            // The same e-mail in another case: the server keeps one entry per e-mail, and its list replaces the local one.
            AddRecipient("Kimberly", "Park", "KIM@ACME.COM");
            // Locally the differently cased address is a separate fourth row until the sync.
            Assert.Equal(4, Rows<DistributionList>().Count);
            Host.Tap("txtViewSyncingStatus");

            var rows = Rows<DistributionList>();
            // After the sync the server's three entries replace the local rows, all synced, and
            // the newer first name Kimberly wins.
            Assert.Equal(3, rows.Count);
            Assert.All(rows, r => Assert.Equal(0, r.Flag));
            Assert.Equal("Kimberly", rows.Single(r => r.Email.Equals("kim@acme.com", StringComparison.OrdinalIgnoreCase)).FirstName);
            Assert.Equal(3, ServerDevice(DeviceKey(Alpha)).distribution.Count);
            Menu(2);
            Assert.Equal(3, Rows<DistributionList>().Count);
            Assert.Contains("\"Kimberly Park\"", Host.Screen());
        }

        [Fact]
        public void ALeadOrRecipientStoredWhileAnUploadAwaitsItsReplyStaysPending()
        {
            ActivateLead();
            ScanLead("A1001");
            // A1002 is scanned while the upload of A1001 waits for its sync_data reply. The reply
            // clears only A1001; A1002 must stay at 1.
            WhileServerHolds("sync_data", () => new LeadRetrievalAPITask().PostLeadScannedJson(), () => ScanLead("A1002"));
            // Flags are compared in the order Leads() returns them: A1001 then A1002.
            Assert.Equal(new[] { 0, 1 }, Leads().Select(l => l.Flag));

            Menu(2);
            AddRecipient("Kim", "Park", "kim@acme.com");
            // The same holds for recipients: Lee, added while the distribution list update waits
            // for its reply, stays at 1.
            WhileServerHolds("update_distribution_list", () => new LeadRetrievalAPITask().LeadRetrievalTask(), () =>
            {
                Menu(2);
                AddRecipient("Lee", "Chan", "lee@acme.com");
            });
            Assert.Equal(1, Rows<DistributionList>().Single(d => d.Email == "lee@acme.com").Flag);
        }

        [Fact]
        public void ANoteWithAccentsReachesTheServerAsTyped()
        {
            ActivateLead();
            ScanLead("A1001");
            Host.Tap("ImgbtnAddNote");
            // The accented note must reach the server unchanged.
            Host.Type("editTextNote", "Café crème");
            Host.Tap("btnNotDone");
            Host.Tap("txtViewSyncingStatus");
            Assert.Equal("Café crème", ServerScan(Leads().Single().LeadGUId).note);
        }

        [Fact]
        public void ARecipientWithALongerDomainPartIsSaved()
        {
            ActivateLead();
            Menu(2);
            // A domain with several dots and a four-letter ending must pass the e-mail check.
            AddRecipient("Kim", "Park", "kim@mail.acme.info");
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Single(Rows<DistributionList>(), d => d.Email == "kim@mail.acme.info");
        }

        /// <summary>A reply the app cannot read still closes the spinners of the distribution list and of Send Leads.</summary>
        [Fact]
        public void UnreadableRepliesCloseTheSpinners()
        {
            ActivateLead();
            string url = ConfigEntity.strApiUrl;
            // Points the API at a path the server does not know, so every reply is unreadable. The
            // URL is restored in finally.
            ConfigEntity.strApiUrl = ServerUrl + "lru/unknown?";
            try
            {
                Menu(2);
                // The loading overlay must be gone even though the reply could not be read.
                Assert.DoesNotContain(AppResource.DistributionListOverlayMessage, Host.Screen());
                Host.Tap("imgHomeButton");
                Menu(3);
                Host.Tap("btnSendLeads");
                Assert.DoesNotContain(AppResource.SendingMailOverlayMessage, Host.Screen());
            }
            finally
            {
                ConfigEntity.strApiUrl = url;
            }
        }

        // --- helpers ---

        /// <summary>From the distribution list: adds a recipient, which ends on Home.</summary>
        void AddRecipient(string first, string last, string email)
        {
            Host.Tap("btnAdd");
            Host.Type("txt_EditFirstName", first);
            Host.Type("txt_EditLastName", last);
            Host.Type("txt_EditEmail", email);
            Host.Tap("btnDone");
        }

        /// <summary>Empties an edit text on the UI thread, as a user deleting its text would.</summary>
        void Clear(string id)
        {
            var edit = Host.View<EditText>(id);
            // The text is set on the UI thread. Wait(0) then lets that queued change run before
            // the test goes on.
            Host.Activity.RunOnUiThread(() => edit.Text = string.Empty);
            Host.Wait(0);
        }

        /// <summary>
        /// Device key of the show's LeadRetrieval row. Single throws unless exactly one row has
        /// that show name.
        /// </summary>
        static string DeviceKey(string show)
        {
            return Rows<LeadRetrieval>().Single(r => r.ShowName == show).DeviceKey;
        }

        /// <summary>
        /// Changes a device's status in the server's store under its lock.
        /// </summary>
        static void SetDeviceStatus(string key, string status)
        {
            lock (Server.Store)
                Server.Store.Device(key).status = status;
        }
    }
}
