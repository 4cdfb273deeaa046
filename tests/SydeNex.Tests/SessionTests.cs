/*
 * Drives the session-tracking mode: scanning attendee badges into the current session, adding
 * badge IDs and attendees by hand, notes, sorting the attendee list, switching sessions and
 * uploading scans. The constructor clears the scan fragment's static Extend grant and activates
 * STA300003. xUnit creates a new instance for each test, so every test starts from that state.
 * Helpers read AttendeeScanMaster rows ordered by AttendeeId, move session times relative to now,
 * and pull text out of the Host.Screen() dump, in which each view shows as its id, type and quoted
 * text. Scans with Flag 1 wait for upload; Flag 0 means the server took them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Content;
using SydeNex.Droid;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Fragments;
using SydeNex.Droid.Helper;
using SydeNex.Droid.Model;
using Xunit;

namespace SydeNex.Tests
{
    /// <summary>Session tracking (jobs S1–S6 and the upload) on a device activated with STA-300-003.</summary>
    public class SessionTests : DeviceTest
    {
        public SessionTests()
        {
            // The "Extend" grant is a static of the scan fragment: a new process starts without one.
            typeof(ScanAttendeeFragment).GetField("setTimer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Every test starts on a device activated with this key; session 301 is current, as
            // the assertions expect.
            Activate("STA300003");
        }

        /// <summary>
        /// Scan rows ordered by AttendeeId; the asserts that compare keys in sequence rely on this
        /// order.
        /// </summary>
        static AttendeeScanMaster[] Scans()
        {
            using (var db = Db())
                return db.Table<AttendeeScanMaster>().OrderBy(x => x.AttendeeId).ToArray();
        }

        /// <summary>Moves a session so that it runs from now+startMinutes to now+endMinutes.</summary>
        static void SessionTimes(int sessionId, int startMinutes, int endMinutes)
        {
            // Session times are stored as ticks, so each DateTime's Ticks is written directly. For
            // example, (301, -120, -20) makes session 301 start two hours ago and end twenty
            // minutes ago.
            using (var db = Db())
                db.Execute("update SessionTracking set SessionTimeStart = ?, SessionTimeEnd = ? where SessionId = ?",
                    DateTime.Now.AddMinutes(startMinutes).Ticks, DateTime.Now.AddMinutes(endMinutes).Ticks, sessionId);
        }

        /// <summary>
        /// Returns the quoted text of the first view with this id, whatever its type, or an empty
        /// string when none matches. For example, 'txtViewCompany TextView "Contoso Ltd"' gives
        /// Contoso Ltd.
        /// </summary>
        static string Text(string screen, string id)
        {
            return Regex.Match(screen, id + " \\w+ \"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>
        /// Every txtViewName text in screen order; used to check the attendee list's sort order.
        /// </summary>
        static string[] Names(string screen)
        {
            return Regex.Matches(screen, "txtViewName TextView \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// Opens the drawer and picks a row: in these tests 1 is Add Attendee and 3 is the
        /// configuration screen.
        /// </summary>
        void OpenMenu(int row)
        {
            Host.Tap("drawerLayout");
            Host.Item("left_drawer", row);
        }

        /// <summary>
        /// Adds a badge ID by hand from Home; this ends back on Home.
        /// </summary>
        void AddBadgeID(string key)
        {
            Host.Tap("btnAddBadgeID");
            Host.Type("txt_EditAccessKey", key);
            Host.Tap("btnDone");
        }

        [Fact]
        public void S1ScanningTwoBadgesInARowAddsThemToTheCurrentSession()
        {
            Host.Tap("imgBtnScanAttendee");
            // Open the scanner, leave it with Back, then reopen it: the first scanner's thread
            // must end within five seconds of the reopen.
            var left = ScannerThread();
            Host.Back();
            Host.Tap("imgBtnScanAttendee");
            Assert.True(left.Join(5000));
            // Two badges scanned in one scanner session both join the current session.
            Host.Scan(QrPicture(Badge("A1001")));
            Host.Scan(QrPicture(Badge("A1002")));
            Host.Tap("zxingCancelButton");

            var screen = Host.Screen();
            // Two scans use the plural label, and the details show the latest scan, A1002.
            Assert.Equal("2 " + AppResource.TotalAttendeeScannedPlural, Text(screen, "txtViewNoAttendeeScan"));
            Assert.Equal("John Smith", Text(screen, "txtViewAttendeeName"));
            Assert.Equal("Contoso Ltd", Text(screen, "txtViewCompany"));
            // The scan time starts with the ScannedOn label followed by the current month's name.
            Assert.StartsWith(AppResource.ScannedOn + " " + DateTime.Now.ToString("MMMM"), Text(screen, "txtViewScanTime"));
            var scans = Scans();
            Assert.Equal(new[] { "A1001", "A1002" }, scans.Select(s => s.AttendeeKey));
            Assert.All(scans, s => Assert.Equal("301", s.AttendeeSessionId));
            Assert.All(scans, s => Assert.Equal("Opening Keynote", s.AttendeeSessionName));
            Assert.All(scans, s => Assert.Equal(1, s.Flag));
            // Opens the scanner once more and leaves it with Back, checking that this scanner's
            // thread also ends.
            Host.Tap("imgBtnScanAttendee");
            left = ScannerThread();
            Host.Back();
            Host.Tap("txtViewNoAttendeeScan");
            Assert.True(left.Join(5000));
        }

        [Fact]
        public void S2ABadgeIdTypedByHandIsAddedToTheSession()
        {
            Host.Tap("btnAddBadgeID");
            Assert.IsType<AddBadgeActivity>(Host.Activity);
            Host.Type("txt_EditAccessKey", "A1005");
            Host.Tap("btnDone");

            Assert.IsType<HomeActivity>(Host.Activity);
            // One scan uses the singular label.
            Assert.Equal("1 " + AppResource.TotalAttendeeScannedSingular, Text(Host.Screen(), "txtViewNoAttendeeScan"));
            var scan = Assert.Single(Scans());
            Assert.Equal("A1005", scan.AttendeeKey);
            Assert.Equal("301", scan.AttendeeSessionId);
            Assert.Equal(1, scan.Flag);
        }

        [Fact]
        public void ABadgeIdNeedsAKeyAndTakesASessionIdOfAnySize()
        {
            Host.Tap("btnAddBadgeID");
            // Done with an empty key saves nothing, and the home button returns to Home.
            Host.Tap("btnDone");
            Host.Tap("ImgBtnHomeButton");
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Empty(Scans());

            // Session id 40001 replaces 301 both in the table and in the preference, and a restart
            // reloads them. The scan must keep the whole id as text.
            using (var db = Db())
                db.Execute("update SessionTracking set SessionId = ? where SessionId = ?", 40001, 301);
            ActivationActivity.sharedPreferences.Edit().PutString("APIResponseEntity_SessionID", "40001").Commit();
            Restart();
            Host.Tap("btnAddBadgeID");
            Host.Type("txt_EditAccessKey", "A1005");
            Host.Tap("btnDone");
            Assert.Equal("40001", Assert.Single(Scans()).AttendeeSessionId);
        }

        [Fact]
        public void S3AnAttendeeAddedByHandIsSavedWithItsContactButtonsChecked()
        {
            OpenMenu(1);
            Assert.IsType<AddAttendeeActivity>(Host.Activity);
            // Done with every field empty stays on the form and saves nothing.
            Host.Tap("btnDone");
            Assert.IsType<AddAttendeeActivity>(Host.Activity);
            Assert.Empty(Scans());

            Host.Type("txtEditFirstName", "ann");
            Host.Type("txtEditLastName", "Lee");
            Host.Type("txtEditCompany", "Acme");
            // "ann@acme" fails the e-mail check, so Mail shows a toast and opens nothing. Once
            // ".com" is appended, Mail opens a send intent.
            Host.Type("txtEditEmail", "ann@acme");
            Host.Tap("imgbtnMail");
            Assert.Contains(AppResource.ValidationValidEmail, Host.Toasts);
            Host.Type("txtEditEmail", ".com");
            Host.Tap("imgbtnMail");
            // "555 01" fails the Text button's check, but Call still dials it.
            Host.Type("txtEditPhone", "555 01");
            Host.Tap("imgbtnText");
            Assert.Contains(AppResource.ValidPhoneNumber, Host.Toasts);
            Host.Tap("imgbtnCall");
            Host.Type("txtEditMobile", "5550199");
            Host.Tap("imgbtnText1");
            var intents = Host.OutsideIntents.Select(i => i.Action + " " + i.Data).ToList();
            // Exactly three intents leave the app, in this order: the e-mail send with no data,
            // the dial, and the SMS.
            Assert.Equal(new[] { Intent.ActionSend + " ", Intent.ActionDial + " tel:555 01", Intent.ActionSendto + " smsto:5550199" }, intents);
            Assert.Equal(new[] { "ann@acme.com" }, Host.OutsideIntents[0].GetStringArrayExtra(Intent.ExtraEmail));

            Host.Tap("btnDone");
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Contains(AppResource.AddAttendeeSuccessMessage, Host.Toasts);
            // The first name typed as "ann" is saved capitalized as Ann.
            Assert.Equal("Ann Lee", Text(Host.Screen(), "txtViewAttendeeName"));
            var scan = Assert.Single(Scans());
            // An attendee added by hand has an empty key but is still tied to the current session.
            Assert.Equal(new[] { "Ann", "Lee", "Acme", "ann@acme.com", "555 01", "5550199", "", "301" },
                new[] { scan.AttendeeFirstName, scan.AttendeeLastName, scan.AttendeeCompany, scan.AttendeeEmail, scan.AttendeePhone, scan.AttendeeMobile, scan.AttendeeKey, scan.AttendeeSessionId });
            Assert.Equal(1, scan.Flag);
        }

        [Fact]
        public void S3AnAddressWhoseDomainEndingHasFourLettersOpensTheMail()
        {
            // A four-letter domain ending passes the check that opens mail.
            OpenMenu(1);
            Host.Type("txtEditEmail", "ann@acme.info");
            Host.Tap("imgbtnMail");
            Assert.Equal(new[] { "ann@acme.info" }, Host.OutsideIntents.Single().GetStringArrayExtra(Intent.ExtraEmail));
        }

        [Fact]
        public void S4ANoteOnTheLastScannedAttendeeIsSaved()
        {
            Host.Tap("imgBtnScanAttendee");
            Host.Scan(QrPicture(Badge("A1001")));
            Host.Tap("zxingCancelButton");
            // Before a note exists the button reads AddNote; after one is saved it reads
            // AddNoteNew.
            Assert.Equal(AppResource.AddNote, Text(Host.Screen(), "btnAddNote"));

            Host.Tap("btnAddNote");
            Assert.IsType<AddNoteActivity>(Host.Activity);
            Assert.Equal("Jane Doe", Text(Host.Screen(), "txtViewNoteName"));
            // The trailing space is trimmed when the note is saved.
            Host.Type("editTextNote", "Asked about the slides ");
            Host.Tap("btnNotDone");

            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Contains(AppResource.NoteUpdated, Host.Toasts);
            Assert.Equal(AppResource.AddNoteNew, Text(Host.Screen(), "btnAddNote"));
            Assert.Equal("Asked about the slides", Assert.Single(Scans()).AttendeeNote);
        }

        [Fact]
        public void S5TheAttendeeListSortsByEachKey()
        {
            Host.Tap("imgBtnScanAttendee");
            // Scanned as Maria Garcia, Jane Doe, John Smith. The list opens newest first, and
            // imgbtnName sorts by last name: Doe, Garcia, Smith.
            foreach (var key in new[] { "A1003", "A1001", "A1002" })
                Host.Scan(QrPicture(Badge(key)));
            Host.Tap("zxingCancelButton");

            Host.Tap("txtViewNoAttendeeScan");
            Assert.IsType<AttendeeListActivity>(Host.Activity);
            Assert.Equal(new[] { "John Smith", "Jane Doe", "Maria Garcia" }, Names(Host.Screen()));
            Host.Tap("imgbtnFirstName");
            Assert.Equal(new[] { "Jane Doe", "John Smith", "Maria Garcia" }, Names(Host.Screen()));
            Host.Tap("imgbtnName");
            Assert.Equal(new[] { "Jane Doe", "Maria Garcia", "John Smith" }, Names(Host.Screen()));
            Host.Tap("imgbtnCompany");
            // By company: Contoso Ltd (John Smith) comes first and Northwind Traders (Jane Doe)
            // last.
            Assert.Equal(new[] { "John Smith", "Maria Garcia", "Jane Doe" }, Names(Host.Screen()));
            Host.Tap("imgbtnTime");
            Assert.Equal(new[] { "John Smith", "Jane Doe", "Maria Garcia" }, Names(Host.Screen()));
        }

        [Fact]
        public void S6TheSessionListFiltersToCurrentSessionsAndSwitchesTheSession()
        {
            using (var db = Db())
            {
                // Copies session 302 as a new session 303 that runs three to four hours from now.
                // The ID is reset so the insert adds a row instead of reusing 302's.
                var later = db.Table<SessionTracking>().First(s => s.SessionId == 302);
                later.ID = 0;
                later.SessionId = 303;
                later.SessionName = "Closing Panel";
                later.SessionTimeStart = DateTime.Now.AddHours(3);
                later.SessionTimeEnd = DateTime.Now.AddHours(4);
                db.Insert(later);
            }
            Host.Screen();
            Host.Tap("layoutSessionRoomTime");
            Assert.IsType<SessionListActivity>(Host.Activity);
            // The list opens checked, which hides sessions not running now. Unchecking shows the
            // later session; checking again hides it.
            Assert.True(Host.View<Android.Widget.CheckBox>("chkChangeSession").Checked);
            Assert.DoesNotContain("Closing Panel", Host.Screen());
            Host.Check("chkChangeSession");
            Assert.Contains(")Closing Panel", Host.Screen());
            Host.Check("chkChangeSession");
            var screen = Host.Screen();
            Assert.Contains("( Main Hall )Opening Keynote", screen);
            Assert.Contains("( Room 2B )Cloud Native Workshop", screen);
            Assert.DoesNotContain("Closing Panel", screen);

            // llSession#1 is the second row, Cloud Native Workshop, so choosing it stores 302 as
            // the current session.
            Host.Tap("llSession#1");
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Equal("302", ActivationActivity.sharedPreferences.GetString("APIResponseEntity_SessionID", null));
            screen = Host.Screen();
            // The room text is shown with a trailing comma.
            Assert.Equal("Room 2B,", Text(screen, "txtViewSessionRoom"));
            Assert.Equal("Cloud Native Workshop", Text(screen, "txtViewSessionNameDetail"));
        }

        [Fact]
        public void SyncNowUploadsTheScansOfEachSessionAndClearsTheirFlags()
        {
            Host.Tap("imgBtnScanAttendee");
            Host.Scan(QrPicture(Badge("A1001")));
            Host.Tap("zxingCancelButton");
            // Switches to session 302 and moves it to cover the present, so the badge ID A1004 is
            // accepted under 302.
            Host.Tap("layoutSessionRoomTime");
            Host.Tap("llSession#1");
            SessionTimes(302, -60, 60);
            Host.Tap("btnAddBadgeID");
            Host.Type("txt_EditAccessKey", "A1004");
            Host.Tap("btnDone");

            OpenMenu(3);
            Assert.IsType<ConfigurationActivity>(Host.Activity);
            Assert.Equal(AppResource.Pending, Text(Host.Screen(), "txtStatusMode"));
            Host.Tap("btnSyncNow");

            Assert.Equal(AppResource.Synced, Text(Host.Screen(), "txtStatusMode"));
            Assert.All(Scans(), s => Assert.Equal(0, s.Flag));
            // The device key is read from the first session row and used to filter the server's
            // scans.
            string deviceKey;
            using (var db = Db())
                deviceKey = db.Table<SessionTracking>().First().DeviceKey;
            lock (Server.Store)
            {
                var stored = Server.Store.scans.Where(s => s.device_key == deviceKey).OrderBy(s => s.access_key).ToList();
                Assert.Equal(new[] { "A1001", "A1004" }, stored.Select(s => s.access_key));
                // Each scan is posted with the session it was taken in.
                Assert.Equal(new int?[] { 301, 302 }, stored.Select(s => s.session_id));
                Assert.Equal(Scans().Select(s => s.AttendeeGUId).OrderBy(g => g), stored.Select(s => s.guid).OrderBy(g => g));
                // The server's record for A1001 carries its contact, whose company is Northwind
                // Traders.
                Assert.Equal("Northwind Traders", stored[0].contact.company);
            }
        }

        [Fact]
        public void ARejectedUploadKeepsTheScansPending()
        {
            Host.Tap("btnAddBadgeID");
            Host.Type("txt_EditAccessKey", "A1005");
            Host.Tap("btnDone");
            // With a device key the server does not know, the upload fails, the status stays
            // Pending and the scan stays at 1.
            using (var db = Db())
                db.Execute("update SessionTracking set DeviceKey = ?", "UNKNOWN-KEY");

            OpenMenu(3);
            Host.Tap("btnSyncNow");

            Assert.Equal(AppResource.Pending, Text(Host.Screen(), "txtStatusMode"));
            Assert.Equal(1, Assert.Single(Scans()).Flag);
        }

        [Fact]
        public void AScanStoredWhileTheUploadAwaitsItsReplyStaysPending()
        {
            AddBadgeID("A1005");
            // A1006 is stored while the sync_data reply for A1005 is held. The reply clears only
            // A1005.
            WhileServerHolds("sync_data", () => new LeadRetrievalAPITask().PostSessionPendingLeadDataToServer(), () => AddBadgeID("A1006"));
            Assert.Equal(new[] { 0, 1 }, Scans().Select(s => s.Flag));
        }

        [Fact]
        public void ScanningIsAllowedWhenHalfAnHourAgoFallsInTheSessionOrAfterExtend()
        {
            // Ended 20 minutes ago: half an hour ago it was still running, so the scanner opens.
            SessionTimes(301, -120, -20);
            Host.Tap("imgBtnScanAttendee");
            Assert.DoesNotContain("Scan is outside session time", Host.Screen());
            Assert.Contains("zxingCancelButton", Host.Screen());
            Host.Tap("zxingCancelButton");

            // Started 10 minutes ago, or ended 40 minutes ago: outside; Cancel opens nothing.
            foreach (var (start, end) in new[] { (-10, 60), (-120, -40) })
            {
                // (-10, 60): half an hour ago the session had not yet started. (-120, -40): it had
                // already ended.
                SessionTimes(301, start, end);
                Host.Tap("imgBtnScanAttendee");
                Assert.Contains("Scan is outside session time", Host.Screen());
                // Cancel closes the prompt and leaves the scanner closed.
                Host.Dialog("Cancel");
                Assert.DoesNotContain("zxingCancelButton", Host.Screen());
            }

            // The badge ID button follows the same rule.
            Host.Tap("btnAddBadgeID");
            Assert.Contains("Scan is outside session time", Host.Screen());
            Host.Dialog("Cancel");
            Assert.IsType<HomeActivity>(Host.Activity);

            // Extend opens the scanner, and for the next five minutes no prompt comes.
            Host.Tap("imgBtnScanAttendee");
            // Extend opens the scanner despite the session being outside its time.
            Host.Dialog("Extend");
            Host.Scan(QrPicture(Badge("A1001")));
            Host.Tap("zxingCancelButton");
            Assert.Single(Scans());
            // Within the five minutes, the badge ID screen opens without the prompt.
            Host.Tap("btnAddBadgeID");
            Assert.IsType<AddBadgeActivity>(Host.Activity);
        }

        [Fact]
        public void ABadgeMustHoldEightFieldsUnlessTheShowScansBarcodes()
        {
            Host.Tap("imgBtnScanAttendee");
            // Seven fields and nine fields are both rejected with the QR validation toast, and
            // nothing is stored.
            Host.Scan(QrPicture("Jane|Doe|Northwind Traders|Purchasing Manager|555-0101|jane@x.example|A1001"));
            Host.Scan(QrPicture("Jane|Doe|Northwind Traders|Purchasing Manager|555-0101|jane@x.example|555-0111|A1001|extra"));
            Assert.Equal(2, Host.Toasts.Count(t => t == AppResource.QRCodeValidation));
            Assert.Empty(Scans());

            // Eight pipe-separated fields map in order to first name, last name, company, job
            // title, phone, e-mail, mobile and key.
            Host.Scan(QrPicture("Jane|Doe|Northwind|Buyer|555-0101|jane@x.example|555-0111|A1001"));
            var scan = Assert.Single(Scans());
            Assert.Equal(new[] { "Jane", "Doe", "Northwind", "Buyer", "555-0101", "jane@x.example", "555-0111", "A1001" },
                new[] { scan.AttendeeFirstName, scan.AttendeeLastName, scan.AttendeeCompany, scan.AttendeeJobTitle, scan.AttendeePhone, scan.AttendeeEmail, scan.AttendeeMobile, scan.AttendeeKey });
            Host.Tap("zxingCancelButton");

            // Any other scan option: the whole text is the key, with no names.
            ActivationActivity.sharedPreferences.Edit().PutString("APIResponseEntity_Scan_Options", "codabar").Commit();
            Host.Tap("imgBtnScanAttendee");
            Host.Scan(QrPicture("Jane|Doe|A1001"));
            var barcode = Scans().Last();
            Assert.Equal("Jane|Doe|A1001", barcode.AttendeeKey);
            // Joining the two strings checks in one assert that both first name and company are
            // empty.
            Assert.Equal("", barcode.AttendeeFirstName + barcode.AttendeeCompany);
        }
    }
}
