/*
 * Lists the four ways a player can lose a game.
 */
namespace MagnetMadness.Scenes.InGame
{
    public enum LossType
    {
        MissedOrb,
        HitBadOrb,
        HitLaser,
        HitDistortion
    }
}
