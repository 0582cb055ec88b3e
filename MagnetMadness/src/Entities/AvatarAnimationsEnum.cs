/*
 * Declares the avatar's two animations and its two colour choices, blue or orange.
 */
namespace MagnetMadness.Entities
{
    enum AvatarAnimations
    {
        Landing,
        Blinking
    }

    public enum AvatarColour
    {
        Blue,
        Orange
    }
}
