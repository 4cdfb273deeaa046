/*
 * Tests of the access-control features, run against an emulated Android device. They drive the app
 * through the base class's Host: activate with the code, scan QR pictures, type badge ids, answer
 * dialogs and tap views. They then check three things: the labels on screen, the rows in the
 * device's SQLite tables read through Db(), and the scans held in the shared test server's
 * Server.Store. Each test starts with Activate(Code); the helpers only make sense after that.
 * Tests that read or change Server.Store lock it first. Badge, QrPicture, ScannerThread,
 * StopUploadTimer, Home and ServerUrl come from DeviceTest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Android.Host;
using Android.Widget;
using Newtonsoft.Json.Linq;
using SydeNex.Droid;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Model;
using Xunit;

namespace SydeNex.Tests
{
    /// <summary>
    /// Access control (A1–A6 and the upload) on a device activated with ACA-400-004: session 401 lists
    /// A1001, A1002, A1003, A1005; session 402 lists A1002, A1004, A1006; A1007 and A1008 are on no list.
    /// </summary>
    public class AccessTests : DeviceTest
    {
        /// <summary>
        /// CheckInElsewhere and the second device in the upload test activate with this same code.
        /// All devices in a test therefore see the same two session lists.
        /// </summary>
        const string Code = "ACA-400-004";

        /// <summary>
        /// xUnit creates a new instance of the class for each test, so this clearing runs before
        /// every test.
        /// </summary>
        public AccessTests()
        {
            // The server runs for the whole test run: entries recorded by earlier tests would show as check-ins.
            lock (Server.Store)
                Server.Store.scans.RemoveAll(s => s.mode == LeadServer.Modes.AccessControl);
        }

        /// <summary>
        /// On activation, Home shows four pending attendees and none checked in, because every row
        /// of session 401 has a null entry time. Flag 0 means nothing is waiting to be uploaded.
        /// </summary>
        [Fact]
        public void A1_HomeLoadsTheAuthorizedListAndShowsTheCounts()
        {
            Activate(Code);
            Assert.IsType<HomeActivity>(Host.Activity);
            AssertCounts(Host, 0, 4, 0);
            var screen = Host.Screen();
            Assert.Contains("txtViewSessionRoom TextView \"Level 3,\"", screen);
            Assert.Contains("txtvwNoAttendee TextView \"" + AppResource.NoAttendee + "\"", screen);
            var rows = Rows();
            Assert.Equal(new[] { "A1001", "A1002", "A1003", "A1005" }, rows.Select(r => r.AttendeeKey).OrderBy(k => k));
            Assert.Equal(new[] { "Aisha", "Jane", "John", "Maria" }, rows.Select(r => r.AttendeeFirstName).OrderBy(n => n));
            Assert.All(rows, r => { Assert.Equal("Authorized", r.AttendeeEntryType); Assert.Equal(0, r.Flag); Assert.Equal("401", r.AttendeeSessionId); Assert.Null(r.AttendeeCreatedOn); });
        }

        /// <summary>
        /// This traces the three scan outcomes. A listed badge goes to 1 checked in and 3 pending.
        /// A repeat gets the duplicate dialog, and the first entry time is kept. An unlisted badge
        /// gets the admit dialog: Cancel adds no row, while Confirm adds an UnAuthorized row with
        /// flag 1.
        /// </summary>
        [Fact]
        public void A2_ScanAtTheDoorChecksInRefusesRepeatsAndAsksForUnlistedBadges()
        {
            Activate(Code);
            ScanBadge("A1001");
            AssertCounts(Host, 1, 3, 0);
            Assert.Equal("Jane Doe", Host.View<TextView>("txtViewAttendeeName").Text);
            Assert.Equal("Northwind Traders", Host.View<TextView>("txtViewCompany").Text);
            var jane = Row("A1001");
            Assert.Equal(1, jane.Flag);
            Assert.Equal("jane.doe@northwind.com", jane.AttendeeEmail);
            Assert.True(DateTime.Now - DateTime.Parse(jane.AttendeeCreatedOn) < TimeSpan.FromMinutes(1));

            ScanBadge("A1001");
            Assert.Contains(AppResource.DuplicateScanned, Host.Screen());
            Host.Dialog(AppResource.OkMessage);
            // A repeat scan leaves the stored entry time unchanged and adds no count.
            Assert.Equal(jane.AttendeeCreatedOn, Row("A1001").AttendeeCreatedOn);
            AssertCounts(Host, 1, 3, 0);

            ScanBadge("A1007");
            Assert.Contains(AppResource.UnauthorizedAttendeeHeading, Host.Screen());
            Host.Dialog(AppResource.ClosingCancel);
            Assert.Null(Row("A1007"));
            AssertCounts(Host, 1, 3, 0);

            Host.Wait(1.1);
            ScanBadge("A1007");
            Host.Dialog(AppResource.ClosingConfirm);
            var guest = Row("A1007");
            Assert.Equal("UnAuthorized", guest.AttendeeEntryType);
            Assert.Equal(1, guest.Flag);
            Assert.Equal("Sara", guest.AttendeeFirstName);
            // The admitted guest counts as checked in and as an exception. Pending stays at 3
            // because the guest was never on the list.
            AssertCounts(Host, 2, 3, 1);
            Assert.Equal("Sara Novak", Host.View<TextView>("txtViewAttendeeName").Text);
        }

        /// <summary>
        /// Typing ids follows the same rules as scanning. A new entry returns to Home, while a
        /// duplicate stays on AddBadgeActivity under its dialog.
        /// </summary>
        [Fact]
        public void A3_TypedBadgeIdGivesTheSameThreeOutcomes()
        {
            Activate(Code);
            TypeBadge("A1002");
            Assert.IsType<HomeActivity>(Host.Activity);
            AssertCounts(Host, 1, 3, 0);
            Assert.Equal(1, Row("A1002").Flag);
            Assert.Equal("John Smith", Host.View<TextView>("txtViewAttendeeName").Text);

            TypeBadge("A1002");
            Assert.IsType<AddBadgeActivity>(Host.Activity);
            Assert.Contains(AppResource.DuplicateScanned, Host.Screen());
            Host.Dialog(AppResource.OkMessage);
            // After a duplicate the app stays on AddBadgeActivity, so the test goes Home by hand
            // before typing the next id.
            Host.Tap("ImgBtnHomeButton");

            TypeBadge("A1008");
            Assert.IsType<HomeActivity>(Host.Activity);
            var guest = Row("A1008");
            Assert.Equal("UnAuthorized", guest.AttendeeEntryType);
            Assert.Equal(1, guest.Flag);
            AssertCounts(Host, 2, 3, 1);
            // There are five rows: the four listed attendees plus the admitted guest A1008.
            Assert.Equal(5, Rows().Count);
        }

        /// <summary>
        /// Adds a note to the attendee shown as the last entrant. Once the note is saved, the
        /// button's label switches from AddNote to AddNoteNew.
        /// </summary>
        [Fact]
        public void A4_NoteOnTheLastEntrant()
        {
            Activate(Code);
            ScanBadge("A1003");
            Assert.Equal(AppResource.AddNote, Host.View<TextView>("btnAddNote").Text);
            Host.Tap("btnAddNote");
            Assert.IsType<AddNoteActivity>(Host.Activity);
            Assert.Equal("Maria Garcia", Host.View<TextView>("txtViewNoteName").Text);
            Host.Type("editTextNote", "Needs a VIP pass");
            Host.Tap("btnNotDone");
            Assert.Contains(AppResource.NoteUpdated, Host.Screen());
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Equal("Needs a VIP pass", Row("A1003").AttendeeNote);
            Assert.Equal(AppResource.AddNoteNew, Host.View<TextView>("btnAddNote").Text);
        }

        /// <summary>
        /// After Jane is checked in and Sara is admitted, the list is sorted by full name. Its
        /// icons follow that order: Jane is authorized, Sara is an exception, and the rest are
        /// pending. The index has one letter per distinct initial, so Jane and John share J.
        /// </summary>
        [Fact]
        public void A5_AttendeeListTabsIndexAndRefresh()
        {
            Activate(Code);
            ScanBadge("A1001");
            ScanBadge("A1007");
            Host.Dialog(AppResource.ClosingConfirm);
            OpenAttendeeList();
            Assert.Equal(new[] { "Aisha Khan", "Jane Doe", "John Smith", "Maria Garcia", "Sara Novak" }, ListNames());
            Assert.Equal(new[] { "scan_pending", "scan_auth_img", "scan_pending", "scan_pending", "scan_err" }, ListIcons());
            Assert.Equal(new[] { "A", "J", "M", "S" }, IndexLetters());

            Host.Tap("txtViewCheckedAttendee");
            Assert.Equal(new[] { "Jane Doe", "Sara Novak" }, ListNames());
            Assert.Equal(new[] { "J", "S" }, IndexLetters());
            Host.Tap("txtViewunCheckedAttendee");
            Assert.Equal(new[] { "Aisha Khan", "John Smith", "Maria Garcia" }, ListNames());
            Host.Tap("txtViewAllAttendee");
            // Tapping an index letter shows that letter as a toast.
            Host.Tap("M");
            Assert.Contains("M", Host.Toasts);

            // After Aisha is checked in on another device, a refresh moves her to the first, now
            // authorized, row. Home then counts 3 checked in, 2 pending and 1 exception.
            CheckInElsewhere(401, "A1005");
            Host.Tap("btnRefreshAccessAttendeeList");
            Assert.Equal("scan_auth_img", ListIcons()[0]);
            Host.Tap("imgbtnHomeAccessAttendeeList");
            AssertCounts(Host, 3, 2, 1);
        }

        /// <summary>
        /// Picking VIP Dinner stores 402 as the current session, shows its room and loads its three
        /// listed attendees as pending.
        /// </summary>
        [Fact]
        public void A6_SwitchToTheOtherSession()
        {
            Activate(Code);
            Assert.True(Host.View<Android.Views.View>("leyoutSessionRoomTime").Enabled);
            Host.Tap("leyoutSessionRoomTime");
            Assert.IsType<AccessSessionListActivity>(Host.Activity);
            var screen = Host.Screen();
            Assert.Contains("Executive Lounge", screen);
            Assert.Contains("VIP Dinner", screen);
            Host.Tap("VIP Dinner");
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Equal("402", ActivationActivity.sharedPreferences.GetString("APIResponseEntity_AccessSessionID", null));
            Assert.Equal("Grand Ballroom,", Host.View<TextView>("txtViewSessionRoom").Text);
            AssertCounts(Host, 0, 3, 0);
            Assert.Equal(new[] { "A1002", "A1004", "A1006" }, Rows("402").Select(r => r.AttendeeKey).OrderBy(k => k));
        }

        /// <summary>
        /// The timer's upload clears every flag and stores both entries under session 401, the
        /// guest with its contact name. A second device activated with the same code then takes in
        /// Jane's entry time from the server as checked in. The unlisted guest A1007 is not taken
        /// in as a row.
        /// </summary>
        [Fact]
        public void UploadSendsTheEntriesAndAnotherDeviceSeesThem()
        {
            Activate(Code);
            ScanBadge("A1001");
            ScanBadge("A1007");
            Host.Dialog(AppResource.ClosingConfirm);
            string deviceKey = DeviceKey();
            TimerTick();
            Assert.All(Rows(), r => Assert.Equal(0, r.Flag));
            lock (Server.Store)
            {
                var stored = Server.Store.ScansOf(deviceKey);
                Assert.Equal(new[] { "A1001", "A1007" }, stored.Select(s => s.access_key).OrderBy(k => k));
                Assert.All(stored, s => Assert.Equal(401, s.session_id));
                Assert.Equal("Sara", stored.Single(s => s.access_key == "A1007").contact.fname);
            }

            // NewDevice disposes the first Host and deletes its Home folder. From here on,
            // Host.Scan or Host.Tap would act on a disposed device, so this block uses second.
            using (var second = NewDevice())
            {
                second.Type("txtEditActivationCode", Code);
                second.Tap("imgbtnDone");
                AssertCounts(second, 1, 3, 0);
                Assert.NotNull(Row("A1001").AttendeeCreatedOn);
                Assert.Null(Row("A1007"));
            }
        }

        /// <summary>The merge of the authorized list: insert unknown keys once, take a server entry time, keep a local one.</summary>
        [Fact]
        public void MergeTakesServerEntryTimesAndKeepsLocalOnes()
        {
            Activate(Code);
            ScanBadge("A1003");
            string local = Row("A1003").AttendeeCreatedOn;
            // CheckInElsewhere returns a time already cut to whole seconds, so it can be compared
            // exactly after the round trip through the server.
            DateTime elsewhere = CheckInElsewhere(401, "A1001");
            OpenAttendeeList();
            Host.Tap("btnRefreshAccessAttendeeList");
            var rows = Rows();
            // There are still four rows, so the refresh inserted no duplicates of known keys.
            Assert.Equal(4, rows.Count);
            var jane = rows.Single(r => r.AttendeeKey == "A1001");
            Assert.Equal(elsewhere, DateTime.Parse(jane.AttendeeCreatedOn, System.Globalization.CultureInfo.InvariantCulture));
            // Jane's time came from the server, so her row stays at flag 0 and is not uploaded
            // again. Maria's local, unsent entry keeps its own time and flag 1.
            Assert.Equal(0, jane.Flag);
            var maria = rows.Single(r => r.AttendeeKey == "A1003");
            Assert.Equal(local, maria.AttendeeCreatedOn);
            Assert.Equal(1, maria.Flag);
            // The refresh loads only the current session. Session 402 has no rows because it was
            // never opened.
            Assert.Empty(Rows("402"));
        }

        /// <summary>Checked in = a time other than "00"; pending = null or "00"; exceptions = UnAuthorized or Duplicate entries.</summary>
        [Fact]
        public void CountsFollowTheEntryTimeAndType()
        {
            // After the direct edits, the counts are as follows. A1001 with "00" is pending. A1002
            // has a time and a Duplicate type, so it is checked in and an exception. A1003 has a
            // time, so it is checked in. A1005 is pending. That gives 2 checked in, 2 pending and
            // 1 exception.
            Activate(Code);
            using (var db = Db())
            {
                db.Execute("update AccessAttendeeScanMaster set AttendeeCreatedOn = ? where AttendeeKey = ?", "00", "A1001");
                db.Execute("update AccessAttendeeScanMaster set AttendeeCreatedOn = ?, AttendeeEntryType = ? where AttendeeKey = ?", DateTime.Now.ToString("s"), AppResource.DuplicateEntry, "A1002");
                db.Execute("update AccessAttendeeScanMaster set AttendeeCreatedOn = ? where AttendeeKey = ?", DateTime.Now.ToString("s"), "A1003");
            }
            // Going to the session list and back reopens Home, so the counts are reloaded from the
            // edited table.
            Host.Tap("leyoutSessionRoomTime");
            Host.Tap("imgHomeButton");
            AssertCounts(Host, 2, 2, 1);
            // Scanning A1001 treats its "00" time as not yet checked in, which gives 3, 1, 1.
            ScanBadge("A1001");
            AssertCounts(Host, 3, 1, 1);
        }

        /// <summary>The scan rules: a badge must have 8 fields; lists are per session; an admitted guest is then a repeat.</summary>
        [Fact]
        public void ScanOutcomesDependOnTheBadgeTheSessionAndEarlierEntries()
        {
            Activate(Code);
            // The raw text "A1001" is not a badge, so it gets the QR validation message and no row
            // is given an entry time.
            ScanBadge(null, "A1001");
            Assert.Contains(AppResource.QRCodeValidation, Host.Screen());
            Assert.All(Rows(), r => Assert.Null(r.AttendeeCreatedOn));

            ScanBadge("A1002");
            ScanBadge("A1008");
            Host.Dialog(AppResource.ClosingConfirm);
            // An admitted guest is then in the table, so scanning it again counts as a duplicate,
            // and there is still only one A1008 row.
            ScanBadge("A1008");
            Assert.Contains(AppResource.DuplicateScanned, Host.Screen());
            Host.Dialog(AppResource.OkMessage);
            Assert.Single(Rows(), r => r.AttendeeKey == "A1008");

            Host.Tap("leyoutSessionRoomTime");
            Host.Tap("VIP Dinner");
            AssertCounts(Host, 0, 3, 0);
            // A1002 was checked in for session 401 but is new in session 402, so there is no
            // duplicate dialog and 402 goes to 1 checked in and 2 pending.
            ScanBadge("A1002");
            Assert.DoesNotContain(AppResource.DuplicateScanned, Host.Screen());
            AssertCounts(Host, 1, 2, 0);
            Assert.Equal(1, Rows("402").Single(r => r.AttendeeKey == "A1002").Flag);
        }

        /// <summary>The upload sends one request per session, clears the flags of the keys the server echoes, and takes in
        /// the listed attendees another device checked in.</summary>
        [Fact]
        public void UploadGoesPerSessionAndBringsOtherDevicesEntries()
        {
            // This test leaves entries in two sessions before the timer runs. The upload must send
            // each entry under its own session id, clear all flags, and take in Aisha's entry from
            // the other device.
            Activate(Code);
            ScanBadge("A1001");
            DateTime elsewhere = CheckInElsewhere(401, "A1005");
            Host.Tap("leyoutSessionRoomTime");
            Host.Tap("VIP Dinner");
            ScanBadge("A1004");
            string deviceKey = DeviceKey();
            TimerTick();
            lock (Server.Store)
            {
                var stored = Server.Store.ScansOf(deviceKey);
                Assert.Equal(401, stored.Single(s => s.access_key == "A1001").session_id);
                Assert.Equal(402, stored.Single(s => s.access_key == "A1004").session_id);
            }
            Assert.All(Rows().Concat(Rows("402")), r => Assert.Equal(0, r.Flag));
            var aisha = Row("A1005");
            Assert.Equal(elsewhere, DateTime.Parse(aisha.AttendeeCreatedOn, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Tapping Done with an empty badge field adds no row, and the counts stay at 0, 4, 0.
        /// </summary>
        [Fact]
        public void AnEmptyBadgeIdAddsNoEntry()
        {
            Activate(Code);
            Host.Tap("btnAddBadgeID");
            Host.Tap("btnDone");
            Host.Tap("ImgBtnHomeButton");
            AssertCounts(Host, 0, 4, 0);
            Assert.Equal(4, Rows().Count);
        }

        /// <summary>The attendee list leaves out a stored attendee without a first name; a refresh that fails closes its spinner.</summary>
        [Fact]
        public void AttendeeListSkipsANamelessRowAndAFailedRefreshClosesItsSpinner()
        {
            // Aisha (A1005) loses her first name, so the list shows only the other three names.
            Activate(Code);
            using (var db = Db())
                db.Execute("update AccessAttendeeScanMaster set AttendeeFirstName = null where AttendeeKey = ?", "A1005");
            OpenAttendeeList();
            Assert.Equal(new[] { "Jane Doe", "John Smith", "Maria Garcia" }, ListNames());

            // Emptying AccessControl removes the rows that DeviceKey reads. The refresh that
            // follows must not leave its overlay message on the screen.
            using (var db = Db())
                db.Execute("delete from AccessControl");
            Host.Tap("btnRefreshAccessAttendeeList");
            Assert.DoesNotContain(AppResource.RefreshAttendeeListOverlayMessage, Host.Screen());
        }

        /// <summary>"00" and an empty entry time are pending on Home and in the attendee list, as null is.</summary>
        [Fact]
        public void PlaceholderEntryTimesArePending()
        {
            // "00" and an empty string are both treated as no entry time. All four rows stay
            // pending, Home shows no last entrant, and each list icon is scan_pending.
            Activate(Code);
            using (var db = Db())
            {
                db.Execute("update AccessAttendeeScanMaster set AttendeeCreatedOn = ? where AttendeeKey = ?", "00", "A1001");
                db.Execute("update AccessAttendeeScanMaster set AttendeeCreatedOn = ? where AttendeeKey = ?", "", "A1002");
            }
            Host.Tap("leyoutSessionRoomTime");
            Host.Tap("imgHomeButton");
            AssertCounts(Host, 0, 4, 0);
            Assert.Equal(AppResource.NoAttendee, Host.View<TextView>("txtvwNoAttendee").Text);
            OpenAttendeeList();
            Assert.Equal(Enumerable.Repeat("scan_pending", 4), ListIcons());
        }

        /// <summary>A guest can be admitted before any authorized list has been downloaded.</summary>
        [Fact]
        public void AGuestIsAdmittedBeforeAnyListIsDownloaded()
        {
            // With the authorized table empty, an unlisted badge still gets the admit dialog, and
            // Confirm stores it as UnAuthorized.
            Activate(Code);
            using (var db = Db())
                db.Execute("delete from AccessAttendeeScanMaster");
            ScanBadge("A1007");
            Host.Dialog(AppResource.ClosingConfirm);
            Assert.Equal("UnAuthorized", Row("A1007").AttendeeEntryType);
        }

        /// <summary>Continuous scanning with the sound off: a repeat is told, an unlisted badge closes the camera for the
        /// admit dialog, and the torch and focus thread ends with the cancel button, with a new scan and with the screen.</summary>
        [Fact]
        public void ContinuousScanTellsRepeatsClosesForGuestsAndStopsItsThread()
        {
            // This test ends the scanner thread in four ways. The first three are the cancel
            // button, Back, and a new scan after Back. The fourth is leaving Home for the session
            // list, after an unlisted badge has closed the camera. Join(5000) is false if the
            // thread is still running after five seconds.
            Activate(Code);
            ActivationActivity.sharedPreferences.Edit().PutString("EPConfigurationSetting_ContinueScan", "ON").PutString("EPConfigurationSetting_SoundState", "OFF").Commit();
            Host.Tap("imgBtnScanAttendee");
            // ScannerThread is read right after the camera opens, so each Join waits on the thread
            // of that particular scan.
            var thread = ScannerThread();
            Host.Tap("zxingCancelButton");
            Assert.True(thread.Join(5000));
            Host.Tap("imgBtnScanAttendee");
            thread = ScannerThread();
            Host.Back();
            Host.Tap("imgBtnScanAttendee");
            Assert.True(thread.Join(5000));
            thread = ScannerThread();
            Host.Scan(QrPicture(Badge("A1001")));
            // In continuous mode the camera stays open after the first read of A1001. The second
            // picture of the same badge then gets the duplicate message.
            Host.Scan(QrPicture(Badge("A1001")));
            Assert.Contains(AppResource.DuplicateScanned, Host.Screen());
            Host.Dialog(AppResource.OkMessage);
            Host.Scan(QrPicture(Badge("A1007")));
            // An unlisted badge closes the camera, so the cancel button is gone, before the admit
            // dialog appears.
            Assert.Null(Host.View<Android.Views.View>("zxingCancelButton"));
            Assert.Contains(AppResource.UnauthorizedAttendeeHeading, Host.Screen());
            Host.Dialog(AppResource.ClosingCancel);
            Host.Tap("leyoutSessionRoomTime");
            Assert.True(thread.Join(5000));
        }

        // ---- helpers ----

        void ScanBadge(string key, string text = null)
        {
            Host.Tap("imgBtnScanAttendee");
            // The picture holds Badge(key), unless raw text is passed to test content that is not
            // a badge.
            Host.Scan(QrPicture(text ?? Badge(key)));
        }

        void TypeBadge(string key)
        {
            Host.Tap("btnAddBadgeID");
            Host.Type("txt_EditAccessKey", key);
            Host.Tap("btnDone");
        }

        void OpenAttendeeList()
        {
            Host.Tap("drawerLayout");
            Host.Item("left_drawer", 1);
            Assert.IsType<AccessAttendeeListActivity>(Host.Activity);
        }

        /// <summary>
        /// This is static and takes the host, so it also checks the second device in the upload
        /// test.
        /// </summary>
        static void AssertCounts(DeviceHost host, int checkedIn, int pending, int exceptions)
        {
            Assert.Equal(string.Format(AppResource.TextCheckedInCount, checkedIn), host.View<TextView>("txtCheckedValue").Text);
            Assert.Equal(string.Format(AppResource.TextPendingCount, pending), host.View<TextView>("txtPendingValue").Text);
            Assert.Equal(string.Format(AppResource.TextExceptionCount, exceptions), host.View<TextView>("txtExceptionValue").Text);
        }

        string[] ListNames()
        {
            return Lines("txtViewName TextView ");
        }

        string[] ListIcons()
        {
            return Lines("authImageType ImageView image=");
        }

        /// <summary>
        /// The index letters are the lines after "side_index" that start with TextView and a quote.
        /// Substring(10) drops the 10 characters of `TextView "`, so `TextView "J"` becomes J.
        /// </summary>
        string[] IndexLetters()
        {
            string screen = Host.Screen();
            string index = screen.Substring(screen.IndexOf("side_index", StringComparison.Ordinal));
            return index.Split('\n').Skip(1).Select(l => l.Trim()).Where(l => l.StartsWith("TextView \"")).Select(l => l.Substring(10).TrimEnd('"')).ToArray();
        }

        /// <summary>
        /// Each screen line has any "[n] " position prefix removed and is kept if it starts with
        /// the given prefix. What is left has its quotes stripped. For example, `[2] txtViewName
        /// TextView "Jane Doe"` with prefix "txtViewName TextView " gives Jane Doe.
        /// </summary>
        string[] Lines(string prefix)
        {
            return Host.Screen().Split('\n').Select(l => System.Text.RegularExpressions.Regex.Replace(l.Trim(), @"^\[\d+\] ", ""))
                .Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).Trim('"')).ToArray();
        }

        /// <summary>
        /// The default session is 401. Row looks only there, so it gives null for a key that has a
        /// row only in 402.
        /// </summary>
        static List<AccessAttendeeScanMaster> Rows(string session = "401")
        {
            using (var db = Db())
                return db.Table<AccessAttendeeScanMaster>().Where(r => r.AttendeeSessionId == session).ToList();
        }

        static AccessAttendeeScanMaster Row(string key)
        {
            return Rows().FirstOrDefault(r => r.AttendeeKey == key);
        }

        /// <summary>
        /// The key of the first AccessControl row. The upload tests use it to find this device's
        /// scans in Server.Store.
        /// </summary>
        static string DeviceKey()
        {
            using (var db = Db())
                return db.Table<AccessControl>().First().DeviceKey;
        }

        /// <summary>Runs what the five-minute timer runs, and waits until it has finished.</summary>
        void TimerTick()
        {
            // Calls the private _timer_Elapsed on the application instance by reflection, with
            // null sender and arguments, on the thread pool. The call is waited on. The loop then
            // polls EP_LastSyncDateTime every 50 ms for up to 30 s, because the handler can return
            // before the sync has finished. If that preference is still unset after 30 s, the
            // assertion fails.
            var app = Android.App.Application.Context;
            var tick = typeof(MainApplication).GetMethod("_timer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance);
            System.Threading.Tasks.Task.Run(() => tick.Invoke(app, new object[] { null, null })).Wait();
            var until = DateTime.Now.AddSeconds(30);
            while (ActivationActivity.sharedPreferences.GetString("EP_LastSyncDateTime", null) == null && DateTime.Now < until)
                Thread.Sleep(50);
            Assert.NotNull(ActivationActivity.sharedPreferences.GetString("EP_LastSyncDateTime", null));
            Host.Wait(0);
        }

        /// <summary>Another device activated with the code checks the attendee in; returns the entry time.</summary>
        static DateTime CheckInElsewhere(int session, string key)
        {
            using (var client = new WebClient())
            {
                client.Proxy = null;
                // Activates a separate device on the server with the same code, to get a
                // device_key for that device. Proxy is set to null so the requests are sent
                // straight to the server rather than through a proxy.
                var device = JObject.Parse(client.UploadString(ServerUrl + "lru/authorize_device?authorization_code=" + Code + "&os_version=9&app_version=1.0&app_type=Android", ""));
                DateTime time = DateTime.Now.AddMinutes(-10);
                // Removes the sub-second ticks so the time survives the "s" format, which keeps
                // whole seconds. For example, 10:15:30.734 becomes 10:15:30, and the test can
                // compare it exactly with the time the app later stores.
                time = time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond));
                var lead = new JObject { ["guid"] = Guid.NewGuid().ToString(), ["access_key"] = key, ["session_id"] = session, ["scan_time"] = time.ToString("s") };
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // Sends one lead, the given key in the given session, through sync_data as that
                // other device.
                client.UploadString(ServerUrl + "lru/sync_data", new JObject { ["device_key"] = device["device_key"], ["leads"] = new JArray(lead) }.ToString());
                return time;
            }
        }

        /// <summary>A clean second device (the first one is left).</summary>
        DeviceHost NewDevice()
        {
            // Stops the upload timer, disposes the current host, and deletes and recreates Home.
            // The new host then starts with no data from the first device. The caller must dispose
            // the host this returns.
            StopUploadTimer();
            Host.Dispose();
            Directory.Delete(Home, true);
            Directory.CreateDirectory(Home);
            return DeviceHost.Start(typeof(MainApplication).Assembly);
        }
    }
}
