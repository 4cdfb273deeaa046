using SQLite;

namespace SydeNex.Droid.Model
{
    /// <summary>
    /// The exhibitor's staff profile per show; Flag 1 marks a profile not yet sent to the server.
    /// </summary>
    public class ProfileMaster
    {
        [PrimaryKey, AutoIncrement]
        public int ProfileId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string DeviceName { get; set; }
        public string DeviceNumber { get; set; }
        public string ActivationCode { get; set; }
        public string ShowName { get; set; }
        public string CreatedOn { get; set; }
        public int Flag { get; set; }
    }
}
