namespace MagnetMadness.Scenes.InGame
{
    /// <summary>
    /// Tags of the gameplay layer's children that are removed as a group.
    /// </summary>
    public enum GameNodeTags
    {
        Level,
        Distortion
    }
}
