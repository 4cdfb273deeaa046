/*
 * Builds upload requests from the local SQLite database and posts them through
 * ServiceHelper.PostRequest. ResetAccessControlDevice takes each distinct device key in
 * AccessControl and turns the AccessAttendeeScanMaster rows of all that key's sessions into leads
 * with a summed count. It posts everything in one "reset_device" request and reports whether the
 * reply's "success" field is true. UploadDeviceProfileDataAPI, only in one event mode, posts the
 * newest pending ProfileMaster for each show as a "device_profile" request and marks it done on
 * success. Every query opens its own short-lived connection to GetDBPath(databaseName), and
 * exceptions are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using SQLite;
using Newtonsoft.Json;
using Java.Text;
using Newtonsoft.Json.Linq;
using SydeNex.Droid.Model;
using SydeNex.Droid.Activities;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {
        /// <summary>
        /// Returns true only when the post succeeds and the reply carries a "success" value of
        /// true. A null, empty or error-page reply, a missing "success" field, or any exception
        /// gives false.
        /// </summary>
        public async Task<bool> ResetAccessControlDevice()
        {
            // Stays false unless the try block reaches its end, so the catch path returns false.
            bool isSuccess = false;
            try
            {
                var rootObj = new ResetDeviceRootObject();

                List<AccessControl> accessControlData = new List<AccessControl>();
                if (CheckTableExistsOrNot("AccessControl"))
                {
                    using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                    {
                        // GroupBy then First keeps one row per distinct DeviceKey. For example,
                        // rows with keys A, A, B yield two entries, A and B, so each device
                        // appears once in the request.
                        accessControlData = conn.Table<AccessControl>().GroupBy(lr => lr.DeviceKey).Select(x => x.OrderBy(y => y.DeviceKey).First()).ToList();
                    }
                }

                List<Device> devices = new List<Device>();

                // If the AccessControl table does not exist, accessControlData stays empty and an
                // empty device list is posted.
                foreach (var deviceKeyData in accessControlData)
                {
                    var device = new Device();
                    device.device_key = deviceKeyData.DeviceKey;

                    int leadCount = 0;
                    IList<AccessControl> GetaccessControlData = null;

                    using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                    {
                        // Loads every AccessControl row for this key, so each session tied to the
                        // device is visited.
                        GetaccessControlData = conn.Table<AccessControl>().Where(st => st.DeviceKey == deviceKeyData.DeviceKey).ToList();
                    }

                    var LeadLst = new List<Lead>();
                    foreach (var data in GetaccessControlData)
                    {
                        // The session id is turned into a string because it is matched against
                        // AttendeeSessionId below.
                        var strsessionid = data.SessionId.ToString();

                        int CountTotalGetLeadscanmasterBySessionId = 0;
                        using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                        {
                            CountTotalGetLeadscanmasterBySessionId = conn.Table<AccessAttendeeScanMaster>().Where(x => x.AttendeeSessionId == strsessionid).Count();
                        }

                        // The device's lead_count sums the per-session counts. For example, two
                        // sessions holding 3 and 5 scan rows give a lead_count of 8.
                        leadCount = leadCount + CountTotalGetLeadscanmasterBySessionId;

                        IList<AccessAttendeeScanMaster> GetLeadscanmasterBySessionId = null;
                        using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                        {
                            GetLeadscanmasterBySessionId = conn.Table<AccessAttendeeScanMaster>().Where(x => x.AttendeeSessionId == strsessionid).ToList();
                        }

                        foreach (var item in GetLeadscanmasterBySessionId)
                        {
                            var lead = new Lead();
                            lead.guid = item.AttendeeGUId;
                            lead.access_key = item.AttendeeKey;
                            // A row without a stored AttendeeCreatedOn is sent without a scan_time.
                            if (!string.IsNullOrEmpty(item.AttendeeCreatedOn))
                            {
                                // The stored text is parsed as a local time, and the local UTC
                                // offset in force at that moment is attached. The "o" format then
                                // writes a round-trip timestamp ending in that offset, such as
                                // "+05:30".
                                DateTimeOffset offset = new DateTimeOffset(Convert.ToDateTime(item.AttendeeCreatedOn), TimeZoneInfo.Local.GetUtcOffset(Convert.ToDateTime(item.AttendeeCreatedOn)));
                                lead.scan_time = offset.ToString("o");
                            }
                            // A session id that is not numeric makes Convert.ToInt32 throw. That
                            // ends the whole reset in the catch block with a false result.
                            lead.session_id = Convert.ToInt32(item.AttendeeSessionId);

                            var contactInfo = new ContactInfo();
                            contactInfo.fname = item.AttendeeFirstName;
                            contactInfo.lname = item.AttendeeLastName;
                            contactInfo.email = item.AttendeeEmail;
                            contactInfo.phone = item.AttendeePhone;
                            contactInfo.mobile = item.AttendeeMobile;
                            lead.contact_info = contactInfo;

                            // Leads without a note keep notes as null rather than carrying an
                            // empty Notes object.
                            if (!string.IsNullOrEmpty(item.AttendeeNote))
                            {
                                lead.notes = new Notes();
                                lead.notes.note = item.AttendeeNote;
                            }

                            LeadLst.Add(lead);
                        }
                    }

                    device.lead_count = leadCount;
                    device.leads = LeadLst;

                    devices.Add(device);
                }
                rootObj.devices = devices;
                // The whole set of devices, each with its leads, goes out as one JSON body.
                var requestJson = JsonConvert.SerializeObject(rootObj);

                bool boolsuccess = false;
                ServiceHelper sh = new ServiceHelper();
                JObject json = null;
                string ApiResponse = await sh.PostRequest(requestJson, "reset_device", true);
                // Replies that are null, empty or contain either error-page text are not parsed,
                // so boolsuccess stays false.
                if (ApiResponse != null && ApiResponse != string.Empty && !ApiResponse.Contains(AppResource.ErrorPageNotFound) && !ApiResponse.Contains(AppResource.ErrorInternalServerError))
                {
                    json = JObject.Parse(ApiResponse);

                    if (json["success"] != null)
                    {
                        // The explicit bool conversion throws if "success" is not convertible to a
                        // boolean. The catch block then leaves the result false.
                        if ((bool)json["success"])
                        {
                            boolsuccess = true;
                        }
                    }
                    else
                    {
                        boolsuccess = false;
                    }
                }

                isSuccess = boolsuccess;

            }
            catch (Exception ex)
            {
                // Logs the time, the message, and this object's name joined with the method where
                // the exception arose.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

            return isSuccess;
        }

        public async Task UploadDeviceProfileDataAPI()
        {
            try
            {
                // Nothing is sent unless the stored EPMode preference is present and equals the
                // first entry of ConfigEntity.LstEvMode.
                if ((!string.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null))) && ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null) == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    if (CheckTableExistsOrNot("LeadRetrieval"))
                    {
                        List<LeadRetrieval> ShowTable = null;

                        using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                        {
                            // One representative row per ShowName is kept. Its DeviceKey becomes
                            // the device_key of that show's profile request.
                            ShowTable = conn.Table<LeadRetrieval>().GroupBy(lr => lr.ShowName).Select(x => x.OrderBy(y => y.ShowName).First()).ToList();
                        }

                        foreach (var showdata in ShowTable)
                        {
                            ProfileMaster profileMaster = null;

                            using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                            {
                                // Picks the highest ProfileId among this show's profiles still
                                // flagged Added, so only the latest pending profile is sent.
                                profileMaster = conn.Table<ProfileMaster>().OrderByDescending(y => y.ProfileId).Where(b => b.Flag == (int)FalgEnum.Added && b.ShowName == showdata.ShowName).FirstOrDefault();
                            }

                            // Shows with no pending profile are skipped without a request.
                            if (profileMaster != null)
                            {
                                var profile = new DeviceProfileRootObject();
                                profile.device_key = showdata.DeviceKey;
                                var deviceInfo = new DeviceInfo();
                                deviceInfo.device_name = profileMaster.DeviceName;
                                deviceInfo.fname = profileMaster.FirstName;
                                deviceInfo.lname = profileMaster.LastName;
                                deviceInfo.company = profileMaster.Company;
                                deviceInfo.email = profileMaster.Email;
                                deviceInfo.mobile = profileMaster.Phone;
                                deviceInfo.device_number = profileMaster.DeviceNumber;
                                profile.device_info = deviceInfo;

                                var requestJson = JsonConvert.SerializeObject(profile);

                                ServiceHelper sh = new ServiceHelper();
                                JObject json = null;
                                string ApiResponse = await sh.PostRequest(requestJson, "device_profile", true);
                                if (ApiResponse != null && ApiResponse != string.Empty && !ApiResponse.Contains(AppResource.ErrorPageNotFound) && !ApiResponse.Contains(AppResource.ErrorInternalServerError))
                                {
                                    json = JObject.Parse(ApiResponse);

                                    if (json["success"] != null)
                                    {
                                        if ((bool)json["success"])
                                        {
                                            using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                                            {
                                                // Setting the flag to NoAction keeps the profile
                                                // from being sent again on later calls. When the
                                                // post fails or reports no success, the flag stays
                                                // Added and the profile is picked up on the next
                                                // call.
                                                conn.Query<ProfileMaster>("update ProfileMaster set Flag = ? WHERE ProfileId = ?", (int)FalgEnum.NoAction, profileMaster.ProfileId);
                                            }
                                        }
                                    }
                                }
                            }
                            profileMaster = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so later shows are not sent in this call. Profiles
                // already flagged NoAction keep that flag.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
    }
}
