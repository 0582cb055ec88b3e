// Stand-in for Xam.Plugin.Share's abstractions (Plugin.Share.Abstractions), written for this project.
using System.Threading.Tasks;

namespace Plugin.Share.Abstractions
{
    /// <summary>
    /// Opens a link in a browser or shares a message with another app.
    /// </summary>
    public interface IShare
    {
        Task<bool> OpenBrowser(string url, BrowserOptions options);

        Task<bool> Share(ShareMessage message, ShareOptions options);
    }

    /// <summary>
    /// A message to share.
    /// </summary>
    public class ShareMessage
    {
        public string Text { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }
    }

    /// <summary>
    /// How a browser is shown; nothing here uses it.
    /// </summary>
    public class BrowserOptions
    {
    }

    /// <summary>
    /// How the share sheet is shown; nothing here uses it.
    /// </summary>
    public class ShareOptions
    {
    }
}
