/*
 * Runs one background sync pass chosen by the mode stored in shared preferences, after checking
 * that the internet can be reached. The mode string is compared with the first three entries of
 * ConfigEntity.LstEvMode. The first runs the lead upload, the device profile upload and lead
 * retrieval in that order, the second uploads pending session data, and the third uploads pending
 * access data. After the awaited calls return, a readable last-sync time is saved under
 * EP_LastSyncDateTime. Because the method is async void, errors are logged here and never reach
 * the caller.
 */
using Android.App;
using Android.Content;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Helper;
using System;
using System.Linq;
using System.Net;
using System.Threading;

namespace SydeNex.Droid.Helpers
{

    public class CallEVServicesInBackGround
    {
        Utility utility;
        /// <summary>
        /// Holds only the most recently built last-sync text.
        /// </summary>
        string lastSyncDateTime;

        public CallEVServicesInBackGround()
        {
            utility = new Utility();
        }

        public async void CallServicesOnCurrentMode()
        {
            try
            {
                // A missing or empty mode, or one matching none of the three entries, does
                // nothing.
                if (!string.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null)))
                {
                    //For Lead Mode
                    if (ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null) == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                    {
                        Console.WriteLine(AppResource.CallingServiceLeadMode);

                        // When offline it returns before any upload, and the last-sync time is
                        // left unchanged.
                        if (!CheckInternet())
                            return;

                        Console.WriteLine("Timer Elapsed : "+ DateTime.Now.ToString());
                         LeadRetrievalAPITask objLeadRetrievalAPITask = new LeadRetrievalAPITask();
                        // Each of the three calls is awaited before the next one starts.
                        await objLeadRetrievalAPITask.PostLeadScannedJson();
                        await objLeadRetrievalAPITask.UploadDeviceProfileDataAPI();
                        await objLeadRetrievalAPITask.LeadRetrievalTask();

                        // Joins month name, day, year, TimeFormatAt, the 12-hour hour parsed to
                        // drop its leading zero (03 becomes 3), then minutes and AM/PM with no
                        // space between them.
                        lastSyncDateTime = ToMonthName() + " " + DateTime.Now.Day.ToString() + ", " + DateTime.Now.Year.ToString() + AppResource.TimeFormatAt + (int.Parse(DateTime.Now.ToString("hh"))).ToString() + ":" + DateTime.Now.ToString("mm") + DateTime.Now.ToString("tt");
                        // Commit writes the preference synchronously before the method continues.
                        ActivationActivity.sharedPreferences.Edit().PutString("EP_LastSyncDateTime", lastSyncDateTime).Commit();

                    }
                    //For Session Mode
                    else if (ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null) == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                    {
                        Console.WriteLine(AppResource.CallingServiceSessionMode);

                        if (!CheckInternet())
                            return;

                         LeadRetrievalAPITask objLeadRetrievalAPITask = new LeadRetrievalAPITask();
                        // PostSessionPendingLeadDataToServer catches its own errors, so the last-sync time below
                        // is written even when that upload failed.
                        await objLeadRetrievalAPITask.PostSessionPendingLeadDataToServer();

                        lastSyncDateTime = ToMonthName() + " " + DateTime.Now.Day.ToString() + ", " + DateTime.Now.Year.ToString() + AppResource.TimeFormatAt + (int.Parse(DateTime.Now.ToString("hh"))).ToString() + ":" + DateTime.Now.ToString("mm") + DateTime.Now.ToString("tt");
                        ActivationActivity.sharedPreferences.Edit().PutString("EP_LastSyncDateTime", lastSyncDateTime).Commit();
                    }

                    //For Access Mode
                    else if (ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null) == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                    {
                        Console.WriteLine(AppResource.CallingServiceControlMode);

                        if (!CheckInternet())
                            return;

                         LeadRetrievalAPITask objLeadRetrievalAPITask = new LeadRetrievalAPITask();
                        // Awaited, so the last-sync time below is written only after this call
                        // returns.
                        await objLeadRetrievalAPITask.PostAccessPendingLeadDataToServer();

                        lastSyncDateTime = ToMonthName() + " " + DateTime.Now.Day.ToString() + ", " + DateTime.Now.Year.ToString() + AppResource.TimeFormatAt + (int.Parse(DateTime.Now.ToString("hh"))).ToString() + ":" + DateTime.Now.ToString("mm") + DateTime.Now.ToString("tt");
                        ActivationActivity.sharedPreferences.Edit().PutString("EP_LastSyncDateTime", lastSyncDateTime).Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Uses the current culture, so the month name follows the device language.
        /// </summary>
        public string ToMonthName()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
            return ci.DateTimeFormat.GetMonthName(DateTime.Now.Month);
        }

        /// <summary>
        /// Reports online only when the URL in AppResource.GoogleURL opens. Any exception, such as
        /// a DNS failure or a timeout, gives false. The request blocks the calling thread until it
        /// answers or fails.
        /// </summary>
        public bool CheckInternet()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    using (client.OpenRead(AppResource.GoogleURL))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
