/*
 * Drives the app on a freshly wiped device through the lead-retrieval jobs. Each test activates a
 * code, captures leads by badge scan, typed key or the Add Lead form, and then checks what the
 * host records: screen text, toasts and outside intents, the app's preferences, and the rows in
 * its SQLite database. Several tests write straight into the database, preferences or media
 * folders to set up a state, such as clearing Flag or adding a failing trigger. The private
 * helpers at the end read the host's screen dump with regular expressions, build QR and JPEG
 * inputs, and read qualifier answers back. Since Home is wiped per test, the first lead of every
 * test has id 1, which Answers and the media file names rely on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using SydeNex.Droid;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Model;
using Xunit;

namespace SydeNex.Tests
{
    /// <summary>Lead retrieval jobs L1–L11: capturing leads and working on them.</summary>
    public class LeadCaptureTests : DeviceTest
    {
        /// <summary>
        /// Badge texts in the eight-field order the badge rule test pins down: first name, last
        /// name, company, job title, phone, e-mail, mobile, key.
        /// </summary>
        const string Jane = "Jane|Doe|Northwind Traders|Purchasing Manager|555-0101|jane.doe@northwind.com|555-0111|A1001";
        const string John = "John|Smith|Contoso Ltd|CTO|555-0102|john.smith@contoso.com|555-0112|A1002";

        // L1
        [Fact]
        public void ScanningABadgeAddsALeadAndTheOverlayButtonsWork()
        {
            // The default code plus a saved profile leaves Home showing with no leads, so the
            // status reads Synced before anything is scanned.
            ActivateLead();
            Assert.Equal(AppResource.Synced, Text("txtViewSyncingStatus"));
            Host.Tap("ImgBtnScanLead");
            // The flash button is labelled with the action it will take, so it reads FlashOn while
            // the torch is off and FlashOFF once the tap has turned it on.
            Assert.Equal(AppResource.FlashOn, Text("zxingFlashButton"));
            Host.Tap("zxingFlashButton");
            Assert.Equal(AppResource.FlashOFF, Text("zxingFlashButton"));
            Assert.Contains("torch on", Host.Screen());
            Host.Tap("zxingCancelButton");
            // Cancel closes the scan overlay, and a lookup of a view that is gone returns null.
            Assert.Null(Host.View<Android.Views.View>("zxingCancelButton"));

            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            var screen = Host.Screen();
            // This code has continuous scanning off, so one good scan plays the sound, vibrates
            // and closes the overlay.
            Assert.Contains("sound: BerenroZoNoise", screen);
            Assert.Contains("vibrate 1000 ms", screen);
            Assert.Null(Host.View<Android.Views.View>("zxingCancelButton"));
            Assert.Equal("Jane Doe", Text("txtViewName"));
            Assert.Equal("1 " + AppResource.TotalLeadScannedSingular, Text("btnLeadCount"));
            Assert.Equal(AppResource.LabelSyncPending, Text("txtViewSyncingStatus"));
            var lead = Leads().Single();
            // Show, activation code and exhibitor come from the activation, not the badge; Flag 1
            // goes with the Sync pending status above, while tests that set Flag to 0 see Synced.
            Assert.Equal(("A1001", "Alpha Tech Expo", "LRA-100-001", "Acme Robotics", 1), (lead.LeadKey, lead.LeadShowName, lead.LeadActCode, lead.LeadExbhitorName, lead.Flag));
            // CurrentLeadID holds the new lead's id as text, and it picks the lead the card shows.
            Assert.Equal(lead.LeadId.ToString(), Pref("CurrentLeadID"));
        }

        // L1, continuous scanning (LRB-200-002 has it on, and the flash on by default)
        [Fact]
        public void ContinuousScanAddsEveryBadgeUntilCancelled()
        {
            // This code turns continuous scanning on and starts with the flash on.
            ActivateLead("LRB200002");
            Host.Tap("ImgBtnScanLead");
            // The fragment's worker thread is read before Back leaves the overlay; reopening the
            // scanner must let that old thread end, which the five-second Join checks.
            var left = ScannerThread();
            Host.Back();
            Host.Tap("ImgBtnScanLead");
            Assert.True(left.Join(5000));
            // Because the flash starts on, the button already offers FlashOFF.
            Assert.Equal(AppResource.FlashOFF, Text("zxingFlashButton"));
            Host.Scan(QrPicture(Jane));
            Host.Scan(QrPicture(John));
            // In continuous mode the overlay stays open after each scan while the card follows the
            // latest lead.
            Assert.NotNull(Host.View<Android.Views.View>("zxingCancelButton"));
            Assert.Equal("John Smith", Text("txtViewName"));
            Assert.Equal("2 " + AppResource.TotalLeadScannedPlural, Text("btnLeadCount"));
            Host.Tap("zxingCancelButton");
            Assert.Null(Host.View<Android.Views.View>("zxingCancelButton"));
            Assert.Equal(new[] { "A1001", "A1002" }, Leads().Select(l => l.LeadKey));
            Host.Tap("ImgBtnScanLead");
            // The same thread check for leaving by the lead count button instead of Back.
            left = ScannerThread();
            Host.Back();
            Host.Tap("btnLeadCount");
            Assert.True(left.Join(5000));
        }

        // L1 and L3 with force qualifiers on
        [Fact]
        public void ForceQualifierOpensTheQualifiersAfterAScanAndAManualAdd()
        {
            // Activate without saving the profile, so the preference is in place before Home reads
            // it.
            Activate("LRA100001");
            // Turns on the force-qualifier setting, so each new lead opens the qualifiers at once.
            SetPref("EPConfigurationSetting_QualifierState", "ON");
            Host.Tap("profile_btnDone");
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(John));
            Assert.IsType<QualifierActivity>(Host.Activity);
            Assert.Equal("John Smith", Text("txtViewQualifierName"));
            Host.Tap("btnCancel");
            Menu(0);
            Host.Type("txtEditAddLeadFirstName", "Ann");
            Host.Tap("btnDone");
            Assert.IsType<QualifierActivity>(Host.Activity);
            // Only a first name was typed, so the name is the first name, a space and an empty
            // last name.
            Assert.Equal("Ann ", Text("txtViewQualifierName"));
            Host.Tap("btnCancel");
            Host.Tap("ImgBtnScanLead");
            // A two-field text fails the eight-field rule, so no lead is added, no qualifier opens
            // and Home shows the validation message.
            Host.Scan(QrPicture("Ann|Lee"));
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Contains(AppResource.QRCodeValidation, Host.Screen());
        }

        // L1, L2, L3 after the show's closing date
        [Fact]
        public void AfterTheClosingDateScanBadgeIdAndAddLeadOnlyLeadToTheShowList()
        {
            Activate("LRA100001");
            // Yesterday, in the yyyy-MM-dd form the app stores, makes the show already closed.
            SetPref("APIResponseEntity_Disable_Date", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            Host.Tap("profile_btnDone");
            // Both scan entry points ask for the same closing confirmation; cancelling it stays on
            // Home without opening the scanner.
            foreach (var button in new[] { "ImgBtnScanLead", "btnBadgeID" })
            {
                Host.Tap(button);
                Assert.Contains(AppResource.ConfirmClosingDisbaleScanning, Host.Screen());
                Assert.Null(Host.View<Android.Views.View>("zxingCancelButton"));
                Host.Dialog(AppResource.ClosingCancelDisbaleScanning);
                Assert.IsType<HomeActivity>(Host.Activity);
            }
            Menu(0);
            Assert.Contains(AppResource.ConfirmClosingDisbaleScanning, Host.Screen());
            Host.Back();
            // Confirming sends the user to the shows list; no path through this test adds a lead.
            Host.Dialog(AppResource.ClosingConfirmDisableScanning);
            Assert.IsType<ShowsListActivity>(Host.Activity);
            Assert.Empty(Leads());
        }

        // L2
        [Fact]
        public void BadgeIdAddsALeadWithTheTypedKey()
        {
            ActivateLead();
            Host.Tap("btnBadgeID");
            // Done with an empty key keeps the Add Badge screen and adds nothing.
            Host.Tap("btnDone");
            Assert.IsType<AddBadgeActivity>(Host.Activity);
            Assert.Empty(Leads());
            Host.Type("txt_EditAccessKey", "A1005");
            Host.Tap("btnDone");
            // A typed-key lead has only its key and an empty first name, so the card shows the key
            // as the name.
            Assert.Contains("toast: " + AppResource.AddBadge, Host.Screen());
            Assert.Equal("A1005", Text("txtViewName"));
            var lead = Leads().Single();
            Assert.Equal(("A1005", "", "Alpha Tech Expo", 1), (lead.LeadKey, lead.LeadFirstName, lead.LeadShowName, lead.Flag));
            Assert.Equal(lead.LeadId.ToString(), Pref("CurrentLeadID"));
        }

        // L3
        [Fact]
        public void AddingALeadByHandMakesItTheCurrentLead()
        {
            ActivateLead();
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            Menu(0);
            // Done on an empty Add Lead form keeps the form open and adds nothing.
            Host.Tap("btnDone");
            Assert.IsType<AddLeadActivity>(Host.Activity);
            Host.Type("txtEditAddLeadFirstName", "maria");
            Host.Type("txtEditAddLeadLastName", "garcia");
            Host.Type("txtEditAddLeadCompany", "fabrikam");
            Host.Type("txtEditAddLeadJobTitle", "Engineer");
            Host.Type("txtEditAddLeadEmail", "maria@fabrikam.com");
            Host.Type("txtEditAddLeadPhone", "5550103");
            Host.Type("txtEditAddLeadMobile", "5550113");
            Host.Tap("btnDone");
            Assert.Contains("toast: " + AppResource.AddLeadSuccessMessage, Host.Screen());
            // The typed lower-case names and company come back capitalised; the mobile view lists
            // before the phone view in these arrays.
            Assert.Equal(new[] { "Maria Garcia", "Fabrikam", "maria@fabrikam.com", "5550113", "5550103" },
                new[] { "txtViewName", "txtViewCorpName", "txtViewEmailId", "txtViewMobNo", "txtViewPhoneNo" }.Select(Text));
            Assert.Equal("2 " + AppResource.TotalLeadScannedPlural, Text("btnLeadCount"));
            // Leads orders by LeadId, so the hand-added lead is last; it still takes the exhibitor
            // from the activation.
            var lead = Leads().Last();
            Assert.Equal(("Engineer", "Acme Robotics", 1), (lead.LeadJobTitle, lead.LeadExbhitorName, lead.Flag));
            Assert.Equal(lead.LeadId.ToString(), Pref("CurrentLeadID"));
            Menu(0);
            // Leaving the form by the home button adds no third lead.
            Host.Tap("imgHome");
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Equal(2, Leads().Count);
        }

        // L4
        [Fact]
        public void TheCardShowsTheLeadItsAttachmentsAndTheSyncState()
        {
            ActivateLead();
            // With no leads the card layout is absent, the count reads NoLead and the note button
            // is disabled.
            Assert.Null(Host.View<Android.Views.View>("layoutLeadDetails"));
            Assert.Equal(AppResource.NoLead, Text("btnLeadCount"));
            Assert.False(Host.View<Android.Views.View>("ImgbtnAddNote").Enabled);
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            Assert.Null(Host.View<Android.Views.View>("txtNoteNotification"));
            using (var db = Db())
            {
                // Sets a note and Flag 0, which marks the lead synced, and adds two qualifier
                // answers, one of them null.
                db.Execute("update LeadScanMaster set LeadNotes = ?, Flag = 0", "Call back");
                db.Insert(new QualifierResponseEntity { LeadId = 1, QuestionId = 101, Answer = "true" });
                db.Insert(new QualifierResponseEntity { LeadId = 1, QuestionId = 102, Answer = null });
            }
            // Sixteen zero bytes are enough for a memo to count; media files are named by the lead
            // id, here 1.
            File.WriteAllBytes(Media("LeadVoiceNote", "1" + AppResource.VoiceMemoExtension), new byte[16]);
            using (var picture = new Bitmap(300, 300))
                picture.Save(Media("LeadPhoto", "1" + AppResource.pngExtension), System.Drawing.Imaging.ImageFormat.Png);
            // Leaves and comes back to Home, so the card rereads the database and the media
            // folders.
            Host.Tap("btnLeadCount");
            Host.Tap("imgButton_HomeHeader");
            Assert.StartsWith("Acme Scanner ", Text("txtViewDeviceName"));
            Assert.Equal(new[] { "Alpha Tech Expo", "Acme Robotics", "Jane Doe", "Northwind Traders", "jane.doe@northwind.com", "555-0111", "555-0101" },
                new[] { "txtView", "txtViewExhibitorName", "txtViewName", "txtViewCorpName", "txtViewEmailId", "txtViewMobNo", "txtViewPhoneNo" }.Select(Text));
            // One note, one memo and one qualifier: the null answer is not counted.
            Assert.Equal(new[] { "1", "1", "1" }, new[] { "txtNoteNotification", "txtVoiceNoteNotification", "txtQualifierNotification" }.Select(Text));
            // The 300x300 photo is shown scaled to 200x200.
            Assert.Contains("ImgViewPhoto ImageView image=bitmap 200x200", Host.Screen());
            // Flag 0 from the update gives Synced.
            Assert.Equal(AppResource.Synced, Text("txtViewSyncingStatus"));
        }

        // L5
        [Fact]
        public void EditingALeadSavesTheNewValues()
        {
            ActivateLead();
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            // Clearing Flag lets the test see the saved edit set it back to 1.
            using (var db = Db())
                db.Execute("update LeadScanMaster set Flag = 0");
            Host.Tap("ImgbtnEditLead");
            Assert.Equal("Northwind Traders", Text("txtEditCompany"));
            // Host.Type appends to the text already in the field, so the last name becomes
            // Doe-Miller.
            Host.Type("txtEditLastName", "-Miller");
            Host.Type("txtEditCity", "Springfield");
            Host.Tap("btnDone");
            Assert.Contains("toast: " + AppResource.LeadDetailsMessage, Host.Screen());
            Assert.Equal("Jane Doe-Miller", Text("txtViewName"));
            var lead = Leads().Single();
            Assert.Equal(("Doe-Miller", "Springfield", 1), (lead.LeadLastName, lead.LeadCity, lead.Flag));
            Host.Tap("ImgbtnEditLead");
            // Cancel throws away the appended text, and the database keeps the earlier city.
            Host.Type("txtEditCity", " East");
            Host.Tap("btnCancel");
            Assert.Equal("Springfield", Leads().Single().LeadCity);
        }

        // L6
        [Fact]
        public void ANoteIsAddedThenEditedAndABlankNoteIsRefused()
        {
            ActivateLead();
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            Host.Tap("ImgbtnAddNote");
            Assert.Equal("Jane Doe", Text("txtViewNoteName"));
            // A note of only spaces is refused: a toast, the note screen stays and LeadNotes stays
            // null.
            Host.Type("editTextNote", "   ");
            Host.Tap("btnNotDone");
            Assert.Contains("toast: Enter note", Host.Screen());
            Assert.IsType<AddNoteActivity>(Host.Activity);
            Assert.Null(Leads().Single().LeadNotes);
            Host.Type("editTextNote", "Wants a demo");
            Host.Tap("btnNotDone");
            Assert.Contains("toast: " + AppResource.NoteUpdated, Host.Screen());
            Assert.Equal("1", Text("txtNoteNotification"));
            Host.Tap("ImgbtnAddNote");
            // Reopening shows the saved note, so the typed text is appended to it.
            Assert.Equal("Wants a demo", Text("editTextNote"));
            Host.Type("editTextNote", " next week");
            Host.Tap("btnNotDone");
            Assert.Equal("Wants a demo next week", Leads().Single().LeadNotes);
        }

        // L7
        [Fact]
        public void AVoiceMemoIsRecordedStoppedAndPlayedBack()
        {
            ActivateLead();
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            using (var db = Db())
                db.Execute("update LeadScanMaster set Flag = 0");
            Host.Tap("ImgbtnVoiceNote");
            Assert.Equal("Jane Doe", Text("txtViewLeadName"));
            Host.Tap("imgbtnRecord");
            // Records about two seconds; the later three-second wait lets playback end so the Play
            // button is back.
            Host.Wait(2);
            Host.Tap("imgbtnStop");
            // The memo is named by lead id inside the LeadVoiceNote media folder.
            var memo = Media("LeadVoiceNote", "1" + AppResource.VoiceMemoExtension);
            Assert.True(File.Exists(memo));
            Host.Tap("imgbtnPlay");
            Assert.Contains("playing 1" + AppResource.VoiceMemoExtension, Host.Screen());
            Host.Wait(3);
            Assert.NotNull(Host.View<Android.Views.View>("imgbtnPlay"));
            Host.Tap("btnDoneVoice");
            Assert.Equal("1", Text("txtVoiceNoteNotification"));
            Assert.Equal(1, Leads().Single().Flag);
        }

        // A record that cannot start leaves the screen in record mode; Cancel stops a recording and keeps it whole.
        [Fact]
        public void AFailedRecordKeepsRecordModeAndCancelStopsTheRecording()
        {
            ActivateLead();
            ScanLead("A1001");
            Host.Tap("ImgbtnVoiceNote");
            var memo = Media("LeadVoiceNote", "1" + AppResource.VoiceMemoExtension);
            // Media created the folder, so it can be deleted; without it the record cannot start
            // and the button keeps its start_recording background.
            Directory.Delete(Path.GetDirectoryName(memo));
            Host.Tap("imgbtnRecord");
            Assert.Contains("imgbtnRecord ImageButton bg=start_recording", Host.Screen());
            Directory.CreateDirectory(Path.GetDirectoryName(memo));
            Host.Tap("imgbtnRecord");
            Host.Wait(1);
            // Cancel while recording stops the recorder and keeps the file, so reopening the memo
            // screen offers Play.
            Host.Tap("btnCancelVoice");
            Assert.Contains("recording stopped", Host.Screen());
            Host.Tap("ImgbtnVoiceNote");
            Assert.Contains("imgbtnPlay ImageButton bg=play", Host.Screen());
        }

        // L8
        [Fact]
        public void APhotoIsScaledTurnedByItsExifAndShownOnTheCard()
        {
            ActivateLead();
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            Host.Tap("ImgbtnPhoto");
            // The 800x400 photo carries an orientation tag, and the stored PNG is 300x600: turned
            // to upright 400x800 and scaled, so the red left half ends at the top right and the
            // blue at the bottom left.
            Host.Camera(Photo(800, 400, 6));
            var file = Media("LeadPhoto", "1" + AppResource.pngExtension);
            using (var png = new Bitmap(file))
            {
                Assert.Equal((300, 600), (png.Width, png.Height));
                // Near snaps each pixel to pure colours so JPEG and scaling noise do not break the
                // comparison.
                Assert.Equal((Color.Red.ToArgb(), Color.Blue.ToArgb()), (Near(png.GetPixel(280, 20)), Near(png.GetPixel(20, 580))));
            }
            Assert.Contains("ImgViewPhoto ImageView image=bitmap 200x200", Host.Screen());
            Host.Tap("ImgbtnEditPhoto");
            // Orientation 0 writes no tag, so the replacement is stored unturned at 400x300 with
            // red still on the left.
            Host.Camera(Photo(400, 300, 0));
            using (var png = new Bitmap(file))
            {
                Assert.Equal((400, 300), (png.Width, png.Height));
                Assert.Equal((Color.Red.ToArgb(), Color.Blue.ToArgb()), (Near(png.GetPixel(20, 20)), Near(png.GetPixel(380, 20))));
            }
            byte[] stored = File.ReadAllBytes(file);
            // Calls the resize helper directly on the stored picture; asked for 200x200 it returns
            // exactly that size.
            var turned = new SydeNex.Droid.Fragments.AddLeadFragment().GetResizedBitmap(Android.Graphics.BitmapFactory.DecodeByteArray(stored, 0, stored.Length), 200, 200, true);
            Assert.Equal((200, 200), (turned.Width, turned.Height));
            Assert.IsType<HomeActivity>(Host.Activity);
        }

        // L9
        [Fact]
        public void QualifierAnswersOfEachTypeAreStoredCountedAndShownAgain()
        {
            ActivateLead();
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            Host.Tap("ImgbtnQualifier");
            // One answer for each question type: yes/no radio, spinner, multi-select checkboxes
            // and free text.
            Host.Check("radioYes");
            Host.Select("questionSpinner", 2);
            Host.Check("Vision kits");
            Host.Check("Software");
            Host.Type("txtEditTextBoxAnswer", "Call in May");
            Host.Tap("btnSubmit");
            Assert.IsType<HomeActivity>(Host.Activity);
            // All four questions answered gives a count of 4; Answers lists them by question id.
            Assert.Equal("4", Text("txtQualifierNotification"));
            Assert.Equal(new[] { "true", "3-6 months", "Vision kits|Software", "Call in May" }, Answers());
            Host.Tap("ImgbtnQualifier");
            Assert.True(Host.View<Android.Widget.RadioButton>("radioYes").Checked);
            Assert.Equal("3-6 months", Host.View<Android.Widget.Spinner>("questionSpinner").SelectedItem.ToString());
            Assert.Equal("Call in May", Text("txtEditTextBoxAnswer"));
            Assert.Contains("CheckBox [x] \"Software\"", Host.Screen());
            // Changing the radio and then cancelling leaves the stored answer as it was.
            Host.Check("radioNo");
            Host.Tap("btnCancel");
            Assert.Equal("true", Answers()[0]);
        }

        // L10
        [Fact]
        public void ContactButtonsOfBothLeadFormsStartTheirIntents()
        {
            ActivateLead();
            Menu(0);
            // The contact buttons of the Add Lead form work before the lead is saved.
            Host.Type("txtEditAddLeadEmail", "maria@fabrikam.com");
            Host.Type("txtEditAddLeadPhone", "5550103");
            Host.Type("txtEditAddLeadMobile", "5550113");
            var expected = new[]
            {
                "android.intent.action.SEND type=message/rfc822 android.intent.extra.EMAIL=[maria@fabrikam.com]",
                "android.intent.action.DIAL tel:5550103", "android.intent.action.SENDTO smsto:5550103",
                "android.intent.action.DIAL tel:5550113", "android.intent.action.SENDTO smsto:5550113"
            };
            // Contact drops empty extras, so only the action, data, type and e-mail extra are
            // compared.
            Assert.Equal(expected, Contact("imgbtnAddLeadMail", "imgbtnAddLeadCall", "imgbtnAddLeadText", "imgbtnAddLeadCall1", "imgbtnAddLeadText1"));
            Host.Tap("btnDone");
            Host.Tap("ImgbtnEditLead");
            // The Edit Lead form of the saved lead starts the same five intents.
            Assert.Equal(expected, Contact("imgbtnMail", "imgbtnCall", "imgbtnText", "imgbtnCall1", "imgbtnText1"));
        }

        // L11
        [Fact]
        public void TheLeadsListSortsByEachKeyAndPicksTheCurrentLead()
        {
            ActivateLead();
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(John));
            // The third lead is added by hand and is the newest.
            Menu(0);
            Host.Type("txtEditAddLeadFirstName", "Maria");
            Host.Type("txtEditAddLeadLastName", "Garcia");
            Host.Type("txtEditAddLeadCompany", "Fabrikam");
            Host.Tap("btnDone");
            Menu(1);
            // The list starts newest first; each sort button then orders by first name, last name
            // or company ascending.
            Assert.Equal(new[] { "Maria Garcia", "John Smith", "Jane Doe" }, Rows());
            Host.Tap("imgbtnFirstName");
            Assert.Equal(new[] { "Jane Doe", "John Smith", "Maria Garcia" }, Rows());
            Host.Tap("imgbtnLastName");
            Assert.Equal(new[] { "Jane Doe", "Maria Garcia", "John Smith" }, Rows());
            Host.Tap("imgbtnCompany");
            Assert.Equal(new[] { "John Smith", "Maria Garcia", "Jane Doe" }, Rows());
            // Row 2 of the company-sorted list is the first scanned lead, so picking it returns to
            // Home with id 1 current.
            Host.Item("listViewLeadName", 2);
            Assert.IsType<HomeActivity>(Host.Activity);
            Assert.Equal("Jane Doe", Text("txtViewName"));
            Assert.Equal("1", Pref("CurrentLeadID"));
        }

        // The badge rule: eight '|' fields in a fixed order (empty ones kept), anything else refused;
        // with the barcode scan option the whole text is the key.
        [Fact]
        public void BadgeTextsAreSplitIntoEightFieldsOrTakenWholeAsABarcode()
        {
            ActivateLead();
            Host.Tap("ImgBtnScanLead");
            // An empty field between the bars is kept as an empty last name, not dropped.
            Host.Scan(QrPicture("Ann||Initech|CEO|5550001|ann@initech.com|5550002|K1"));
            var lead = Leads().Single();
            Assert.Equal(new[] { "Ann", "", "Initech", "CEO", "5550001", "ann@initech.com", "5550002", "K1" },
                new[] { lead.LeadFirstName, lead.LeadLastName, lead.LeadCompany, lead.LeadJobTitle, lead.LeadPhone, lead.LeadEmail, lead.LeadMobile, lead.LeadKey });
            // Seven fields and nine fields are both refused, so only the first lead exists.
            foreach (var text in new[] { "Bob|Lee|Initech|CTO|1|b@initech.com|2", "Bob|Lee|Initech|CTO|1|b@initech.com|2|K2|extra" })
            {
                Host.Tap("ImgBtnScanLead");
                Host.Scan(QrPicture(text));
                Assert.Contains("toast: " + AppResource.QRCodeValidation, Host.Screen());
            }
            Assert.Single(Leads());
            // With the barcode scan option the whole text, bars included, becomes the key and the
            // card name, and the other fields stay empty.
            SetPref("APIResponseEntity_Scan_Options", "barcode");
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture("Bob|Lee|K2"));
            Assert.Equal("Bob|Lee|K2", Text("txtViewName"));
            lead = Leads().Last();
            Assert.Equal(("Bob|Lee|K2", "", ""), (lead.LeadKey, lead.LeadFirstName, lead.LeadCompany));
        }

        // Qualifier answers: the placeholder, an untouched text and an emptied multi-select are stored
        // as null and not counted; later saves update the rows; ticks join with '|' in tick order.
        [Fact]
        public void UnansweredQualifiersAreStoredAsNullAndLaterSavesUpdateTheAnswers()
        {
            ActivateLead();
            Host.Tap("ImgBtnScanLead");
            Host.Scan(QrPicture(Jane));
            Host.Tap("ImgbtnQualifier");
            Host.Check("radioNo");
            // Picking an option and then the placeholder again stores null; ticking a box twice
            // leaves the multi-select empty, also null; the untouched text stays null, so only the
            // radio answer counts.
            Host.Select("questionSpinner", 1);
            Host.Select("questionSpinner", 0);
            Host.Check("Conveyors");
            Host.Check("Conveyors");
            Host.Tap("btnSubmit");
            Assert.Equal(new[] { "false", null, null, null }, Answers());
            Assert.Equal("1", Text("txtQualifierNotification"));
            Host.Tap("ImgbtnQualifier");
            // The ticks are joined with '|' in the order they were made, not the order the options
            // are listed.
            Host.Check("Software");
            Host.Check("Robot arms");
            Host.Tap("btnSubmit");
            Assert.Equal(new[] { "false", null, "Software|Robot arms", null }, Answers());
            Host.Tap("ImgbtnQualifier");
            // Unticking Software leaves only Robot arms; the spinner now holds a real option,
            // making three counted answers.
            Host.Check("Software");
            Host.Select("questionSpinner", 4);
            Host.Tap("btnSubmit");
            Assert.Equal(new[] { "false", "Just browsing", "Robot arms", null }, Answers());
            Assert.Equal("3", Text("txtQualifierNotification"));
            // Still four rows: later saves update the existing rows instead of adding new ones.
            using (var db = Db())
                Assert.Equal(4, db.Table<QualifierResponseEntity>().Count());
        }

        // Two multi-select questions keep their own ticks; a save that fails keeps the screen and its answers.
        [Fact]
        public void MultiSelectAnswersStayApartAndAFailedSaveKeepsTheScreen()
        {
            ActivateLead();
            ScanLead("A1001");
            using (var db = Db())
            {
                // A second multi-select question for the activated show, sorting after the
                // existing ones.
                db.Insert(new QualifierEntity { QuestionId = 105, Question = "Colours", FieldType = "multi-select", Options = "Red|Blue", SortOrder = 5, ShowName = Pref("APIResponseEntity_Show_Name") });
                // The trigger aborts every insert into the answers table, so the first save fails.
                db.Execute("create trigger fail before insert on QualifierResponseEntity begin select raise(abort, 'disk full'); end");
            }
            Host.Tap("ImgbtnQualifier");
            Host.Check("Robot arms");
            Host.Check("Red");
            Host.Tap("btnSubmit");
            Assert.IsType<QualifierActivity>(Host.Activity);
            // The failed save shows TryAgain and keeps the qualifier screen with its ticks.
            Assert.Equal(AppResource.TryAgain, Host.Toasts.Last());
            using (var db = Db())
                db.Execute("drop trigger fail");
            Host.Tap("btnSubmit");
            var answers = Answers();
            // By question id the existing multi-select is third and the new question fifth, each
            // with only its own tick.
            Assert.Equal(new[] { "Robot arms", "Red" }, new[] { answers[2], answers[4] });
        }

        // Contact validation: Add Lead wants a well-formed e-mail and digits-only numbers; Edit Lead
        // checks only that the phone is filled, and digits only when texting the mobile.
        [Fact]
        public void ContactButtonsRefuseInvalidAddressesAndNumbersByEachFormsRules()
        {
            ActivateLead();
            Menu(0);
            Host.Type("txtEditAddLeadEmail", "ann@initech");
            Host.Type("txtEditAddLeadPhone", "555-0103");
            Host.Type("txtEditAddLeadMobile", "555 0113");
            // Each tap should be refused with a toast; Toast reads the latest one after each tap.
            var refused = new[] { "imgbtnAddLeadMail", "imgbtnAddLeadCall", "imgbtnAddLeadText", "imgbtnAddLeadCall1", "imgbtnAddLeadText1" }
                .Select(id => { Host.Tap(id); return Toast(); }).ToList();
            Assert.Equal(new[] { AppResource.ValidationEmail, AppResource.ValidPhoneNumber, AppResource.ValidPhoneNumber, AppResource.validMobileNumber, AppResource.validMobileNumber }, refused);
            // None of the refused taps starts an outside intent.
            Assert.Empty(Host.OutsideIntents);
            Host.Tap("btnDone");
            Host.Tap("ImgbtnEditLead");
            // Edit Lead dials and texts a phone with a dash and dials a mobile with a space.
            Assert.Equal(new[] { "android.intent.action.DIAL tel:555-0103", "android.intent.action.SENDTO smsto:555-0103", "android.intent.action.DIAL tel:555 0113" },
                Contact("imgbtnCall", "imgbtnText", "imgbtnCall1"));
            Host.Tap("imgbtnText1");
            Assert.Equal(AppResource.validMobileNumber, Toast());
            Host.Tap("imgbtnMail");
            Assert.Equal(AppResource.ValidationEmail, Toast());
            // Only the three accepted Edit Lead taps started intents.
            Assert.Equal(3, Host.OutsideIntents.Count);
        }

        /// <summary>
        /// A domain whose last label is four letters long is accepted by the e-mail check of both
        /// forms.
        /// </summary>
        [Fact]
        public void AddLeadAndEditLeadMailAnAddressWhoseDomainEndsInALongerLabel()
        {
            ActivateLead();
            Menu(0);
            Host.Type("txtEditAddLeadEmail", "ann@initech.info");
            Host.Tap("imgbtnAddLeadMail");
            Assert.Equal(Android.Content.Intent.ActionSend, Host.OutsideIntents.Single().Action);
            Host.Tap("btnDone");
            Host.Tap("ImgbtnEditLead");
            Host.Tap("imgbtnMail");
            Assert.Equal(new[] { "ann@initech.info" }, Host.OutsideIntents.Last().GetStringArrayExtra(Android.Content.Intent.ExtraEmail));
        }

        /// <summary>
        /// Gives the text of the last toast line in the screen dump; '.' stops before a newline,
        /// but a carriage return of a CRLF line would stay, so it is trimmed.
        /// </summary>
        string Toast()
        {
            return Regex.Matches(Host.Screen(), "toast: (.*)").Cast<Match>().Last().Groups[1].Value.TrimEnd('\r');
        }

        // Taps each button and gives the outside intent each one started, without its empty extras.
        List<string> Contact(params string[] ids)
        {
            // Splits the intent's text on spaces, drops parts ending in '=', which are extras with
            // no value, and joins the rest with single spaces.
            return ids.Select(id => { Host.Tap(id); return Host.OutsideIntents.Last().ToString().Split(' ').Where(p => !p.EndsWith("=")).Aggregate((a, b) => a + " " + b); }).ToList();
        }

        /// <summary>
        /// The lead names of the list rows, in the order the screen dump shows them.
        /// </summary>
        List<string> Rows()
        {
            return Regex.Matches(Host.Screen(), "txtViewLeadName TextView \"(.*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }

        /// <summary>
        /// Answers of lead 1 ordered by question id; ToList runs the SQLite query before the
        /// answers are picked out in memory.
        /// </summary>
        static string[] Answers()
        {
            using (var db = Db())
                return db.Table<QualifierResponseEntity>().Where(q => q.LeadId == 1).OrderBy(q => q.QuestionId).ToList().Select(q => q.Answer).ToArray();
        }

        /// <summary>
        /// Commit writes the preference at once, so the app's next read sees it.
        /// </summary>
        static void SetPref(string key, string value)
        {
            ActivationActivity.sharedPreferences.Edit().PutString(key, value).Commit();
        }

        /// <summary>
        /// Maps the app's external files folder under the device's Home and creates it, so tests
        /// can write into it or delete it.
        /// </summary>
        static string Media(string folder, string name)
        {
            var dir = Path.Combine(Home, "sdcard", "Android", "data", Application.Context.PackageName, "files", folder);
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// Snaps each channel to 0 or 255 at 128, so a noisy near-red such as (250, 10, 12)
        /// compares as pure red.
        /// </summary>
        static int Near(Color c)
        {
            return Color.FromArgb(c.R > 128 ? 255 : 0, c.G > 128 ? 255 : 0, c.B > 128 ? 255 : 0).ToArgb();
        }

        /// <summary>A JPEG, left half red and right half blue, with the EXIF orientation tag when it is not 0.</summary>
        static string Photo(int width, int height, int orientation)
        {
            // Blue background with a red rectangle over the left half, width / 2 wide.
            byte[] jpeg;
            using (var picture = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (var g = Graphics.FromImage(picture))
                {
                    g.Clear(Color.Blue);
                    g.FillRectangle(Brushes.Red, 0, 0, width / 2, height);
                }
                picture.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            // An EXIF segment whose orientation byte is taken from the argument.
            var exif = new byte[] { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, 0x49, 0x49, 0x2A, 0, 8, 0, 0, 0, 1, 0, 0x12, 0x01, 3, 0, 1, 0, 0, 0, (byte)orientation, 0, 0, 0, 0, 0, 0, 0 };
            var file = Path.Combine(Path.GetTempPath(), "photo-" + Guid.NewGuid() + ".jpg");
            // The segment goes after the JPEG's first two bytes and ahead of the rest; orientation
            // 0 leaves the encoded JPEG unchanged.
            File.WriteAllBytes(file, jpeg.Take(2).Concat(orientation == 0 ? new byte[0] : exif).Concat(jpeg.Skip(2)).ToArray());
            return file;
        }
    }
}
