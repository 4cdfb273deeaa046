/*
 * Declares a one-method interface whose LeadDataSyncd takes no arguments.
 */
namespace SydeNex.Droid.Helpers
{
    public interface ILeadDataSyncd
    {
        void LeadDataSyncd();
    }
}
