/*
 * Stores one scanned lead as a SQLite row. It holds identity keys, contact and postal address
 * fields, notes, a voice memo string and a DateTime creation time.
 */
using System;
using SQLite;


namespace SydeNex.Droid.Model
{
    public class LeadScanMaster
    {
        /// <summary>
        /// SQLite assigns this key on insert, so a new row should leave it at zero.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int LeadId { get; set; }
        public string LeadGUId { get; set; }
        public string LeadFirstName { get; set; }
        public string LeadLastName { get; set; }
        public string LeadCompany { get; set; }
        public string LeadJobTitle { get; set; }
        public string LeadPhone { get; set; }
        public string LeadEmail { get; set; }
        public string LeadMobile { get; set; }
        public string LeadKey { get; set; }
        public string LeadPLink { get; set; }
        public string LeadShowName { get; set; }
        public string LeadActCode { get; set; }
        public string LeadExbhitorName { get; set; }
        public string LeadNotes { get; set; }
        public DateTime LeadCreatedOn { get; set; }
        public string LeadVoiceMemo { get; set; }
        public string LeadSession { get; set; }
        public int Flag { get; set; }
        /// <summary>
        /// These address fields line up one to one with address, address2, city, state, zip and
        /// country in ContactInfo, which is declared in RootObject.cs.
        /// </summary>
        public string LeadAddress { get; set; }
        public string LeadAddress2 { get; set; }
        public string LeadCity { get; set; }
        public string LeadState { get; set; }
        public string LeadZip { get; set; }
        public string LeadCountry { get; set; }
    }
}
