// Stand-in for the manifest attributes of the Android bindings (Android.App), written for this project.
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// Declares an activity; the host starts the one marked MainLauncher.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Icon { get; set; }

        public bool AlwaysRetainTaskState { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>
    /// Declares the app's Application type; the host creates it first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }
}
