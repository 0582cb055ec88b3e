// Stand-in for Firebase Analytics (Firebase.Analytics), written for this project.
using System;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    /// <summary>
    /// Logs events by printing each with its bundle's values.
    /// </summary>
    public class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics _instance = new FirebaseAnalytics();

        private FirebaseAnalytics()
        {
        }

        public static FirebaseAnalytics GetInstance(Context context) => _instance;

        public void LogEvent(string name, Bundle parameters)
        {
            string values = string.Concat(parameters.Entries.Select(e => string.Format(CultureInfo.InvariantCulture, " {0}={1}", e.Key, e.Value)));
            Console.WriteLine("[analytics] " + name + values);
        }

        /// <summary>
        /// Names of Firebase's suggested events.
        /// </summary>
        public static class Event
        {
            public const string PostScore = "post_score";
        }
    }
}
