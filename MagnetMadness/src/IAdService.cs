/*
 * Declares the advertising calls the game needs: toggling a banner and running an interstitial.
 */
namespace MagnetMadness
{
    public interface IAdService
    {
        void SetBannerVisible(bool visible);
        void RunInterstitial();
    }
}
