/*
 * Keeps one SQLite row of lead-retrieval settings. It holds activation and authorization, show,
 * exhibitor and device identity, display text, and boolean switches for scanning and lead
 * handling.
 */
using SQLite;


namespace SydeNex.Droid.Model
{
    public class LeadRetrieval
    {
        /// <summary>
        /// SQLite sets this auto-incremented key on insert, so a new row should leave it at zero.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string ActivationCode { get; set; }
        public bool Authorized { get; set; }
        public string ShowName { get; set; }
        public string Mode { get; set; }
        public string ExhibitorName { get; set; }
        public string ExhibitorBooth { get; set; }
        public string DeviceName { get; set; }
        public string DeviceKey { get; set; }
        /// <summary>
        /// show_dates, show_location and help_text are plain strings, and this class does not parse
        /// them into dates or places.
        /// </summary>
        public string show_dates { get; set; }
        public string show_location { get; set; }
        public string help_text { get; set; }
        public bool Sound { get; set; }
        public bool ContinuousScan { get; set; }
        public bool AllowDuplicateScan { get; set; }
        public bool AllowEditDistribution { get; set; }
        public bool AllowLeadPhoto { get; set; }
        public bool AllowVoiceMemo { get; set; }
        public bool AllowSendLeads { get; set; }
        public bool ForceQualifier { get; set; }
        public bool OpenTuturial { get; set; }
        public bool AccessControlAllowOffListAccess { get; set; }
        public string DisableDate { get; set; }
        public string ScanOptions { get; set; }
        public bool DispalyAddress { get; set; }
    }
}
