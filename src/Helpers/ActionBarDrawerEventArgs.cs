/*
 * Carries drawer event details: the drawer view, its slide offset and its new state.
 */
using Android.Views;
using System;

namespace SydeNex.Droid.Helpers
{
    public class ActionBarDrawerEventArgs : EventArgs
    {
        public View DrawerView { get; set; }

        public float SlideOffset { get; set; }

        public int NewState { get; set; }
    }
}
