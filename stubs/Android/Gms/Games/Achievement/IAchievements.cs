// Stand-in for the Play Games achievements interface (Android.Gms.Games.Achievement), written for this project.
using Android.Content;
using Android.Gms.Common.Apis;

namespace Android.Gms.Games.Achievement
{
    /// <summary>
    /// Achievement calls of Play Games.
    /// </summary>
    public interface IAchievements
    {
        Intent GetAchievementsIntent(GoogleApiClient apiClient);

        void Unlock(GoogleApiClient apiClient, string id);

        void Increment(GoogleApiClient apiClient, string id, int numSteps);
    }
}
