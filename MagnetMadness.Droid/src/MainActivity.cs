/*
 * Hosts the game as the single launcher activity. It loads saved state, builds the platform
 * services and registers them in an Autofac container for the shared game code. It then forwards
 * Android lifecycle events to the game view, ads, Play Games client and billing plugin. Game state
 * is saved encrypted in data.as with a key that includes the device serial, and settings are saved
 * as plain JSON in options.json. Both files are read on create and written on every pause.
 * MainApplication records the current activity for plugins that need it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using CocosSharp;
using MagnetMadness.Scenes.InGame;
using Newtonsoft.Json;
using System;
using System.IO;

namespace MagnetMadness.Droid
{
    [Activity(Label = "Magnet Madness", MainLauncher = true, Icon = "@drawable/icon", AlwaysRetainTaskState = true, LaunchMode = LaunchMode.SingleInstance, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : Activity
    {
        int _backCount = 0;

        GooglePlayGameService _gameService;

        AdMobService _adManager;

        AnalyticsService _analyticsService;

        CCGameView _gameView;

        public void LoadGameState()
        {
            string dataFolder = Application.Context.FilesDir.Path;
            string gameStatePath = System.IO.Path.Combine(dataFolder, "data.as");
            string savedOptionsPath = System.IO.Path.Combine(dataFolder, "options.json");

            // If either file is missing, both are rewritten from defaults, so losing only
            // options.json also resets progress.
            if (!File.Exists(gameStatePath) || !File.Exists(savedOptionsPath))
            {
                SaveGameState(true);
                return;
            }
            // The key ends with Build.Serial, so a data.as copied from another device was
            // encrypted with a different key.
            string decryptedState = File.ReadAllText(gameStatePath).Decrypt("ENCRYPTION_KEY_PLACEHOLDER" + Android.OS.Build.Serial);
            string optionsJson = File.ReadAllText(savedOptionsPath);

            GameStateVars.Current = JsonConvert.DeserializeObject<GameStateVars>(decryptedState);
            // A saved state with no unlocked avatars is treated as uninitialised and reset to
            // defaults.
            if (GameStateVars.Current.AvatarsUnlocked.Count == 0)
                GameStateVars.Current.SetDefaults();

            GameSettings.Current = JsonConvert.DeserializeObject<GameSettings>(optionsJson);
        }

        /// <summary>
        /// With fresh set, progress is reset before writing. Both files are rewritten on every
        /// call, whatever changed.
        /// </summary>
        public void SaveGameState(bool fresh = false)
        {
            string dataFolder = Android.App.Application.Context.FilesDir.Path;
            string gameStatePath = System.IO.Path.Combine(dataFolder, "data.as");

            if (fresh)
                GameStateVars.Current.SetDefaults();

            string stateJson = JsonConvert.SerializeObject(GameStateVars.Current);
            string encryptedState = stateJson.Encrypt("ENCRYPTION_KEY_PLACEHOLDER" + Android.OS.Build.Serial);
            File.WriteAllText(gameStatePath, encryptedState);

            string gameSettingsPath = System.IO.Path.Combine(dataFolder, "options.json");
            string gameSettingsJson = JsonConvert.SerializeObject(GameSettings.Current);
            File.WriteAllText(gameSettingsPath, gameSettingsJson);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            RequestWindowFeature(WindowFeatures.NoTitle);

            // Dims the system bars on every version. On API 19 and later this value is replaced
            // below by the full immersive flag set.
            this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LowProfile;

            if ((int)Build.VERSION.SdkInt >= 19)
            {
                this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(
                   SystemUiFlags.LayoutStable
                   | SystemUiFlags.LayoutHideNavigation
                   | SystemUiFlags.LayoutFullscreen
                   | SystemUiFlags.HideNavigation
                   | SystemUiFlags.Fullscreen
                   | SystemUiFlags.LowProfile
                   | SystemUiFlags.ImmersiveSticky);

                // When the bars come back and the Fullscreen bit is cleared, the same flags are
                // applied again so the game returns to fullscreen. A change that keeps Fullscreen
                // set returns early, so setting the flags here does not loop.
                this.Window.DecorView.SystemUiVisibilityChange += (sender, args) =>
                {
                    bool isFullscreen = ((int)args.Visibility & (int)SystemUiFlags.Fullscreen) != 0;
                    if (isFullscreen)
                        return;

                    this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(
                        SystemUiFlags.LayoutStable
                        | SystemUiFlags.LayoutHideNavigation
                        | SystemUiFlags.LayoutFullscreen
                        | SystemUiFlags.HideNavigation
                        | SystemUiFlags.Fullscreen
                        | SystemUiFlags.LowProfile
                        | SystemUiFlags.ImmersiveSticky);
                    
                };
            }

            SetContentView(Resource.Layout.Main);

            _gameView = FindViewById<CCGameView>(Resource.Id.GameView);
            // LoadGame runs once the view raises ViewCreated, which is after this subscription.
            _gameView.ViewCreated += GameDelegate.LoadGame;

            LoadGameState();

            #region Game Service init
            // ViewForPopups is set in the initialiser so it is already in place when Initialise
            // builds the client on the next line.
            _gameService = new GooglePlayGameService(this) { ViewForPopups = base.FindViewById<View>(Resource.Id.ContentLayout) };
            _gameService.Initialise();

            _adManager = new AdMobService(this);

            _analyticsService = new AnalyticsService(this);

            // Registers the instances just created, so the container needs all three services to
            // exist first.
            InitialiseContainer();
            #endregion
        }

        private void InitialiseContainer()
        {
            ContainerBuilder containerBuilder = new ContainerBuilder();

            //  If you don't point the type you want to implement (`As<Interface>`), then
            //      the instance is only registered as its concrete type.
            containerBuilder.RegisterInstance(_gameService).As<IGameService>();
            // The same objects that this activity drives through the lifecycle are the ones the
            // game code resolves.
            containerBuilder.RegisterInstance(_adManager).As<IAdService>();
            containerBuilder.RegisterInstance(_analyticsService).As<IAnalyticsService>();

            //  Android has it's own implementation for verifying purchase keys
            containerBuilder.RegisterType<GooglePurchaseVerifier>().As<Plugin.InAppBilling.Abstractions.IInAppBillingVerifyPurchase>();

            //  Only 1 instance is made of the store helper.
            containerBuilder.RegisterType<PlayStoreHelper>().As<IStoreHelper>().SingleInstance();
            // The game code resolves services through GameDelegate.Container. The purchase
            // verifier is registered without SingleInstance, so Autofac creates a new one on each
            // resolve.
            GameDelegate.Container = containerBuilder.Build();
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (_gameView != null)
            {
                var runningScene = _gameView.Director?.RunningScene;

                var inGame = runningScene as GameScene;
                // Only a running game is moved to Paused. Menus and games that are already paused
                // are left as they are.
                if (inGame != null && inGame.CurrentState == GameState.Playing)
                {
                    inGame.DoStateTransition(GameState.Paused);
                }

                _gameView.Pause();
            }

            // The banner is left alone once the remove-ads purchase is recorded.
            if (!PurchaseManager.IsRemoveAdsPurchased)
                _adManager?.SetBannerPaused(true);

            // Saving on every pause is what persists progress across the app being closed.
            SaveGameState();
        }

        /// <summary>
        /// Because the method is async void, everything after the await runs once RestorePurchases
        /// completes, which may be after other lifecycle callbacks.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            if ((int)Build.VERSION.SdkInt >= 19)
            {
                // Immersive mode is applied again on each resume so the game returns fullscreen
                // after another screen, such as the leaderboard, has been shown.
                this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(
                   SystemUiFlags.LayoutStable
                   | SystemUiFlags.LayoutHideNavigation
                   | SystemUiFlags.LayoutFullscreen
                   | SystemUiFlags.HideNavigation
                   | SystemUiFlags.Fullscreen
                   | SystemUiFlags.LowProfile
                   | SystemUiFlags.ImmersiveSticky);
            }

            _gameView?.Resume();

            // Purchases are restored before ads are set up, so a remove-ads purchase hides the
            // banner and no interstitial is requested.
            await PurchaseManager.RestorePurchases();

            if (_adManager != null)
            {
                if (PurchaseManager.IsRemoveAdsPurchased)
                {
                    _adManager.SetBannerVisible(false);
                }
                else
                {
                    _adManager.SetBannerPaused(false);
                    _adManager.RequestInterstitial();
                }
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Play Games connects while the activity is visible and disconnects in OnStop.
            this._gameService?.Start();
        }

        protected override void OnStop()
        {
            this._gameService?.Stop();
            this._gameView?.AudioEngine.RestoreMediaState();
            base.OnStop();
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            // The game service acts only on its own resolution request code. The billing plugin is
            // then given the same result to handle purchase flows.
            _gameService?.OnActivityResult(requestCode, resultCode, data);
            base.OnActivityResult(requestCode, resultCode, data);

            Plugin.InAppBilling.InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
        }

        public override void OnBackPressed()
        {
            var gameView = FindViewById(Resource.Id.GameView) as CCGameView;
            if (gameView == null)
                return;

            // Pops a scene only when one can be popped. On the root scene Back does nothing, so it
            // never closes the activity.
            if (gameView.Director.CanPopScene)
                gameView.Director.PopScene();
        }
    }


    /// <summary>
    /// Sets CrossCurrentActivity when an activity is created, started or resumed, so plugin code
    /// such as PlayStoreHelper starts intents from the current activity.
    /// </summary>
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
          : base(handle, transfer)
        {

        }

        public override void OnCreate()
        {
            base.OnCreate();

            this.RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Removes the callbacks registered in OnCreate.
            this.UnregisterActivityLifecycleCallbacks(this);
        }

        #region IApplicationActivityLifecycleCallbacks
        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            
        }

        public void OnActivityPaused(Activity activity)
        {
            
        }

        public void OnActivityResumed(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {

        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
            
        }
        #endregion
    }
}
