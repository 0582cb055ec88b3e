/*
 * Marks an orb as either good or bad.
 */
namespace MagnetMadness.Entities
{
    public enum OrbType
    {
        Good,
        Bad
    }
}
