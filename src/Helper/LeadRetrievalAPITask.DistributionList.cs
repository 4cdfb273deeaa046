using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using SydeNex.Droid.Helper;
using SydeNex.Droid.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static SQLite.SQLite3;

namespace SydeNex.Droid.Helper
{
    public partial class LeadRetrievalAPITask
    {

        public async Task LeadRetrievalTask()
        {
            try
            {
                // This stays empty when the LeadRetrieval table does not exist.
                List<LeadRetrieval> lst = new List<LeadRetrieval>();
                //It checks whether the LeadRetrieval table exist.

                if (CheckTableExistsOrNot("LeadRetrieval"))
                {

                    using (var conn = new SQLite.SQLiteConnection(utility.GetDBPath(databaseName), true))
                    {
                        //The logic applies on the data fetched from the DB is , it takes all shows and orders by shownames
                        //and groups the same shows and return the first on the group from the list.
                        //It returnes shows with unique show name.

                        lst = conn.Table<LeadRetrieval>().GroupBy(lr => lr.ShowName)
                          .Select(x => x.OrderBy(y => y.ShowName).First()).ToList();

                    }
                }

                //Loops over the show data containig the unique show name.

                foreach (LeadRetrieval showdata in lst)
                {
                    DistributionRootObject objDist = new DistributionRootObject();
                    // The device key is taken from the first row of the group, which is then used
                    // for the whole show.
                    objDist.device_key = showdata.DeviceKey;

                    List<DistributionList> distributionList;

                    //Logic to filter the data from the DistrubutionList table with the showname and the flag which are containing the data to be posted with the flag=1  and returned the the result in to the list using the from sqlite in memory object where clause of SQLITE.

                    using (var conn = new SQLite.SQLiteConnection(utility.GetDBPath(databaseName), true))
                    {
                        // Only rows with Flag == 1 are sent, so a show with no local changes makes
                        // no request at all.
                        distributionList = conn.Table<DistributionList>().Where(x => x.Showname == showdata.ShowName && x.Flag == (int)FalgEnum.Added).ToList();
                    }

                    //post  the list of data if the list gets result from the where clause.

                    if (distributionList.Count > 0)
                    {

                        //List to hold the data to be send to the JSON string using the JSONCOnvertor.
                        List<Distribution> distribution = new List<Distribution>();
                        foreach (DistributionList ld in distributionList)
                        {
                            distribution.Add(new Distribution
                            {
                                fname = ld.FirstName,
                                lname = ld.LastName,
                                email = ld.Email
                            });
                        }

                        objDist.distribution = distribution;

                        string jsonData = JsonConvert.SerializeObject(objDist);


                        ServiceHelper serviceHelper = new ServiceHelper();
                        JObject responseParseO = null;
                        var data = await serviceHelper.PostRequest(jsonData, "update_distribution_list", true);

                        // Error pages can come back as a normal string, so the known not-found and
                        // server-error texts are filtered out here before JObject.Parse would
                        // throw on them.
                        if (data != null && data != string.Empty && !data.Contains(AppResource.ErrorPageNotFound) && !data.Contains(AppResource.ErrorInternalServerError))
                        {
                            //When  the return value is not null data is deserialized using the JObject.
                            responseParseO = JObject.Parse(data);

                            // When the reply carries an "authorized" key, the distribution branch
                            // is never reached, even if the reply also holds a list.
                            if (responseParseO["authorized"] != null) //UnAuthorized
                            {
                                if (!(bool)responseParseO["authorized"])
                                {


                                }
                            }

                            //When the response holds the distribution list it replaces the show's rows in the sqlite table
                            else if (responseParseO["distribution"] != null) /*distribution*/
                            {

                                using (var conn = new SQLite.SQLiteConnection(utility.GetDBPath(databaseName), true))
                                {

                                    // Every row of the show is removed but those added while the
                                    // request was in flight, so the server's answer replaces the
                                    // rows it covers; this must run before the inserts below or the
                                    // old entries would remain next to the new ones.
                                    conn.Query<DistributionList>("delete from DistributionList WHERE Showname = ? AND Flag = ?", showdata.ShowName, (int)FalgEnum.NoAction);
                                    foreach (DistributionList ld in distributionList)
                                    {
                                        conn.Delete(ld);
                                    }
                                }


                                // An empty "distribution" array still leaves the delete in place,
                                // so the show ends up with no entries but those added meanwhile.
                                foreach (var lp in responseParseO["distribution"])  //loop the response
                                {

                                    DistributionList dl = new DistributionList();

                                    dl.FirstName = (string)lp["fname"];
                                    dl.LastName = (string)lp["lname"];
                                    dl.Email = (string)lp["email"];
                                    // Rows taken from the server start with Flag 0, so the query
                                    // for Flag == 1 skips them on the next run until they are
                                    // changed locally again.
                                    dl.Flag = (int)FalgEnum.NoAction;
                                    // The show name from the local row is used, not a value from
                                    // the response.
                                    dl.Showname = showdata.ShowName;
                                    dl.ActivationCode = string.Empty;
                                  

                                    // Each insert opens its own connection, so rows inserted
                                    // before a failure stay in the table.
                                    using (var conn = new SQLite.SQLiteConnection(utility.GetDBPath(databaseName), true))
                                    {
                                        conn.Insert(dl);
                                    }

                                }
                            }

                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Any failure from the database, the request or the parsing ends the whole run
                // here, and later shows are not processed.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);

            }


        }

    }
}
