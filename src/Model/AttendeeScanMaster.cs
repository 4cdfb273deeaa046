/*
 * Stores one scanned attendee as a SQLite row. It holds contact, session and show details, a typed
 * creation time, and integer fields for type, flag and a lead link.
 */
using System;
using SQLite;


namespace SydeNex.Droid.Model
{
    public class AttendeeScanMaster
    {
        [PrimaryKey, AutoIncrement]
        public int AttendeeId { get; set; }
        public string AttendeeGUId { get; set; }
        public string AttendeeFirstName { get; set; }
        public string AttendeeLastName { get; set; }
        public string AttendeeCompany { get; set; }
        public string AttendeeJobTitle { get; set; }
        public string AttendeeEmail { get; set; }
        public string AttendeeMobile { get; set; }
        public string AttendeePhone { get; set; }
        public string AttendeeKey { get; set; }
        public string AttendeeSessionId { get; set; }
        public string AttendeeSessionName { get; set; }
        public string AttendeeSessionTime { get; set; }
        public string AttendeeRoom { get; set; }
        public string AttendeeActCode { get; set; }
        /// <summary>
        /// Typed as DateTime, so sqlite-net reads and writes it through its own date handling
        /// rather than as the raw text used in AccessAttendeeScanMaster.
        /// </summary>
        public DateTime AttendeeCreatedOn { get; set; }
        public string AttendeeShowName { get; set; }
        public string AttendeeNote { get; set; }
        public int Flag { get; set; }
        public int AttendeeTypeId { get; set; }
        public string AttendeeRegGroup { get; set; }
        public string AttendeeRegType { get; set; }
        /// <summary>
        /// LeadId and LeadIdAssignFlag are plain integers with no attribute, so the schema enforces
        /// no link between this table and another.
        /// </summary>
        public int LeadId { get; set; }
        public int LeadIdAssignFlag { get; set; }
    }
}
