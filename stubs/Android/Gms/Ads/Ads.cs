// Stand-in for the Google Mobile Ads SDK: start-up, banner, full-screen ad and requests (Android.Gms.Ads), written for this project.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Gms.Ads
{
    /// <summary>
    /// Starts the ads SDK; the stand-in has nothing to start.
    /// </summary>
    public static class MobileAds
    {
        public static void Initialize(Context context, string applicationCode)
        {
        }
    }

    /// <summary>
    /// A request for an ad; the stand-in's ads need nothing from it.
    /// </summary>
    public class AdRequest : Java.Lang.Object
    {
        private AdRequest()
        {
        }

        /// <summary>
        /// Builds an ad request.
        /// </summary>
        public class Builder : Java.Lang.Object
        {
            public Builder AddTestDevice(string deviceId) => this;

            public AdRequest Build() => new AdRequest();
        }
    }

    /// <summary>
    /// The ad banner. Showing or hiding it prints a line; loading, pausing and resuming do nothing.
    /// </summary>
    [Register("com/google/android/gms/ads/AdView")]
    public class AdView : View
    {
        public AdView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                base.Visibility = value;
                if (value == ViewStates.Visible)
                {
                    Console.WriteLine("[ad] banner visible");
                }
                else if (value == ViewStates.Gone)
                {
                    Console.WriteLine("[ad] banner gone");
                }
            }
        }

        public void LoadAd(AdRequest adRequest)
        {
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public void Destroy()
        {
        }
    }

    /// <summary>
    /// A full-screen ad. Loading makes it ready; showing prints a line, and the player closes it at once.
    /// </summary>
    public class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context)
        {
        }

        public string AdUnitId { get; set; }

        public AdListener AdListener { get; set; }

        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest adRequest) => IsLoaded = true;

        public void Show()
        {
            Console.WriteLine("[ad] interstitial shown");
            IsLoaded = false;
            AdListener?.OnAdClosed();
        }
    }

    /// <summary>
    /// Told what happens to an ad.
    /// </summary>
    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdClosed()
        {
        }
    }
}
