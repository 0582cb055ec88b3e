/*
 * Names the two colours a platform can take: blue or orange.
 */
namespace MagnetMadness.Entities
{
    public enum PlatformColour
    {
        Blue,
        Orange
    }
}
