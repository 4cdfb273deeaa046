using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Preferences;
using Android.Support.V4.Content;
using SydeNex.Droid.Helper;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Implamentation;
using SydeNex.Droid.Model;
using SydeNex.Helpers;
using SydeNex.Helpers.Model;
using Java.Util;
using Microsoft.AppCenter.Crashes;
using Org.Json;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using DeviceProfile = SydeNex.Droid.Model.DeviceProfile;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {
        Utility utility;
        Intent broadcastIntentLeadSyncd;
        Intent broadcastIntentSessionSyncd;
        Intent broadcastIntentAccessSyncd;
        string databaseName = AppResource.GaltaVelDatabaseName;
        int leadID;
        /// <summary>
        /// Builds the three sync intents once. Every broadcast reuses the same intent object, so
        /// each PutExtra replaces the earlier value under the same key.
        /// </summary>
        public LeadRetrievalAPITask()
        {
            utility = new Utility();
            broadcastIntentLeadSyncd = new Intent();
            broadcastIntentLeadSyncd.SetAction(AppResource.BCLeadDataSynced);
            broadcastIntentSessionSyncd = new Intent();
            broadcastIntentSessionSyncd.SetAction(AppResource.BCSessionDataSynced);
            broadcastIntentAccessSyncd = new Intent();
            broadcastIntentAccessSyncd.SetAction(AppResource.BCAccessDataSynced);
        }

        /// <summary>
        /// Databases live in the app's Personal folder, so a bare file name such as databaseName
        /// resolves inside app storage.
        /// </summary>
        private string GetDBPath(string dataName)
        {
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), dataName);

        }

        /// <summary>
        /// Returns the device key of the first LeadRetrieval row for the given show. It returns
        /// null when the table does not exist, no row matches, or any error occurs, so callers must
        /// handle null.
        /// </summary>
        public string GetDeviceKeyForShow(string currentShowName)
        {
            string deviceKey = null;
            try
            {
                // Checking first avoids querying a table that has not been created yet on a fresh
                // install.
                if (CheckTableExistorNot("LeadRetrieval"))
                {
                    LeadRetrieval showdata;
                    using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                    {
                        showdata = conn.Table<LeadRetrieval>().Where(z => z.ShowName == currentShowName).FirstOrDefault();
                    }
                    if (showdata is object)
                    {
                        deviceKey = showdata.DeviceKey;
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            return deviceKey;

        }

        /// <summary>
        /// Posts every lead returned by GetAllLead, one request per lead. A lead is marked synced
        /// only on HTTP 200; any other status leaves it as it was.
        /// </summary>
        public async Task PostDistriubtionData()
        {
            try
            {
                var lr = utility.GetAllLead();

                if (lr.Count > 0)
                {
                    foreach (var item in lr)
                    {
                        // AppVersion is only overwritten when a build is known; otherwise the
                        // stored value is sent unchanged.
                        if (VersionTracking.CurrentBuild != null)
                            item.AppVersion = VersionTracking.CurrentBuild;
                        item.Make = DeviceInfo.Manufacturer;
                        item.DeviceModel = DeviceInfo.Name;

                        string jsonLRItem = utility.convertModelToString(item);

                        // The token is read from secure storage again for each item, unlike the
                        // other posts, which call GetwebAccessToken.
                        var responce_d = await Xamarin.Essentials.SecureStorage.GetAsync(AppGuidKeys.authorized_key);

                        var service = new RestService(AppResource.LeadRetrivalAPIURINEW, responce_d, true);
                        var response = service.Post(jsonLRItem);
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // Marks the row synced before notifying the screen, so a listener that
                            // reloads on the broadcast sees the new status.
                            utility.UpdateDistributedInfo(item.Row_Id, AppResource.StatusSynced);
                            // The extra carries the response URI, and one broadcast goes out for
                            // each successful lead rather than one per batch.
                            broadcastIntentLeadSyncd.PutExtra(AppResource.LeadData, response.ResponseUri.ToString());
                            LocalBroadcastManager.GetInstance(UserFeedbackControlActivity.UserFeedBackAct.ApplicationContext).SendBroadcast(broadcastIntentLeadSyncd);

                        }
                        else
                        {
                            // The error body is expected to be a JSON array whose first object
                            // holds the error code and message. An empty body is not logged at
                            // all.
                            var errResponse = response.Content.ReadAsStringAsync();
                            if (!string.IsNullOrEmpty(errResponse.Result))
                            {
                                // A body that does not parse is logged as an error here and the
                                // loop moves on to the next lead.
                                try
                                {
                                    JSONArray jsonarray = new JSONArray(errResponse.Result);
                                    JSONObject jsonobject = jsonarray.GetJSONObject(0);

                                    utility.LogRetrieval(new LeadRetrieval()
                                    {
                                        Device_ID = AppResource.DeviceId,
                                        StatusCode = jsonobject.GetString(AppResource.Error_code),
                                        Messsage = jsonobject.GetString(AppResource.Error_Message),
                                        DeviceKey = item.DeviceKey,
                                        Action = AppResource.DistributionAction,
                                        Request_On = DateTime.UtcNow,
                                        ShowName = utility.GetCurrentShowName()
                                    });
                                }
                                catch (Exception ex)
                                {
                                    utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                                }


                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception outside the inner parse stops the loop, so the leads after the
                // failing one wait for the next run. Crash reporting is sent only when the
                // preference is enabled; Insights always receives it.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                if (Settings.MCStatusPref.ToLower() == AppResource.EnableText.ToLower())
                    Crashes.TrackError(ex);
                Insights.TrackError(ex);
            }
        }

        /// <summary>
        /// Posts the pending device profiles one by one, with the same success and error-body rules
        /// as the lead distribution post.
        /// </summary>
        public async Task PostDeviceProfileData()
        {
            try
            {
                var lr = utility.GetAllDevice();
                if (lr.Count > 0)
                {
                    foreach (var item in lr)
                    {
                        if (VersionTracking.CurrentBuild != null)
                            item.AppVersion = VersionTracking.CurrentBuild;

                        item.Make = DeviceInfo.Manufacturer;
                        item.DeviceModel = DeviceInfo.Name;

                        string jsonLRItem = utility.convertModelToString(item);

                        var responce_d = utility.GetwebAccessToken();

                        var service = new RestService(AppResource.DeviceProfilepiURINEW, responce_d, true);
                        var response = service.Post(jsonLRItem);
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // The synced flag is keyed by both Row_Id and ShowName, so the same
                            // row id in another show is not touched.
                            utility.UpdateProfileDistributedInfo(item.Row_Id, AppResource.StatusSynced, item.ShowName);
                        }
                        else
                        {
                            var errResponse = response.Content.ReadAsStringAsync();
                            if (!string.IsNullOrEmpty(errResponse.Result))
                            {
                                string errorMessage = response.ResponseUri.ToString();
                                try
                                {
                                    JSONArray jsonarray = new JSONArray(errResponse.Result);
                                    JSONObject jsonobject = jsonarray.GetJSONObject(0);

                                    utility.LogRetrieval(new LeadRetrieval()
                                    {
                                        Device_ID = AppResource.DeviceId,
                                        StatusCode = jsonobject.GetString(AppResource.Error_code),
                                        Messsage = jsonobject.GetString(AppResource.Error_Message),
                                        DeviceKey = item.DeviceKey,
                                        Action = AppResource.DistributionAction,
                                        Request_On = DateTime.UtcNow,
                                        ShowName = utility.GetCurrentShowName()
                                    });
                                }
                                catch (Exception ex)
                                {
                                    utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                if (Settings.MCStatusPref.ToLower() == AppResource.EnableText.ToLower())
                    Crashes.TrackError(ex);
                Insights.TrackError(ex);
            }
        }
        /// <summary>
        /// Posts lead content from GetDistributeLeadsInfo. Each result, success or failure, is
        /// written to the local retrieval log; no stored row is marked as synced here.
        /// </summary>
        public async Task PostSynLeadData()
        {
            try
            {
                // leadID is stored on the instance but is not read in this method.
                leadID = Intels.Handler.leadid;

                List<LeadViewModel> leadData = utility.GetDistributeLeadsInfo();

                if (leadData.Count > 0)
                {
                    foreach (var leadinfo in leadData)
                    {
                        string jsonLRItem = Newtonsoft.Json.JsonConvert.SerializeObject(leadinfo);

                        var responce_d = utility.GetwebAccessToken();

                        var service = new RestService(AppResource.SyncLeadURINEW, responce_d, true);
                        var response = service.Post(jsonLRItem);
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            utility.LogRetrieval(new LeadRetrieval()
                            {
                                Device_ID = AppResource.DeviceId,
                                StatusCode = AppResource.StatusSuccess,
                                Messsage = AppResource.LeadDataSuccessMessage,
                                DeviceKey = "",
                                Action = AppResource.LeadDataPostAction,
                                Request_On = DateTime.UtcNow,
                                ShowName = utility.GetCurrentShowName()
                            });
                        }
                        else
                        {
                            utility.LogRetrieval(new LeadRetrieval()
                            {
                                Device_ID = AppResource.DeviceId,
                                StatusCode = AppResource.StatusError,
                                Messsage = AppResource.LeadDataFailedMessage,
                                DeviceKey = "",
                                Action = AppResource.LeadDataPostAction,
                                Request_On = DateTime.UtcNow,
                                ShowName = utility.GetCurrentShowName()
                            });
                        }
                    }
                }
                // The broadcast goes out after the loop even when there were no leads, so the
                // screen refreshes on every call that does not throw. An exception skips it.
                broadcastIntentLeadSyncd.PutExtra(AppResource.LeadData, "lead posted");
                LocalBroadcastManager.GetInstance(UserFeedbackControlActivity.UserFeedBackAct.ApplicationContext).SendBroadcast(broadcastIntentLeadSyncd);


            }

            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                if (Settings.MCStatusPref.ToLower() == AppResource.EnableText.ToLower())
                    Crashes.TrackError(ex);
                Insights.TrackError(ex);
            }

        }

        /// <summary>
        /// Posts unsynced attendees. Only successes are logged; a non-200 response leaves no local
        /// trace.
        /// </summary>
        public async Task PostSynAttendeeData()
        {
            try
            {
                leadID = Intels.Handler.leadid;

                List<AttendeeViewModel> attendeeViewModel = utility.GetUnSynchAttendee();

                if (attendeeViewModel.Count > 0)
                {
                    foreach (var attendeeInfo in attendeeViewModel)
                    {
                        string jsonLRItem = Newtonsoft.Json.JsonConvert.SerializeObject(attendeeInfo);

                        var responce_d = utility.GetwebAccessToken();

                        var service = new RestService(AppResource.SyncAttendeeURINEW, responce_d, true);
                        var response = service.Post(jsonLRItem);
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            utility.LogRetrieval(new LeadRetrieval()
                            {
                                Device_ID = AppResource.DeviceId,
                                StatusCode = AppResource.StatusSuccess,
                                Messsage = AppResource.AttendeeDataSuccessMessage,
                                DeviceKey = "",
                                Action = AppResource.AttendeeDataPostAction,
                                Request_On = DateTime.UtcNow,
                                ShowName = utility.GetCurrentShowName()
                            });
                        }
                    }
                }


            }

            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                if (Settings.MCStatusPref.ToLower() == AppResource.EnableText.ToLower())
                    Crashes.TrackError(ex);
                Insights.TrackError(ex);
            }
        }

        /// <summary>
        /// Sends access-control records that match the AccessControl and ProfileSynced filters.
        /// Only successful posts are logged.
        /// </summary>
        public async Task PostSynAccessAttendeeData()
        {
            try
            {

                leadID = Intels.Handler.leadid;

                List<AccessControl> accessControl = utility.GetALLUnsyncSessionsForAccessandRS(AppResource.AccessControl, AppResource.ProfileSynced);

                if (accessControl.Count > 0)
                {
                    foreach (var item in accessControl)
                    {
                        string jsonLRItem = Newtonsoft.Json.JsonConvert.SerializeObject(item);

                        var responce_d = utility.GetwebAccessToken();

                        var service = new RestService(AppResource.PostSynAccessAttendeeURINEW, responce_d, true);
                        var response = service.Post(jsonLRItem);
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            utility.LogRetrieval(new LeadRetrieval()
                            {
                                Device_ID = AppResource.DeviceId,
                                StatusCode = AppResource.StatusSuccess,
                                Messsage = AppResource.AcessControlDataSuccessMessage,
                                DeviceKey = "",
                                Action = AppResource.AccessControlDataPostAction,
                                Request_On = DateTime.UtcNow,
                                ShowName = utility.GetCurrentShowName()
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
                if (Settings.MCStatusPref.ToLower() == AppResource.EnableText.ToLower())
                    Crashes.TrackError(ex);
                Insights.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs the device-key check and the network check on a worker thread. The result is
        /// whatever CheckIfNetworkisConnected returns, or false if either step throws.
        /// </summary>
        public async Task<bool> ResetDeviceLeadRetrieval(Android.App.Activity context)
        {
            bool result = false;

            try
            {
                result = await Task.Run(() =>
                {
                    // This must run before the network check, which is given _DeviceProfile.
                    ValidateIfDeviceKeyAvailable();

                    return CheckIfNetworkisConnected(_DeviceProfile);
                });
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }



            return result;

        }

        /// <summary>
        /// Only flags session records as reset-pending with the current UTC time; nothing is sent
        /// from here. It returns false only when the update throws.
        /// </summary>
        public async Task<bool> ResetDeviceSessionTracking()
        {
            bool result = false;

            try
            {
                result = await Task.Run(() =>
                {
                    utility.UpdateResetSessionDistribution(DateTime.UtcNow.ToString(), AppResource.StatusResetPending);
                    return true;
                });
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            return result;
        }

        /// <summary>
        /// Flags access-control records first and session records second. If the first update
        /// throws, the second is skipped and false is returned.
        /// </summary>
        public async Task<bool> ResetDeviceAccessControl()
        {
            bool result = false;

            try
            {
                await Task.Run(() =>
                {
                    utility.UpdateAccessControlDistribution(DateTime.UtcNow.ToString(), AppResource.StatusResetPending);
                    utility.UpdateResetSessionDistribution(DateTime.UtcNow.ToString(), AppResource.StatusResetPending);
                    // result is set inside the lambda, so it stays false unless both updates
                    // finish.
                    result = true;
                });
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            return result;
        }
        /// <summary>
        /// The Force methods below only stamp records as forced-pending with the current UTC time,
        /// so a later post picks them up. Errors are logged and not rethrown, which means the
        /// caller cannot tell whether the flag was written.
        /// </summary>
        public async Task ForceSyncProfile()
        {
            try
            {
                await Task.Run(() =>
                {
                    utility.UpdateDeviceProfileForcedSync(DateTime.UtcNow.ToString(), AppResource.StatusForcedPending);

                });
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
        public async Task ForceSyncDistribution()
        {
            try
            {
                await Task.Run(() =>
                {
                    utility.UpdateForceSyncLeadsDistributed(DateTime.UtcNow.ToString(), AppResource.StatusForcedPending);

                });
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        public async Task ForceSyncLeadData()
        {
            try
            {
                await Task.Run(() =>
                {
                    utility.UpdateForceSyncLeadsSynchronizedContent(DateTime.UtcNow.ToString(), AppResource.StatusForcedPending);

                });
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        public async Task ForcePostSynAttendeeData()
        {
            try
            {
                await Task.Run(() =>
                {
                    utility.UpdateForceSyncAttendeeLeadsSynchronizedContent(DateTime.UtcNow.ToString(), AppResource.StatusForcedPending);

                });
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        ///
        /// Check Table Database
        /// 

        public bool CheckTableExistorNot(string tableName)
        {
            // Looks the table up in sqlite_master. The name is bound as a parameter, not spliced
            // into the SQL. It returns false when the table is missing or the query fails.
            bool tableStatus = false;
            try
            {
                // The mapping only gives Query a row type. The rows are never read; only their
                // count is used.
                var TableInfo = new TableMapping(typeof(System.Data.SqlDbType), CreateFlags.None);
                var query = "SELECT * FROM sqlite_master WHERE type = 'table' AND name = ?";
                object[] parms = new object[] { tableName };
                int tableCountStatus = 0;
                using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                {
                    tableCountStatus = conn.Query(TableInfo, query, parms).Count;
                }
                // Any count other than 0 or 1 also leaves the result false.
                if (tableCountStatus == 0)
                {
                    tableStatus = false;
                }
                else if (tableCountStatus == 1)
                {
                    tableStatus = true;


                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            return tableStatus;
        }


    }
}
