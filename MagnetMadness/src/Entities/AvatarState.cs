/*
 * Lists the states an avatar can be in, from moving left or right to dead.
 */
namespace MagnetMadness.Entities
{
    enum AvatarState
    {
        MovingLeft,
        MovingRight,
        Landing,
        Idle,
        Dead,
    }
}
