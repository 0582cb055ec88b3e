/*
 * Names the two colours a wall can take: blue or orange.
 */
namespace MagnetMadness.Entities
{
    enum WallColour
    {
        Blue,
        Orange
    }
}
