// Stand-in of the app's API server: its data (seed.json plus what devices posted), kept in memory and optionally saved to a JSON file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LeadServer
{
    public static class Modes
    {
        public const string LeadRetrieval = "Lead Retrieval";
        public const string SessionTracking = "Session Tracking";
        public const string AccessControl = "Access Control";
    }

    public class AppVersion
    {
        public string app_type { get; set; }
        public string minimum_version { get; set; }
        public string url { get; set; }
    }

    public class Show
    {
        public string id { get; set; }
        public string show_name { get; set; }
        /// <summary>Text; "{+2d:MMMM d}" style parts are replaced by dates relative to the server's start.</summary>
        public string show_dates { get; set; }
        public string show_location { get; set; }
        public string help_text { get; set; }
        /// <summary>A time spec (see Store.ResolveTime), sent as yyyy-MM-dd; null = never.</summary>
        public string disable_date { get; set; }
        public string scan_options { get; set; }
    }

    public class QualifierDef
    {
        public int id { get; set; }
        public string field_name { get; set; }
        public string field_type { get; set; }
        public string reservation_id { get; set; }
        public int sort_order { get; set; }
        public string number_max { get; set; }
        public string number_min { get; set; }
        public DateTimeOffset created_at { get; set; }
        public DateTimeOffset updated_at { get; set; }
        public List<string> options { get; set; } = new List<string>();
    }

    public class Recipient
    {
        public string fname { get; set; }
        public string lname { get; set; }
        public string email { get; set; }
    }

    public class Exhibitor
    {
        public string id { get; set; }
        public string show_id { get; set; }
        public string exhibitor_name { get; set; }
        public string exhibitor_booth { get; set; }
        public List<QualifierDef> qualifiers { get; set; } = new List<QualifierDef>();
        /// <summary>The default recipients every new device of this exhibitor starts with.</summary>
        public List<Recipient> distribution { get; set; } = new List<Recipient>();
    }

    public class Session
    {
        public int session_id { get; set; }
        public string show_id { get; set; }
        public string session_name { get; set; }
        public string session_room { get; set; }
        /// <summary>Time specs (see Store.ResolveTime), e.g. "-01:00" = an hour before the server started.</summary>
        public string start { get; set; }
        public string end { get; set; }
        /// <summary>Access keys of the attendees allowed in (access control).</summary>
        public List<string> authorized { get; set; } = new List<string>();
    }

    public class ContactInfo
    {
        public string fname { get; set; }
        public string lname { get; set; }
        public string company { get; set; }
        public string job_title { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string mobile { get; set; }
        public string address { get; set; }
        public string address2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string country { get; set; }

        public static readonly string[] Fields =
        {
            "fname", "lname", "company", "job_title", "email", "phone", "mobile",
            "address", "address2", "city", "state", "zip", "country"
        };

        public string Get(string field)
        {
            return (string)typeof(ContactInfo).GetProperty(field).GetValue(this);
        }

        public void Set(string field, string value)
        {
            typeof(ContactInfo).GetProperty(field).SetValue(this, value);
        }
    }

    public class Attendee : ContactInfo
    {
        public string access_key { get; set; }
    }

    public class DefaultProfile
    {
        public string fname { get; set; }
        public string lname { get; set; }
        public string company { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
    }

    public class Configuration
    {
        public bool sound { get; set; }
        public bool continuous_scan { get; set; }
        public bool allow_duplicate_scans { get; set; }
        public bool allow_edit_distribution { get; set; }
        public bool allow_lead_photo { get; set; }
        public bool allow_voice_memo { get; set; }
        public bool allow_send_leads { get; set; }
        public bool force_qualifiers { get; set; }
        public bool open_tutorial { get; set; }
        public bool access_control_allow_off_list_access { get; set; }
        /// <summary>"ON" or "OFF".</summary>
        public string default_flash { get; set; } = "OFF";
        public bool display_address { get; set; }
    }

    public class ActivationCode
    {
        public string code { get; set; }
        public string mode { get; set; }
        public string show_id { get; set; }
        /// <summary>Lead retrieval only.</summary>
        public string exhibitor_id { get; set; }
        /// <summary>Session tracking and access control.</summary>
        public List<int> session_ids { get; set; } = new List<int>();
        /// <summary>"{n}" is replaced by the number of devices this code has activated.</summary>
        public string device_name { get; set; }
        public DefaultProfile default_profile { get; set; } = new DefaultProfile();
        public Configuration configuration { get; set; } = new Configuration();
        public bool allow_duplicate_entry { get; set; }
        /// <summary>A time spec; after that day the code is refused. Null = never.</summary>
        public string expires { get; set; }
    }

    public class DeviceInfo
    {
        public string device_name { get; set; }
        public string fname { get; set; }
        public string lname { get; set; }
        public string company { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string device_number { get; set; }
    }

    public class DeviceRecord
    {
        public string device_key { get; set; }
        public string device_name { get; set; }
        public string code { get; set; }
        public string mode { get; set; }
        public string os_version { get; set; }
        public string app_version { get; set; }
        public string app_type { get; set; }
        /// <summary>"active" or "reset".</summary>
        public string status { get; set; } = "active";
        public DateTimeOffset activated_at { get; set; }
        public DateTimeOffset? reset_at { get; set; }
        public int? reset_lead_count { get; set; }
        public DeviceInfo profile { get; set; }
        public List<Recipient> distribution { get; set; } = new List<Recipient>();

        [JsonIgnore]
        public bool IsActive => status == "active";
    }

    public class Answer
    {
        public int question_id { get; set; }
        public string answer { get; set; }
    }

    /// <summary>A lead (lead retrieval) or a scan (session tracking, access control) posted by a device.</summary>
    public class ScanRecord
    {
        public string device_key { get; set; }
        public string guid { get; set; }
        public string mode { get; set; }
        public string access_key { get; set; }
        public int? session_id { get; set; }
        /// <summary>As the device sent it.</summary>
        public string scan_time { get; set; }
        /// <summary>Access control: when the attendee entered (the scan time, or the time it reached the server).</summary>
        public DateTime? entry_time { get; set; }
        public ContactInfo contact { get; set; } = new ContactInfo();
        public string note { get; set; }
        public string voice_note { get; set; }
        public string photo { get; set; }
        public List<Answer> answers { get; set; } = new List<Answer>();
        /// <summary>"sync_data" or "reset_device".</summary>
        public string source { get; set; }
        public DateTimeOffset received_at { get; set; }
        public DateTimeOffset updated_at { get; set; }
    }

    /// <summary>A "mail" sent by send_leads.</summary>
    public class OutboxEntry
    {
        public string device_key { get; set; }
        public string send_to { get; set; }
        public string recipient { get; set; }
        public string subject { get; set; }
        public string attachment_name { get; set; }
        public string csv { get; set; }
        public int lead_count { get; set; }
        public DateTimeOffset sent_at { get; set; }
    }

    /// <summary>
    /// Everything the server knows. seed.json has the same shape (the first six lists); a data file saved by the
    /// server has all of it. The server locks this object while it answers a request; a test that changes the
    /// store while the server runs can lock it too.
    /// </summary>
    public class Store
    {
        public List<AppVersion> app_versions { get; set; } = new List<AppVersion>();
        public List<Show> shows { get; set; } = new List<Show>();
        public List<Exhibitor> exhibitors { get; set; } = new List<Exhibitor>();
        public List<Session> sessions { get; set; } = new List<Session>();
        public List<Attendee> attendees { get; set; } = new List<Attendee>();
        public List<ActivationCode> activation_codes { get; set; } = new List<ActivationCode>();
        public List<DeviceRecord> devices { get; set; } = new List<DeviceRecord>();
        public List<ScanRecord> scans { get; set; } = new List<ScanRecord>();
        public List<OutboxEntry> outbox { get; set; } = new List<OutboxEntry>();

        /// <summary>The time relative specs count from: when the store was loaded, to the minute.</summary>
        [JsonIgnore]
        public DateTime Anchor { get; set; }

        public static Store Load(string file)
        {
            Store store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(file), new JsonSerializerSettings
            {
                DateParseHandling = DateParseHandling.None
            });
            DateTime now = DateTime.Now;
            store.Anchor = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, DateTimeKind.Local);
            return store;
        }

        public void Save(string file)
        {
            string temp = file + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(this, Formatting.Indented));
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            File.Move(temp, file);
        }

        #region Look-ups

        public static string NormalizeCode(string code)
        {
            return new string((code ?? string.Empty).Where(c => c != '-' && !char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
        }

        /// <summary>Matches ignoring case, dashes and spaces.</summary>
        public ActivationCode FindCode(string code)
        {
            string wanted = NormalizeCode(code);
            if (wanted.Length == 0)
            {
                return null;
            }
            return activation_codes.FirstOrDefault(c => NormalizeCode(c.code) == wanted);
        }

        /// <summary>A device by key, active or reset.</summary>
        public DeviceRecord Device(string deviceKey)
        {
            if (string.IsNullOrEmpty(deviceKey))
            {
                return null;
            }
            return devices.FirstOrDefault(d => d.device_key == deviceKey);
        }

        /// <summary>A device by key that has not been reset.</summary>
        public DeviceRecord ActiveDevice(string deviceKey)
        {
            DeviceRecord device = Device(deviceKey);
            return device != null && device.IsActive ? device : null;
        }

        public List<DeviceRecord> DevicesOfCode(string code)
        {
            string wanted = NormalizeCode(code);
            return devices.Where(d => NormalizeCode(d.code) == wanted).ToList();
        }

        public Show Show(string id)
        {
            return shows.FirstOrDefault(s => s.id == id);
        }

        public Exhibitor Exhibitor(string id)
        {
            return exhibitors.FirstOrDefault(e => e.id == id);
        }

        public Session Session(int sessionId)
        {
            return sessions.FirstOrDefault(s => s.session_id == sessionId);
        }

        public Attendee Attendee(string accessKey)
        {
            if (string.IsNullOrWhiteSpace(accessKey))
            {
                return null;
            }
            string key = accessKey.Trim();
            return attendees.FirstOrDefault(a => string.Equals(a.access_key, key, StringComparison.OrdinalIgnoreCase));
        }

        public AppVersion AppVersion(string appType)
        {
            return app_versions.FirstOrDefault(v => string.Equals(v.app_type, appType, StringComparison.OrdinalIgnoreCase));
        }

        public QualifierDef Qualifier(int id)
        {
            return exhibitors.SelectMany(e => e.qualifiers).FirstOrDefault(q => q.id == id);
        }

        /// <summary>What the portal's qualifier editor does: changes a question and stamps it, so the next
        /// lead-retrieval sync_data reply carries it. Null arguments leave that part as it is.</summary>
        public QualifierDef EditQualifier(int id, string fieldName = null, string fieldType = null, IEnumerable<string> options = null)
        {
            QualifierDef qualifier = Qualifier(id);
            if (qualifier == null)
            {
                return null;
            }
            if (fieldName != null)
            {
                qualifier.field_name = fieldName;
            }
            if (fieldType != null)
            {
                qualifier.field_type = fieldType;
            }
            if (options != null)
            {
                qualifier.options = options.ToList();
            }
            qualifier.updated_at = DateTimeOffset.Now;
            return qualifier;
        }

        public Exhibitor ExhibitorOf(DeviceRecord device)
        {
            ActivationCode code = FindCode(device.code);
            return code == null ? null : Exhibitor(code.exhibitor_id);
        }

        public List<ScanRecord> ScansOf(string deviceKey)
        {
            return scans.Where(s => s.device_key == deviceKey).ToList();
        }

        /// <summary>The first time the attendee entered the session, on any device; null if not yet.</summary>
        public DateTime? EntryTime(int sessionId, string accessKey)
        {
            return scans.Where(s => s.mode == Modes.AccessControl && s.session_id == sessionId && s.entry_time != null
                                    && string.Equals(s.access_key, accessKey, StringComparison.OrdinalIgnoreCase))
                        .Select(s => s.entry_time).Min();
        }

        /// <summary>The 8-field standard_qr badge text: fname|lname|company|job_title|phone|email|mobile|access_key.</summary>
        public string BadgeText(string accessKey)
        {
            Attendee a = Attendee(accessKey);
            if (a == null)
            {
                return null;
            }
            return string.Join("|", a.fname, a.lname, a.company, a.job_title, a.phone, a.email, a.mobile, a.access_key);
        }

        #endregion

        #region Changes made by the endpoints

        public DeviceRecord NewDevice(ActivationCode code, string osVersion, string appVersion, string appType)
        {
            string key;
            do
            {
                // No "404"/"500" in a key: the app rejects replies that contain its error-page markers.
                key = "DK" + Guid.NewGuid().ToString("N").Substring(0, 14).ToUpperInvariant();
            }
            while (Device(key) != null || key.Contains("404") || key.Contains("500"));

            int number = DevicesOfCode(code.code).Count + 1;
            string template = string.IsNullOrEmpty(code.device_name) ? "Device {n}" : code.device_name;
            DeviceRecord device = new DeviceRecord
            {
                device_key = key,
                device_name = template.Replace("{n}", number.ToString(CultureInfo.InvariantCulture)),
                code = code.code,
                mode = code.mode,
                os_version = osVersion,
                app_version = appVersion,
                app_type = appType,
                status = "active",
                activated_at = DateTimeOffset.Now
            };
            Exhibitor exhibitor = Exhibitor(code.exhibitor_id);
            if (exhibitor != null)
            {
                device.distribution = exhibitor.distribution
                    .Select(r => new Recipient { fname = r.fname, lname = r.lname, email = r.email }).ToList();
            }
            devices.Add(device);
            return device;
        }

        /// <summary>Stores one posted lead or scan by (device, guid). Blank contact fields are kept from an
        /// earlier post or filled from the attendee registry by access_key.</summary>
        public ScanRecord UpsertScan(DeviceRecord device, JObject lead, string source)
        {
            string accessKey = Str(lead["access_key"]) ?? string.Empty;
            int? sessionId = Int(lead["session_id"]);
            string guid = Str(lead["guid"]);
            if (string.IsNullOrEmpty(guid))
            {
                guid = "key:" + accessKey + "/" + sessionId;
            }
            DateTimeOffset now = DateTimeOffset.Now;
            ScanRecord record = scans.FirstOrDefault(s => s.device_key == device.device_key && s.guid == guid);
            if (record == null)
            {
                record = new ScanRecord { device_key = device.device_key, guid = guid, mode = device.mode, received_at = now };
                scans.Add(record);
            }
            record.source = source;
            record.updated_at = now;
            record.access_key = accessKey;
            record.session_id = sessionId;
            string scanTime = Str(lead["scan_time"]);
            if (!string.IsNullOrEmpty(scanTime))
            {
                record.scan_time = scanTime;
            }

            JObject contact = lead["contact_info"] as JObject;
            Attendee attendee = Attendee(accessKey);
            foreach (string field in ContactInfo.Fields)
            {
                string posted = contact == null ? null : Str(contact[field]);
                if (!string.IsNullOrEmpty(posted))
                {
                    record.contact.Set(field, posted);
                }
                else if (string.IsNullOrEmpty(record.contact.Get(field)) && attendee != null)
                {
                    record.contact.Set(field, attendee.Get(field));
                }
            }

            JObject notes = lead["notes"] as JObject;
            record.note = notes == null ? null : Str(notes["note"]);
            record.voice_note = notes == null ? null : Str(notes["voice_note"]);
            record.photo = Str(lead["photo"]);
            if (lead["qualifiers"] is JArray answers)
            {
                record.answers = answers.OfType<JObject>()
                    .Select(a => new Answer { question_id = Int(a["question_id"]) ?? 0, answer = Str(a["answer"]) })
                    .ToList();
            }

            // A reset sends the device's whole list, also the attendees who never entered (no scan_time): those are no entries.
            if (device.mode == Modes.AccessControl && record.entry_time == null && (source != "reset_device" || record.scan_time != null))
            {
                record.entry_time = ParseLocal(record.scan_time) ?? now.LocalDateTime;
            }
            return record;
        }

        #endregion

        #region Times

        /// <summary>
        /// A time in the seed: "-01:00" / "+03:30" (hours:minutes from the anchor), "+2d" / "-1d" (midnight, days
        /// from the anchor's day), "today", "today 09:00", "today+1d 18:00", or an absolute date/time. Null or
        /// empty gives null.
        /// </summary>
        public DateTime? ResolveTime(string spec)
        {
            if (string.IsNullOrWhiteSpace(spec))
            {
                return null;
            }
            string s = spec.Trim();
            Match m = Regex.Match(s, @"^([+-])(\d{1,3}):(\d{2})$");
            if (m.Success)
            {
                TimeSpan span = new TimeSpan(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), 0);
                return m.Groups[1].Value == "-" ? Anchor - span : Anchor + span;
            }
            m = Regex.Match(s, @"^(?:today)?\s*([+-]\d+)d(?:\s+(\d{1,2}):(\d{2}))?$|^today(?:\s+(\d{1,2}):(\d{2}))?$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                DateTime day = Anchor.Date;
                if (m.Groups[1].Success)
                {
                    day = day.AddDays(int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));
                }
                Group hour = m.Groups[2].Success ? m.Groups[2] : m.Groups[4];
                Group minute = m.Groups[3].Success ? m.Groups[3] : m.Groups[5];
                if (hour.Success)
                {
                    day = day.AddHours(int.Parse(hour.Value)).AddMinutes(int.Parse(minute.Value));
                }
                return day;
            }
            return ParseLocal(s);
        }

        /// <summary>Replaces "{SPEC}" or "{SPEC:format}" parts of a text by ResolveTime(SPEC), e.g. "{+2d:MMMM d}".</summary>
        public string ResolveText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return Regex.Replace(text, @"\{([^{}:]+(?::\d{2})?)(?::([^{}]*))?\}", m =>
            {
                DateTime? time = ResolveTime(m.Groups[1].Value);
                if (time == null)
                {
                    return m.Value;
                }
                string format = m.Groups[2].Success ? m.Groups[2].Value : "yyyy-MM-dd";
                return time.Value.ToString(format, CultureInfo.InvariantCulture);
            });
        }

        /// <summary>A date/time text (ISO with or without offset, or invariant) as local time; null if it does not parse.</summary>
        public static DateTime? ParseLocal(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            if (Regex.IsMatch(text, @"(Z|[+-]\d{2}:?\d{2})$") &&
                DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset withOffset))
            {
                return withOffset.LocalDateTime;
            }
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime local))
            {
                return DateTime.SpecifyKind(local, DateTimeKind.Local);
            }
            return null;
        }

        public static string FormatLocal(DateTime? time)
        {
            return time?.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }

        #endregion

        public static string Str(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return null;
            }
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public static int? Int(JToken token)
        {
            string text = Str(token);
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : (int?)null;
        }
    }
}
