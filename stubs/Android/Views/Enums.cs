// Stand-in of the Android.Views enums the app uses (ViewStates, GravityFlags, SoftInput, WindowFeatures, WindowManagerFlags, FocusSearchDirection).
using System;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Bottom = 80,
        CenterVertical = 16,
        Start = 8388611
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        StateAlwaysVisible = 5
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DrawsSystemBarBackgrounds = int.MinValue
    }

    [Flags]
    public enum FocusSearchDirection
    {
        Right = 66
    }
}
