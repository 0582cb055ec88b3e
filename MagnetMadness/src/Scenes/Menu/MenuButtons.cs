/*
 * Lists the menu buttons; the final Count member takes the value five, the number of buttons
 * before it.
 */
namespace MagnetMadness.Scenes.Menu
{
    enum MenuButtons
    {
        Play,
        Options,
        Leaderboards,
        Store,
        Achievements,
        Count
    }
}
