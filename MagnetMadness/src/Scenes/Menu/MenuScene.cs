/*
 * Assembles the menu scene from music, the ad banner, a background layer holding the player's
 * avatar, and the MenuLayer. ShowTutorialLayer and ShowMenuLayer swap that layer with a
 * PreGameLayer. A callback scheduled every 1/60 s keeps the avatar in step with the current avatar
 * id and advances it.
 */
using System.Collections.Generic;
using Autofac;
using CocosSharp;
using MagnetMadness.Entities;
using MagnetMadness.Scenes.InGame;
using MagnetMadness.Scenes.Menu;

namespace MagnetMadness.Scenes.Menu
{
    class MenuScene : FadeScene
    {
        public BackgroundLayer BackgroundLayer { get; set; }
        private Avatar _playerAvatar;
        private CCLayer _menuLayer;
        private PreGameLayer _tutorialLayer;

        public static bool EnableAds { get; set; }

        public MenuScene(CCGameView gameView) : base(gameView, 0.8f)
        {
            // Music starts only if none is playing and sound is enabled, so coming back to the
            // menu does not restart the track.
            if (!CCAudioEngine.SharedEngine.BackgroundMusicPlaying && GameSettings.Current.SoundEnabled) {
                CCAudioEngine.SharedEngine.BackgroundMusicVolume = 0.6f;
                CCAudioEngine.SharedEngine.PlayBackgroundMusic("main_theme", true);
            }

            var boundaries = new CCRect(0, 0, gameView.DesignResolution.Width, gameView.DesignResolution.Height);

            if (EnableAds && !PurchaseManager.IsRemoveAdsPurchased) {
                GameDelegate.Container.Resolve<IAdService>().SetBannerVisible(true);
            }

            BackgroundLayer = new BackgroundLayer();
            AddLayer(BackgroundLayer, 0, 0);

            // With a middle-top anchor at Y 10, the avatar's top edge sits 10 units above the
            // bottom, centered on the design width.
            _playerAvatar = new Avatar(GameStateVars.Current.CurrentAvatarId) {
                PositionY = 10,
                PositionX = boundaries.Center.X,
                AnchorPoint = CCPoint.AnchorMiddleTop
            };

            BackgroundLayer.AddChild(_playerAvatar);

            _menuLayer = new MenuLayer();
            AddLayer(_menuLayer, 0, 0);

            _tutorialLayer = new PreGameLayer();

            // Each tick reloads the avatar sprites only when the stored id differs, then updates
            // the avatar with the elapsed time.
            Schedule((deltaTime) => {
                if (_playerAvatar.AvatarId != GameStateVars.Current.CurrentAvatarId) {
                    _playerAvatar.AvatarId = GameStateVars.Current.CurrentAvatarId;
                    _playerAvatar.RefreshSprites();
                }

                _playerAvatar.Update(deltaTime);
            }, 1.0f/60);
        }

        public void UnloadSprites()
        {
            BackgroundLayer.Dispose();
            _menuLayer.Dispose();

            // Same cache key MenuLayer used when loading its sheet.
            CCSpriteSheetCache.Instance.Remove("main_menu_sprite");
        }

        public void ShowTutorialLayer() {
            _menuLayer.RemoveFromParent();
            // Opacity is reset to 0 on every call, so each showing fades in to full over 0.5 s.
            _tutorialLayer.Opacity = 0;
            _tutorialLayer.IsButtonEnabled = true;
            _tutorialLayer.AddAction(new CCFadeTo(0.5f, 255));
            AddLayer(_tutorialLayer, 0, 0);
        }

        public void ShowMenuLayer() {
            _tutorialLayer.RemoveFromParent();
            AddLayer(_menuLayer, 0, 0);
        }

        /// <summary>
        /// Runs each time the scene becomes active, including after a pushed options or store scene
        /// is popped, and hides the no-ads button once the purchase is recorded.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            if (!PurchaseManager.IsRemoveAdsPurchased)
                return;

            if (_menuLayer != null)
                ((MenuLayer)_menuLayer).IsNoAdsButtonVisible = false;
        }
    }
}
