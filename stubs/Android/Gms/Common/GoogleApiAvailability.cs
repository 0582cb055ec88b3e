// Stand-in for the Google Play services availability check and connection result (Android.Gms.Common), written for this project.
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    /// <summary>
    /// Tells whether Google Play services can be used; here they always can.
    /// </summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        private GoogleApiAvailability()
        {
        }

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
    }

    /// <summary>
    /// Why a connection to Google Play services failed. The stand-in's connections never fail, so none is made.
    /// </summary>
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;

        private ConnectionResult()
        {
        }

        public bool HasResolution => false;

        public void StartResolutionForResult(Activity activity, int requestCode)
        {
        }
    }
}
