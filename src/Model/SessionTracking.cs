/*
 * Holds one SQLite row of session-tracking settings. It holds activation and device identity, a
 * session's name, room, id and typed start and end times, display text, boolean switches, and
 * RegGroup and RegType strings.
 */
using System;
using SQLite;

namespace SydeNex.Droid.Model
{
    public class SessionTracking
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
        /// SesstionTime is free text kept beside the typed start and end columns, and the class
        /// does not keep the two consistent.
        /// </summary>
        public string SesstionTime { get; set; }
        /// <summary>
        /// When unset, SessionTimeStart and SessionTimeEnd stay DateTime.MinValue, and nothing here
        /// requires the start to precede the end.
        /// </summary>
        public DateTime SessionTimeStart { get; set; }
        public DateTime SessionTimeEnd { get; set; }
        public string SessionRoom { get; set; }
        public int SessionId { get; set; }
        public bool Sound { get; set; }
        public bool ContinuousScan { get; set; }
        public bool AllowDuplicateScan { get; set; }
        public bool AllowEditDistribution { get; set; }
        public bool AllowAttendeePhoto { get; set; }
        public bool AllowVoiceMemo { get; set; }
        public bool AllowSendLeads { get; set; }
        public bool ForceQualifier { get; set; }
        public bool OpenTuturial { get; set; }
        public string show_dates { get; set; }
        public string show_location { get; set; }
        public string help_text { get; set; }
        public bool AccessControlAllowOffListAccess { get; set; }
        public string DisableDate { get; set; }
        public string ScanOptions { get; set; }
        /// <summary>
        /// RegGroup and RegType are plain strings with no constraint. Their names mirror
        /// AttendeeRegGroup and AttendeeRegType in AttendeeScanMaster, but nothing ties the columns
        /// together.
        /// </summary>
        public string RegGroup { get; set; }
        public string RegType { get; set; }

    }

}
