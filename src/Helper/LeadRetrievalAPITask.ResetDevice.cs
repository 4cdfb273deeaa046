/*
 * Both methods gather locally stored scans from the SQLite database into a ResetDeviceRootObject,
 * serialize it to JSON, post it to the "reset_device" endpoint through ServiceHelper.PostRequest,
 * and return true only when the response holds a true "success" value. ResetDevice builds one
 * device per show name from LeadRetrieval rows, attaching that show's LeadScanMaster leads with
 * full contact details, qualifier answers, and voice memo and photo files read from external
 * storage. ResetSessionTrackingDevice builds one device per SessionTracking device key, attaching
 * AttendeeScanMaster scans from every session of that key. Each query opens its own short-lived
 * SQLiteConnection on GetDBPath(databaseName). Any exception is logged through utility.LogError
 * and the method returns false.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Provider;
using Android.Runtime;
using Android.Widget;
using Android.Accounts;
using SydeNex.Droid.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.CurrentActivity;
using SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {
        #region Reset Device
        /// <summary>
        /// The activity is used only to locate the app's external "LeadVoiceNote" and "LeadPhoto"
        /// directories, so it must not be null whenever at least one lead exists.
        /// </summary>
        async public Task<bool> ResetDevice(Android.App.Activity context)
        {
            bool IsSuccess = false;
            try
            {
                ResetDeviceRootObject rootObj = new ResetDeviceRootObject();
                
                //get device keys
                List<LeadRetrieval> deviceKeys = new List<LeadRetrieval>();
                // When the LeadRetrieval table is absent, no device is loaded and an empty device
                // list is posted.
                if (CheckTableExistsOrNot("LeadRetrieval"))
                {
                    // GroupBy runs in memory over the whole table and keeps one LeadRetrieval row
                    // per show; ordering a group by its own key leaves the order unchanged
                    // (OrderBy is stable), so the first row read for each show wins. For example,
                    // rows (ShowA, K1), (ShowA, K2), (ShowB, K3) give two devices, keyed K1 and
                    // K3.
                    using (SQLiteConnection database = new SQLiteConnection(GetDBPath(databaseName)))
                    {
                        //list of devices
                        deviceKeys = database.Table<LeadRetrieval>().
                                              GroupBy(lr => lr.ShowName).
                                              Select(x => x.OrderBy(y => y.ShowName).First()).
                                              ToList();
                    }
                }

                List<Device> lstdevices = new List<Device>();

                foreach (var showdata in deviceKeys)
                {
                    Device device = new Device();
                    device.device_key = showdata.DeviceKey;
                    //get lead count
                    int leadCount = 0;
                    // The count and the lead list below use the same show-name filter in separate
                    // queries, so lead_count equals the number of leads sent unless the table
                    // changes between the two reads.
                    using (SQLiteConnection con = new SQLiteConnection(GetDBPath(databaseName)))
                    {
                        leadCount = con.Table<LeadScanMaster>().Where(x => x.LeadShowName == showdata.ShowName
                                   ).Count();

                    }
                    device.lead_count = leadCount;

                    List<Lead> lstLeads = new List<Lead>();
                    //get lead data
                    List<LeadScanMaster> lsLeadScanMaster = new List<LeadScanMaster>();
                    using (SQLiteConnection con = new SQLiteConnection(GetDBPath(databaseName)))
                    {
                        lsLeadScanMaster = con.Table<LeadScanMaster>().Where(x => x.LeadShowName == showdata.ShowName
                                   ).ToList();
                    }

                    // Leads are matched to a device only by show name, so every scan for a show
                    // goes under the single device key chosen for it above.
                    foreach (var ld in lsLeadScanMaster)
                    {
                        Lead lead = new Lead();
                        lead.guid = ld.LeadGUId;
                        lead.access_key = ld.LeadKey;
                        // Scans from this table are not tied to a session, so session_id is sent
                        // as null.
                        lead.session_id = null;
                        ContactInfo contact = new ContactInfo();
                        contact.fname = ld.LeadFirstName;
                        contact.lname = ld.LeadLastName;
                        contact.company = ld.LeadCompany;
                        contact.job_title = ld.LeadJobTitle;
                        contact.email = ld.LeadEmail;
                        contact.phone = ld.LeadPhone;
                        contact.mobile = ld.LeadMobile;
                        contact.address = ld.LeadAddress;
                        contact.address2 = ld.LeadAddress2;
                        contact.city = ld.LeadCity;
                        contact.state = ld.LeadState;
                        contact.zip = ld.LeadZip;
                        contact.country = ld.LeadCountry;
                        lead.contact_info = contact;

                        Notes no = new Notes();
                        no.note = ld.LeadNotes;

                        //get voicenote
                        int leadId = ld.LeadId;
                        string leadidstr = leadId.ToString();
                        // The memo file is named from the numeric LeadId plus
                        // AppResource.VoiceMemoExtension; lead 42 reads "42" followed by that
                        // extension inside the LeadVoiceNote directory.
                        var documentsDirectory = context.GetExternalFilesDir("LeadVoiceNote").ToString();
                        string nameofFile = string.Format("{0}" + AppResource.VoiceMemoExtension, leadidstr);
                        var filePath = System.IO.Path.Combine(documentsDirectory, nameofFile);
                        string voicenote=null;
                        if (File.Exists(filePath))
                        {
                            voicenote = Convert.ToBase64String(File.ReadAllBytes(filePath));
                            // The MIME prefix from AppResource is placed in front of the base64
                            // audio; when no file exists, voice_note stays null rather than empty.
                            voicenote = AppResource.MimeTypeAac + voicenote;
                        }
                        no.voice_note = voicenote;

                        //add note with lead
                        lead.notes = no;

                        //get qualifiers
                        List<Qualifier> qualifiers = new List<Qualifier>();
                        List<QualifierResponseEntity> lstAnswers = new List<QualifierResponseEntity>();
                        using (SQLiteConnection con = new SQLiteConnection(GetDBPath(databaseName)))
                        {
                            // Answers are joined on LeadId; a lead with no answers gets an empty
                            // qualifier list, not null.
                            lstAnswers = con.Table<QualifierResponseEntity>().Where(x => x.LeadId == ld.LeadId).ToList(); ;

                        }
                        foreach (var ans in lstAnswers)
                        {
                            Qualifier que = new Qualifier();
                            que.question_id = ans.QuestionId;
                            que.answer = ans.Answer;
                            qualifiers.Add(que);
                        }

                        //add qualifiers with lead
                        lead.qualifiers = qualifiers;

                        //get lead image
                        leadId = ld.LeadId;
                        // The photo follows the same naming as the voice memo but uses the
                        // LeadPhoto directory and AppResource.pngExtension, so lead 42 reads "42"
                        // followed by that extension.
                        var docdirectory = context.GetExternalFilesDir("LeadPhoto").ToString();
                        var imagefilepath = System.IO.Path.Combine(docdirectory, leadId.ToString() + AppResource.pngExtension);
                        string leadImage = null;
                        if (File.Exists(imagefilepath))
                        {
                            leadImage = Convert.ToBase64String(File.ReadAllBytes(imagefilepath));
                            leadImage = AppResource.MimeTypePng + leadImage;
                        }

                        //add lead image with lead
                        lead.photo = leadImage;

                        //add scan time
                        lead.scan_time = string.Format("{0:s}", ld.LeadCreatedOn);

                        // Just before this, scan_time is written with the "s" sortable pattern
                        // (yyyy-MM-ddTHH:mm:ss) with no UTC offset, unlike the session-tracking
                        // path, which sends an offset.
                        lstLeads.Add(lead);
                    }

                    //add leads with device
                    device.leads = lstLeads;

                    lstdevices.Add(device);
                }

                rootObj.devices = lstdevices;

                //serialize json 
                string req = await Task.Factory.StartNew(() =>
                {
                    // Serialization runs on a thread-pool task so large payloads with embedded
                    // base64 media are not encoded on the calling thread.
                    return JsonConvert.SerializeObject(rootObj);
                });

                //service helper object
                ServiceHelper servicehelper = new ServiceHelper();

                // JObject Creation
                JObject joResponse = null;

                // Log time before service hit
                System.Console.WriteLine("Service Hit on : " + System.DateTime.Now.ToString());

                //Service Hit
                string Data = await servicehelper.PostRequest(req, "reset_device", true);
                // The timestamps logged before and after the post show how long the server call
                // took.
                System.Console.WriteLine("Service Returned on : " + System.DateTime.Now.ToString());

                //JObject Parsing
                if (Data != null && Data != string.Empty && !(Data.Contains(AppResource.ErrorPageNotFound) || Data.Contains(AppResource.ErrorInternalServerError)))
                {
                    // Parsing runs only for a non-empty body that contains neither configured
                    // error marker; a body that is still not valid JSON throws here and ends in
                    // the catch with a false result.
                    joResponse = JObject.Parse(Data);

                    if (joResponse["success"] != null)
                    {

                        // The explicit cast throws if "success" holds a value that cannot be
                        // converted to bool; that also lands in the catch.
                        IsSuccess = (bool)joResponse["success"];

                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the method's target site and swallowed, so callers see
                // only a false result and must not expect an exception.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), string.Concat(this.ToString(), " ", ex.TargetSite.ToString()), ex);
            }
            return IsSuccess;
        }
        #endregion


        #region Reset Session Tracking Device
        /// <summary>
        /// This variant needs no activity because it reads no media files, and it sends only name,
        /// company, title, email, phone, mobile and note for each scan.
        /// </summary>
        async public Task<bool> ResetSessionTrackingDevice()
        {
            bool IsSuccess = false;
            try
            {
                ResetDeviceRootObject rootObj = new ResetDeviceRootObject();
                
                //get device keys
                List<SessionTracking> deviceKeys = new List<SessionTracking>();
                if (CheckTableExistsOrNot("SessionTracking"))
                {
                    // One SessionTracking row is kept per distinct DeviceKey, so a device with
                    // several sessions yields a single device entry.
                    using (SQLiteConnection database = new SQLiteConnection(GetDBPath(databaseName)))
                    {
                        //list of devices
                        deviceKeys = database.Table<SessionTracking>().
                                              GroupBy(lr => lr.DeviceKey).
                                              Select(x => x.OrderBy(y => y.DeviceKey).First()).
                                              ToList();
                    }
                }

                List<Device> lstdevices = new List<Device>();

                foreach (var deviceKeyData in deviceKeys)
                {
                    Device device = new Device();
                    device.device_key = deviceKeyData.DeviceKey;
                    //get lead count
                    int leadCount = 0;
                    List<SessionTracking> lstData = null;

                    using (SQLiteConnection database1 = new SQLiteConnection(GetDBPath(databaseName)))
                    {
                        // Every session row for the device key is loaded, and its scans are added
                        // to one combined lead list for that device.
                        lstData = database1.Table<SessionTracking>().Where(st => st.DeviceKey == deviceKeyData.DeviceKey).ToList();
                    }
                    List<Lead> lstLeads = new List<Lead>();
                    foreach (var sessionData in lstData)
                    {
                        // AttendeeSessionId is compared as a string, so the numeric session id is
                        // converted before both queries.
                        var strsessionid = sessionData.SessionId.ToString();
                        using (SQLiteConnection con = new SQLiteConnection(GetDBPath(databaseName)))
                        {
                            // The count accumulates across sessions; sessions 5 with three scans
                            // and 7 with two scans give lead_count 5 and five leads.
                            leadCount += con.Table<AttendeeScanMaster>().Where(x => (x.AttendeeSessionId == strsessionid)
                                       ).Count();

                        }

                        List<AttendeeScanMaster> lsLeadScanMaster = new List<AttendeeScanMaster>();
                        using (SQLiteConnection con = new SQLiteConnection(GetDBPath(databaseName)))
                        {

                            lsLeadScanMaster = con.Table<AttendeeScanMaster>().Where(x => (x.AttendeeSessionId == strsessionid)
                                      ).ToList();

                        }

                        foreach (var ld in lsLeadScanMaster)
                        {
                            Lead lead = new Lead();
                            lead.guid = ld.AttendeeGUId;
                            lead.access_key = ld.AttendeeKey;
                            // The local UTC offset is taken for the scan's own timestamp, so
                            // daylight saving is applied as of that date, and the "o" format sends
                            // the offset along with the time.
                            lead.scan_time = new DateTimeOffset(ld.AttendeeCreatedOn, TimeZoneInfo.Local.GetUtcOffset(ld.AttendeeCreatedOn)).ToString("o");
                            // A session id that is not numeric makes Convert.ToInt32 throw, which
                            // abandons the whole reset and returns false.
                            lead.session_id = Convert.ToInt32(ld.AttendeeSessionId);
                            ContactInfo contact = new ContactInfo();
                            contact.fname = ld.AttendeeFirstName;
                            contact.lname = ld.AttendeeLastName;
                            contact.company = ld.AttendeeCompany;
                            contact.job_title = ld.AttendeeJobTitle;
                            contact.email = ld.AttendeeEmail;
                            contact.phone = ld.AttendeePhone;
                            contact.mobile = ld.AttendeeMobile;

                            lead.contact_info = contact;

                            // Notes are attached only when the attendee has text; otherwise
                            // lead.notes stays null.
                            if (!string.IsNullOrEmpty(ld.AttendeeNote))
                            {
                                lead.notes = new Notes();
                                lead.notes.note = ld.AttendeeNote;
                            }

                            lstLeads.Add(lead);
                        }
                    }
                    // The count and the leads are set after all sessions have been processed, so
                    // both cover every session of the device.
                    device.lead_count = leadCount;
                    device.leads = lstLeads;

                    //add leads with device
                    lstdevices.Add(device);
                }

                rootObj.devices = lstdevices;

                //serialize json 
                string req = JsonConvert.SerializeObject(rootObj);

                //service helper object
                ServiceHelper servicehelper = new ServiceHelper();

                // JObject Creation
                JObject joResponse = null;

                //Service Hit
                string Data = await servicehelper.PostRequest(req, "reset_device", true);

                //JObject Parsing
                if (Data != null && Data != string.Empty && !(Data.Contains(AppResource.ErrorPageNotFound) || Data.Contains(AppResource.ErrorInternalServerError)))
                {
                    // The same response checks as ResetDevice apply here, except that
                    // serialization just above runs on the calling thread.
                    joResponse = JObject.Parse(Data);

                    if (joResponse["success"] != null)
                    {

                        // A present but false "success" leaves IsSuccess at its initial false.
                        if ((bool)joResponse["success"])
                        {
                            IsSuccess = true;
                        }
                    }
                    else
                    {
                        // A response without a "success" field also gives false, the same as the
                        // initial value.
                        IsSuccess = false;
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), string.Concat(this.ToString(), " ", ex.TargetSite.ToString()), ex);
            }
            return IsSuccess;
        }
        #endregion
    }
}
