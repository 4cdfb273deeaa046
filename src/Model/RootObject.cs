/*
 * Declares plain data classes with no SQLite attributes, shaped as nested payloads. Each root
 * object pairs a device_key with a list or an object. A Lead nests ContactInfo, Notes and a
 * Qualifier list, and ResetDeviceRootObject holds Device entries that each carry their own Lead
 * list. The lowercase snake_case names pass through unchanged under any serializer that uses
 * property names as keys.
 */
using System.Collections.Generic;


namespace SydeNex.Droid.Model
{
    public class Distribution
    {
        public string fname { get; set; }
        public string lname { get; set; }
        public string email { get; set; }
    }

    public class DistributionRootObject
    {
        public string device_key { get; set; }
        /// <summary>
        /// None of the lists in these classes has an initializer, so each stays null until it is
        /// assigned, and code that adds items must create the list first.
        /// </summary>
        public List<Distribution> distribution { get; set; }
    }


    public class DeviceInfo
    {
        public string device_name { get; set; }
        public string fname { get; set; }
        public string lname { get; set; }
        public string company { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string device_number { get; set; }
    }

    public class DeviceProfileRootObject
    {
        public string device_key { get; set; }
        public DeviceInfo device_info { get; set; }
    }

    public class SendLeadsRootObject
    {
        public string device_key { get; set; }
        public string send_to { get; set; }
    }


    public class Notes
    {
        public string note { get; set; }
        public string voice_note { get; set; }
    }
    public class Qualifier
    {
        public int question_id { get; set; }
        public string answer { get; set; }
    }
    public class ContactInfo
    {
        public string fname { get; set; }
        public string lname { get; set; }
        public string company { get; set; }
        public string job_title { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string mobile { get; set; }
        public string address { get; set; }
        public string address2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string country { get; set; }
    }
    public class Lead
    {
        public string guid { get; set; }
        public string access_key { get; set; }
        /// <summary>
        /// session_id and photo are typed object, so they can hold null, a number, a string or any
        /// other value. A serializer writes whatever runtime type is stored in them.
        /// </summary>
        public object session_id { get; set; }
        public object photo { get; set; }
        public string scan_time { get; set; }
        public ContactInfo contact_info { get; set; }
        public Notes notes { get; set; }
        /// <summary>
        /// Each Qualifier pairs only a question_id with an answer string. Unlike
        /// QualifierResponseEntity, it carries no question text, lead or field type.
        /// </summary>
        public List<Qualifier> qualifiers { get; set; }
    }
    public class LeadRootObject
    {
        public string device_key { get; set; }
        /// <summary>
        /// qualifier_timestamp is a string and is not parsed or checked in this class.
        /// </summary>
        public string qualifier_timestamp { get; set; }
        public List<Lead> leads { get; set; }
    }

    public class Device
    {
        public string device_key { get; set; }
        /// <summary>
        /// lead_count is a separate integer that is not computed from leads, so it can differ from
        /// leads.Count or be set while leads is null.
        /// </summary>
        public int lead_count { get; set; }
        public List<Lead> leads { get; set; }
    }
    public class ResetDeviceRootObject
    {
        public List<Device> devices { get; set; }
    }
}
