/*
 * Forwards sync-finished broadcasts to the receiving context by action, calling the matching lead,
 * session or access interface method. The context must implement the interface for each action it
 * receives, or the cast throws.
 */
using Android.Content;
using SydeNex.Droid.Activities;

namespace SydeNex.Droid.Helpers
{
    public class EVBroadCastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if( intent.Action == AppResource.BCLeadDataSynced)
            {
                ((ILeadDataSyncd)context).LeadDataSyncd();
            }

            if (intent.Action == AppResource.BCSessionDataSynced)
            {
                ((ISessionDataSyncd)context).SessionDataSynced();
            }

            if (intent.Action == AppResource.BCAccessDataSynced)
            {
                ((IAccessDataSyncd)context).AccessDataSyncd();
            }

            
        }
    }
}
