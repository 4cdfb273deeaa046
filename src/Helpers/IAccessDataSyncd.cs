/*
 * Declares a one-method interface whose AccessDataSyncd takes no arguments.
 */
namespace SydeNex.Droid.Helpers
{
    public interface IAccessDataSyncd
    {
        void AccessDataSyncd();
    }
}
