/*
 * Connects to Google Play Games through a GoogleApiClient and exposes the leaderboard,
 * achievements and achievement ids behind IGameService. Initialise builds the client, Start
 * connects it when Play services are available, and Stop disconnects it. If a connection fails in
 * a way that has a resolution, the resolution activity is launched. The _resolving flag blocks a
 * second launch until the host activity forwards the result to OnActivityResult, which reconnects
 * on success. Every leaderboard and achievement call returns silently while the client is not
 * connected.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Games;
using Android.Gms.Games.Achievement;
using Android.Gms.Games.LeaderBoard;
using Android.OS;
using Android.Runtime;
using Android.Views;
using System;

namespace MagnetMadness.Droid
{
    internal class GooglePlayGameService : Java.Lang.Object, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, IGameService
    {
        private Activity _activity;

        private GoogleApiClient _client;
        public View ViewForPopups;

        /// <summary>
        /// True while a resolution started by OnConnectionFailed is outstanding. It is cleared on
        /// connect, on suspension, on a failure with no resolution, and on any result for
        /// RC_RESOLVE.
        /// </summary>
        bool _resolving;

        /// <summary>
        /// These are request codes for StartActivityForResult. Only RC_RESOLVE is checked in
        /// OnActivityResult, so results from the leaderboard and achievement screens are ignored.
        /// </summary>
        const int REQUEST_LEADERBOARD = 9002;
        const int REQUEST_ACHIEVEMENTS = 9004;
        const int RC_RESOLVE = 9001;

        public GooglePlayGameService(Activity activity)
        {
            _activity = activity;

        }

        public void Initialise()
        {
            var builder = new GoogleApiClient.Builder(_activity, this, this);

            // Play Games popups are anchored to the top centre of the screen.
            builder.SetGravityForPopups((int)(Android.Views.GravityFlags.Top | Android.Views.GravityFlags.CenterHorizontal));

            builder.AddApi(GamesClass.API);
            builder.AddScope(GamesClass.ScopeGames);

            // ViewForPopups takes effect only if it is set before Initialise runs. MainActivity
            // sets it in its object initialiser for that reason.
            if (ViewForPopups != null)
                builder.SetViewForPopups(ViewForPopups);

            _client = builder.Build();
        }

        public void Start()
        {
            // Builds the client on first use, so Start works even if Initialise was never called.
            if (_client == null)
                this.Initialise();

            if (_client.IsConnected)
                return;
            if (_client.IsConnecting)
                return;

            // Without Play services, Start returns without connecting. Every later call is then a
            // no-op because the client stays disconnected.
            if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(_activity) != ConnectionResult.Success)
                return;

            _client.Connect();
        }

        /// <summary>
        /// Assumes Initialise or Start has already built the client, because _client is null before
        /// that.
        /// </summary>
        public void Stop()
        {
            if (!_client.IsConnected)
                return;

            _client.Disconnect();
        }

        #region Event handlers
        public void OnConnected(Bundle connectionHint)
        {
            _resolving = false;
        }

        public void OnConnectionSuspended(int cause)
        {
            _resolving = false;
            // After a suspension the client stays disconnected until the next Start, which
            // MainActivity calls from OnStart.
            _client.Disconnect();
        }

        public void OnConnectionFailed(ConnectionResult result)
        {
            if (_resolving)
                return;

            if (result.HasResolution)
            {
                _resolving = true;
                // The resolution screen reports back through the activity's OnActivityResult with
                // RC_RESOLVE, which MainActivity forwards here.
                result.StartResolutionForResult(_activity, RC_RESOLVE);
            }
            else
                _resolving = false;
        }

        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any result of the resolution screen ends it, so a later failure may offer it again.
            if (requestCode == RC_RESOLVE)
                _resolving = false;

            // Only a successful resolution reconnects. A cancelled one leaves the client
            // disconnected until the next Start.
            if (requestCode == RC_RESOLVE && resultCode == Result.Ok)
            {
                this.Start();
            }
        }


        #endregion

        #region Achievement/Leaderboard ids

        /// <summary>
        /// Each id is read from a string resource every time it is accessed, not cached.
        /// </summary>
        public string WelcomeToTheMadness
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_welcome_to_the_madness);
            }
        }

        public string ThisLookIsSoYou
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_this_look_is_so_you);
            }
        }

        public string OnARoll
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_on_a_roll);
            }
        }

        public string NotJustWindowShopping
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_not_just_window_shopping);
            }
        }

        public string BulkUpSeason
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_bulk_up_season);
            }
        }

        public string WhatsMyColour
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_whats_my_colour);
            }
        }

        public string Veteran
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_veteran);
            }
        }

        public string NoPlatformNoProblem
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_no_platform_no_problem);
            }
        }

        public string Spicy
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_spicy);
            }
        }

        public string Deceptive
        {
            get
            {
                return _activity.Resources.GetString(Resource.String.achievement_deceptive);
            }
        }
        #endregion

        public void ShowLeaderboard()
        {
            if (!_client.IsConnected)
                return;

            // The leaderboard id comes from the same resource that SubmitScore uses, so the screen
            // shows the board that scores are posted to.
            Intent intent = GamesClass.Leaderboards
                .GetLeaderboardIntent(_client, _activity.Resources.GetString(Resource.String.leaderboard_magnet_madness));

            _activity.StartActivityForResult(intent, REQUEST_LEADERBOARD);
        }

        public void SubmitScore(int score)
        {
            if (!_client.IsConnected)
                return;

            GamesClass.Leaderboards.SubmitScore(_client,
                _activity.Resources.GetString(Resource.String.leaderboard_magnet_madness), score);
        }

        public void ShowAchievements()
        {
            if (!_client.IsConnected)
                return;

            Intent intent = GamesClass.Achievements.GetAchievementsIntent(_client);
            _activity.StartActivityForResult(intent, REQUEST_ACHIEVEMENTS);
        }

        public void UnlockAchievement(string achievementId)
        {
            if (!_client.IsConnected)
                return;

            // The unlock is sent without waiting for or checking a result.
            GamesClass.Achievements.Unlock(_client, achievementId);
        }

        public void SubmitAchievementProgress(string achievementId, int progressSteps)
        {
            if (!_client.IsConnected)
                return;

            // Adds progressSteps to the achievement's current step count rather than setting an
            // absolute value.
            GamesClass.Achievements.Increment(_client, achievementId, progressSteps);
        }
    }
}
