/*
 * Wraps an AdMob banner from the activity layout and one interstitial ad behind IAdService. The
 * constructor initialises the ads SDK, hides the banner and starts loading it, and creates the
 * interstitial with a nested listener. The interstitial does not load until RequestInterstitial is
 * called. After each interstitial is closed, the listener calls RequestInterstitial again, so an
 * ad is kept ready for the next RunInterstitial. Visibility changes and showing are posted to the
 * UI thread, while pausing and loading run on the calling thread.
 */
using Android.App;
using Android.Gms.Ads;
using Android.Runtime;
using Java.Lang;
using System;
using System.Text;
using Activity = Android.App.Activity;
using Object = Java.Lang.Object;

namespace MagnetMadness.Droid
{
    class AdMobService : IAdService
    {
        private AdView _bannerAd;

        private InterstitialAd _interstitialAd;

        private Activity _activity;

        public AdMobService(Activity activity)
        {
            MobileAds.Initialize(activity, activity.Resources.GetString(Resource.String.BannerAdId));

            _bannerAd = activity.FindViewById<AdView>(Resource.Id.adMobBanner);
            // Gone hides the banner and takes no layout space. It stays hidden, though loaded
            // below, until SetBannerVisible(true) is called.
            _bannerAd.Visibility = Android.Views.ViewStates.Gone;

            _interstitialAd = new InterstitialAd(activity)
            {
                AdUnitId = activity.Resources.GetString(Resource.String.InterstitialAdId),
                AdListener = new AdListener(this)
            };

            var builder = new AdRequest.Builder();
            builder.AddTestDevice("B3EEABB8EE11C2BE770B684D95219ECB");
            builder.AddTestDevice("6E510B30B531F014483B9C629927FEAA");
            var adRequest = builder.Build();
            _bannerAd.LoadAd(adRequest);

            _activity = activity;
        }

        public void Destroy()
        {
            _bannerAd.Destroy();
            _bannerAd.Dispose();
            _interstitialAd.Dispose();
        }

        public void SetBannerPaused(bool paused)
        {
            if (paused)
                _bannerAd.Pause();
            else
                _bannerAd.Resume();
        }

        public void SetBannerVisible(bool visible)
        {
            _activity.RunOnUiThread(() =>
            {
                _bannerAd.Visibility = visible ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            });
        }

        public void RunInterstitial()
        {
            _activity.RunOnUiThread(() =>
            {
                // Shows the ad only if a load has finished. Otherwise the call does nothing and
                // starts no load, so RequestInterstitial must have been called earlier.
                if (_interstitialAd.IsLoaded)
                    _interstitialAd.Show();
            });
        }

        public void RequestInterstitial()
        {
            // A ready ad is kept rather than replaced. IsLoaded is still false while a load is
            // pending, so a call made then starts another request.
            if (_interstitialAd.IsLoaded)
                return;

            var builder = new AdRequest.Builder();
            builder.AddTestDevice("6E510B30B531F014483B9C629927FEAA");
            var adRequest = builder.Build();
            _interstitialAd.LoadAd(adRequest);
        }

        /// <summary>
        /// Passes the SDK's ad events back to the owning service. Only the close event is handled.
        /// </summary>
        private class AdListener : Android.Gms.Ads.AdListener
        {
            private readonly AdMobService _manager;

            public AdListener(AdMobService adManager)
            {
                _manager = adManager;
            }

            public override void OnAdClosed()
            {
                // Reloads as soon as an ad is dismissed, so a later RunInterstitial has one to
                // show.
                _manager.RequestInterstitial();
            }
        }
    }
}
