using Android.App;
using Android.Content.PM;
using Android.Content;
using System;
using Android.Net;
using Plugin.CurrentActivity;

namespace MagnetMadness.Droid
{
    class PlayStoreHelper : IStoreHelper
    {
        private readonly bool _isAmazonDevice;

        public string StorePageUrl { get; }

        public PlayStoreHelper()
        {
            this.StorePageUrl = "http://play.google.com/store/apps/details?id=" + Application.Context.PackageName;
            // The manufacturer is compared case-insensitively with "amazon" once. It picks which
            // store every link targets.
            this._isAmazonDevice = String.Equals(Android.OS.Build.Manufacturer, "amazon", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Check if Amazon, send link to Amazon app store
        /// Otherwise assume Google Play Store
        /// </summary>
        public void OpenStorePage()
        {


            // StartActivity throws when no installed app handles the store scheme. In that case
            // the web page of the same store is opened instead.
            try
            {
                //prepare link to app in Google or Amazon Play app store
                var rateIntent = CreateRateIntentFromUrl(_isAmazonDevice ? "amzn://apps/android" : "market://details");
                CrossCurrentActivity.Current.Activity.StartActivity(rateIntent);
            }
            catch (Exception) //since we don't know if user has the App Store installed
            {
                //fall back to browser if App Store doesn't work
                var rateIntent = CreateRateIntentFromUrl(_isAmazonDevice ? "http://www.amazon.com/gp/mas/dl/android" : "https://play.google.com/store/apps/details");
                CrossCurrentActivity.Current.Activity.StartActivity(rateIntent);
            }
        }

        private Intent CreateRateIntentFromUrl(string url)
        {
            //prepare link to app in Google or Amazon Play app store
            var storeUri = Android.Net.Uri.Parse(String.Format("{0}?{1}", url, (_isAmazonDevice ? "p=" : "id=") + Application.Context.PackageName));
            var rateIntent = new Intent(Intent.ActionView);
            rateIntent.SetData(storeUri);

            // NoHistory keeps the store out of this app's back stack. On API 21 and up,
            // NewDocument opens it as its own task. Older versions use ClearWhenTaskReset.
            ActivityFlags flags = ActivityFlags.NoHistory | ActivityFlags.MultipleTask;
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                flags |= ActivityFlags.NewDocument;
            else
                flags |= ActivityFlags.ClearWhenTaskReset;

            rateIntent.AddFlags(flags);
            return rateIntent;
        }

        public void OpenFacebookPage()
        {
        }
    }
}
