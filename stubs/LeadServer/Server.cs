// Stand-in of the app's API server: HttpListener, routing by the last path segments, and one handler per endpoint.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LeadServer
{
    public class Server
    {
        static readonly string[] Methods =
        {
            "check_version", "authorize_device", "sync_data", "reset_device", "device_profile", "update_distribution_list",
            "distribution_list", "send_leads", "attendee_profile_lookup", "login_by_session"
        };

        HttpListener listener;

        /// <param name="seedFile">seed.json (or a data file saved earlier); default: seed.json beside the assembly.</param>
        public Server(string seedFile = null)
        {
            if (seedFile == null)
            {
                seedFile = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "seed.json");
            }
            Store = Store.Load(seedFile);
        }

        public Store Store { get; }

        /// <summary>When set, the store is saved there after every change.</summary>
        public string DataFile { get; set; }

        /// <summary>When set, one line per request is written there.</summary>
        public TextWriter Log { get; set; }

        /// <summary>When set, sees each request's method (its last path segment) on the request's own thread before
        /// it is answered, so it can hold the reply; a status and body it returns are sent instead of the reply.</summary>
        public Func<string, (int status, string body)?> Intercept { get; set; }

        /// <summary>Listens on http://*:PORT/; port 0 picks a free port. Returns the port.</summary>
        public int Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "LeadServer" }.Start();
            return port;
        }

        public void Stop()
        {
            if (listener != null)
            {
                try
                {
                    listener.Stop();
                    listener.Close();
                }
                catch (ObjectDisposedException)
                {
                }
                listener = null;
            }
        }

        void Listen()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        #region Request and reply

        class Reply
        {
            public int Status = 200;
            public string ContentType = "application/json; charset=utf-8";
            public string Body = string.Empty;
            public string Location;

            public static Reply Json(JObject json)
            {
                return new Reply { Body = json.ToString(Formatting.None) };
            }

            public static Reply Text(string text, string contentType = "text/plain; charset=utf-8")
            {
                return new Reply { Body = text, ContentType = contentType };
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Reply reply;
            string body = string.Empty;
            try
            {
                if (request.HasEntityBody)
                {
                    using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                }
                (int status, string body)? intercepted = Intercept?.Invoke(request.Url.Segments.Last());
                lock (Store)
                {
                    reply = intercepted == null ? Route(request, body)
                        : new Reply { Status = intercepted.Value.status, Body = intercepted.Value.body, ContentType = "text/html; charset=utf-8" };
                    if (DataFile != null && request.HttpMethod == "POST")
                    {
                        Store.Save(DataFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // HTTP 200 with a JSON verdict, which the app's callers read; a 401 would read as a wrong code.
                reply = Reply.Json(new JObject
                {
                    ["authorized"] = false,
                    ["success"] = false,
                    ["error_message"] = "The request could not be processed: " + ex.Message
                });
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                if (reply.Location != null)
                {
                    context.Response.RedirectLocation = reply.Location;
                }
                context.Response.ContentLength64 = bytes.Length;
                if (request.HttpMethod != "HEAD")
                {
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.OutputStream.Close();
                Log?.WriteLine("{0:HH:mm:ss} {1} {2} ({3} bytes) -> {4} {5}", DateTime.Now, request.HttpMethod,
                    request.Url.AbsolutePath, body.Length, reply.Status, Shorten(reply.Body));
            }
            catch (Exception ex)
            {
                Log?.WriteLine("reply failed: " + ex.Message);
            }
        }

        static string Shorten(string text)
        {
            text = text.Replace('\n', ' ').Replace('\r', ' ');
            return text.Length > 160 ? text.Substring(0, 160) + "..." : text;
        }

        /// <summary>Finds the method by the last path segments, whatever base path comes before them.</summary>
        Reply Route(HttpListenerRequest request, string body)
        {
            string[] segments = request.Url.AbsolutePath.Split('/').Select(Uri.UnescapeDataString).ToArray();
            NameValueCollection query = request.QueryString;
            string method = request.HttpMethod;
            string last = segments[segments.Length - 1];

            int at = Array.LastIndexOf(segments, "authorized_attendees");
            if (at >= 0 && at < segments.Length - 1)
            {
                string key = segments[at + 1];
                string session = at + 2 < segments.Length ? segments[at + 2] : null;
                return AuthorizedAttendees(key, session);
            }
            int qualifiersAt = Array.LastIndexOf(segments, "qualifiers");
            if (qualifiersAt >= 0 && qualifiersAt == segments.Length - 2)
            {
                string basePath = string.Join("/", segments.Take(qualifiersAt + 1)) + "/";
                return QualifierPage(method, last, body, basePath, request.Url.GetLeftPart(UriPartial.Authority));
            }
            if (Methods.Contains(last))
            {
                JObject json = method == "POST" ? ParseBody(body) : new JObject();
                switch (last)
                {
                    case "check_version":
                        return CheckVersion(query["app_version"], query["app_type"]);
                    case "authorize_device":
                        return AuthorizeDevice(query["authorization_code"], query["os_version"], query["app_version"], query["app_type"]);
                    case "sync_data":
                        return SyncData(json);
                    case "reset_device":
                        return ResetDevice(json);
                    case "device_profile":
                        return DeviceProfile(json);
                    case "update_distribution_list":
                        return UpdateDistributionList(json);
                    case "distribution_list":
                        return DistributionList(query["device_key"]);
                    case "send_leads":
                        return SendLeads(json);
                    case "attendee_profile_lookup":
                        return AttendeeProfileLookup(query["device_key"], query["id"]);
                    case "login_by_session":
                        return Reply.Json(new JObject { ["session_id"] = json["session_id"] });
                }
            }
            if (method == "POST")
            {
                return Reply.Json(new JObject { ["authorized"] = false, ["error_message"] = "Unknown method '" + last + "'." });
            }
            // Anything else (e.g. http://www.google.com/ through http_proxy): the connectivity probe passes.
            return Reply.Text("LeadServer stand-in: online\n");
        }

        static JObject ParseBody(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return new JObject();
            }
            using (JsonTextReader reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None })
            {
                return JObject.Load(reader);
            }
        }

        /// <summary>An application/x-www-form-urlencoded body.</summary>
        static NameValueCollection ParseForm(string body)
        {
            NameValueCollection form = new NameValueCollection();
            foreach (string pair in (body ?? string.Empty).Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return form;
        }

        static Reply Rejected(string message)
        {
            return Reply.Json(new JObject { ["authorized"] = false, ["error_message"] = message });
        }

        const string UnknownDevice = "Device key not recognized or device was reset.";

        #endregion

        #region Endpoints

        Reply CheckVersion(string appVersion, string appType)
        {
            AppVersion version = Store.AppVersion(appType);
            bool requiresUpdate = version != null && CompareVersions(appVersion, version.minimum_version) < 0;
            JObject reply = new JObject { ["requires_update"] = requiresUpdate };
            if (requiresUpdate)
            {
                reply["url"] = version.url;
            }
            return Reply.Json(reply);
        }

        static int CompareVersions(string a, string b)
        {
            string[] left = (a ?? string.Empty).Split('.');
            string[] right = (b ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(left.Length, right.Length); i++)
            {
                string l = i < left.Length ? left[i].Trim() : "0";
                string r = i < right.Length ? right[i].Trim() : "0";
                int result = int.TryParse(l, out int ln) && int.TryParse(r, out int rn)
                    ? ln.CompareTo(rn)
                    : string.Compare(l, r, StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        Reply AuthorizeDevice(string codeText, string osVersion, string appVersion, string appType)
        {
            ActivationCode code = Store.FindCode(codeText);
            if (code == null)
            {
                return Rejected("Authorization code not recognized.");
            }
            DateTime? expires = Store.ResolveTime(code.expires);
            if (expires != null && expires.Value.Date < DateTime.Today)
            {
                return Rejected("Authorization code has expired.");
            }
            Show show = Store.Show(code.show_id) ?? new Show();
            DeviceRecord device = Store.NewDevice(code, osVersion, appVersion, appType);

            JObject reply = new JObject
            {
                ["authorized"] = true,
                ["mode"] = code.mode,
                ["show_name"] = show.show_name,
                ["show_dates"] = Store.ResolveText(show.show_dates),
                ["show_location"] = show.show_location,
                ["help_text"] = show.help_text,
                ["device_name"] = device.device_name,
                ["device_key"] = device.device_key,
                ["scan_options"] = show.scan_options,
                ["disable_date"] = Store.ResolveTime(show.disable_date)?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                ["default_profile"] = JObject.FromObject(code.default_profile ?? new DefaultProfile()),
                ["configuration"] = JObject.FromObject(code.configuration ?? new Configuration())
            };
            if (code.mode == Modes.LeadRetrieval)
            {
                Exhibitor exhibitor = Store.Exhibitor(code.exhibitor_id) ?? new Exhibitor();
                reply["lead_retrieval"] = new JObject
                {
                    ["exhibitor_name"] = exhibitor.exhibitor_name,
                    ["exhibitor_booth"] = exhibitor.exhibitor_booth,
                    ["qualifiers"] = new JArray(exhibitor.qualifiers.OrderBy(q => q.sort_order).Select(QualifierJson))
                };
            }
            else if (code.mode == Modes.SessionTracking)
            {
                reply["session_tracking"] = new JObject { ["sessions"] = SessionsJson(code) };
            }
            else if (code.mode == Modes.AccessControl)
            {
                reply["access_control"] = new JObject
                {
                    ["allow_duplicate_entry"] = code.allow_duplicate_entry,
                    ["sessions"] = SessionsJson(code)
                };
            }
            return Reply.Json(reply);
        }

        JArray SessionsJson(ActivationCode code)
        {
            JArray sessions = new JArray();
            foreach (int id in code.session_ids)
            {
                Session session = Store.Session(id);
                if (session == null)
                {
                    continue;
                }
                sessions.Add(new JObject
                {
                    ["session_id"] = session.session_id,
                    ["session_name"] = session.session_name,
                    ["session_start"] = Store.FormatLocal(Store.ResolveTime(session.start)),
                    ["session_end"] = Store.FormatLocal(Store.ResolveTime(session.end)),
                    ["session_room"] = session.session_room
                });
            }
            return sessions;
        }

        static JObject QualifierJson(QualifierDef q)
        {
            return new JObject
            {
                ["id"] = q.id,
                ["field_name"] = q.field_name,
                ["field_type"] = q.field_type,
                ["reservation_id"] = q.reservation_id,
                ["sort_order"] = q.sort_order,
                ["number_max"] = q.number_max,
                ["number_min"] = q.number_min,
                ["created_at"] = Store.FormatLocal(q.created_at.LocalDateTime),
                ["updated_at"] = Store.FormatLocal(q.updated_at.LocalDateTime),
                ["options"] = new JArray((q.options ?? new List<string>()).ToArray())
            };
        }

        static IEnumerable<JObject> Leads(JObject json)
        {
            return (json?["leads"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>();
        }

        Reply SyncData(JObject json)
        {
            DeviceRecord device = Store.ActiveDevice(Store.Str(json["device_key"]));
            if (device == null)
            {
                return Rejected(UnknownDevice);
            }
            List<ScanRecord> posted = Leads(json).Select(lead => Store.UpsertScan(device, lead, "sync_data")).ToList();

            if (device.mode == Modes.SessionTracking)
            {
                return Reply.Json(new JObject
                {
                    ["leads"] = new JArray(posted.Select(s => new JObject
                    {
                        ["guid"] = s.guid,
                        ["access_key"] = s.access_key,
                        ["session_id"] = s.session_id
                    }))
                });
            }
            if (device.mode == Modes.AccessControl)
            {
                return Reply.Json(new JObject { ["leads"] = AccessEntries(posted) });
            }

            // Lead retrieval: the stored contact of every posted lead, and the questions changed since the device's last sync.
            JArray leads = new JArray(posted.Select(s =>
            {
                JObject contact = new JObject();
                foreach (string field in ContactInfo.Fields)
                {
                    contact[field] = s.contact.Get(field);
                }
                return new JObject { ["guid"] = s.guid, ["access_key"] = s.access_key, ["contact_info"] = contact };
            }));
            DateTimeOffset since;
            bool hasSince = DateTimeOffset.TryParse(Store.Str(json["qualifier_timestamp"]), CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeLocal, out since);
            Exhibitor exhibitor = Store.ExhibitorOf(device) ?? new Exhibitor();
            JArray qualifiers = new JArray(exhibitor.qualifiers
                .Where(q => !hasSince || q.updated_at > since)
                .OrderBy(q => q.sort_order)
                .Select(QualifierJson));
            return Reply.Json(new JObject { ["leads"] = leads, ["qualifiers"] = qualifiers });
        }

        /// <summary>Access control reply: for each session posted, every key this device posted (its own record) and
        /// every listed attendee who entered on another device, each with the first entry time.</summary>
        JArray AccessEntries(List<ScanRecord> posted)
        {
            JArray entries = new JArray();
            foreach (int sessionId in posted.Where(s => s.session_id != null).Select(s => s.session_id.Value).Distinct())
            {
                List<ScanRecord> all = Store.scans
                    .Where(s => s.mode == Modes.AccessControl && s.session_id == sessionId)
                    .OrderBy(s => s.entry_time ?? DateTime.MaxValue)
                    .ToList();
                List<string> authorized = Store.Session(sessionId)?.authorized ?? new List<string>();
                foreach (var group in all.GroupBy(s => s.access_key, StringComparer.OrdinalIgnoreCase))
                {
                    // Other devices' entries are shared only for attendees on the list: the app stores them as "Authorized".
                    if (!posted.Any(p => p.session_id == sessionId && string.Equals(p.access_key, group.Key, StringComparison.OrdinalIgnoreCase))
                        && !authorized.Contains(group.Key, StringComparer.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    ScanRecord record = posted.FirstOrDefault(p => p.session_id == sessionId
                                            && string.Equals(p.access_key, group.Key, StringComparison.OrdinalIgnoreCase))
                                        ?? group.First();
                    entries.Add(new JObject
                    {
                        ["guid"] = record.guid,
                        ["access_key"] = record.access_key,
                        ["session_id"] = sessionId,
                        ["scan_time"] = Store.FormatLocal(record.entry_time),
                        ["entry_time"] = Store.FormatLocal(Store.EntryTime(sessionId, record.access_key)),
                        ["contact_info"] = new JObject
                        {
                            ["fname"] = record.contact.fname ?? string.Empty,
                            ["lname"] = record.contact.lname ?? string.Empty,
                            ["company"] = record.contact.company ?? string.Empty,
                            ["job_title"] = record.contact.job_title ?? string.Empty,
                            ["email"] = record.contact.email ?? string.Empty,
                            ["phone"] = record.contact.phone ?? string.Empty,
                            ["mobile"] = record.contact.mobile ?? string.Empty
                        }
                    });
                }
            }
            return entries;
        }

        Reply ResetDevice(JObject json)
        {
            foreach (JObject entry in (json["devices"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                // Unknown or already reset keys are skipped, so a device with a stale key can still wipe itself.
                DeviceRecord device = Store.ActiveDevice(Store.Str(entry["device_key"]));
                if (device == null)
                {
                    continue;
                }
                foreach (JObject lead in Leads(entry))
                {
                    Store.UpsertScan(device, lead, "reset_device");
                }
                device.reset_lead_count = Store.Int(entry["lead_count"]);
                device.status = "reset";
                device.reset_at = DateTimeOffset.Now;
            }
            return Reply.Json(new JObject { ["success"] = true });
        }

        Reply DeviceProfile(JObject json)
        {
            DeviceRecord device = Store.ActiveDevice(Store.Str(json["device_key"]));
            JObject info = json["device_info"] as JObject;
            if (device == null || info == null)
            {
                return Reply.Json(new JObject { ["success"] = false, ["error_message"] = UnknownDevice });
            }
            device.profile = new DeviceInfo
            {
                device_name = Store.Str(info["device_name"]),
                fname = Store.Str(info["fname"]),
                lname = Store.Str(info["lname"]),
                company = Store.Str(info["company"]),
                email = Store.Str(info["email"]),
                mobile = Store.Str(info["mobile"]),
                device_number = Store.Str(info["device_number"])
            };
            return Reply.Json(new JObject { ["success"] = true });
        }

        static JArray DistributionJson(DeviceRecord device)
        {
            return new JArray(device.distribution.Select(r => new JObject
            {
                ["fname"] = r.fname,
                ["lname"] = r.lname,
                ["email"] = r.email
            }));
        }

        Reply UpdateDistributionList(JObject json)
        {
            DeviceRecord device = Store.ActiveDevice(Store.Str(json["device_key"]));
            if (device == null)
            {
                return Rejected(UnknownDevice);
            }
            foreach (JObject entry in (json["distribution"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string email = (Store.Str(entry["email"]) ?? string.Empty).Trim();
                if (email.Length == 0)
                {
                    continue;
                }
                Recipient known = device.distribution.FirstOrDefault(r => string.Equals((r.email ?? string.Empty).Trim(), email, StringComparison.OrdinalIgnoreCase));
                if (known == null)
                {
                    known = new Recipient { email = email };
                    device.distribution.Add(known);
                }
                known.fname = Store.Str(entry["fname"]);
                known.lname = Store.Str(entry["lname"]);
            }
            return Reply.Json(new JObject { ["distribution"] = DistributionJson(device) });
        }

        Reply DistributionList(string deviceKey)
        {
            DeviceRecord device = Store.ActiveDevice(deviceKey);
            if (device == null)
            {
                return Rejected(UnknownDevice);
            }
            return Reply.Json(new JObject { ["distribution"] = DistributionJson(device) });
        }

        Reply SendLeads(JObject json)
        {
            DeviceRecord device = Store.ActiveDevice(Store.Str(json["device_key"]));
            if (device == null)
            {
                return Reply.Json(new JObject { ["success"] = false, ["error_message"] = UnknownDevice });
            }
            ActivationCode code = Store.FindCode(device.code);
            string recipient = device.profile?.email;
            if (string.IsNullOrWhiteSpace(recipient))
            {
                recipient = code?.default_profile?.email;
            }
            if (string.IsNullOrWhiteSpace(recipient))
            {
                return Reply.Json(new JObject { ["success"] = false, ["error_message"] = "No e-mail address to send the leads to." });
            }
            List<ScanRecord> leads = Store.ScansOf(device.device_key);
            Show show = Store.Show(code?.show_id);
            Store.outbox.Add(new OutboxEntry
            {
                device_key = device.device_key,
                send_to = Store.Str(json["send_to"]),
                recipient = recipient.Trim(),
                subject = "Leads from " + device.device_name + (show == null ? string.Empty : " at " + show.show_name),
                attachment_name = "leads-" + device.device_key + ".csv",
                csv = LeadsCsv(leads),
                lead_count = leads.Count,
                sent_at = DateTimeOffset.Now
            });
            return Reply.Json(new JObject { ["success"] = true });
        }

        string LeadsCsv(List<ScanRecord> leads)
        {
            StringBuilder csv = new StringBuilder();
            List<string> header = new List<string> { "guid", "access_key", "session_id", "scan_time" };
            header.AddRange(ContactInfo.Fields);
            header.AddRange(new[] { "note", "qualifiers", "photo", "voice_note" });
            csv.AppendLine(string.Join(",", header));
            foreach (ScanRecord lead in leads)
            {
                List<string> row = new List<string> { lead.guid, lead.access_key, lead.session_id?.ToString(), lead.scan_time };
                row.AddRange(ContactInfo.Fields.Select(lead.contact.Get));
                string answers = string.Join("; ", lead.answers.Select(a => (Store.Qualifier(a.question_id)?.field_name ?? a.question_id.ToString()) + ": " + a.answer));
                row.AddRange(new[] { lead.note, answers, string.IsNullOrEmpty(lead.photo) ? "" : "yes", string.IsNullOrEmpty(lead.voice_note) ? "" : "yes" });
                csv.AppendLine(string.Join(",", row.Select(CsvField)));
            }
            return csv.ToString();
        }

        static string CsvField(string value)
        {
            value = value ?? string.Empty;
            return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }

        Reply AttendeeProfileLookup(string deviceKey, string id)
        {
            Attendee attendee = Store.ActiveDevice(deviceKey) == null ? null : Store.Attendee(id);
            if (attendee == null)
            {
                return Reply.Json(new JObject { ["success"] = false });
            }
            return Reply.Json(new JObject
            {
                ["success"] = true,
                ["json"] = new JObject
                {
                    ["fname"] = attendee.fname,
                    ["lname"] = attendee.lname,
                    ["company"] = attendee.company,
                    ["email"] = attendee.email,
                    ["phone"] = string.IsNullOrEmpty(attendee.phone) ? attendee.mobile : attendee.phone
                }
            });
        }

        Reply AuthorizedAttendees(string deviceKey, string sessionText)
        {
            JArray attendees = new JArray();
            DeviceRecord device = Store.ActiveDevice(deviceKey);
            ActivationCode code = device == null ? null : Store.FindCode(device.code);
            int? sessionId = Store.Int(sessionText);
            Session session = sessionId == null ? null : Store.Session(sessionId.Value);
            if (code != null && session != null && code.session_ids.Contains(session.session_id))
            {
                foreach (string key in session.authorized)
                {
                    Attendee attendee = Store.Attendee(key);
                    attendees.Add(new JObject
                    {
                        ["fname"] = attendee?.fname ?? string.Empty,
                        ["lname"] = attendee?.lname ?? string.Empty,
                        ["access_key"] = key,
                        ["entry_time"] = Store.FormatLocal(Store.EntryTime(session.session_id, key))
                    });
                }
            }
            return Reply.Json(new JObject { ["attendees"] = attendees });
        }

        #endregion

        #region Qualifier editor (web page the app opens in a WebView)

        Reply QualifierPage(string method, string keyOrDone, string body, string basePath, string origin)
        {
            if (keyOrDone == "done")
            {
                return Reply.Text("<html><body><p>Qualifiers saved.</p></body></html>", "text/html; charset=utf-8");
            }
            DeviceRecord device = Store.ActiveDevice(keyOrDone);
            Exhibitor exhibitor = device == null ? null : Store.ExhibitorOf(device);
            if (exhibitor == null)
            {
                return Reply.Text("<html><body><p>Unknown device.</p></body></html>", "text/html; charset=utf-8");
            }
            if (method == "POST")
            {
                NameValueCollection form = ParseForm(body);
                foreach (QualifierDef q in exhibitor.qualifiers)
                {
                    string name = form["field_name_" + q.id];
                    string options = form["options_" + q.id];
                    List<string> optionList = options?.Split('|').Select(o => o.Trim()).Where(o => o.Length > 0).ToList();
                    bool nameChanged = name != null && name != q.field_name;
                    bool optionsChanged = optionList != null && !optionList.SequenceEqual(q.options ?? new List<string>());
                    if (nameChanged || optionsChanged)
                    {
                        Store.EditQualifier(q.id, nameChanged ? name : null, null, optionsChanged ? optionList : null);
                    }
                }
                return new Reply { Status = 303, Location = origin + basePath + "done", ContentType = "text/html; charset=utf-8",
                    Body = "<html><body><a href=\"" + basePath + "done\">Done</a></body></html>" };
            }
            StringBuilder html = new StringBuilder();
            html.Append("<html><head><title>Qualifiers</title></head><body>");
            html.Append("<h1>" + WebUtility.HtmlEncode(exhibitor.exhibitor_name) + " qualifiers</h1>");
            html.Append("<form method=\"post\" action=\"" + basePath + WebUtility.HtmlEncode(device.device_key) + "\">");
            foreach (QualifierDef q in exhibitor.qualifiers.OrderBy(q => q.sort_order))
            {
                html.Append("<p><label>#" + q.id + " (" + WebUtility.HtmlEncode(q.field_type) + ") ");
                html.Append("<input name=\"field_name_" + q.id + "\" value=\"" + WebUtility.HtmlEncode(q.field_name) + "\"/></label>");
                if (q.field_type == "combo" || q.field_type == "multi-select")
                {
                    html.Append(" <label>options <input name=\"options_" + q.id + "\" value=\"" +
                                WebUtility.HtmlEncode(string.Join("|", q.options ?? new List<string>())) + "\"/></label>");
                }
                html.Append("</p>");
            }
            html.Append("<button type=\"submit\">Save</button> <a href=\"" + basePath + "done\">Done</a></form></body></html>");
            return Reply.Text(html.ToString(), "text/html; charset=utf-8");
        }

        #endregion
    }
}
