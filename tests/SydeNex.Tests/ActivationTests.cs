/*
 * Drives the app through activation on Host: most tests enter or scan a code, then check the
 * screen text, the current activity, local database rows and stored preferences. The server's
 * Store is shared by all tests, so reads and edits of it happen under a lock on that Store.
 * Changes made to the server (Intercept, minimum version) are undone in a finally block so later
 * tests see the default behaviour. Codes are typed without dashes (LRA100001), while the
 * activation code preference holds the dashed form (LRA-100-001).
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Widget;
using SydeNex.Droid;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Model;
using Xunit;

namespace SydeNex.Tests
{
    public class ActivationTests : DeviceTest
    {
        /// <summary>
        /// Returns the device_key of the device the server registered last. The lock guards the
        /// shared Store, and Last() throws on an empty list, so call this only after an activation.
        /// </summary>
        static string LastDeviceKey()
        {
            lock (Server.Store)
                return Server.Store.devices.Last().device_key;
        }

        [Fact]
        public void LeadCodeStoresTheShowAndOpensTheProfileAfterTheConfirmation()
        {
            // Typed without dashes; the assertion further down shows the stored code with dashes.
            Activate("LRA100001");
            var screen = Host.Screen();
            Assert.Contains("== RegistraionSuccessfulActivity ==", screen);
            Assert.Contains("txtViewUserName TextView \"Alpha Tech Expo\"", screen);
            Assert.Contains("txtViewExhibitorName TextView \"Acme Robotics\"", screen);
            // The screen text still holds the confirmation heading while the current activity is
            // already Profile, so both steps of the flow are checked by one test.
            Assert.IsType<ProfileActivity>(Host.Activity);
            using (var db = Db())
            {
                var show = db.Table<LeadRetrieval>().Single();
                // Ties the local show record to the device the server registered for this
                // activation.
                Assert.Equal(LastDeviceKey(), show.DeviceKey);
                Assert.Contains("txtViewDeviceName TextView \"" + show.DeviceName + "\"", screen);
                Assert.Equal("Alex", db.Table<ProfileMaster>().Single().FirstName);
                // Counts only qualifiers for this show, so rows from any other show cannot make
                // the count pass.
                Assert.Equal(4, db.Table<QualifierEntity>().Count(q => q.ShowName == "Alpha Tech Expo"));
            }
            Assert.Equal("Lead Retrieval", Pref("APIResponseEntity_EPMode"));
            Assert.Equal("LRA-100-001", Pref("ActivationInfo_ActivationCode"));
            Assert.Equal("ON", Pref("EPConfigurationSetting_SoundState"));
            Assert.Equal("OFF", Pref("EPConfigurationSetting_ContinueScan"));
        }

        [Fact]
        public void SessionCodeStoresTheSessionsAndOpensTheScanScreen()
        {
            Activate("STA300003");
            var screen = Host.Screen();
            Assert.Contains("== SessionActivatedActivity ==", screen);
            Assert.Contains("txtViewShowName TextView \"Sigma Developer Conference\"", screen);
            Assert.Contains("txtViewSessionName TextView \"Opening Keynote\"", screen);
            Assert.Contains("txtViewRoom TextView \"Main Hall\"", screen);
            Assert.IsType<HomeActivity>(Host.Activity);
            // This button marks the session variant of Home; the access test checks for
            // txtCheckedValue instead.
            Assert.NotNull(Host.View<Android.Views.View>("imgBtnScanAttendee"));
            using (var db = Db())
                Assert.Equal(new[] { 301, 302 }, db.Table<Droid.Model.SessionTracking>().Select(s => s.SessionId).OrderBy(i => i).ToArray());
            Assert.Equal("301", Pref("APIResponseEntity_SessionID"));
            Assert.Equal("Multiple", Pref("APIResponseEntity_Session_Type"));
        }

        [Fact]
        public void AccessCodeStoresTheSessionsAndOpensTheDoorScreen()
        {
            Activate("ACA400004");
            var screen = Host.Screen();
            Assert.Contains("== SessionActivatedActivity ==", screen);
            Assert.Contains("txtViewShowName TextView \"Gamma Leadership Forum\"", screen);
            Assert.Contains("txtViewSessionName TextView \"Executive Lounge\"", screen);
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.NotNull(Host.View<Android.Views.View>("txtCheckedValue"));
            var key = LastDeviceKey();
            using (var db = Db())
                Assert.Equal(2, db.Table<AccessControl>().Count(a => a.DeviceKey == key));
            Assert.Equal("401", Pref("APIResponseEntity_AccessSessionID"));
        }

        [Fact]
        public void ScanningACodePictureActivatesAndAPictureWithoutCodeIsRefused()
        {
            // A Guid in the name keeps repeated runs from sharing a file; an empty 200x200 bitmap
            // carries no code to decode.
            var blank = Path.Combine(Path.GetTempPath(), "blank-" + Guid.NewGuid() + ".png");
            using (var picture = new System.Drawing.Bitmap(200, 200))
                picture.Save(blank, System.Drawing.Imaging.ImageFormat.Png);
            Host.Tap("imgbtnScan");
            Host.Scan(blank);
            // The refused picture leaves the activation form up, which is why the same button can
            // be tapped again.
            Assert.Contains(AppResource.BarCodeErrorMessage, Host.Toasts);
            Host.Tap("imgbtnScan");
            Host.Scan(QrPicture("STA-300-003"));
            Assert.Contains("== SessionActivatedActivity ==", Host.Screen());
            Assert.Equal("STA-300-003", Pref("ActivationInfo_ActivationCode"));
        }

        [Fact]
        public void CancellingTheScanKeepsTheForm()
        {
            // RunDevice runs a script of commands and returns the exit code and output. The output
            // is cut at the cancel command so the "scanner open" line printed before it does not
            // count.
            var (code, output) = RunDevice("tap imgbtnScan\ntap zxingCancelAcitvationButton\n");
            Assert.Equal(0, code);
            var afterCancel = output.Substring(output.IndexOf("> tap zxingCancelAcitvationButton"));
            Assert.Contains("txtEditActivationCode", afterCancel);
            Assert.DoesNotContain("scanner open", afterCancel);
        }

        [Fact]
        public void LeavingTheScanWithoutACodeEndsItsFocusLoop()
        {
            Host.Tap("imgbtnScan");
            Host.Back();
            // Reads the activity's private scanner field. If the focus loop were still running
            // after Back, AutoFocusCalls would grow during the wait.
            var scanner = (ZXing.Mobile.MobileBarcodeScanner)typeof(ActivationActivity).GetField("scanner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Host.Activity);
            var calls = scanner.AutoFocusCalls;
            Host.Wait(4);
            Assert.Equal(calls, scanner.AutoFocusCalls);
        }

        [Fact]
        public void WrongCodeShowsTheErrorClearsTheFieldAndDisablesDone()
        {
            Activate("ZZZ999999");
            Assert.NotNull(Host.View<TextView>("txtViewShowError"));
            Assert.Equal("", Host.View<EditText>("txtEditActivationCode").Text);
            Assert.False(Host.View<Android.Views.View>("imgbtnDone").Enabled);
            // No mode preference is written for a refused code.
            Assert.Null(Pref("APIResponseEntity_EPMode"));
        }

        [Fact]
        public void AServerErrorIsNotTakenForAWrongCode()
        {
            try
            {
                // Intercept returns a status and body for the named request and null to let every
                // other request through. A 401 must show the wrong-code error text.
                Server.Intercept = m => m == "authorize_device" ? (401, "Unauthorized") : ((int, string)?)null;
                Activate("LRA100001");
                Assert.NotNull(Host.View<TextView>("txtViewShowError"));
                // A 500 with an HTML body must show the empty-response toast instead of the
                // wrong-code error.
                Server.Intercept = m => m == "authorize_device" ? (500, "<h1>" + AppResource.ErrorInternalServerError + "</h1>") : ((int, string)?)null;
                Activate("LRA100001");
                Assert.Equal(AppResource.APIResponseNullorEmpty, Host.Toasts.Last());
            }
            finally
            {
                Server.Intercept = null;
            }
            // With Intercept cleared, the same code activates, showing that neither failure left
            // state behind.
            Activate("LRA100001");
            Assert.Equal("Lead Retrieval", Pref("APIResponseEntity_EPMode"));
        }

        [Fact]
        public void OlderVersionThanTheServersMinimumOffersTheUpdate()
        {
            lock (Server.Store)
                Server.Store.AppVersion("Android").minimum_version = "1.1";
            try
            {
                // Restarting makes the app run its start-up version check against the raised
                // minimum.
                Restart();
                var screen = Host.Screen();
                Assert.Contains(AppResource.UpdateDialogHeader, screen);
                Assert.Contains(AppResource.UpdateDialogMessage, screen);
                Host.Dialog(AppResource.ClosingConfirm);
                // Confirming the dialog sends the server's download url out of the app as an
                // intent.
                Assert.Equal(Server.Store.AppVersion("Android").url, Host.OutsideIntents.Single().Data.ToString());
            }
            finally
            {
                // Put back under the same lock so later tests start at the default minimum.
                lock (Server.Store)
                    Server.Store.AppVersion("Android").minimum_version = "1.0";
            }
        }

        [Fact]
        public void HereOpensTheOrganisersSite()
        {
            Host.Tap("btnHere");
            var intent = Host.OutsideIntents.Single();
            Assert.Equal(Android.Content.Intent.ActionView, intent.Action);
            Assert.Equal(AppResource.GaltaVelWebsite, intent.Data.ToString());
        }

        [Fact]
        public void HomesDrawerOpensEachEntryOfTheModesMenu()
        {
            Activate("STA300003");
            // The order matches drawer rows 1 to 4. The drawer has one more row than this list,
            // and row 0 is never opened here.
            var screens = new[] { typeof(AddAttendeeActivity), typeof(AttendeeListActivity), typeof(ConfigurationActivity), typeof(HelpActivity) };
            for (int n = 0; n < screens.Length; n++)
            {
                Host.Tap("toolbar");
                Assert.Contains("left_drawer ListView (" + (screens.Length + 1) + " rows)", Host.Screen());
                // n + 1 skips row 0, so n = 0 opens AddAttendeeActivity.
                Host.Item("left_drawer", n + 1);
                Assert.IsType(screens[n], Host.Activity);
                // Opened again on the activated device, the app goes straight to Home.
                Restart();
                Assert.IsType<HomeActivity>(Host.Activity);
            }
            Host.Tap("toolbar");
            // The menu button closes the drawer, and Back on Home then asks to confirm closing the
            // app.
            Host.Tap("imgMenuBtn");
            Assert.Contains("(drawer closed)", Host.Screen());
            Host.Back();
            Assert.Contains(AppResource.ConfirmClosing, Host.Screen());
        }
    }
}
