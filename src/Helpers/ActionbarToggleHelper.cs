/*
 * Declares a delegate type for action bar drawer change events.
 */
namespace SydeNex.Droid.Helpers
{
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}
