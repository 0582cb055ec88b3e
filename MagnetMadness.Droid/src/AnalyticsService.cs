/*
 * Sends one Firebase Analytics event each time the player loses, through a FirebaseAnalytics
 * instance obtained for the given context.
 */
using Android.Content;
using Android.OS;
using Firebase.Analytics;
using MagnetMadness.Scenes.InGame;

namespace MagnetMadness.Droid
{
    class AnalyticsService : IAnalyticsService
    {
        private FirebaseAnalytics _fbAnalytics;

        public AnalyticsService(Context context)
        {
            _fbAnalytics = FirebaseAnalytics.GetInstance(context);
        }

        public void LogPlayerLostEvent(int score, int orbsCollected, LossType lossType, float sessionTimeInSeconds)
        {
            Bundle bundle = new Bundle();
            bundle.PutInt("score", score);
            bundle.PutString("character", lossType.ToString());
            // The loss data travels in the predefined PostScore event. The loss type is sent under
            // "character". The session time goes under "level", truncated to whole seconds, so
            // 12.9 becomes 12.
            bundle.PutInt("level", (int)sessionTimeInSeconds);

            _fbAnalytics.LogEvent(FirebaseAnalytics.Event.PostScore, bundle);
        }
    }
}
