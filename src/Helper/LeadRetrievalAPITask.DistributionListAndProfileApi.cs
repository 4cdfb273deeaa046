/*
 * Pushes locally added lead-retrieval data to the server one show at a time, then updates the
 * local SQLite tables to match the server's answer. Both methods take one LeadRetrieval row per
 * distinct ShowName to get that show's DeviceKey, build a JSON body, send it with
 * ServiceHelper.PostRequest, and act only on a response that is non-empty and contains neither
 * AppResource error string. LeadRetrievalApi replaces a show's DistributionList rows with the list
 * the server returns. UploadDeviceProfileApi sends the show's newest added ProfileMaster row and
 * marks it NoAction when the server reports success. Each database step opens its own short-lived
 * connection on GetDBPath(databaseName).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {
        /// <summary>
        /// Uploads each show's Added distribution entries. Exceptions are logged, not rethrown, so
        /// callers awaiting this never see a failure.
        /// </summary>
        public async Task LeadRetrievalApi()
        {
            try
            {
                // Without a LeadRetrieval table there is no show or device key, so nothing is
                // sent.
                if (CheckTableExistsOrNot("LeadRetrieval"))
                {
                    List<LeadRetrieval> dataList;
                    using (SQLiteConnection database = new SQLiteConnection(GetDBPath(databaseName), true))
                    {
                        // Gives one row per ShowName. Every row in a group has the same ShowName,
                        // so the OrderBy does not choose among them. With rows (A,k1) and (A,k2),
                        // whichever comes first in the group supplies the device key.
                        dataList = database.Table<LeadRetrieval>().GroupBy(lr => lr.ShowName)
                            .Select(x => x.OrderBy(y => y.ShowName).First()).ToList();
                    }

                    foreach (var showdata in dataList)
                    {
                        DistributionRootObject obj = new DistributionRootObject();
                        obj.device_key = showdata.DeviceKey;
                        List<DistributionList> DisList;
                        using (SQLiteConnection database = new SQLiteConnection(GetDBPath(databaseName), true))
                        {
                            // Only Added rows are uploaded. A show with none of them is skipped
                            // and gets no request.
                            DisList = database.Table<DistributionList>().Where(x => x.Showname == showdata.ShowName && x.Flag == (int) FalgEnum.Added).ToList();
                        }
                        if (DisList.Count != 0)
                        {
                            var distribution = new List<Distribution>();
                            foreach (var distributionlist in DisList)
                                distribution.Add(new Distribution
                                {
                                    fname = distributionlist.FirstName,
                                    lname = distributionlist.LastName,
                                    email = distributionlist.Email
                                });
                            obj.distribution = distribution;
                            // The body holds device_key and a distribution array of fname, lname
                            // and email objects.
                            string result = JsonConvert.SerializeObject(obj);
                            ServiceHelper helper = new ServiceHelper();
                            JObject j = null;
                            var response = await helper.PostRequest(result, "update_distribution_list", true);
                            // On a null, empty or error-page response nothing local changes, so
                            // these rows keep their Added flag and are picked up again on the next
                            // call.
                            if (response != null && response != string.Empty &&
                                     !response.Contains(AppResource.ErrorPageNotFound) &&!response.Contains(AppResource.ErrorInternalServerError))
                            {
                                // A body that is not valid JSON throws here. The outer catch then
                                // ends the whole loop, so later shows are not sent in this call.
                                j = JObject.Parse(response);
                                // A response with an "authorized" key, or with no "distribution"
                                // key, leaves the tables untouched.
                                if (j["authorized"] == null && j["distribution"] != null)
                                {
                                    using (SQLiteConnection database =
                                        new SQLiteConnection(GetDBPath(databaseName), true))
                                    {
                                        // Every row for the show is deleted but entries flagged
                                        // Added that were not in this upload, and the server's list
                                        // then replaces them. If the response has an empty
                                        // "distribution" array, the show is left with no recipients
                                        // but those.
                                        database.Query<DistributionList>(
                                            "delete from DistributionList WHERE Showname = ? AND Flag = ?",
                                            showdata.ShowName, (int) FalgEnum.NoAction);
                                        // Deletes by primary key only the rows read into DisList,
                                        // which are the ones just uploaded.
                                        foreach (var distributionlist in DisList)
                                            database.Delete(distributionlist);
                                    }
                                    // The server's entries are stored as local truth for the show.
                                    foreach (var tokens in j["distribution"])
                                    {
                                        DistributionList item = new DistributionList();
                                        item.FirstName = (string) tokens["fname"];
                                        item.LastName = (string) tokens["lname"];
                                        item.Email = (string) tokens["email"];
                                        // NoAction keeps these server copies from being uploaded
                                        // again by the Added filter above.
                                        item.Flag = (int) FalgEnum.NoAction;
                                        item.Showname = showdata.ShowName;
                                        item.ActivationCode = string.Empty;
                                        using (SQLiteConnection database =
                                            new SQLiteConnection(GetDBPath(databaseName), true))
                                        {
                                            // Every inserted entry opens its own connection, so a
                                            // failure partway leaves the earlier inserts in place
                                            // while the old rows are already gone.
                                            database.Insert(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Logs the time, the message, and this object's ToString together with the method
                // that threw.
                utility.LogError(DateTime.Now.ToString(), exception.Message.ToString(), ToString()+" "+exception.TargetSite.ToString(),exception);
            }
        }

        /// <summary>
        /// Sends one pending device profile per show, and only when the stored event mode matches
        /// the first configured mode.
        /// </summary>
        public async Task UploadDeviceProfileApi()
        {
            try
            {
                // A missing or empty "APIResponseEntity_EPMode" preference skips the upload.
                // Otherwise it must equal the string form of the first LstEvMode entry.
                if (!string.IsNullOrEmpty(ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null)) && ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null) == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    if (CheckTableExistsOrNot("LeadRetrieval"))
                    {
                        List<LeadRetrieval> dataList;

                        using (SQLiteConnection database = new SQLiteConnection(GetDBPath(databaseName), true))
                        {
                            // Uses the same per-show grouping as LeadRetrievalApi, so the device
                            // key comes from the first row of each show's group.
                            dataList = database.Table<LeadRetrieval>().GroupBy(lr => lr.ShowName)
                                .Select(x => x.OrderBy(y => y.ShowName).First()).ToList();
                        }

                        foreach (var showData in dataList)
                        {
                            ProfileMaster masterData = null;
                            using (SQLiteConnection database = new SQLiteConnection(GetDBPath(databaseName), true))
                            {
                                // Picks the Added profile with the highest ProfileId for this
                                // show. Older Added profiles are not sent and keep their flag.
                                masterData = database.Table<ProfileMaster>().OrderByDescending(y => y.ProfileId).Where(b =>b.Flag == (int) FalgEnum.Added && b.ShowName == showData.ShowName).FirstOrDefault();
                            }

                            // A show with no pending profile gets no request.
                            if (masterData != null)
                            {
                                DeviceProfileRootObject profile = new DeviceProfileRootObject()
                                {
                                    device_key = showData.DeviceKey
                                };
                                DeviceInfo info = new DeviceInfo();
                                info.device_name = masterData.DeviceName;
                                info.fname = masterData.FirstName;
                                info.lname = masterData.LastName;
                                info.company = masterData.Company;
                                info.email = masterData.Email;
                                info.mobile = masterData.Phone;
                                info.device_number = masterData.DeviceNumber;
                                profile.device_info = info;
                                // The body is device_key plus a device_info object. The profile's
                                // Phone field is sent as "mobile".
                                string jsonString = JsonConvert.SerializeObject(profile);
                                ServiceHelper helper = new ServiceHelper();
                                JObject j = null;
                                var response = await helper.PostRequest(jsonString, "device_profile", true);
                                if (response != null && response != string.Empty &&
                                         !response.Contains(AppResource.ErrorPageNotFound) &&!response.Contains(AppResource.ErrorInternalServerError))
                                {
                                    j = JObject.Parse(response);
                                    // A missing "success" key counts as no result and leaves the
                                    // flag as it is. A value that cannot be cast to bool throws
                                    // into the catch.
                                    if (j["success"] != null)
                                    {
                                        bool success = (bool) j["success"];
                                        if (success)
                                        {
                                            using (SQLiteConnection database =
                                                new SQLiteConnection(GetDBPath(databaseName), true))
                                            {
                                                // Marks only this ProfileId as NoAction, so it is
                                                // not sent again. A false success leaves it Added
                                                // for a later retry.
                                                database.Query<ProfileMaster>(
                                                    "update ProfileMaster set Flag = ? WHERE ProfileId = ?", (int) FalgEnum.NoAction,
                                                    masterData.ProfileId);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Logs the same way as LeadRetrievalApi, so a failure in one show stops the loop
                // for the remaining shows.
                utility.LogError(DateTime.Now.ToString(), exception.Message.ToString(), ToString()+" "+exception.TargetSite.ToString(),exception);
            }
        }
    }
}
