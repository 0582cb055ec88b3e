namespace MagnetMadness.Scenes.InGame
{
    /// <summary>
    /// Tags of actions that are looked up while they run.
    /// </summary>
    public enum CCActionTag
    {
        ColorFade
    }
}
