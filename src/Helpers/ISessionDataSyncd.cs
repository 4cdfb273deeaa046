/*
 * Declares a one-method interface whose SessionDataSynced takes no arguments.
 */
namespace SydeNex.Droid.Helpers
{
    public interface ISessionDataSyncd
    {
        void SessionDataSynced();
    }
}
