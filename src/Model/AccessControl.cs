/*
 * Holds one SQLite row of settings: activation and authorization, show and device identity, a
 * session's name, room, id and start and end times, and a set of boolean switches for scanning and
 * entry. The System import is there for the two DateTime columns.
 */
using System;
using SQLite;

namespace SydeNex.Droid.Model
{
    public class AccessControl
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string ActivationCode { get; set; }
        public bool Authorized { get; set; }
        public string ShowName { get; set; }
        public string Mode { get; set; }
        public string DeviceName { get; set; }
        public string DeviceKey { get; set; }
        public string SessionName { get; set; }
        /// <summary>
        /// SesstionTime is free text stored beside the typed SessionTimeStart and SessionTimeEnd,
        /// and nothing in this class keeps the two in agreement.
        /// </summary>
        public string SesstionTime { get; set; }
        /// <summary>
        /// An unset DateTime stays DateTime.MinValue, and no rule here makes the start come before
        /// the end.
        /// </summary>
        public DateTime SessionTimeStart { get; set; }
        public DateTime SessionTimeEnd { get; set; }
        public string SessionRoom { get; set; }
        public int SessionId { get; set; }
        public bool AllowDuplicateEntry { get; set; }
        public bool Sound { get; set; }
        public bool ContinuousScan { get; set; }
        public bool AllowDuplicateScan { get; set; }
        public bool AllowEditDistribution { get; set; }
        public bool AllowAttendeePhoto { get; set; }
        public bool AllowVoiceMemo { get; set; }
        public bool AllowSendLeads { get; set; }
        public bool ForceQualifier { get; set; }
        public bool OpenTuturial { get; set; }
        public bool AccessControlAllowOffListAccess { get; set; }
        /// <summary>
        /// The snake_case names become column names exactly as written, because sqlite-net uses
        /// property names unless a Column attribute overrides them.
        /// </summary>
        public string show_dates { get; set; }
        public string show_location { get; set; }
        public string help_text { get; set; }
        public string DisableDate { get; set; }
        public string ScanOptions { get; set; }

    }
}
