/*
 * Declares the game-service calls the game uses: showing achievements and a leaderboard, unlocking
 * or advancing an achievement by its string id, and submitting a score, alongside ten read-only
 * string properties.
 */
namespace MagnetMadness
{
    public interface IGameService
    {
        string WelcomeToTheMadness { get; }
        string ThisLookIsSoYou { get; }
        string OnARoll { get; }
        string NotJustWindowShopping { get; }
        string BulkUpSeason { get; }
        string WhatsMyColour { get; }
        string Veteran { get; }
        string Spicy { get; }
        string NoPlatformNoProblem { get; }
        string Deceptive { get; }

        void ShowAchievements();

        void UnlockAchievement(string achievementId);
        void SubmitAchievementProgress(string achievementId, int progressSteps);

        void ShowLeaderboard();
        void SubmitScore(int score);
    }
}
