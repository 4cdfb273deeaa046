using SQLite;

namespace SydeNex.Droid.Model
{
    /// <summary>
    /// One e-mail recipient of a show's leads; Flag 1 marks a recipient added on the device and not
    /// yet sent to the server.
    /// </summary>
    public class DistributionList
    {
        [PrimaryKey, AutoIncrement]
        public int DistributionId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Showname { get; set; }
        public string ActivationCode { get; set; }
        public string EVDistributionID { get; set; }
        public int Flag { get; set; }
    }
}
