/*
 * Uploads locally stored attendee scans to the server, one request per session that has pending
 * scans, and marks them as sent once the server answers with leads. It reads one row per session
 * from SessionTracking, loads that session's AttendeeScanMaster rows flagged Added, maps them into
 * a LeadRootObject carrying the session's device key, and posts the JSON to "sync_data". A new
 * SQLite connection is opened for each read and for the update, so no connection is held across
 * the awaited network call. Any exception ends the whole run and is logged, and the sync broadcast
 * is sent afterwards either way.
 */
using Android.App;
using SydeNex.Droid.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using AlertDialog = Android.App.AlertDialog;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {
        public async System.Threading.Tasks.Task PostSyncAttendeeData()
        {
            try
            {
                List<SessionTracking> lstSessions = new List<SessionTracking>();

                // Without this table the session list stays empty, so no request is made and only
                // the broadcast at the end is sent.
                if (CheckTableExistsOrNot("SessionTracking"))
                {
                    using (SQLiteConnection db = new SQLiteConnection(GetDBPath(databaseName), true))
                    {
                        // Groups rows by SessionId and keeps the row with the lowest SessionName
                        // in each group, so duplicate rows for a session still give one request;
                        // that row's DeviceKey is the one sent.
                        lstSessions = db.Table<SessionTracking>().GroupBy(lr => lr.SessionId).Select(x => x.OrderBy(y => y.SessionName).First()).ToList();
                    }
                }

                foreach (var sessionTracking in lstSessions)
                {
                    // AttendeeSessionId holds text, so the id is compared as a string here and
                    // turned back into an int for session_id below.
                    var strSessionId = sessionTracking.SessionId.ToString();

                    List<AttendeeScanMaster> lstTemp;
                    using (SQLiteConnection db = new SQLiteConnection(GetDBPath(databaseName), true))
                    {
                        lstTemp = db.Table<AttendeeScanMaster>().Where(x => x.AttendeeSessionId == strSessionId && x.Flag == (int)FalgEnum.Added).ToList();
                    }

                    // A session with no Added scans sends nothing.
                    if (lstTemp.Count > 0)
                    {
                        LeadRootObject objLeadRootObject = new LeadRootObject();
                        objLeadRootObject.device_key = sessionTracking.DeviceKey;
                        List<Lead> leadList = new List<Lead>();

                        foreach (var item in lstTemp)
                        {
                            Lead lead = new Lead();
                            lead.guid = item.AttendeeGUId;
                            lead.access_key = item.AttendeeKey;
                            // Pairs the stored local time with the UTC offset in force at that
                            // moment and writes round-trip ISO 8601, so a local 14:30 at UTC-05:00
                            // ends in T14:30:00.0000000-05:00.
                            lead.scan_time = new DateTimeOffset(item.AttendeeCreatedOn, TimeZoneInfo.Local.GetUtcOffset(item.AttendeeCreatedOn)).ToString("o");
                            // Convert.ToInt32 throws on non-numeric text, which ends the run in
                            // the catch below.
                            lead.session_id = Convert.ToInt32(item.AttendeeSessionId);
                            ContactInfo contactInfo = new ContactInfo();
                            contactInfo.fname = item.AttendeeFirstName;
                            contactInfo.lname = item.AttendeeLastName;
                            contactInfo.email = item.AttendeeEmail;
                            contactInfo.phone = item.AttendeePhone;
                            contactInfo.mobile = item.AttendeeMobile;
                            lead.contact_info = contactInfo;
                            // notes is left null when the scan has no note text.
                            if (!string.IsNullOrEmpty(item.AttendeeNote))
                            {
                                lead.notes = new Notes();
                                lead.notes.note = item.AttendeeNote;
                            }
                            leadList.Add(lead);

                        }
                        objLeadRootObject.leads = leadList;

                        string jsonObj = JsonConvert.SerializeObject(objLeadRootObject);

                        var strResponse = await new ServiceHelper().PostRequest(jsonObj, "sync_data", true);

                        // A null or empty reply, or one containing the not-found or server-error
                        // text, leaves the rows flagged Added, so they are sent again on the next
                        // run.
                        if (strResponse != null && strResponse != string.Empty && !strResponse.Contains(AppResource.ErrorPageNotFound) && !strResponse.Contains(AppResource.ErrorInternalServerError))
                        {
                            JObject jsonAttendeeData = JObject.Parse(strResponse);
                            // A response that carries "authorized" never clears flags, whatever
                            // its value. Only a response with "leads" marks the scans of this
                            // request as sent.
                            if (jsonAttendeeData["authorized"] != null)
                            {
                                if (!(bool)jsonAttendeeData["authorized"])
                                {
                                }
                            }
                            else if (jsonAttendeeData["leads"] != null)
                            {
                                using (SQLiteConnection db = new SQLiteConnection(GetDBPath(databaseName), true))
                                {
                                    foreach (var item in lstTemp)
                                    {
                                        // Only rows read before the request are reset to NoAction,
                                        // so scans added while the upload was in flight keep Added
                                        // for the next sync.
                                        db.Query<AttendeeScanMaster>("update AttendeeScanMaster set Flag = ? WHERE AttendeeId = ?", (int)FalgEnum.NoAction, item.AttendeeId);
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // An error in one session also skips every later session for this run.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            // Sent after success and failure alike, so listeners learn that the sync pass ended.
            Android.App.Application.Context.SendBroadcast(broadcastIntentSessionSyncd);
        }
    }
}
