#pragma warning disable 1591

namespace SydeNex.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class AppResource {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal AppResource() {
		}
		
		/// <summary>  
		///  Returns the cached ResourceManager instance used by this class.  
		///</summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SydeNex.Droid.AppResource", typeof(AppResource).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>  
		///  Overrides the current thread's CurrentUICulture property for all  
		///  resource lookups using this strongly typed resource class.  
		///</summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		internal static string AccessControlCurrentVersion {
			get {
				return ResourceManager.GetString("AccessControlCurrentVersion", resourceCulture);
			}
		}
		
		internal static string ActivationBarCodeMessage {
			get {
				return ResourceManager.GetString("ActivationBarCodeMessage", resourceCulture);
			}
		}
		
		internal static string AddAttendee {
			get {
				return ResourceManager.GetString("AddAttendee", resourceCulture);
			}
		}
		
		internal static string AddAttendeeSuccessMessage {
			get {
				return ResourceManager.GetString("AddAttendeeSuccessMessage", resourceCulture);
			}
		}
		
		internal static string AddBadge {
			get {
				return ResourceManager.GetString("AddBadge", resourceCulture);
			}
		}
		
		internal static string AddEditDistributionHeading {
			get {
				return ResourceManager.GetString("AddEditDistributionHeading", resourceCulture);
			}
		}
		
		internal static string AddEvent {
			get {
				return ResourceManager.GetString("AddEvent", resourceCulture);
			}
		}
		
		internal static string AddLeadSuccessMessage {
			get {
				return ResourceManager.GetString("AddLeadSuccessMessage", resourceCulture);
			}
		}
		
		internal static string AddNote {
			get {
				return ResourceManager.GetString("AddNote", resourceCulture);
			}
		}
		
		internal static string AddNoteNew {
			get {
				return ResourceManager.GetString("AddNoteNew", resourceCulture);
			}
		}
		
		internal static string AlertBoxActivationCode {
			get {
				return ResourceManager.GetString("AlertBoxActivationCode", resourceCulture);
			}
		}
		
		internal static string AlertBoxCallService {
			get {
				return ResourceManager.GetString("AlertBoxCallService", resourceCulture);
			}
		}
		
		internal static string AlertBoxChoiceMessage {
			get {
				return ResourceManager.GetString("AlertBoxChoiceMessage", resourceCulture);
			}
		}
		
		internal static string AlertBoxDone {
			get {
				return ResourceManager.GetString("AlertBoxDone", resourceCulture);
			}
		}
		
		internal static string AlertBoxLeadPicture {
			get {
				return ResourceManager.GetString("AlertBoxLeadPicture", resourceCulture);
			}
		}
		
		internal static string AlertBoxLogin {
			get {
				return ResourceManager.GetString("AlertBoxLogin", resourceCulture);
			}
		}
		
		internal static string AlertBoxNO {
			get {
				return ResourceManager.GetString("AlertBoxNO", resourceCulture);
			}
		}
		
		internal static string AlertBoxSavedas {
			get {
				return ResourceManager.GetString("AlertBoxSavedas", resourceCulture);
			}
		}
		
		internal static string AlertBoxSendLeadHeading {
			get {
				return ResourceManager.GetString("AlertBoxSendLeadHeading", resourceCulture);
			}
		}
		
		internal static string AlertBoxSendLeadOptionAll {
			get {
				return ResourceManager.GetString("AlertBoxSendLeadOptionAll", resourceCulture);
			}
		}
		
		internal static string AlertBoxSendLeadOptionEveryOne {
			get {
				return ResourceManager.GetString("AlertBoxSendLeadOptionEveryOne", resourceCulture);
			}
		}
		
		internal static string AlertBoxSendLeadOptionMyself {
			get {
				return ResourceManager.GetString("AlertBoxSendLeadOptionMyself", resourceCulture);
			}
		}
		
		internal static string AlertBoxSendLeadOptionOwner {
			get {
				return ResourceManager.GetString("AlertBoxSendLeadOptionOwner", resourceCulture);
			}
		}
		
		internal static string AlertBoxYES {
			get {
				return ResourceManager.GetString("AlertBoxYES", resourceCulture);
			}
		}
		
		internal static string AlertClosebtn {
			get {
				return ResourceManager.GetString("AlertClosebtn", resourceCulture);
			}
		}
		
		internal static string AlertDataExist {
			get {
				return ResourceManager.GetString("AlertDataExist", resourceCulture);
			}
		}
		
		internal static string AlertDataSaved {
			get {
				return ResourceManager.GetString("AlertDataSaved", resourceCulture);
			}
		}
		
		internal static string AlertFieldCancel {
			get {
				return ResourceManager.GetString("AlertFieldCancel", resourceCulture);
			}
		}
		
		internal static string AlertFieldEnterCode {
			get {
				return ResourceManager.GetString("AlertFieldEnterCode", resourceCulture);
			}
		}
		
		internal static string AlertFieldManualEntry {
			get {
				return ResourceManager.GetString("AlertFieldManualEntry", resourceCulture);
			}
		}
		
		internal static string AlertFillAnswer {
			get {
				return ResourceManager.GetString("AlertFillAnswer", resourceCulture);
			}
		}
		
		internal static string AlertHeadingAddLead {
			get {
				return ResourceManager.GetString("AlertHeadingAddLead", resourceCulture);
			}
		}
		
		internal static string AlertResetSuccessMessage {
			get {
				return ResourceManager.GetString("AlertResetSuccessMessage", resourceCulture);
			}
		}
		
		internal static string AlertResetApplicationHeading {
			get {
				return ResourceManager.GetString("AlertResetApplicationHeading", resourceCulture);
			}
		}
		
		internal static string AlertResetApplicationNo {
			get {
				return ResourceManager.GetString("AlertResetApplicationNo", resourceCulture);
			}
		}
		
		internal static string AlertResetApplicationYes {
			get {
				return ResourceManager.GetString("AlertResetApplicationYes", resourceCulture);
			}
		}
		
		internal static string Android {
			get {
				return ResourceManager.GetString("Android", resourceCulture);
			}
		}
		
		internal static string APIResponseNullorEmpty {
			get {
				return ResourceManager.GetString("APIResponseNullorEmpty", resourceCulture);
			}
		}
		
		internal static string AppVersion {
			get {
				return ResourceManager.GetString("AppVersion", resourceCulture);
			}
		}
		
		internal static string AttendeeListAll {
			get {
				return ResourceManager.GetString("AttendeeListAll", resourceCulture);
			}
		}
		
		internal static string AttendeeMessage {
			get {
				return ResourceManager.GetString("AttendeeMessage", resourceCulture);
			}
		}
		
		internal static string AttendeesMenuText {
			get {
				return ResourceManager.GetString("AttendeesMenuText", resourceCulture);
			}
		}
		
		internal static string AttendeesText {
			get {
				return ResourceManager.GetString("AttendeesText", resourceCulture);
			}
		}
		
		internal static string AttendeeUnAuthorized {
			get {
				return ResourceManager.GetString("AttendeeUnAuthorized", resourceCulture);
			}
		}
		
		internal static string BarCodeErrorMessage {
			get {
				return ResourceManager.GetString("BarCodeErrorMessage", resourceCulture);
			}
		}
		
		internal static string BCAccessDataSynced {
			get {
				return ResourceManager.GetString("BCAccessDataSynced", resourceCulture);
			}
		}
		
		internal static string BCLeadDataSynced {
			get {
				return ResourceManager.GetString("BCLeadDataSynced", resourceCulture);
			}
		}
		
		internal static string BCSessionDataSynced {
			get {
				return ResourceManager.GetString("BCSessionDataSynced", resourceCulture);
			}
		}
		
		internal static string BtnAdd {
			get {
				return ResourceManager.GetString("BtnAdd", resourceCulture);
			}
		}
		
		internal static string CallFeatureText {
			get {
				return ResourceManager.GetString("CallFeatureText", resourceCulture);
			}
		}
		
		internal static string CallingServiceControlMode {
			get {
				return ResourceManager.GetString("CallingServiceControlMode", resourceCulture);
			}
		}
		
		internal static string CallingServiceLeadMode {
			get {
				return ResourceManager.GetString("CallingServiceLeadMode", resourceCulture);
			}
		}
		
		internal static string CallingServiceSessionMode {
			get {
				return ResourceManager.GetString("CallingServiceSessionMode", resourceCulture);
			}
		}
		
		internal static string CallNotSuppHeading {
			get {
				return ResourceManager.GetString("CallNotSuppHeading", resourceCulture);
			}
		}
		
		internal static string CallNotSuppMessage {
			get {
				return ResourceManager.GetString("CallNotSuppMessage", resourceCulture);
			}
		}
		
		internal static string Checked {
			get {
				return ResourceManager.GetString("Checked", resourceCulture);
			}
		}
		
		internal static string CheckVersionOverlayMessage {
			get {
				return ResourceManager.GetString("CheckVersionOverlayMessage", resourceCulture);
			}
		}
		
		internal static string ClickHere {
			get {
				return ResourceManager.GetString("ClickHere", resourceCulture);
			}
		}
		
		internal static string ClosingCancel {
			get {
				return ResourceManager.GetString("ClosingCancel", resourceCulture);
			}
		}
		
		internal static string ClosingCancelDisbaleScanning {
			get {
				return ResourceManager.GetString("ClosingCancelDisbaleScanning", resourceCulture);
			}
		}
		
		internal static string ClosingConfirm {
			get {
				return ResourceManager.GetString("ClosingConfirm", resourceCulture);
			}
		}
		
		internal static string ClosingConfirmDisableScanning {
			get {
				return ResourceManager.GetString("ClosingConfirmDisableScanning", resourceCulture);
			}
		}
		
		internal static string ClosingHeader {
			get {
				return ResourceManager.GetString("ClosingHeader", resourceCulture);
			}
		}
		
		internal static string ClosingHeaderDisbaleScanning {
			get {
				return ResourceManager.GetString("ClosingHeaderDisbaleScanning", resourceCulture);
			}
		}
		
		internal static string Company {
			get {
				return ResourceManager.GetString("Company", resourceCulture);
			}
		}
		
		internal static string ConfigurationMenuText {
			get {
				return ResourceManager.GetString("ConfigurationMenuText", resourceCulture);
			}
		}
		
		internal static string ConfirmClosing {
			get {
				return ResourceManager.GetString("ConfirmClosing", resourceCulture);
			}
		}
		
		internal static string ConfirmClosingDisbaleScanning {
			get {
				return ResourceManager.GetString("ConfirmClosingDisbaleScanning", resourceCulture);
			}
		}
		
		internal static string Confirmresetting {
			get {
				return ResourceManager.GetString("Confirmresetting", resourceCulture);
			}
		}
		
		internal static string ContactMessage {
			get {
				return ResourceManager.GetString("ContactMessage", resourceCulture);
			}
		}
		
		internal static string DateText {
			get {
				return ResourceManager.GetString("DateText", resourceCulture);
			}
		}
		
		internal static string DefaultRecordName {
			get {
				return ResourceManager.GetString("DefaultRecordName", resourceCulture);
			}
		}
		
		internal static string DefaultRecordTime {
			get {
				return ResourceManager.GetString("DefaultRecordTime", resourceCulture);
			}
		}
		
		internal static string DistributionInfo {
			get {
				return ResourceManager.GetString("DistributionInfo", resourceCulture);
			}
		}
		
		internal static string DistributionListMenuText {
			get {
				return ResourceManager.GetString("DistributionListMenuText", resourceCulture);
			}
		}
		
		internal static string DistributionListOverlayMessage {
			get {
				return ResourceManager.GetString("DistributionListOverlayMessage", resourceCulture);
			}
		}
		
		internal static string DownloadLeadsMenuText {
			get {
				return ResourceManager.GetString("DownloadLeadsMenuText", resourceCulture);
			}
		}
		
		internal static string DuplicateEntry {
			get {
				return ResourceManager.GetString("DuplicateEntry", resourceCulture);
			}
		}
		
		internal static string DuplicateScanned {
			get {
				return ResourceManager.GetString("DuplicateScanned", resourceCulture);
			}
		}
		
		internal static string EditQualifiersMenuText {
			get {
				return ResourceManager.GetString("EditQualifiersMenuText", resourceCulture);
			}
		}
		
		internal static string EmailBody {
			get {
				return ResourceManager.GetString("EmailBody", resourceCulture);
			}
		}
		
		internal static string EmailFormat {
			get {
				return ResourceManager.GetString("EmailFormat", resourceCulture);
			}
		}
		
		internal static string EmailNotSuppHeading {
			get {
				return ResourceManager.GetString("EmailNotSuppHeading", resourceCulture);
			}
		}
		
		internal static string EmailNotSuppMessage {
			get {
				return ResourceManager.GetString("EmailNotSuppMessage", resourceCulture);
			}
		}
		
		internal static string EmailSubject {
			get {
				return ResourceManager.GetString("EmailSubject", resourceCulture);
			}
		}
		
		internal static string EntryType {
			get {
				return ResourceManager.GetString("EntryType", resourceCulture);
			}
		}
		
		internal static string ErrorHead {
			get {
				return ResourceManager.GetString("ErrorHead", resourceCulture);
			}
		}
		
		internal static string ErrorInternalServerError {
			get {
				return ResourceManager.GetString("ErrorInternalServerError", resourceCulture);
			}
		}
		
		internal static string ErrorLogFileName {
			get {
				return ResourceManager.GetString("ErrorLogFileName", resourceCulture);
			}
		}
		
		internal static string ErrorPageNotFound {
			get {
				return ResourceManager.GetString("ErrorPageNotFound", resourceCulture);
			}
		}
		
		internal static string ErrorSound {
			get {
				return ResourceManager.GetString("ErrorSound", resourceCulture);
			}
		}
		
		internal static string GaltaVelDatabaseName {
			get {
				return ResourceManager.GetString("GaltaVelDatabaseName", resourceCulture);
			}
		}
		
		internal static string GaltaVelWebsite {
			get {
				return ResourceManager.GetString("GaltaVelWebsite", resourceCulture);
			}
		}
		
		internal static string FirstName {
			get {
				return ResourceManager.GetString("FirstName", resourceCulture);
			}
		}
		
		internal static string FlashOFF {
			get {
				return ResourceManager.GetString("FlashOFF", resourceCulture);
			}
		}
		
		internal static string FlashOn {
			get {
				return ResourceManager.GetString("FlashOn", resourceCulture);
			}
		}
		
		internal static string GoogleURL {
			get {
				return ResourceManager.GetString("GoogleURL", resourceCulture);
			}
		}
		
		internal static string HelpMenuText {
			get {
				return ResourceManager.GetString("HelpMenuText", resourceCulture);
			}
		}
		
		internal static string InvalidActivationCodeMessage {
			get {
				return ResourceManager.GetString("InvalidActivationCodeMessage", resourceCulture);
			}
		}
		
		internal static string jpgExtension {
			get {
				return ResourceManager.GetString("jpgExtension", resourceCulture);
			}
		}
		
		internal static string LabelSyncPending {
			get {
				return ResourceManager.GetString("LabelSyncPending", resourceCulture);
			}
		}
		
		internal static string labelTextcurrentTime {
			get {
				return ResourceManager.GetString("labelTextcurrentTime", resourceCulture);
			}
		}
		
		internal static string labelTextPause {
			get {
				return ResourceManager.GetString("labelTextPause", resourceCulture);
			}
		}
		
		internal static string labelTextPlay {
			get {
				return ResourceManager.GetString("labelTextPlay", resourceCulture);
			}
		}
		
		internal static string labelTextRecord {
			get {
				return ResourceManager.GetString("labelTextRecord", resourceCulture);
			}
		}
		
		internal static string labelTextStop {
			get {
				return ResourceManager.GetString("labelTextStop", resourceCulture);
			}
		}
		
		internal static string LastName {
			get {
				return ResourceManager.GetString("LastName", resourceCulture);
			}
		}
		
		internal static string LastSyncText {
			get {
				return ResourceManager.GetString("LastSyncText", resourceCulture);
			}
		}
		
		internal static string LeadDetailNotUpdatedMessage {
			get {
				return ResourceManager.GetString("LeadDetailNotUpdatedMessage", resourceCulture);
			}
		}
		
		internal static string LeadDetailsMessage {
			get {
				return ResourceManager.GetString("LeadDetailsMessage", resourceCulture);
			}
		}
		
		internal static string LeadListMenuText {
			get {
				return ResourceManager.GetString("LeadListMenuText", resourceCulture);
			}
		}
		
		internal static string LeadRetrievalCurrentVersion {
			get {
				return ResourceManager.GetString("LeadRetrievalCurrentVersion", resourceCulture);
			}
		}
		
		internal static string LoadingAttendeeListOverlayMessage {
			get {
				return ResourceManager.GetString("LoadingAttendeeListOverlayMessage", resourceCulture);
			}
		}
		
		internal static string LocationText {
			get {
				return ResourceManager.GetString("LocationText", resourceCulture);
			}
		}
		
		internal static string ManualAttendeeMenuText {
			get {
				return ResourceManager.GetString("ManualAttendeeMenuText", resourceCulture);
			}
		}
		
		internal static string ManualLeadMenuText {
			get {
				return ResourceManager.GetString("ManualLeadMenuText", resourceCulture);
			}
		}
		
		internal static string MimeTypeAac {
			get {
				return ResourceManager.GetString("MimeTypeAac", resourceCulture);
			}
		}
		
		internal static string MimeTypeJpg {
			get {
				return ResourceManager.GetString("MimeTypeJpg", resourceCulture);
			}
		}
		
		internal static string MimeTypePng {
			get {
				return ResourceManager.GetString("MimeTypePng", resourceCulture);
			}
		}
		
		internal static string NetworkError {
			get {
				return ResourceManager.GetString("NetworkError", resourceCulture);
			}
		}
		
		internal static string NoAttendee {
			get {
				return ResourceManager.GetString("NoAttendee", resourceCulture);
			}
		}
		
		internal static string NoDataSync {
			get {
				return ResourceManager.GetString("NoDataSync", resourceCulture);
			}
		}
		
		internal static string NoLead {
			get {
				return ResourceManager.GetString("NoLead", resourceCulture);
			}
		}
		
		internal static string NoSessionAvailable {
			get {
				return ResourceManager.GetString("NoSessionAvailable", resourceCulture);
			}
		}
		
		internal static string NoteUpdated {
			get {
				return ResourceManager.GetString("NoteUpdated", resourceCulture);
			}
		}
		
		internal static string OkMessage {
			get {
				return ResourceManager.GetString("OkMessage", resourceCulture);
			}
		}
		
		internal static string PageName {
			get {
				return ResourceManager.GetString("PageName", resourceCulture);
			}
		}
		
		internal static string Pending {
			get {
				return ResourceManager.GetString("Pending", resourceCulture);
			}
		}
		
		internal static string PhoneNumberFormat {
			get {
				return ResourceManager.GetString("PhoneNumberFormat", resourceCulture);
			}
		}
		
		internal static string pngExtension {
			get {
				return ResourceManager.GetString("pngExtension", resourceCulture);
			}
		}
		
		internal static string ProfileEmailText {
			get {
				return ResourceManager.GetString("ProfileEmailText", resourceCulture);
			}
		}
		
		internal static string ProfileMenuText {
			get {
				return ResourceManager.GetString("ProfileMenuText", resourceCulture);
			}
		}
		
		internal static string ProfileUpdate {
			get {
				return ResourceManager.GetString("ProfileUpdate", resourceCulture);
			}
		}
		
		internal static string QRCodeValidation {
			get {
				return ResourceManager.GetString("QRCodeValidation", resourceCulture);
			}
		}
		
		internal static string QualifierSuccessURL {
			get {
				return ResourceManager.GetString("QualifierSuccessURL", resourceCulture);
			}
		}
		
		internal static string QualifierURL {
			get {
				return ResourceManager.GetString("QualifierURL", resourceCulture);
			}
		}
		
		internal static string RefreshAttendeeListOverlayMessage {
			get {
				return ResourceManager.GetString("RefreshAttendeeListOverlayMessage", resourceCulture);
			}
		}
		
		internal static string RegisterDeviceOverlayMessage {
			get {
				return ResourceManager.GetString("RegisterDeviceOverlayMessage", resourceCulture);
			}
		}
		
		internal static string ResetDeviceOverlayMessage {
			get {
				return ResourceManager.GetString("ResetDeviceOverlayMessage", resourceCulture);
			}
		}
		
		internal static string ResettingDeviceFinal {
			get {
				return ResourceManager.GetString("ResettingDeviceFinal", resourceCulture);
			}
		}
		
		internal static string RobotoRegularFont {
			get {
				return ResourceManager.GetString("RobotoRegularFont", resourceCulture);
			}
		}
		
		internal static string ScanAttendeeQR {
			get {
				return ResourceManager.GetString("ScanAttendeeQR", resourceCulture);
			}
		}
		
		internal static string ScanLeadQR {
			get {
				return ResourceManager.GetString("ScanLeadQR", resourceCulture);
			}
		}
		
		internal static string ScannedOn {
			get {
				return ResourceManager.GetString("ScannedOn", resourceCulture);
			}
		}
		
		internal static string ScannerTimeText {
			get {
				return ResourceManager.GetString("ScannerTimeText", resourceCulture);
			}
		}
		
		internal static string SelectShowMenuText {
			get {
				return ResourceManager.GetString("SelectShowMenuText", resourceCulture);
			}
		}
		
		internal static string SelectText {
			get {
				return ResourceManager.GetString("SelectText", resourceCulture);
			}
		}
		
		internal static string SendingMailOverlayMessage {
			get {
				return ResourceManager.GetString("SendingMailOverlayMessage", resourceCulture);
			}
		}
		
		internal static string SendLeadsFail {
			get {
				return ResourceManager.GetString("SendLeadsFail", resourceCulture);
			}
		}
		
		internal static string SendLeadsSuccess {
			get {
				return ResourceManager.GetString("SendLeadsSuccess", resourceCulture);
			}
		}
		
		internal static string SendProfile {
			get {
				return ResourceManager.GetString("SendProfile", resourceCulture);
			}
		}
		
		internal static string SessionTrackingCurrentVersion {
			get {
				return ResourceManager.GetString("SessionTrackingCurrentVersion", resourceCulture);
			}
		}
		
		internal static string SMSFeatureText {
			get {
				return ResourceManager.GetString("SMSFeatureText", resourceCulture);
			}
		}
		
		internal static string SMSNotSuppHeading {
			get {
				return ResourceManager.GetString("SMSNotSuppHeading", resourceCulture);
			}
		}
		
		internal static string SMSNotSuppMessage {
			get {
				return ResourceManager.GetString("SMSNotSuppMessage", resourceCulture);
			}
		}
		
		internal static string StatusPending {
			get {
				return ResourceManager.GetString("StatusPending", resourceCulture);
			}
		}
		
		internal static string StatusSynced {
			get {
				return ResourceManager.GetString("StatusSynced", resourceCulture);
			}
		}
		
		internal static string SuccessSound {
			get {
				return ResourceManager.GetString("SuccessSound", resourceCulture);
			}
		}
		
		internal static string SuccessSoundExtension {
			get {
				return ResourceManager.GetString("SuccessSoundExtension", resourceCulture);
			}
		}
		
		internal static string SyncDataManuallyMessage {
			get {
				return ResourceManager.GetString("SyncDataManuallyMessage", resourceCulture);
			}
		}
		
		internal static string Synced {
			get {
				return ResourceManager.GetString("Synced", resourceCulture);
			}
		}
		
		internal static string TextCheckedInCount {
			get {
				return ResourceManager.GetString("TextCheckedInCount", resourceCulture);
			}
		}
		
		internal static string TextExceptionCount {
			get {
				return ResourceManager.GetString("TextExceptionCount", resourceCulture);
			}
		}
		
		internal static string TextPendingCount {
			get {
				return ResourceManager.GetString("TextPendingCount", resourceCulture);
			}
		}
		
		internal static string Time {
			get {
				return ResourceManager.GetString("Time", resourceCulture);
			}
		}
		
		internal static string TimeFormatAt {
			get {
				return ResourceManager.GetString("TimeFormatAt", resourceCulture);
			}
		}
		
		internal static string TimeFormathh {
			get {
				return ResourceManager.GetString("TimeFormathh", resourceCulture);
			}
		}
		
		internal static string TimeFormatmm {
			get {
				return ResourceManager.GetString("TimeFormatmm", resourceCulture);
			}
		}
		
		internal static string TimeFormattt {
			get {
				return ResourceManager.GetString("TimeFormattt", resourceCulture);
			}
		}
		
		internal static string TimerHit {
			get {
				return ResourceManager.GetString("TimerHit", resourceCulture);
			}
		}
		
		internal static string TotalAttendeeScannedPlural {
			get {
				return ResourceManager.GetString("TotalAttendeeScannedPlural", resourceCulture);
			}
		}
		
		internal static string TotalAttendeeScannedSingular {
			get {
				return ResourceManager.GetString("TotalAttendeeScannedSingular", resourceCulture);
			}
		}
		
		internal static string TotalLeadScannedPlural {
			get {
				return ResourceManager.GetString("TotalLeadScannedPlural", resourceCulture);
			}
		}
		
		internal static string TotalLeadScannedSingular {
			get {
				return ResourceManager.GetString("TotalLeadScannedSingular", resourceCulture);
			}
		}
		
		internal static string TryAgain {
			get {
				return ResourceManager.GetString("TryAgain", resourceCulture);
			}
		}
		
		internal static string UnauthorizedAttendeeHeading {
			get {
				return ResourceManager.GetString("UnauthorizedAttendeeHeading", resourceCulture);
			}
		}
		
		internal static string UnauthorizedAttendeeMessage {
			get {
				return ResourceManager.GetString("UnauthorizedAttendeeMessage", resourceCulture);
			}
		}
		
		internal static string UnChecked {
			get {
				return ResourceManager.GetString("UnChecked", resourceCulture);
			}
		}
		
		internal static string UpdateDialogHeader {
			get {
				return ResourceManager.GetString("UpdateDialogHeader", resourceCulture);
			}
		}
		
		internal static string UpdateDialogMessage {
			get {
				return ResourceManager.GetString("UpdateDialogMessage", resourceCulture);
			}
		}
		
		internal static string ValidationAddNote {
			get {
				return ResourceManager.GetString("ValidationAddNote", resourceCulture);
			}
		}
		
		internal static string ValidationCompanyName {
			get {
				return ResourceManager.GetString("ValidationCompanyName", resourceCulture);
			}
		}
		
		internal static string ValidationEmail {
			get {
				return ResourceManager.GetString("ValidationEmail", resourceCulture);
			}
		}
		
		internal static string ValidationFirstName {
			get {
				return ResourceManager.GetString("ValidationFirstName", resourceCulture);
			}
		}
		
		internal static string ValidationJobTitle {
			get {
				return ResourceManager.GetString("ValidationJobTitle", resourceCulture);
			}
		}
		
		internal static string ValidationLastName {
			get {
				return ResourceManager.GetString("ValidationLastName", resourceCulture);
			}
		}
		
		internal static string ValidationMobileNumber {
			get {
				return ResourceManager.GetString("ValidationMobileNumber", resourceCulture);
			}
		}
		
		internal static string ValidationPhoneNumber {
			get {
				return ResourceManager.GetString("ValidationPhoneNumber", resourceCulture);
			}
		}
		
		internal static string ValidationValidEmail {
			get {
				return ResourceManager.GetString("ValidationValidEmail", resourceCulture);
			}
		}
		
		internal static string validMobileNumber {
			get {
				return ResourceManager.GetString("validMobileNumber", resourceCulture);
			}
		}
		
		internal static string ValidPhoneNumber {
			get {
				return ResourceManager.GetString("ValidPhoneNumber", resourceCulture);
			}
		}
		
		internal static string VoiceMemoExtension {
			get {
				return ResourceManager.GetString("VoiceMemoExtension", resourceCulture);
			}
		}
	}
}
#pragma warning restore 1591
