/*
 * Lists the choices a menu can report: start, options, leaderboards or exit.
 */
namespace MagnetMadness.Scenes.Menu
{
    public enum MenuSelection
    {
        Start,
        Options,
        Leaderboards,
        Exit
    }
}
