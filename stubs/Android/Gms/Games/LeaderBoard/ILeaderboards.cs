// Stand-in for the Play Games leaderboards interface (Android.Gms.Games.LeaderBoard), written for this project.
using Android.Content;
using Android.Gms.Common.Apis;

namespace Android.Gms.Games.LeaderBoard
{
    /// <summary>
    /// Leaderboard calls of Play Games.
    /// </summary>
    public interface ILeaderboards
    {
        Intent GetLeaderboardIntent(GoogleApiClient apiClient, string leaderboardId);

        void SubmitScore(GoogleApiClient apiClient, string leaderboardId, long score);
    }
}
