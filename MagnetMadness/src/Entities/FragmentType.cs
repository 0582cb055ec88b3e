/*
 * Distinguishes the two fragment sizes, small and large.
 */
namespace MagnetMadness.Entities
{
    public enum FragmentType
    {
        Small,
        Large
    }
}
