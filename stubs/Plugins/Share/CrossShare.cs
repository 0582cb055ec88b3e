// Stand-in for Xam.Plugin.Share (Plugin.Share), written for this project.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share
{
    /// <summary>
    /// The app's share service.
    /// </summary>
    public static class CrossShare
    {
        public static IShare Current { get; } = new ShareImplementation();
    }

    /// <summary>
    /// Prints what the device would open or share, and answers that it did.
    /// </summary>
    public class ShareImplementation : IShare
    {
        public Task<bool> OpenBrowser(string url, BrowserOptions options)
        {
            Console.WriteLine("[share] browser " + url);
            return Task.FromResult(true);
        }

        public Task<bool> Share(ShareMessage message, ShareOptions options)
        {
            Console.WriteLine("[share] message " + message.Text + " " + message.Url);
            return Task.FromResult(true);
        }
    }
}
