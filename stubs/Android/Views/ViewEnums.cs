// Stand-in for Android's view and window flags (Android.Views), written for this project.
using System;

namespace Android.Views
{
    /// <summary>
    /// Whether a view shows, is hidden but keeps its space, or is gone.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    /// <summary>
    /// Window features an activity asks for before its content is set.
    /// </summary>
    public enum WindowFeatures
    {
        NoTitle = 1
    }

    /// <summary>
    /// The system UI visibility of a view.
    /// </summary>
    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }

    /// <summary>
    /// System UI visibility flags, with Android's values.
    /// </summary>
    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LowProfile = 0x1,
        HideNavigation = 0x2,
        Fullscreen = 0x4,
        LayoutStable = 0x100,
        LayoutHideNavigation = 0x200,
        LayoutFullscreen = 0x400,
        ImmersiveSticky = 0x1000
    }

    /// <summary>
    /// Placement flags, with Android's values.
    /// </summary>
    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 0x01,
        Top = 0x30
    }
}
