// Stand-in for Android's intents and their flags (Android.Content), written for this project.
using System;

namespace Android.Content
{
    /// <summary>
    /// A request to open another screen: an action and, for some, the data it acts on.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        /// <summary>
        /// Flags only steer a real activity manager's task handling; nothing here keeps them.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;
    }

    /// <summary>
    /// Intent flags, with Android's values. NewDocument and ClearWhenTaskReset share one value, as on Android.
    /// </summary>
    [Flags]
    public enum ActivityFlags
    {
        NewDocument = 0x00080000,
        ClearWhenTaskReset = 0x00080000,
        MultipleTask = 0x08000000,
        NoHistory = 0x40000000
    }
}
