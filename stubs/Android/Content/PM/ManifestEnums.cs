// Stand-in for Android's package manager enums used by activity attributes (Android.Content.PM), written for this project.
using System;

namespace Android.Content.PM
{
    /// <summary>
    /// How an activity is launched into tasks.
    /// </summary>
    public enum LaunchMode
    {
        SingleInstance = 3
    }

    /// <summary>
    /// The orientation an activity asks for.
    /// </summary>
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    /// <summary>
    /// Configuration changes an activity handles itself, with Android's values.
    /// </summary>
    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        ScreenSize = 0x400
    }
}
