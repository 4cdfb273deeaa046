/*
 * Tests the Configuration screen, device reset, the help page and the background upload in the
 * lead, session and access modes. Each test activates a code and opens a drawer entry through
 * Menu, whose row number depends on the mode. It then checks switches, text views, database rows,
 * the preferences file and what the server recorded. Server data is shared by all tests:
 * FreeAccessKey edits it under a lock, and Requests restores the server log in a finally block.
 * ResetAndActivate reads the stored mode to find the Configuration row, so it must start from Home
 * on an activated device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Widget;
using Newtonsoft.Json.Linq;
using SydeNex.Droid;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Xunit;

namespace SydeNex.Tests
{
    /// <summary>Configuration, reset, help and the five-minute background upload: jobs C1-C4 and B1.</summary>
    public class ConfigurationTests : DeviceTest
    {
        /// <summary>
        /// One code per mode, typed without dashes.
        /// </summary>
        const string Lead = "LRA100001", Session = "STA300003", Access = "ACA400004";

        // --- C1 .. C4, B1, one test each ---

        [Fact]
        public void C1_SwitchesShowTheStoredStateStoreOnOffAndTheNextScanFollowsThem()
        {
            ActivateLead();
            Menu(5);
            // The switches must mirror the server's configuration for this code. default_flash is
            // a string compared to "ON", while the other settings are booleans.
            var seed = Server.Store.FindCode(Lead).configuration;
            Assert.Equal(seed.sound, Switch("swtchSound").Checked);
            Assert.Equal(seed.continuous_scan, Switch("swtchContinuousScan").Checked);
            Assert.Equal(seed.force_qualifiers, Switch("swtchForceQualifier").Checked);
            Assert.Equal(seed.default_flash == "ON", Switch("swtchDefaultFlash").Checked);

            // Each switch change is written to preferences at once as ON or OFF, before leaving
            // the screen.
            SetSwitch("swtchSound", false);
            SetSwitch("swtchContinuousScan", false);
            SetSwitch("swtchForceQualifier", true);
            SetSwitch("swtchDefaultFlash", true);
            Assert.Equal("OFF", Pref("EPConfigurationSetting_SoundState"));
            Assert.Equal("OFF", Pref("EPConfigurationSetting_ContinueScan"));
            Assert.Equal("ON", Pref("EPConfigurationSetting_QualifierState"));
            Assert.Equal("ON", Pref("EPConfigurationSetting_default_flash"));

            Host.Tap("imgHomeButton");
            Host.Tap("ImgBtnScanLead");
            // With default flash on, the flash button reads FlashOFF; the continuous-scan test
            // turns it off and sees FlashOn.
            Assert.Equal(AppResource.FlashOFF, Host.View<Button>("zxingFlashButton").Text);
            Host.Screen();
            Host.Scan(QrPicture(Badge("A1001")));
            var screen = Host.Screen();
            // With continuous scan off and force qualifiers on, a scan closes the scanner, plays
            // no sound and opens the qualifier screen.
            Assert.IsType<QualifierActivity>(Host.Activity);
            Assert.DoesNotContain("scanner open", screen);
            Assert.DoesNotContain("sound:", screen);
        }

        [Fact]
        public void C2_StatusShowsPendingAndSyncNowUploadsAndShowsSynced()
        {
            ActivateLead();
            ScanLead("A1002");
            Menu(5);
            // Configuration shows the code in its dashed form.
            Assert.Equal("LRA-100-001", Text("txtViewActivationcode"));
            Assert.Equal(AppResource.LeadRetrievalCurrentVersion, Text("txtViewModule"));
            // Before any upload there is no sync time, and the freshly scanned lead makes the
            // status Pending.
            Assert.Equal(AppResource.NoDataSync, Text("txtViewLastSync"));
            Assert.Equal(AppResource.Pending, Text("txtStatusMode"));

            Host.Tap("btnSyncNow");

            var lead = Rows<LeadScanMaster>().Single();
            // Flag 0 marks an uploaded lead; the offline test shows that an unsent one keeps Flag
            // 1. The server record is found by LeadGUId.
            Assert.Equal(0, lead.Flag);
            Assert.Equal("A1002", ServerScan(lead.LeadGUId).access_key);
            Assert.Equal(AppResource.Synced, Text("txtStatusMode"));
            // Once synced, the Sync Now button is gone from the screen.
            Assert.Null(Host.View<Button>("btnSyncNow"));
            Assert.Contains(AppResource.TimeFormatAt, Text("txtViewLastSync"));
            Assert.Equal(Pref("EP_LastSyncDateTime"), Text("txtViewLastSync"));
        }

        [Fact]
        public void C3_ResetSendsTheDeviceDataWipesItAndOpensTheActivationForm()
        {
            ActivateLead();
            ScanLead("A1004");
            // A photo is taken so the reset must also upload it and delete the file.
            Host.Tap("ImgbtnPhoto");
            Host.Camera(QrPicture("photo"));
            var lead = Rows<LeadScanMaster>().Single();
            var key = Rows<LeadRetrieval>().Single().DeviceKey;
            var photo = Path.Combine(Home, "sdcard/Android/data/com.sydenex.droid/files/LeadPhoto", lead.LeadId + AppResource.pngExtension);
            Assert.True(File.Exists(photo));
            Menu(5);

            Host.Tap("txtresetDevice");
            Assert.Contains(AppResource.Confirmresetting, Host.Screen());
            // Cancelling leaves the rows, the code preference, the photo file and the server's
            // device state untouched.
            Host.Dialog(AppResource.ClosingCancel);
            Assert.Single(Rows<LeadScanMaster>());
            Assert.Equal("LRA-100-001", Pref("ActivationInfo_ActivationCode"));
            Assert.True(File.Exists(photo));
            Assert.True(ServerDevice(key).IsActive);

            Host.Tap("txtresetDevice");
            Host.Dialog(AppResource.ClosingConfirm);

            Assert.Contains("txtViewResetSuccessful", Host.Screen());
            Assert.False(ServerDevice(key).IsActive);
            var sent = ServerScan(lead.LeadGUId);
            // Reset uploads the pending lead with source reset_device, including the photo as data
            // that starts with the PNG mime prefix.
            Assert.Equal("reset_device", sent.source);
            Assert.Equal("A1004", sent.access_key);
            Assert.StartsWith(AppResource.MimeTypePng, sent.photo);
            // None of the lead-mode tables may remain, and the preferences file must be empty.
            Assert.Empty(Tables().Intersect(new[] { "LeadRetrieval", "LeadScanMaster", "ProfileMaster", "DistributionList", "QualifierEntity", "QualifierResponseEntity" }));
            Assert.Empty(Prefs());
            Assert.False(File.Exists(photo));

            Host.Tap("txtViewClose");
            Assert.IsType<ActivationActivity>(Host.Activity);
        }

        [Fact]
        public void C4_HelpShowsTheEventsHelpTextInEachMode()
        {
            // Each tuple holds the code, the server show id whose help text is expected, and the
            // Help row of that mode's drawer.
            var modes = new[] { Tuple.Create(Lead, "SHOW-A", 8), Tuple.Create(Session, "EVENT-S", 3), Tuple.Create(Access, "EVENT-C", 2) };
            foreach (var mode in modes)
            {
                // Lead comes first on a fresh device; each later mode must reset the previous
                // activation before activating.
                if (mode.Item1 == Lead)
                    ActivateLead();
                else
                    ResetAndActivate(mode.Item1);
                Menu(mode.Item3);
                Assert.IsType<HelpActivity>(Host.Activity);
                var help = Server.Store.Show(mode.Item2).help_text;
                // Takes the tag-free text of the help HTML's last paragraph; Last() throws if the
                // text has no <p> paragraph.
                var last = Regex.Matches(help, "<p>([^<]*)</p>").Cast<Match>().Last().Groups[1].Value;
                Assert.Contains(last, Host.Screen());
                // Back to Home, which ResetAndActivate needs for the next mode.
                Host.Tap("homeButton");
            }
        }

        [Fact]
        public void B1_TimerUploadsPendingLeadsRecordsTheSyncAndHomeRefreshes()
        {
            ActivateLead();
            ScanLead("A1003");
            Assert.Equal(AppResource.LabelSyncPending, Text("txtViewSyncingStatus"));

            RunTimer();

            var lead = Rows<LeadScanMaster>().Single();
            Assert.Equal(0, lead.Flag);
            Assert.Equal("A1003", ServerScan(lead.LeadGUId).access_key);
            // The sync time is stored as text containing the TimeFormatAt phrase.
            Assert.Contains(AppResource.TimeFormatAt, Pref("EP_LastSyncDateTime"));
            Assert.Equal(AppResource.Synced, Text("txtViewSyncingStatus"));
        }

        // --- the rules and branches these jobs rest on ---

        [Fact]
        public void ContinuousScanKeepsTheScannerOpenPlaysTheScanSoundAndSkipsTheQualifiers()
        {
            ActivateLead();
            Menu(5);
            SetSwitch("swtchSound", true);
            SetSwitch("swtchContinuousScan", true);
            SetSwitch("swtchForceQualifier", true);
            SetSwitch("swtchDefaultFlash", false);
            Assert.Equal("ON", Pref("EPConfigurationSetting_ContinueScan"));
            Host.Tap("imgHomeButton");
            Host.Tap("ImgBtnScanLead");
            Assert.Equal(AppResource.FlashOn, Host.View<Button>("zxingFlashButton").Text);
            Host.Screen();

            // Force qualifiers is on, yet continuous scanning skips the qualifier screen: the app
            // stays on Home with the scanner open.
            Host.Scan(QrPicture(Badge("A1005")));

            var screen = Host.Screen();
            Assert.Contains("scanner open", screen);
            Assert.Contains("sound: BerenroZoNoise", screen);
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Single(Rows<LeadScanMaster>());
            // Closes the scanner that continuous scanning left open.
            Host.Tap("zxingCancelButton");
        }

        [Fact]
        public void SessionModeHidesTheQualifierSwitchAndAccessModeHasNoSyncStatus()
        {
            Activate(Session);
            // Row 2 is Configuration in session mode, and the force-qualifier switch is absent
            // there.
            Menu(2);
            Assert.Null(Host.View<RelativeLayout>("relativeLayoutForceQualifier"));
            Assert.Equal(AppResource.SessionTrackingCurrentVersion, Text("txtViewModule"));

            Host.Tap("imgHomeButton");
            ResetAndActivate(Access);
            // Row 1 is Configuration in access mode, which has no status block or Sync Now button.
            Menu(1);
            Assert.Equal("ACA-400-004", Text("txtViewActivationcode"));
            Assert.Equal(AppResource.AccessControlCurrentVersion, Text("txtViewModule"));
            Assert.Null(Host.View<LinearLayout>("linearlayoutStatus"));
            Assert.Null(Host.View<Button>("btnSyncNow"));
        }

        [Fact]
        public void ResetSendsTheSessionAndAccessScansAndDropsThoseModesTables()
        {
            Activate(Session);
            ScanAttendee("A1007");
            var session = Rows<AttendeeScanMaster>().Single();
            var sessionKey = Rows<SessionTracking>().First().DeviceKey;

            // Taken while still in session mode so the access scan below is a first check-in.
            var free = FreeAccessKey();
            ResetAndActivate(Access);
            // Resetting the session mode uploaded its scan and deactivated that device before the
            // access code was activated.
            Assert.Equal("reset_device", ServerScan(session.AttendeeGUId).source);
            Assert.False(ServerDevice(sessionKey).IsActive);
            ScanAttendee(free);
            // Flag 1 picks the row of the scan that has not been sent yet.
            var access = Rows<AccessAttendeeScanMaster>().Single(a => a.Flag == 1);
            var accessKey = Rows<AccessControl>().First().DeviceKey;
            Menu(1);
            Host.Tap("txtresetDevice");
            Host.Dialog(AppResource.ClosingConfirm);

            var sent = ServerScan(access.AttendeeGUId);
            Assert.Equal("reset_device", sent.source);
            Assert.NotNull(sent.scan_time);
            Assert.False(ServerDevice(accessKey).IsActive);
            Assert.Empty(Tables().Intersect(new[] { "ProfileMaster", "AccessControl", "AccessAttendeeScanMaster" }));
            Assert.Empty(Prefs());
        }

        [Fact]
        public void TimerUploadsSessionScans()
        {
            Activate(Session);
            ScanAttendee("A1008");
            RunTimer();
            var session = Rows<AttendeeScanMaster>().Single();
            Assert.Equal(0, session.Flag);
            // The timer's uploads carry source sync_data, unlike reset's reset_device.
            Assert.Equal("sync_data", ServerScan(session.AttendeeGUId).source);
            Assert.NotNull(Pref("EP_LastSyncDateTime"));
        }

        [Fact]
        public void TimerSendsNothingWithoutAModeOrWhenOffline()
        {
            // With no mode activated, the timer sends no request at all and records no sync time.
            Assert.Empty(Requests(RunTimer));
            Assert.Null(Pref("EP_LastSyncDateTime"));

            ActivateLead();
            ScanLead("A1001");
            var proxy = WebRequest.DefaultWebProxy;
            // A proxy on port 1 makes every request fail, as if offline; the old proxy is restored
            // in the finally block.
            WebRequest.DefaultWebProxy = new WebProxy("http://localhost:1/");
            try
            {
                Assert.Empty(Requests(RunTimer));
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
            // The lead stays unsent with Flag 1, and Home still shows pending.
            Assert.Equal(1, Rows<LeadScanMaster>().Single().Flag);
            Assert.Null(Pref("EP_LastSyncDateTime"));
            Assert.Equal(AppResource.LabelSyncPending, Text("txtViewSyncingStatus"));
        }

        // --- helpers ---

        /// <summary>Resets the device from Configuration (it is on Home), closes the popup and activates the code.</summary>
        void ResetAndActivate(string code)
        {
            var mode = Pref("APIResponseEntity_EPMode");
            // Picks the Configuration row for the current mode: the first LstEvMode entry gives
            // row 5, the second row 2, any other value row 1, matching the rows the mode tests
            // above open.
            Menu(mode == ConfigEntity.LstEvMode[0] ? 5 : mode == ConfigEntity.LstEvMode[1] ? 2 : 1);
            Host.Tap("txtresetDevice");
            Host.Dialog(AppResource.ClosingConfirm);
            // Closing the reset popup returns to the activation form, where Activate enters the
            // next code.
            Host.Tap("txtViewClose");
            Activate(code);
        }

        /// <summary>Scans on the session or access Home; closes the scanner when continuous scanning keeps it open.</summary>
        void ScanAttendee(string key)
        {
            Host.Tap("imgBtnScanAttendee");
            Host.Scan(QrPicture(Badge(key)));
            // The cancel button exists only while the scanner is still open.
            if (Host.View<Button>("zxingCancelButton") != null)
                Host.Tap("zxingCancelButton");
        }

        /// <summary>An attendee on the access session's list, whose earlier check-ins (the server serves all tests) are dropped.</summary>
        static string FreeAccessKey()
        {
            lock (Server.Store)
            {
                // First throws if no session belongs to EVENT-C. The last authorized attendee is
                // used, and its scans for that session are removed under the Store lock, since
                // other tests may have checked it in.
                var session = Server.Store.sessions.First(s => s.show_id == "EVENT-C");
                var key = session.authorized.Last();
                Server.Store.scans.RemoveAll(s => s.session_id == session.session_id && s.access_key == key);
                return key;
            }
        }

        /// <summary>Runs the background upload as the five-minute timer does, on the app's own thread, and waits for it.</summary>
        void RunTimer()
        {
            // The upload is queued on the activity's UI thread, and Host.Wait(0) follows before
            // the test reads any result.
            Host.Activity.RunOnUiThread(() => new CallEVServicesInBackGround().CallServicesOnCurrentMode());
            Host.Wait(0);
        }

        Switch Switch(string id)
        {
            return Host.View<Switch>(id);
        }

        void SetSwitch(string id, bool on)
        {
            // Host.Check toggles the switch, so it is tapped only when the state differs; the
            // assertion catches a tap that did not change it.
            if (Switch(id).Checked != on)
                Host.Check(id);
            Assert.Equal(on, Switch(id).Checked);
        }

        /// <summary>The preferences file's entries.</summary>
        static IEnumerable<JProperty> Prefs()
        {
            // Single() assumes exactly one preferences file; the test reads its JSON entries.
            var file = Directory.GetFiles(Path.Combine(Home, "shared_prefs")).Single();
            return JObject.Parse(File.ReadAllText(file)).Properties();
        }

        static List<string> Tables()
        {
            using (var db = Db())
                return db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'");
        }

        /// <summary>The requests the server stand-in answered while the action ran.</summary>
        static string Requests(Action action)
        {
            var log = new StringWriter();
            var previous = Server.Log;
            // Synchronized wraps the log so the server can write to it from another thread while
            // the action runs.
            Server.Log = TextWriter.Synchronized(log);
            try
            {
                action();
            }
            finally
            {
                // The previous log is restored even when the action throws.
                Server.Log = previous;
            }
            return log.ToString();
        }
    }
}
