// Stand-in for Plugin.CurrentActivity (Plugin.CurrentActivity), written for this project.
using Android.App;

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Where the app keeps the activity it is showing.
    /// </summary>
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    /// <summary>
    /// Holds the current activity.
    /// </summary>
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    /// <summary>
    /// Holds the activity it is given.
    /// </summary>
    public class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }
    }
}
