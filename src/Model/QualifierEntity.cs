/*
 * Defines two SQLite tables for qualifier questions. QualifierEntity holds a question definition
 * with its field type, options, numeric limits, sort order and timestamps. QualifierResponseEntity
 * holds an answer given to a question. Both carry LeadId and QuestionId integers and
 * ActivationCode and ShowName strings, but neither declares any relation between rows.
 */
using SQLite;

namespace SydeNex.Droid.Model
{
    public class QualifierEntity
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int LeadId { get; set; }
        public string LeadName { get; set; }
        public string ReservationId { get; set; }
        public int QuestionId { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
        public string FieldType { get; set; }
        /// <summary>
        /// Options is a single string, so any list of choices must be split from it by the code
        /// that reads it.
        /// </summary>
        public string Options { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// NumberMax and NumberMin are strings, so any range check must parse them first, and a
        /// value that does not parse must be handled there.
        /// </summary>
        public string NumberMax { get; set; }
        public string NumberMin { get; set; }
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public string ActivationCode { get; set; }
        public string ShowName { get; set; }
        public int Flag { get; set; }
        public string StaticText { get; set; }
    }

    public class QualifierResponseEntity
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int LeadId { get; set; }
        public string LeadName { get; set; }
        public int QuestionId { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
        public string FieldType { get; set; }
        public string Options { get; set; }
        public string ActivationCode { get; set; }
        public string ShowName { get; set; }
        public int Flag { get; set; }
    }
}
