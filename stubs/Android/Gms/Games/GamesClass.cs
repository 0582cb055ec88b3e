// Stand-in for the Play Games entry point (Android.Gms.Games), written for this project.
using System;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Games.Achievement;
using Android.Gms.Games.LeaderBoard;

namespace Android.Gms.Games
{
    /// <summary>
    /// The Play Games API, its scope, and its leaderboards and achievements, which print what they are asked.
    /// </summary>
    public static class GamesClass
    {
        public static Api API { get; } = new Api();

        public static Scope ScopeGames { get; } = new Scope();

        public static ILeaderboards Leaderboards { get; } = new LeaderboardsClient();

        public static IAchievements Achievements { get; } = new AchievementsClient();

        /// <summary>
        /// Prints submitted scores and builds the leaderboard screen's intent.
        /// </summary>
        private class LeaderboardsClient : ILeaderboards
        {
            public Intent GetLeaderboardIntent(GoogleApiClient apiClient, string leaderboardId)
                => new Intent("com.google.android.gms.games.SHOW_LEADERBOARD").SetData(Android.Net.Uri.Parse(leaderboardId));

            public void SubmitScore(GoogleApiClient apiClient, string leaderboardId, long score)
                => Console.WriteLine("[games] score " + score + " " + leaderboardId);
        }

        /// <summary>
        /// Prints unlocks and increments and builds the achievements screen's intent.
        /// </summary>
        private class AchievementsClient : IAchievements
        {
            public Intent GetAchievementsIntent(GoogleApiClient apiClient)
                => new Intent("com.google.android.gms.games.SHOW_ACHIEVEMENTS");

            public void Unlock(GoogleApiClient apiClient, string id)
                => Console.WriteLine("[games] unlock " + id);

            public void Increment(GoogleApiClient apiClient, string id, int numSteps)
                => Console.WriteLine("[games] increment " + id + " " + numSteps);
        }
    }
}
