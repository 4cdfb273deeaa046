/*
 * Looks up a per-show device key stored in a local SQLite database. GetDeviceKeyForShow first asks
 * CheckTableExistsOrNot whether the LeadRetrieval table exists, so a fresh database yields null
 * instead of a query error. Each method opens and disposes its own connection. Both log any
 * exception through the shared Utility instance and fall back to their default result. The
 * constructor also prepares three broadcast intents, each tagged with a sync action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Preferences;
using SydeNex.Droid.Helper;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Java.Util;
using Microsoft.AppCenter.Crashes;
using SQLite;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {
        Utility utility;
        Intent broadcastIntentLeadSyncd;
        Intent broadcastIntentSessionSyncd;
        Intent broadcastIntentAccessSyncd;
        /// <summary>
        /// Database file name used by every connection in this class, resolved to a full path
        /// through GetDBPath.
        /// </summary>
        string databaseName = AppResource.GaltaVelDatabaseName;
        int leadID;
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

        private string GetDBPath(string dataName)
        {
            // Every connection goes through this path, so the database file always sits in the
            // Personal special folder.
            return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), dataName);

        }

        public string GetDeviceKeyForShow(string currentShowName)
        {
            string deviceKey = null;
            try
            {
                if (CheckTableExistsOrNot("LeadRetrieval"))
                {
                    LeadRetrieval showdata;
                    using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                    {
                        // FirstOrDefault gives null when no row matches; if several rows share the
                        // show name, only the first one's key is used.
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
                // On any failure the key stays null, so callers cannot tell an error apart from a
                // show with no stored row.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            return deviceKey;

        }

        ///
        /// Check Table Database
        /// 

        public bool CheckTableExistsOrNot(string tableName)
        {
            bool tableStatus = false;
            try
            {
                var TableInfo = new TableMapping(typeof(System.Data.SqlDbType), CreateFlags.None);
                var query = "SELECT * FROM sqlite_master WHERE type = 'table' AND name = ?";
                object[] parms = new object[] { tableName };
                int tableCountStatus = 0;
                using (var conn = new SQLiteConnection(GetDBPath(databaseName), true))
                {
                    // The table name is passed as a bound parameter; Count is the number of
                    // sqlite_master rows describing a table with that name.
                    tableCountStatus = conn.Query(TableInfo, query, parms).Count;
                }
                // The result is true only when exactly one row matches; zero rows or an exception
                // leave it false.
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
