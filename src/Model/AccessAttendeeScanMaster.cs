/*
 * Defines a flat SQLite row for one attendee scan record. sqlite-net maps each public property to
 * a column of the same name, and every field is text apart from the integer key and Flag.
 */
using SQLite;

namespace SydeNex.Droid.Model
{
    public class AccessAttendeeScanMaster
    {
        /// <summary>
        /// SQLite assigns this key on insert, so a new row should keep its default of zero here.
        /// </summary>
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
        /// This is a string, unlike the DateTime column of the same name in AttendeeScanMaster, so
        /// the creation time is kept as whatever text was stored.
        /// </summary>
        public string AttendeeCreatedOn { get; set; }
        public string AttendeeShowName { get; set; }
        public string AttendeeEntryType { get; set; }
        public string AttendeeNote { get; set; }
        public int Flag { get; set; }

    }
}
