// Stand-in for the Google Play services client (Android.Gms.Common.Apis), written for this project.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Gms.Common.Apis
{
    /// <summary>
    /// A connection to Google Play services. Connecting succeeds at once and tells the callbacks.
    /// </summary>
    public class GoogleApiClient : Java.Lang.Object
    {
        private readonly IConnectionCallbacks _connectionCallbacks;

        private GoogleApiClient(IConnectionCallbacks connectionCallbacks)
        {
            _connectionCallbacks = connectionCallbacks;
        }

        public bool IsConnected { get; private set; }

        public bool IsConnecting => false;

        public void Connect()
        {
            IsConnected = true;
            _connectionCallbacks.OnConnected(null);
        }

        public void Disconnect() => IsConnected = false;

        /// <summary>
        /// Told when the client connects or its connection is suspended.
        /// </summary>
        public interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);

            void OnConnectionSuspended(int cause);
        }

        /// <summary>
        /// Told when the client fails to connect.
        /// </summary>
        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        /// <summary>
        /// Builds a client; the APIs, scopes and popup settings change nothing here.
        /// </summary>
        public class Builder : Java.Lang.Object
        {
            private readonly IConnectionCallbacks _connectionCallbacks;

            public Builder(Context context, IConnectionCallbacks connectedListener, IOnConnectionFailedListener connectionFailedListener)
            {
                _connectionCallbacks = connectedListener;
            }

            public Builder SetGravityForPopups(int gravity) => this;

            public Builder AddApi(Api api) => this;

            public Builder AddScope(Scope scope) => this;

            public Builder SetViewForPopups(View viewForPopups) => this;

            public GoogleApiClient Build() => new GoogleApiClient(_connectionCallbacks);
        }
    }

    /// <summary>
    /// A Google Play services API a client may use.
    /// </summary>
    public class Api : Java.Lang.Object
    {
        internal Api()
        {
        }
    }

    /// <summary>
    /// An access scope a client asks for.
    /// </summary>
    public class Scope : Java.Lang.Object
    {
        internal Scope()
        {
        }
    }
}
