/*
 * Declares analytics logging for a lost game, with score, orbs collected, loss cause and session
 * length.
 */
using MagnetMadness.Scenes.InGame;

namespace MagnetMadness
{
    public interface IAnalyticsService
    {
        void LogPlayerLostEvent(int score, int orbsCollected, LossType lossType, float sessionTimeInSeconds);
    }
}
