/*
 * Shows the attendee list in an Android list view, sorted by first name, with one row per attendee
 * holding the name, the scan time and an icon for the scan status. The constructor sorts the list
 * and builds the section index once. GetView then inflates a new row for each call and fills it
 * from the sorted list. The three ISectionIndexer members share the same index to let a
 * fast-scroll bar jump to the first attendee whose first name starts with a given initial.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Java.Lang;
using Java.Lang.Ref;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SydeNex.Droid.Adapters
{
    public class AccessAttendeeAdaptor : BaseAdapter<AccessAttendeeScanMaster>, ISectionIndexer
    {
        List<AccessAttendeeScanMaster> lstAttendees;
        private Activity context;
        private ImageView authImageType;
        private System.Globalization.CultureInfo culture;
        private View view;
        TextView txtViewName;
        TextView txtViewDateAndTime;
        private string[] sections;
        private Java.Lang.Object[] sectionsObjects;
        private Dictionary<string, int> alphabetIndex;

       public AccessAttendeeAdaptor(Activity context, List<AccessAttendeeScanMaster> lstAccessAttendee)
            : base()
        {
            this.context = context;
            // Sorts a new list, so the caller's list keeps its own order and every position here
            // refers to the sorted list; BuildSectionIndexer depends on this order and must run
            // after it.
            lstAttendees = lstAccessAttendee.OrderBy(t => t.AttendeeFirstName).ToList<AccessAttendeeScanMaster>();
            BuildSectionIndexer();
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override AccessAttendeeScanMaster this[int position]
        {
            get { return lstAttendees[position]; }
        }

        public override int Count
        {
            get { return lstAttendees.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // The creation time is parsed with en-US rules whatever the device culture, while
                // the month name and the AM/PM text below come from the current culture.
                culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                view = context.LayoutInflater.Inflate(Resource.Layout.access_attendees_list_container, null);
                txtViewName = view.FindViewById<TextView>(Resource.Id.txtViewName);
                txtViewDateAndTime = view.FindViewById<TextView>(Resource.Id.txtViewDateAndTime);
                authImageType = view.FindViewById<ImageView>(Resource.Id.authImageType);
                txtViewName.Text = string.Format("{0} {1}", lstAttendees[position].AttendeeFirstName, lstAttendees[position].AttendeeLastName);

                Utility utility = new Utility();
                utility.SettingFonts(null, new TextView[] { txtViewDateAndTime, txtViewName }, null);
                if (string.IsNullOrEmpty(lstAttendees[position].AttendeeCreatedOn) == false && lstAttendees[position].AttendeeCreatedOn != "00")
                {
                    //:::::::::::::::: change date format on event listing item :::::::::::::
                    DateTime dtscanOn = DateTime.Parse(lstAttendees[position].AttendeeCreatedOn.Replace("T", " "), culture);
                    // For a 14:05 scan, "hh" gives "02" and Int32.Parse drops the leading zero, so
                    // the time reads "2:05" followed directly by the AM/PM designator with no
                    // space; before it come the first name, the day, the abbreviated month, a
                    // comma and the year.
                    txtViewDateAndTime.Text = lstAttendees[position].AttendeeFirstName + " - " + dtscanOn.Day.ToString() + " " + ToAbbreviatedMonthName(dtscanOn) + ", " + dtscanOn.Year.ToString() + AppResource.TimeFormatAt + (Int32.Parse(dtscanOn.ToString("hh"))).ToString() + ":" + dtscanOn.ToString("mm") + dtscanOn.ToString("tt");

                    // A creation time other than "00" means the badge was scanned; the entry type
                    // then picks the icon, and any value other than unauthorised or duplicate
                    // counts as authorised.
                    if (lstAttendees[position].AttendeeEntryType == AppResource.AttendeeUnAuthorized)
                    {
                        authImageType.SetImageResource((Resource.Drawable.scan_err));
                    }
                    else if (lstAttendees[position].AttendeeEntryType == AppResource.DuplicateEntry)
                    {
                        authImageType.SetImageResource((Resource.Drawable.scan_warning));
                    }
                    else
                    {
                        authImageType.SetImageResource((Resource.Drawable.scan_auth_img));
                    }
                }
                else
                {
                    // No creation time, or the "00" placeholder, means the scan is still pending,
                    // so no time text is shown.
                    authImageType.SetImageResource(Resource.Drawable.scan_pending);
                    txtViewDateAndTime.Text = string.Empty;
                }
            }
            catch (Java.Lang.Exception ex)
            {
                // Only Java exceptions are caught and rethrown as InvalidOperationException
                // carrying their text; .NET exceptions such as a FormatException from
                // DateTime.Parse pass through unchanged.
                throw new InvalidOperationException("" + ex);
            }
            return view;
        }

        public string ToAbbreviatedMonthName(DateTime scantime) =>
               System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(scantime.Month);

        private void BuildSectionIndexer()
        {
            // Maps each first-name initial to the first sorted position that has it: for Amy,
            // Anna, Ben, Carl this gives A to 0, B to 2 and C to 3. Initials compare
            // case-sensitively, so "a" and "A" become separate sections.
            alphabetIndex = new Dictionary<string, int>();

            for (int j = 0; j < lstAttendees.Count; j++)
            {
                string initial = lstAttendees[j].AttendeeFirstName[0].ToString();
                if (!alphabetIndex.ContainsKey(initial))
                    alphabetIndex.Add(initial, j);
            }

            // Sections follow the order in which the dictionary lists its keys, and the Java
            // string copies made next are what GetSections returns to the fast-scroll UI.
            sections = new string[alphabetIndex.Keys.Count];           
            alphabetIndex.Keys.CopyTo(sections, 0);
            
            sectionsObjects = new Java.Lang.Object[sections.Length];
            for (var i = 0; i < sections.Length; i++)
            {
                sectionsObjects[i] = new Java.Lang.String(sections[i]);
            }
        }

        public int GetPositionForSection(int sectionIndex) =>
                alphabetIndex[sections[(sectionIndex)]];


        /// <summary>
        /// Walks the sections and keeps the last one whose first position is not past the given
        /// position. With A at 0, B at 2 and C at 3, position 2 passes A and B, stops at C and
        /// returns 1, the B section.
        /// </summary>
        public int GetSectionForPosition(int position)
        {
            int prevSection = 0;

            for (int i = 0; i < sections.Length; i++)
            {
                if (GetPositionForSection(i) > position)
                    break;
                prevSection = i;
            }
            return prevSection;
        } 

        public Java.Lang.Object[] GetSections() =>
          sectionsObjects;
              

    }
}
