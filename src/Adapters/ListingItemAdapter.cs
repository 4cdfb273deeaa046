/*
 * Shows a list of leads in the order the caller passes them, with one inflated row per item
 * holding the company, the full name and the creation time. Name, time and company fonts are set
 * through a Utility instance that the adapter creates once and reuses. No sorting or section index
 * is kept.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Java.Lang;
using System;
using System.Collections.Generic;

namespace SydeNex.Droid.Adapters
{
    public class ListingItemAdapter : BaseAdapter<AttendeeScanMaster>
    {
        List<AttendeeScanMaster> lstLeads;
        private Activity context;
        private Utility utility;

        private View view;
        TextView txtViewName;
        TextView txtViewDateAndTime;
        TextView txtViewCompany;

        public ListingItemAdapter(Activity context, List<AttendeeScanMaster> lstAccessAttendeeScanMaster)
            : base()
        {
            this.context = context;
            lstLeads = lstAccessAttendeeScanMaster;
            utility = new Utility();
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override AttendeeScanMaster this[int position]
        {
            get { return lstLeads[position]; }
        }

        public override int Count
        {
            get { return lstLeads.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {

                view = context.LayoutInflater.Inflate(Resource.Layout.leads_list_container_one, null);
                txtViewName = view.FindViewById<TextView>(Resource.Id.txtViewName);
                txtViewDateAndTime = view.FindViewById<TextView>(Resource.Id.txtViewDateAndTime);
                txtViewCompany = view.FindViewById<TextView>(Resource.Id.txtViewDescription);
              
                // A lead without a company value shows an empty company.
                txtViewCompany.Text = lstLeads[position].AttendeeCompany;
                txtViewName.Text = lstLeads[position].AttendeeFirstName+" "+ lstLeads[position].AttendeeLastName;

                var dtscanOn = lstLeads[position].AttendeeCreatedOn;
                // The creation time is already a DateTime here. For a 14:05 scan, "hh:mm tt" gives
                // "02:05 PM" with the leading zero, and the full month name comes from the current
                // culture.
                txtViewDateAndTime.Text = dtscanOn.Day.ToString() + " " + ToMonthName(dtscanOn) + ", " + dtscanOn.Year.ToString() + " at " + dtscanOn.ToString("hh:mm tt");

                utility.SettingFonts(null, new TextView[] {txtViewDateAndTime, txtViewName ,txtViewCompany} , null);
            }
            catch (Java.Lang.Exception ex)
            {
                // Only Java exceptions are caught and rethrown as InvalidOperationException; .NET
                // exceptions from filling the row pass through unchanged.
                throw new InvalidOperationException("" + ex);
            }
            return view;
        }

        public string ToMonthName(DateTime dateTime) =>
               System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dateTime.Month);
        }
}
