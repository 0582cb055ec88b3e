// Stand-in for Android's layout attribute set (Android.Util), written for this project.
namespace Android.Util
{
    /// <summary>
    /// The attributes a layout element gives the view it creates.
    /// </summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }
}
