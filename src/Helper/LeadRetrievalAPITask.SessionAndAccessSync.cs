/*
 * Uploads locally stored scans that are still flagged as added to the "sync_data" endpoint, one
 * request per session, and records the server's reply in the local SQLite tables. The two methods
 * read different tables but build the same LeadRootObject payload. The session method clears the
 * flag on every scan it sent once the reply lists leads. The access method walks the leads the
 * server returns, inserting or updating rows and clearing flags only for those. Each method ends
 * by sending its own broadcast, so listeners hear about the end of a pass whether it succeeded,
 * failed or found nothing.
 */
using SydeNex.Droid.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {
        public async Task PostSessionPendingLeadDataToServer()
        {
            try
            {
                List<SessionTracking> lstSessions = new List<SessionTracking>();
                // When the table does not exist the list stays empty, no request is made, and only
                // the final broadcast happens.
                if (CheckTableExistsOrNot("SessionTracking"))
                {
                    using (var db = new SQLite.SQLiteConnection(GetDBPath(databaseName)))
                    {
                        // Yields one row per SessionId: the row whose SessionName sorts first.
                        // That row supplies the device_key for the whole session's upload.
                        // Grouping runs over every row of the table in memory, not in SQL.
                        lstSessions = db.Table<SessionTracking>().GroupBy(lr => lr.SessionId).Select(x => x.OrderBy(y => y.SessionName).First()).ToList();
                    }
                }
                foreach (var ev in lstSessions)
                {
                    var strsessionid = ev.SessionId.ToString();
                    List<AttendeeScanMaster> lstAtt_Scan;
                    using (var db = new SQLite.SQLiteConnection(GetDBPath(databaseName)))
                    {
                        // SessionId is compared as text, so it must match AttendeeSessionId's
                        // string form exactly. Only rows still flagged as added are picked up, so
                        // scans already acknowledged are not resent.
                        lstAtt_Scan = db.Table<AttendeeScanMaster>().Where(x => x.AttendeeSessionId == strsessionid && x.Flag == (int)FalgEnum.Added).ToList();
                    }
                    // Sessions with nothing pending send no request at all.
                    if (lstAtt_Scan.Count > 0)
                    {
                        var root = new LeadRootObject();
                        root.device_key = ev.DeviceKey;
                        var leadslist = new List<Lead>();
                        foreach (var ld in lstAtt_Scan)
                        {
                            var _lead = new Lead();
                            _lead.guid = ld.AttendeeGUId;
                            _lead.access_key = ld.AttendeeKey;
                            // Produces round-trip ISO 8601 text that carries the local UTC offset
                            // in force at the scan instant, not the current one. A scan taken
                            // before a daylight-saving change keeps its original offset.
                            _lead.scan_time = new DateTimeOffset(ld.AttendeeCreatedOn, TimeZoneInfo.Local.GetUtcOffset(ld.AttendeeCreatedOn)).ToString("o");
                            // A session id that is not numeric throws here. The outer catch then
                            // ends the pass, and later sessions are not uploaded.
                            _lead.session_id = Convert.ToInt32(ld.AttendeeSessionId);
                            var contactinfo = new ContactInfo();
                            contactinfo.fname = ld.AttendeeFirstName;
                            contactinfo.lname = ld.AttendeeLastName;
                            contactinfo.company = ld.AttendeeCompany;
                            contactinfo.job_title = ld.AttendeeJobTitle;
                            contactinfo.email = ld.AttendeeEmail;
                            contactinfo.phone = ld.AttendeePhone;
                            contactinfo.mobile = ld.AttendeeMobile;
                            _lead.contact_info = contactinfo;
                            // A notes object is attached only when there is note text, so leads
                            // without notes leave that field unset.
                            if (!String.IsNullOrEmpty(ld.AttendeeNote))
                            {
                                _lead.notes = new Notes();
                                _lead.notes.note = ld.AttendeeNote;
                            }
                            leadslist.Add(_lead);
                        }
                        root.leads = leadslist;
                        string strLead = Newtonsoft.Json.JsonConvert.SerializeObject(root);
                        ServiceHelper helper = new ServiceHelper();
                        JObject result = null;
                        string json = await helper.PostRequest(strLead, "sync_data", true);
                        // A null, empty or error-page reply leaves every flag as added, so the
                        // same scans are sent again on the next call.
                        if (json != null && json != string.Empty && !json.Contains(AppResource.ErrorPageNotFound) && !json.Contains(AppResource.ErrorInternalServerError))
                        {
                            // A reply that is not valid JSON throws, and the catch abandons the
                            // remaining sessions.
                            result = JObject.Parse(json);
                            // An "authorized" key takes priority: when it is present, whatever its
                            // value, any "leads" in the same reply is ignored and no flags change.
                            if (result["authorized"] != null)
                            {
                                if (!(bool)result["authorized"])
                                {

                                }
                            }
                            else if (result["leads"] != null)
                            {
                                using (var db = new SQLite.SQLiteConnection(GetDBPath(databaseName)))
                                {
                                    // Any reply carrying "leads" marks every scan sent for this
                                    // session as sent, without checking which leads the server
                                    // listed. A row flagged after the read above but before this
                                    // update keeps its flag.
                                    foreach (var ld in lstAtt_Scan)
                                    {
                                        // Each scan is updated by its own AttendeeId, one
                                        // statement per row.
                                        db.Query<AttendeeScanMaster>("update AttendeeScanMaster set Flag = ? WHERE AttendeeId = ?", (int)FalgEnum.NoAction, ld.AttendeeId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers never see an exception and the
                // broadcast below still runs.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            // Sent after the try/catch, so it fires on success, on failure and when nothing was
            // pending.
            Android.App.Application.Context.SendBroadcast(broadcastIntentSessionSyncd);
        }
        /// <summary>
        /// Mirrors the session upload for the access-control tables. Here the server's "leads" list
        /// drives the local changes, and rows missing locally are inserted.
        /// </summary>
        public async Task PostAccessPendingLeadDataToServer()
        {
            try
            {
                List<AccessControl> lstSessions = new List<AccessControl>();
                if (CheckTableExistsOrNot("AccessControl"))
                {
                    using (var db = new SQLite.SQLiteConnection(GetDBPath(databaseName)))
                    {
                        // One AccessControl row per SessionId, picked by the SessionName that
                        // sorts first. It supplies the device key, session name and show name used
                        // below.
                        lstSessions = db.Table<AccessControl>().GroupBy(lr => lr.SessionId).Select(x => x.OrderBy(y => y.SessionName).First()).ToList();
                    }
                }
                foreach (var ev in lstSessions)
                {
                    var strsessionid = ev.SessionId.ToString();
                    // Captured so rows created from the server reply carry the session's show
                    // name.
                    var showName = ev.ShowName;
                    List<AccessAttendeeScanMaster> lstAtt_Scan;
                    using (var db = new SQLite.SQLiteConnection(GetDBPath(databaseName)))
                    {
                        lstAtt_Scan = db.Table<AccessAttendeeScanMaster>().Where(x => x.AttendeeSessionId == strsessionid && x.Flag == (int)FalgEnum.Added).ToList();
                    }
                    if (lstAtt_Scan.Count > 0)
                    {
                        var root = new LeadRootObject();
                        root.device_key = ev.DeviceKey;
                        var leadslist = new List<Lead>();
                        foreach (var ld in lstAtt_Scan)
                        {
                            var _lead = new Lead();
                            _lead.guid = ld.AttendeeGUId;
                            _lead.access_key = ld.AttendeeKey;
                            // AttendeeCreatedOn is stored as text here and is parsed with the
                            // current culture. Text that cannot be parsed throws, and the catch
                            // stops the pass.
                            _lead.scan_time = new DateTimeOffset(Convert.ToDateTime(ld.AttendeeCreatedOn), TimeZoneInfo.Local.GetUtcOffset(Convert.ToDateTime(ld.AttendeeCreatedOn))).ToString("o");
                            _lead.session_id = Convert.ToInt32(ld.AttendeeSessionId);
                            var contactinfo = new ContactInfo();
                            contactinfo.fname = ld.AttendeeFirstName;
                            contactinfo.lname = ld.AttendeeLastName;
                            contactinfo.company = ld.AttendeeCompany;
                            contactinfo.job_title = ld.AttendeeJobTitle;
                            contactinfo.email = ld.AttendeeEmail;
                            contactinfo.phone = ld.AttendeePhone;
                            contactinfo.mobile = ld.AttendeeMobile;
                            _lead.contact_info = contactinfo;
                            if (!String.IsNullOrEmpty(ld.AttendeeNote))
                            {
                                _lead.notes = new Notes();
                                _lead.notes.note = ld.AttendeeNote;
                            }
                            leadslist.Add(_lead);
                        }
                        root.leads = leadslist;
                        string strLead = Newtonsoft.Json.JsonConvert.SerializeObject(root);
                        ServiceHelper helper = new ServiceHelper();
                        JObject result = null;
                        string json = await helper.PostRequest(strLead, "sync_data", true);
                        if (json != null && json != string.Empty && !json.Contains(AppResource.ErrorPageNotFound) && !json.Contains(AppResource.ErrorInternalServerError))
                        {
                            result = JObject.Parse(json);
                            if (result["authorized"] != null)
                            {
                                if (!(bool)result["authorized"])
                                {

                                }
                            }
                            else if (result["leads"] != null)
                            {
                                // Entries for other sessions are skipped. A numeric session_id is
                                // compared through its string form, so 12 matches "12".
                                foreach (var jToken in result["leads"])
                                {
                                    if ((string)jToken["session_id"] == strsessionid)
                                    {
                                        string accessKeyFromDevice = (string)jToken["access_key"];
                                        AccessAttendeeScanMaster data = null;
                                        using (var db = new SQLite.SQLiteConnection(GetDBPath(databaseName)))
                                        {
                                            // Finds the local row for this session and access key.
                                            // When several rows match, the first is used for the
                                            // test, but the updates below apply to all of them.
                                            data = db.Table<AccessAttendeeScanMaster>().Where(t => t.AttendeeSessionId == strsessionid && t.AttendeeKey == accessKeyFromDevice).FirstOrDefault();
                                        }
                                        // Built from server values for both the insert and the
                                        // update. The entry type is fixed to "Authorized" and the
                                        // flag to no action, so an inserted row is not uploaded
                                        // again.
                                        AccessAttendeeScanMaster objAtt = new AccessAttendeeScanMaster();
                                        objAtt.AttendeeGUId = (string)jToken["guid"];
                                        // A lead without "contact_info" throws a null reference
                                        // here, ending the pass.
                                        objAtt.AttendeeFirstName = (string)jToken["contact_info"]["fname"];
                                        objAtt.AttendeeLastName = (string)jToken["contact_info"]["lname"];
                                        objAtt.AttendeeCompany = (string)jToken["contact_info"]["company"];
                                        objAtt.AttendeeJobTitle = (string)jToken["contact_info"]["job_title"];
                                        objAtt.AttendeeEmail = (string)jToken["contact_info"]["email"];
                                        objAtt.AttendeeMobile = (string)jToken["contact_info"]["mobile"];
                                        objAtt.AttendeePhone = (string)jToken["contact_info"]["phone"];
                                        objAtt.AttendeeKey = (string)jToken["access_key"];
                                        objAtt.AttendeeSessionId = strsessionid;
                                        objAtt.AttendeeSessionName = ev.SessionName;
                                        objAtt.AttendeeSessionTime = string.Empty;
                                        objAtt.AttendeeRoom = string.Empty;
                                        objAtt.AttendeeActCode = string.Empty;
                                        objAtt.AttendeeCreatedOn = (string)jToken["scan_time"];
                                        objAtt.AttendeeShowName = showName;
                                        objAtt.AttendeeEntryType = "Authorized";
                                        objAtt.Flag = (int)FalgEnum.NoAction;
                                        // The server knows a lead that this device has no row for,
                                        // so the full server copy is stored.
                                        if (data == null)
                                        {
                                            using (var db = new SQLite.SQLiteConnection(GetDBPath(databaseName)))
                                            {
                                                db.Insert(objAtt);
                                            }

                                        }
                                        else
                                        {
                                            // An existing row is refreshed only when the server
                                            // has an entry_time and the local AttendeeCreatedOn is
                                            // empty. The value written is the server's scan_time,
                                            // not entry_time, and first and last names are left
                                            // unchanged.
                                            if (!String.IsNullOrEmpty((string)jToken["entry_time"]) && String.IsNullOrEmpty(data.AttendeeCreatedOn))
                                            {
                                                using (var db = new SQLite.SQLiteConnection(GetDBPath(databaseName)))
                                                {
                                                    db.Query<AccessAttendeeScanMaster>("update AccessAttendeeScanMaster set AttendeeGUId = ?, AttendeeCompany = ?, AttendeeJobTitle = ?, AttendeeEmail = ?, AttendeeMobile = ?, AttendeePhone = ?, AttendeeCreatedOn = ?, Flag = ? WHERE AttendeeKey = ? and AttendeeSessionId =?", objAtt.AttendeeGUId, objAtt.AttendeeCompany, objAtt.AttendeeJobTitle, objAtt.AttendeeEmail, objAtt.AttendeeMobile, objAtt.AttendeePhone, objAtt.AttendeeCreatedOn, objAtt.Flag, accessKeyFromDevice, strsessionid);
                                                }
                                            }
                                        }
                                        // Runs on every path for a matched lead, including when no
                                        // update was made. Only scans echoed by the server lose
                                        // the added flag; sent scans the server omits stay added
                                        // and are resent later.
                                        using (var db = new SQLite.SQLiteConnection(GetDBPath(databaseName)))
                                        {
                                            db.Query<AccessAttendeeScanMaster>("update AccessAttendeeScanMaster set Flag = ? WHERE AttendeeSessionId = ? and AttendeeKey = ?", (int)FalgEnum.NoAction, strsessionid, accessKeyFromDevice);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed as in the session method, so the access broadcast still
                // follows.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            // Listeners receive this intent even after an error or an empty table.
            Android.App.Application.Context.SendBroadcast(broadcastIntentAccessSyncd);
        }
    }
}
