/*
 * Lists the phases of a game session, from before play through pause to loss.
 */
namespace MagnetMadness.Scenes.InGame
{
    public enum GameState
    {
        PreGame,
        PlayingTutorial,
        Playing,
        Paused,
        PreLost,
        Lost
    }
}
