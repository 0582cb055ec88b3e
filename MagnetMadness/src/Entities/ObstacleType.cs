/*
 * Distinguishes the two kinds of obstacle: lasers and satellites.
 */
namespace MagnetMadness.Entities
{
    public enum ObstacleType
    {
        Laser,
        Satellite
    }
}
