// Stand-in for Android's URI type (Android.Net), written for this project.
namespace Android.Net
{
    /// <summary>
    /// A parsed URI; the stand-in keeps its text.
    /// </summary>
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}
