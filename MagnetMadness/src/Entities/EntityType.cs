/*
 * Lists the four kinds of entity the game distinguishes between.
 */
namespace MagnetMadness.Entities
{
    public enum EntityType
    {
        Orb,
        Laser,
        FragmentCluster,
        Wave
    }
}
