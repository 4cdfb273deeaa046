/*
 * Uploads the scanned leads that are still marked as added, with one request per show, and then
 * applies the server's reply to the local SQLite database. For each show it reads those leads and
 * builds a LeadRootObject holding contact fields, notes, an optional voice note and photo as
 * prefixed base64, and the stored qualifier answers. It serializes that object and posts it to
 * "sync_data". A usable reply overwrites contact fields for the returned GUIDs, clears the flag on
 * the sent leads, inserts or updates qualifier definitions, and stores a new qualifier timestamp
 * in shared preferences. Any exception ends the whole run and is logged, and the lead-sync
 * broadcast is sent afterwards either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Model;
using Newtonsoft.Json.Linq;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {
        /// <summary>
        /// The returned Task does not fault for errors raised inside, because everything up to the
        /// broadcast sits in one try block whose catch only logs. Awaiting callers therefore cannot
        /// tell success from failure through the Task itself.
        /// </summary>
        public async Task PostLeadScannedJson()
        {
            try
            {


                // If the LeadRetrieval table is missing, this list stays empty, the show loop does
                // nothing, and only the broadcast at the end happens.
                List<LeadRetrieval> lstShows = new List<LeadRetrieval>();
                if (CheckTableExistsOrNot("LeadRetrieval"))
                {
                    using (var database = new SQLite.SQLiteConnection(GetDBPath(databaseName), true))
                    {
                        // Yields one LeadRetrieval row per distinct ShowName. Every row in a group
                        // shares the key being ordered by, so the first row of the group supplies
                        // the DeviceKey and ActivationCode used for that show.
                        lstShows = (from lr in database.Table<LeadRetrieval>()
                                    group lr by lr.ShowName into g
                                    select g.OrderBy(y => y.ShowName).First()).ToList();
                    }
                }

                // Read once, so every show of this run asks for the qualifiers changed since the
                // last run; the new timestamp is taken before the first request, so no change made
                // while this run goes on is missed by the next one.
                string strQualifierTimestamp = ActivationActivity.sharedPreferences.GetString("qualifier_timestamp", null);
                // Local wall-clock time with its current UTC offset, formatted with "o"
                // (round-trip), so the stored string carries seven fractional-second digits and a
                // +hh:mm offset.
                DateTimeOffset localTime =
                    new DateTimeOffset(DateTime.Now, TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));
                string strTimeStamp = localTime.ToString("o");
                // One try block wraps this loop, so a throw while handling one show also skips
                // every show after it.
                foreach (var showdata in lstShows)
                {
                    List<LeadScanMaster> allLeadForTheShow;
                    using (var database = new SQLite.SQLiteConnection(GetDBPath(databaseName), true))
                    {
                        // Only leads still flagged 1 are sent. After a successful reply the flag is
                        // cleared on these leads alone, so a lead scanned while a request is in
                        // flight stays flagged for the next upload.
                        allLeadForTheShow = database.Table<LeadScanMaster>().Where(x =>
                            x.LeadShowName == showdata.ShowName && x.Flag == (int)FalgEnum.Added).ToList();
                    }

                    // Shows with nothing to send make no request, so their reply-driven qualifier
                    // updates and the timestamp save do not happen for them in this run.
                    if (allLeadForTheShow.Count == 0)
                    {
                        continue;
                    }

                    LeadRootObject RootObject = new LeadRootObject();
                    RootObject.device_key = showdata.DeviceKey;
                    // On the first run the preference is absent and GetString returns null, so the
                    // request carries a null qualifier_timestamp.
                    RootObject.qualifier_timestamp = strQualifierTimestamp;
                    List<Lead> leadObjs = new List<Lead>();

                    foreach (LeadScanMaster ld in allLeadForTheShow)
                    {
                        Lead leadObj = new Lead();
                        leadObj.guid = ld.LeadGUId;
                        leadObj.access_key = ld.LeadKey;
                        leadObj.session_id = null; // open for future developement Not used at the momment 
                        ContactInfo contactInfo = new ContactInfo();
                        contactInfo.fname = ld.LeadFirstName;
                        contactInfo.lname = ld.LeadLastName;
                        contactInfo.company = ld.LeadCompany;
                        contactInfo.job_title = ld.LeadJobTitle;
                        contactInfo.email = ld.LeadEmail;
                        contactInfo.phone = ld.LeadPhone;
                        contactInfo.mobile = ld.LeadMobile;
                        contactInfo.address = ld.LeadAddress;
                        contactInfo.address2 = ld.LeadAddress2;
                        contactInfo.city = ld.LeadCity;
                        contactInfo.state = ld.LeadState;
                        contactInfo.zip = ld.LeadZip;
                        contactInfo.country = ld.LeadCountry;
                        leadObj.contact_info = contactInfo;

                        Notes notesObject = new Notes();

                        notesObject.note = ld.LeadNotes;
                        string strLeadId = ld.LeadId.ToString();
                        // Voice notes are looked up under the package's files/LeadVoiceNote/
                        // folder on the external storage root, named by the numeric LeadId.
                        string strPath =
                            Android.OS.Environment.GetExternalStoragePublicDirectory(string.Empty).ToString() +
                            "/Android/data/" + Application.Context.PackageName + "/files/LeadVoiceNote/";
                        // For example, LeadId 42 gives "42" followed by
                        // AppResource.VoiceMemoExtension.
                        var strFileName = String.Format("{0}" + AppResource.VoiceMemoExtension, strLeadId);
                        var fullPath = System.IO.Path.Combine(strPath, strFileName);

                        // Stays null when no recording exists, so voice_note goes out as null for
                        // that lead.
                        string audioBase64filenameWithPrefix = null;
                        if (System.IO.File.Exists(fullPath))
                        {
                            // The whole file is loaded into memory and then grows by about a third
                            // as base64, so each recording adds its full size to the request body.
                            byte[] audiofileAsBytes = System.IO.File.ReadAllBytes(fullPath);
                            string audioBase64File = System.Convert.ToBase64String(audiofileAsBytes);
                            // The MIME prefix from AppResource is concatenated directly in front
                            // of the base64 text, with no separator added here.
                            audioBase64filenameWithPrefix = AppResource.MimeTypeAac + audioBase64File;
                        }

                        notesObject.voice_note = audioBase64filenameWithPrefix;
                        leadObj.notes = notesObject;

                        List<Qualifier> listQualifier = new List<Qualifier>();
                        List<QualifierResponseEntity> lstQualifierResponse;
                        // Answers are matched by the numeric LeadId, not the GUID. A lead with no
                        // answers sends an empty qualifiers list, not null.
                        using (var database1 = new SQLite.SQLiteConnection(GetDBPath(databaseName), true))
                        {
                            lstQualifierResponse = database1.Table<QualifierResponseEntity>()
                                .Where(x => x.LeadId == ld.LeadId).ToList();
                        }

                        foreach (var qrEntity in lstQualifierResponse)
                        {
                            listQualifier.Add(new Qualifier()
                            {
                                question_id = qrEntity.QuestionId,
                                answer = qrEntity.Answer
                            });
                        }

                        leadObj.qualifiers = listQualifier;
                        var strLeadPhotoDirectory =
                            Android.OS.Environment.GetExternalStoragePublicDirectory(string.Empty).ToString() +
                            "/Android/data/" + Application.Context.PackageName + "/files/LeadPhoto/";
                        // The photo path is built the same way as the voice note path. For
                        // example, LeadId 42 gives LeadPhoto/42 followed by
                        // AppResource.pngExtension.
                        string strLeadPhotoFileName = strLeadPhotoDirectory + ld.LeadId.ToString() +
                                                      AppResource.pngExtension;
                        string pngBase64FileNameWithPrefix = null;
                        if (System.IO.File.Exists(strLeadPhotoFileName))
                        {
                            byte[] pngfileAsBytes = System.IO.File.ReadAllBytes(strLeadPhotoFileName);
                            string pngBase64File = System.Convert.ToBase64String(pngfileAsBytes);
                            pngBase64FileNameWithPrefix = AppResource.MimeTypePng + pngBase64File;
                        }

                        leadObj.photo = pngBase64FileNameWithPrefix;
                        // The "s" format gives yyyy-MM-ddTHH:mm:ss with no offset or fraction,
                        // unlike the "o" form used for the qualifier timestamp.
                        leadObj.scan_time = string.Format("{0:s}", ld.LeadCreatedOn);
                        leadObjs.Add(leadObj);
                    }

                    RootObject.leads = leadObjs;

                    var strJson = Newtonsoft.Json.JsonConvert.SerializeObject(RootObject);
                    ServiceHelper _service = new ServiceHelper();
                    JObject jsonobj = null;
                    // Control returns here once the post completes. Until a usable reply is
                    // applied below, the sent leads keep their added flag and are sent again on
                    // the next run.
                    var responseData = await _service.PostRequest(strJson, "sync_data", true);


                    // A null or empty reply skips all local updates for this show, including
                    // clearing flags and saving the timestamp.
                    if (responseData != null && responseData != string.Empty)
                    {
                        // The reply is screened only for these two error markers as substrings.
                        // Any other text goes to JObject.Parse, and non-JSON text throws there,
                        // ending the run in the catch.
                        if (!(responseData.Contains(AppResource.ErrorPageNotFound) ||
                              responseData.Contains(AppResource.ErrorInternalServerError)))
                        {
                            // The new timestamp is saved only once the reply's qualifiers are
                            // applied, so if parsing or an update below throws, the next request
                            // still carries the old timestamp.
                            jsonobj = JObject.Parse(responseData);
                            // If the reply has no "leads" key, the flags are left set, although
                            // the qualifier section below can still run.
                            if (jsonobj["leads"] != null)
                            {
                                // The explicit cast throws if "leads" is present but not an array.
                                var leads_obj = (JArray) jsonobj["leads"];
                                for (int i = 0; i < leads_obj.Count; i++)
                                {
                                    using (var database = new SQLite.SQLiteConnection(GetDBPath(databaseName), true))
                                    {
                                        // The GUID returned by the server is the only key used to
                                        // find the local row.
                                        var guid = (string) jsonobj["leads"][i]["guid"];
                                        var scanquerySql =
                                            database.Table<LeadScanMaster>().Where(x => x.LeadGUId == guid).ToList();

                                        // A returned GUID with no local row is ignored; nothing is
                                        // inserted for it.
                                        if (scanquerySql.Count > 0)
                                        {
                                            //scan lead  
                                            var scanleadSql =
                                                "update LeadScanMaster set LeadFirstName = ?, LeadLastName = ?,LeadCompany=?,LeadJobTitle=?, LeadEmail = ?, LeadPhone = ?, LeadMobile = ? ,LeadAddress=? , LeadAddress2=?, LeadCity=?, LeadState=?, LeadZip=?, LeadCountry=? WHERE LeadGUId = ?";
                                            // Query is used here only to run the UPDATE, and its
                                            // result is discarded. A field absent from
                                            // contact_info casts to null and is written as NULL
                                            // over the local value.
                                            database.Query<LeadScanMaster>(scanleadSql,
                                                (string) jsonobj["leads"][i]["contact_info"]["fname"],
                                                (string) jsonobj["leads"][i]["contact_info"]["lname"],
                                                (string) jsonobj["leads"][i]["contact_info"]["company"],
                                                (string) jsonobj["leads"][i]["contact_info"]["job_title"],
                                                (string) jsonobj["leads"][i]["contact_info"]["email"],
                                                (string) jsonobj["leads"][i]["contact_info"]["phone"],
                                                (string) jsonobj["leads"][i]["contact_info"]["mobile"],
                                                (string) jsonobj["leads"][i]["contact_info"]["address"],
                                                (string) jsonobj["leads"][i]["contact_info"]["address2"],
                                                (string) jsonobj["leads"][i]["contact_info"]["city"],
                                                (string) jsonobj["leads"][i]["contact_info"]["state"],
                                                (string) jsonobj["leads"][i]["contact_info"]["zip"],
                                                (string) jsonobj["leads"][i]["contact_info"]["country"],
                                                guid);
                                        }
                                    }
                                }

                                using (var database = new SQLite.SQLiteConnection(GetDBPath(databaseName), true))
                                {
                                    // Clears the flag for every lead sent in this upload, not just
                                    // the GUIDs returned, so leads the server left out of the reply
                                    // are still marked synced.
                                    foreach (LeadScanMaster ld in allLeadForTheShow)
                                    {
                                        // Sets each sent lead's Flag to NoAction by LeadId, so the
                                        // next run's Where on FalgEnum.Added no longer selects it.
                                        database.Query<LeadScanMaster>("update LeadScanMaster set Flag = ? WHERE LeadId = ?" , (int)FalgEnum.NoAction , ld.LeadId);
                                    }
                                }
                            }

                            // This section runs whether or not the reply contained "leads".
                            if (jsonobj["qualifiers"] != null)
                            {
                                // One entity object is reused for every qualifier. Each field is
                                // reassigned on every pass, and strOption is reset, so values from
                                // the previous qualifier do not carry over.
                                QualifierEntity qualifierEntity = new QualifierEntity();
                                var qualifiers_obj = (JArray) jsonobj["qualifiers"];

                                // An empty qualifiers array skips the loop, but the timestamp
                                // below is still saved.
                                if (qualifiers_obj.Count >= 1)
                                {
                                    string strOption = null;

                                    for (int i = 0; i < qualifiers_obj.Count; i++)
                                    {
                                        using (var database = new SQLite.SQLiteConnection(GetDBPath(databaseName),
                                            true))
                                        {
                                            strOption = null;
                                            // Casting a missing or null "id" or "sort_order" to
                                            // int throws, which abandons the run before the
                                            // timestamp is saved.
                                            qualifierEntity.QuestionId =
                                                (int) jsonobj["qualifiers"][i]["id"];
                                            qualifierEntity.Question =
                                                (string) jsonobj["qualifiers"][i]["field_name"];
                                            qualifierEntity.FieldType =
                                                (string) jsonobj["qualifiers"][i]["field_type"];
                                            qualifierEntity.ReservationId =
                                                (string) jsonobj["qualifiers"][i][
                                                    "reservation_id"];
                                            qualifierEntity.SortOrder =
                                                (int) jsonobj["qualifiers"][i]["sort_order"];
                                            qualifierEntity.NumberMax =
                                                (string) jsonobj["qualifiers"][i]["number_max"];
                                            qualifierEntity.NumberMin =
                                                (string) jsonobj["qualifiers"][i]["number_min"];
                                            qualifierEntity.CreatedAt =
                                                (string) jsonobj["qualifiers"][i]["created_at"];
                                            qualifierEntity.UpdatedAt =
                                                (string) jsonobj["qualifiers"][i]["updated_at"];

                                            if (jsonobj["qualifiers"][i]["options"] != null)
                                            {
                                                var qualifiers_options_obj =
                                                    (JArray) jsonobj["qualifiers"][i]["options"];
                                                for (int e = 0; e < qualifiers_options_obj.Count; e++)
                                                {
                                                    // Joins the options with '|' and leaves a trailing
                                                    // bar. For example, ["Yes","No"] builds "Yes|No|".
                                                    strOption = strOption + (string) qualifiers_options_obj.ElementAt(e) +
                                                                "|";
                                                }
                                            }

                                            // Strips the final bar, so "Yes|No|" becomes "Yes|No".
                                            // If there is no options key, or the array is empty,
                                            // strOption stays null and Options is stored as null.
                                            if (strOption != null)
                                            {
                                                int index = strOption.LastIndexOf('|');
                                                strOption = strOption.Substring(0, index);
                                            }

                                            qualifierEntity.Options = strOption;

                                            // These come from the show's first LeadRetrieval row,
                                            // chosen in the grouping query at the top.
                                            qualifierEntity.ActivationCode = showdata.ActivationCode;
                                            qualifierEntity.ShowName = showdata.ShowName;
                                            qualifierEntity.Flag = (int)FalgEnum.NoAction;


                                            // An existing qualifier is found by QuestionId alone,
                                            // regardless of which show it was stored under.
                                            var responseQualifierSql = database.Table<QualifierEntity>()
                                                .Where(x => x.QuestionId == qualifierEntity.QuestionId).ToList();

                                            if (responseQualifierSql.Count > 0)
                                            {
                                                //update Qualifier of show
                                                var sqlupdateQualifierResponse =
                                                    "update QualifierEntity set Question = ?, FieldType = ?, Options = ? WHERE QuestionId = ?";
                                                // Only Question, FieldType and Options are
                                                // refreshed. The stored SortOrder, NumberMin,
                                                // NumberMax, ReservationId, dates, ShowName and
                                                // ActivationCode keep their earlier values.
                                                database.Query<QualifierEntity>(sqlupdateQualifierResponse,
                                                    qualifierEntity.Question, qualifierEntity.FieldType,
                                                    qualifierEntity.Options, qualifierEntity.QuestionId);
                                            }
                                            else
                                            {
                                                // New qualifiers are stored with every field from
                                                // the reply and Flag set to NoAction.
                                                database.Insert(qualifierEntity);
                                            }
                                        }
                                    }
                                }

                                // The save happens once per show whose reply had a "qualifiers"
                                // key. Later shows in the same run still send the value read
                                // before the loop.
                                var editor = ActivationActivity.sharedPreferences.Edit();
                                editor.PutString("qualifier_timestamp", strTimeStamp);
                                editor.Commit();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only logs the error. The leads that were not synced keep their flag, so the next
                // call retries them.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(),
                    ex);
            }

            // Sent after the try/catch completes, so listeners are notified after both successful
            // and failed runs.
            Android.App.Application.Context.SendBroadcast(broadcastIntentLeadSyncd);
        }


    }
}
