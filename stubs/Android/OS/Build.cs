// Stand-in for Android's device and OS build information (Android.OS), written for this project.
namespace Android.OS
{
    /// <summary>
    /// Facts about the device. The host may name another maker.
    /// </summary>
    public static class Build
    {
        public static string Serial => "unknown";

        public static string Manufacturer { get; set; } = "unknown";

        /// <summary>
        /// The OS version the device runs.
        /// </summary>
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    /// <summary>
    /// Android API levels.
    /// </summary>
    public enum BuildVersionCodes
    {
        P = 28
    }
}
