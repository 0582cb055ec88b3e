/*
 * Declares access to the store page, through its URL or by opening it, and opening a Facebook
 * page.
 */
namespace MagnetMadness
{
    public interface IStoreHelper
    {
        string StorePageUrl { get; }

        void OpenStorePage();
        void OpenFacebookPage();
    }
}
