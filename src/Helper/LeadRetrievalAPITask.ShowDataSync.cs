/*
 * Uploads locally scanned leads to the server one show at a time and merges the server's reply
 * back into the local SQLite database. Shows come from the LeadRetrieval table. For each show, the
 * leads still flagged as added are packed into one JSON post with their contact fields, notes,
 * base64 voice note and photo files, and qualifier answers. A usable reply overwrites the contact
 * fields of known leads by guid, clears their upload flag, upserts the returned qualifier
 * questions and stores a new qualifier timestamp. Any exception ends the whole run and is logged,
 * and broadcastIntentLeadSyncd is sent either way.
 */
using Android.App;
using Android.Content;
using Android.OS;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Model;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using Android.Runtime;
using Newtonsoft.Json.Linq;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {
        /// <summary>
        /// Each show's post is awaited before the next show's leads are read. A failure on one show
        /// therefore leaves earlier shows fully synced and later shows untouched.
        /// </summary>
        public async Task SyncShowData()
        {
            try
            {
                List<LeadRetrieval> showdata = new List<LeadRetrieval>();
                if (CheckTableExistsOrNot("LeadRetrieval"))
                {
                    using (var conn = new SQLiteConnection(utility.GetDBPath(databaseName), true))
                    {
                        // Grouping by ShowName keeps one LeadRetrieval row per show. That row's
                        // DeviceKey and ActivationCode stand for the whole show below, so if a
                        // show has several rows, only one of them is used.
                        showdata = conn.Table<LeadRetrieval>().GroupBy(lr => lr.ShowName).Select(x => x.OrderBy(y => y.ShowName).First()).ToList();
                    }
                }

                // The timestamp saved after the previous successful sync is sent back for every
                // show of this run, null on the first run. The new one is taken before the first
                // request, so no qualifier change made while this run goes on is missed.
                var qualifier_timestamp = ActivationActivity.sharedPreferences.GetString("qualifier_timestamp", null);
                // The offset is looked up for the current local time, so the stored string carries
                // the device's offset at that moment, daylight saving included.
                DateTimeOffset dto = new DateTimeOffset(DateTime.Now, TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));
                var timestamp = dto.ToString("o");

                // If the LeadRetrieval table does not exist, showdata is still empty here and the
                // run goes straight to the broadcast.
                foreach (LeadRetrieval showdatum in showdata)
                {
                    List<LeadScanMaster> ls;

                    using (var conn = new SQLiteConnection(utility.GetDBPath(databaseName), true))
                    {
                        // Only leads of this show that are still flagged as added are picked up.
                        // Leads already uploaded carry NoAction after a successful sync and are
                        // not sent again.
                        ls = conn.Table<LeadScanMaster>().Where(x => x.LeadShowName == showdatum.ShowName && x.Flag == (int)FalgEnum.Added).ToList();
                    }

                    // A show with no pending leads sends no request. Its qualifiers are therefore
                    // not refreshed in this run, and it cannot save the new timestamp.
                    if (ls.Count == 0)
                        continue;

                    var lead_root_object = new LeadRootObject();
                    lead_root_object.device_key = showdatum.DeviceKey;

                    lead_root_object.qualifier_timestamp = qualifier_timestamp;

                    List<Lead> leads = new List<Lead>();
                    foreach (var ld in ls)
                    {
                        var lead = new Lead();
                        lead.guid = ld.LeadGUId;
                        lead.access_key = ld.LeadKey;
                        lead.session_id = null;

                        var cinfo = new ContactInfo();
                        cinfo.fname = ld.LeadFirstName;
                        cinfo.lname = ld.LeadLastName;
                        cinfo.email = ld.LeadEmail;
                        cinfo.phone = ld.LeadPhone;
                        cinfo.mobile = ld.LeadMobile;
                        cinfo.address = ld.LeadAddress;
                        cinfo.address2 = ld.LeadAddress2;
                        cinfo.city = ld.LeadCity;
                        cinfo.state = ld.LeadState;
                        cinfo.zip = ld.LeadZip;
                        cinfo.country = ld.LeadCountry;
                        lead.contact_info = cinfo;

                        var notes = new Notes();
                        notes.note = ld.LeadNotes;

                        // Voice note and photo files are found by LeadId, not by guid. For
                        // example, lead 42 maps to LeadVoiceNote/42 plus the voice memo extension,
                        // under the app's files folder on external storage.
                        var fileId = ld.LeadId.ToString();
                        //Path to save the file in local folder
                        var voicepath = Android.OS.Environment.GetExternalStoragePublicDirectory(string.Empty).ToString() +
                            "/Android/data/" + Application.Context.PackageName + "/files/" +
                            "LeadVoiceNote/";

                        var name = string.Format("{0}" + AppResource.VoiceMemoExtension, fileId);
                        var path = System.IO.Path.Combine(voicepath, name);

                        //File to Base 64
                        string base64VoiceNote = null;
                        // A missing file leaves voice_note null rather than failing the lead. An
                        // existing file is read whole into memory, encoded, and prefixed with the
                        // MimeTypeAac resource string.
                        if (File.Exists(path))
                        {
                            base64VoiceNote = Convert.ToBase64String(File.ReadAllBytes(path));
                            base64VoiceNote = AppResource.MimeTypeAac + base64VoiceNote;
                        }

                        notes.voice_note = base64VoiceNote;
                        lead.notes = notes;

                        var qualifiers = new List<Qualifier>();

                        var qrElist = new List<QualifierResponseEntity>();
                        using (var conn = new SQLiteConnection(utility.GetDBPath(databaseName), true))
                        {
                            // Every stored answer of this lead is sent, matched by LeadId, with
                            // one connection opened and closed per lead.
                            qrElist = conn.Table<QualifierResponseEntity>().Where(x => x.LeadId == ld.LeadId).ToList();
                        }

                        foreach (var qr in qrElist)
                        {
                            qualifiers.Add(new Qualifier() { question_id = qr.QuestionId, answer = qr.Answer });
                        }
                        lead.qualifiers = qualifiers;

                        //File to Base 64
                        var ph_path = Android.OS.Environment.GetExternalStoragePublicDirectory(string.Empty).ToString() +
                            "/Android/data/" + Application.Context.PackageName + "/files/" +
                            "LeadPhoto/" + ld.LeadId + AppResource.pngExtension;

                        string base64String = null;
                        // The photo follows the same rule as the voice note: a missing png leaves
                        // photo null, and an existing one is prefixed with the MimeTypePng
                        // resource string.
                        if (File.Exists(ph_path))
                        {
                            base64String = Convert.ToBase64String(File.ReadAllBytes(ph_path));
                            base64String = AppResource.MimeTypePng + base64String;
                        }

                        lead.photo = base64String;
                        // The s format gives the sortable local form yyyy-MM-ddTHH:mm:ss, with no
                        // fractions and no offset, unlike the qualifier timestamp.
                        lead.scan_time = string.Format("{0:s}", ld.LeadCreatedOn);
                        leads.Add(lead);
                    }//end loop
                    lead_root_object.leads = leads;
                    var leaddatajsonstr = JsonConvert.SerializeObject(lead_root_object);
                    var ServiceHelper = new ServiceHelper();
                    var res = await ServiceHelper.PostRequest(leaddatajsonstr, "sync_data", true);
                    // A null, empty or error-page reply falls through with no local change. These
                    // leads then keep their added flag and are sent again on the next run, and the
                    // saved timestamp stays as it was.
                    if (res != null && !(res == string.Empty) && !res.Contains(AppResource.ErrorPageNotFound) && !res.Contains(AppResource.ErrorInternalServerError))
                    {
                        // The new timestamp, local time with its offset in round-trip form, e.g.
                        // 2019-05-14T09:30:00.0000000+02:00, is saved only once the reply's
                        // qualifiers are applied, so a parse error leaves the old one.

                        var obj_res = Newtonsoft.Json.Linq.JObject.Parse(res);

                        if (obj_res["leads"] != null)
                        {
                            JArray lead_response_json = (JArray)obj_res["leads"];
                            var guid = string.Empty;
                            for (int g = 0; g < lead_response_json.Count; g++)
                            {
                                using (var conn = new SQLiteConnection(utility.GetDBPath(databaseName), true))
                                {
                                    guid = (string)obj_res["leads"][g]["guid"];
                                    // Only guids that already exist locally are updated; a lead in
                                    // the reply that the device does not hold is ignored, not
                                    // inserted. Each contact field is overwritten with the reply's
                                    // value, and a field missing from contact_info is written as
                                    // null by the string cast.
                                    if (conn.Table<LeadScanMaster>().Where(x => x.LeadGUId == guid).ToList().Count > 0)
                                    {
                                        conn.Query<LeadScanMaster>("update LeadScanMaster set LeadFirstName = ?, LeadLastName = ?, LeadEmail = ?, LeadPhone = ?, LeadMobile = ? ,LeadAddress=? , LeadAddress2=?, LeadCity=?, LeadState=?, LeadZip=?, LeadCountry=? WHERE LeadGUId = ?", (string)obj_res["leads"][g]["contact_info"]["fname"],
                                            (string)obj_res["leads"][g]["contact_info"]["lname"], (string)obj_res["leads"][g]["contact_info"]["email"],
                                            (string)obj_res["leads"][g]["contact_info"]["phone"], (string)obj_res["leads"][g]["contact_info"]["mobile"], (string)obj_res["leads"][g]["contact_info"]["address"]
                                            , (string)obj_res["leads"][g]["contact_info"]["address2"], (string)obj_res["leads"][g]["contact_info"]["city"], (string)obj_res["leads"][g]["contact_info"]["state"],
                                            (string)obj_res["leads"][g]["contact_info"]["zip"], (string)obj_res["leads"][g]["contact_info"]["country"], guid);
                                    }
                                }
                            }

                            using (var conn = new SQLiteConnection(utility.GetDBPath(databaseName), true))
                            {
                                // Clears the upload flag of the leads sent only when the reply
                                // held "leads", so a reply without that key leaves them flagged
                                // for resending, and a lead flagged meanwhile stays flagged.
                                foreach (var ld in ls)
                                {
                                    conn.Query<LeadScanMaster>("update LeadScanMaster set Flag = ? WHERE LeadId = ?", (int)FalgEnum.NoAction, ld.LeadId);
                                }
                            }
                        }

                        if (obj_res["qualifiers"] != null)
                        {
                            var qualifierEntity = new QualifierEntity();

                            JArray qualifier_response_json = (JArray)obj_res["qualifiers"];
                            string show_name = showdatum.ShowName;

                            // An empty qualifiers array writes nothing but still reaches the
                            // timestamp save below.
                            if (qualifier_response_json.Count >= 1)
                            {
                                for (int q = 0; q < qualifier_response_json.Count; q++)
                                {
                                    using (var conn = new SQLiteConnection(utility.GetDBPath(databaseName), true))
                                    {
                                        string options = null;

                                        // The int casts throw if id or sort_order is missing or
                                        // null. That ends the whole run through the catch block
                                        // before the timestamp is saved.
                                        qualifierEntity.QuestionId = (int)obj_res["qualifiers"][q]["id"];
                                        qualifierEntity.Question = (string)obj_res["qualifiers"][q]["field_name"];
                                        qualifierEntity.FieldType = (string)obj_res["qualifiers"][q]["field_type"];
                                        qualifierEntity.ReservationId = (string)obj_res["qualifiers"][q]["reservation_id"];
                                        qualifierEntity.SortOrder = (int)obj_res["qualifiers"][q]["sort_order"];
                                        qualifierEntity.NumberMax = (string)obj_res["qualifiers"][q]["number_max"];
                                        qualifierEntity.NumberMin = (string)obj_res["qualifiers"][q]["number_min"];
                                        qualifierEntity.CreatedAt = (string)obj_res["qualifiers"][q]["created_at"];
                                        qualifierEntity.UpdatedAt = (string)obj_res["qualifiers"][q]["updated_at"];

                                        if (obj_res["qualifiers"][q]["options"] != null)
                                        {
                                            var results = (JArray)obj_res["qualifiers"][q]["options"];
                                            // Options are joined with a pipe after each entry. For
                                            // example, ["Yes","No"] builds "Yes|No|".
                                            for (var opt = 0; opt < results.Count; opt++)
                                            {
                                                options = options + (string)results.ElementAt(opt) + "|";
                                            }
                                        }

                                        // The last pipe is cut off, so "Yes|No|" becomes "Yes|No".
                                        // With no options key or an empty array, options stays
                                        // null, so the stored Options is null, not an empty
                                        // string.
                                        if (options != null)
                                        {
                                            var index = options.LastIndexOf('|');
                                            options = options.Substring(0, index);
                                        }
                                        qualifierEntity.Options = options;
                                        // ActivationCode, ShowName and the NoAction flag come from
                                        // this run's show, not from the reply.
                                        qualifierEntity.ActivationCode = showdatum.ActivationCode;
                                        qualifierEntity.ShowName = showdatum.ShowName;
                                        qualifierEntity.Flag = (int)FalgEnum.NoAction;


                                        //if this qualifier id exists in local db --- update else --- insert
                                        if (conn.Table<QualifierEntity>().Where(x => x.QuestionId == qualifierEntity.QuestionId).ToList().Count > 0)
                                        {
                                            conn.Query<QualifierEntity>("update QualifierEntity set Question = ?, FieldType = ?, Options = ? WHERE QuestionId = ?", qualifierEntity.Question, qualifierEntity.FieldType, qualifierEntity.Options, qualifierEntity.QuestionId);
                                        }

                                        else
                                        {
                                            conn.Insert(qualifierEntity);
                                        }
                                    }
                                }
                            }
                            // The same timestamp, taken before the loop, is written for each show
                            // whose reply held qualifiers. Commit writes the preference
                            // synchronously before the next show is handled.
                            ActivationActivity.sharedPreferences.Edit().PutString("qualifier_timestamp", timestamp).Commit();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether from the database, the file reads, the post or the JSON
                // parsing, ends the loop over shows. Work already written for earlier shows,
                // including cleared flags and a saved timestamp, is kept.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

            // The broadcast is sent after both success and failure, so listeners learn only that
            // the run ended, not whether it succeeded.
            Application.Context.SendBroadcast(broadcastIntentLeadSyncd);

        }
    }
}
