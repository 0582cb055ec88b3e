/*
 * Names the two colours a distortion can take: blue or orange.
 */
namespace MagnetMadness.Entities
{
    public enum DistortionColour
    {
        Blue,
        Orange
    }
}
