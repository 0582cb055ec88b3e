/*
 * Builds the options screen and handles taps on it. The constructor stacks a background layer and
 * a main layer, LoadSprites places the overlay and buttons on the main layer, and a touch listener
 * on that layer sends ended touches to OnTouchesEnded. Music and effects each have an on sprite
 * and an off sprite at the same spot, and their visibility mirrors GameSettings.Current, so a tap
 * flips the setting and swaps which sprite shows. A scheduled callback keeps the avatar in step
 * with GameStateVars.Current.CurrentAvatarId, and OnExit detaches both layers and drops the
 * options sprite sheet from the cache.
 */
using System;
using System.Linq;
using Autofac;
using CocosSharp;
using MagnetMadness.Entities;
using MagnetMadness.Scenes.InGame;
using MagnetMadness.Scenes.Store;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MagnetMadness.Scenes.Options
{
    class OptionsScene : FadeScene
    {
        BackgroundLayer _backgroundLayer;
        CCLayer _mainLayer;
        CCSprite _optionsOverlay;

        /// <summary>
        /// Music toggle pair: both sprites share one position and one bounding box, and exactly one
        /// is visible, matching GameSettings.Current.SoundEnabled.
        /// </summary>
        CCSprite _soundOnSprite;
        CCSprite _soundOffSprite;

        /// <summary>
        /// Effects toggle pair, kept the same way as the music pair but tied to
        /// GameSettings.Current.EffectsEnabled.
        /// </summary>
        CCSprite _sfxOffButton;
        CCSprite _sfxOnButton;

        CCSprite _restoreButton;
        CCSprite _backButton;

        /// <summary>
        /// The 0.5 is handed to FadeScene. _mainLayer must exist before LoadSprites runs, because
        /// every sprite it builds is added to that layer.
        /// </summary>
        public OptionsScene(CCGameView gameView) : base(gameView, 0.5f)
        {
            var viewBounds = new CCRect(0, 0, gameView.DesignResolution.Width, gameView.DesignResolution.Height);

            _backgroundLayer = new BackgroundLayer();
            this.AddLayer(_backgroundLayer);

            _mainLayer = new CCLayer();
            this.AddLayer(_mainLayer);

            LoadSprites();

            // The avatar goes on the background layer, centred horizontally, with its top edge at
            // y 10 because of the top anchor.
            var playerAvatar = new Avatar(GameStateVars.Current.CurrentAvatarId)
            {
                PositionY = 10,
                PositionX = viewBounds.Center.X,
                AnchorPoint = CCPoint.AnchorMiddleTop
            };
            _backgroundLayer.AddChild(playerAvatar);

            var eventListener = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesEnded = OnTouchesEnded
            };

            // The listener is bound to the main layer, so taps are only handled while that layer
            // is part of the running scene.
            _mainLayer.AddEventListener(eventListener, _mainLayer);

            // Runs about 60 times a second. When the selected avatar id has changed elsewhere, it
            // reloads the avatar's sprites before updating; otherwise it only advances the avatar.
            Schedule(deltaTime =>
            {
              if (playerAvatar.AvatarId != GameStateVars.Current.CurrentAvatarId)
              {
                playerAvatar.AvatarId = GameStateVars.Current.CurrentAvatarId;
                playerAvatar.RefreshSprites();
              }
              playerAvatar.Update(deltaTime);
            }, 1f / 60f);

          }

        void LoadSprites()
        {
            var viewBounds = new CCRect(0, 0, this.GameView.DesignResolution.Width, this.GameView.DesignResolution.Height);
            // spritesheet
            var optionsSheet = CCSpriteSheetCache.Instance.AddSpriteSheet("options_sprite.plist","options_sprite");

            // First throws if no frame's texture name contains the text, so each lookup below
            // needs a matching frame in options_sprite.plist.
            var spriteFrame = optionsSheet.Frames.First(x => x.TextureFilename.Contains("options_screen"));
            _optionsOverlay = new CCSprite(spriteFrame)
            {
                BlendFunc = CCBlendFunc.NonPremultiplied,
                PositionX = viewBounds.Center.X,
                PositionY = viewBounds.Center.Y - 60,
                Color = CCColor3B.White
            };
            _mainLayer.AddChild(_optionsOverlay);

            //volume on button
            spriteFrame = optionsSheet.Frames.First(x => x.TextureFilename.Contains("music_on"));
            _soundOnSprite = new CCSprite(spriteFrame)
            {
                PositionX = viewBounds.Center.X,
                PositionY = 1640,
                Color = CCColor3B.White,
                Visible = GameSettings.Current.SoundEnabled
            };
            _mainLayer.AddChild(_soundOnSprite);

            spriteFrame = optionsSheet.Frames.First(x => x.TextureFilename.Contains("music_off"));
            _soundOffSprite = new CCSprite(spriteFrame)
            {
                PositionX = viewBounds.Center.X,
                PositionY = 1640,
                Color = CCColor3B.White,
                Visible = !GameSettings.Current.SoundEnabled
            };
            _mainLayer.AddChild(_soundOffSprite);

            //sfx
            spriteFrame = optionsSheet.Frames.First(x => x.TextureFilename.Contains("sfx_on"));
            _sfxOnButton = new CCSprite(spriteFrame)
            {
                PositionX = viewBounds.Center.X - 340,
                PositionY = 1640,
                Color = CCColor3B.White,
                Visible = GameSettings.Current.EffectsEnabled
            };
            _mainLayer.AddChild(_sfxOnButton);

            spriteFrame = optionsSheet.Frames.First(x => x.TextureFilename.Contains("sfx_off"));
            _sfxOffButton = new CCSprite(spriteFrame)
            {
                PositionX = viewBounds.Center.X - 340,
                PositionY = 1640,
                Color = CCColor3B.White,
                Visible = !GameSettings.Current.EffectsEnabled
            };
            _mainLayer.AddChild(_sfxOffButton);

            //back button
            _backButton = new CCSprite("back_button")
            {
                PositionX = 200,
                PositionY = viewBounds.MaxY - 340
            };
            _mainLayer.AddChild(_backButton);

            //restore purchase
            _restoreButton = new CCSprite("restore_button")
            {
                PositionX = viewBounds.Center.X,
                PositionY = viewBounds.Center.Y + 90
            };
            _mainLayer.AddChild(_restoreButton);
        }

        public override void OnExit()
        {
            base.OnExit();
            // Detaching the layers and removing the sheet from the cache means any new
            // OptionsScene loads the sheet again in LoadSprites.
            _backgroundLayer.RemoveFromParent();
            _mainLayer.RemoveFromParent();
            CCSpriteSheetCache.Instance.Remove("options_sprite");
        }

        /// <summary>
        /// Only the first touch is examined. Music, effects, back and restore are separate if
        /// chains, so one tap is tested against each group in turn.
        /// </summary>
        public void OnTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {
            if (touches.Count > 0)
            {
                var location = touches[0].Location;

                // Both music sprites cover the same area whether hidden or not, so the setting
                // check decides which sprite the tap counts for.
                if (_soundOnSprite.BoundingBox.ContainsPoint(location) && GameSettings.Current.SoundEnabled)
                {
                    SfxManager.PlayButtonEffect();
                    GameSettings.Current.SoundEnabled = false;
                    _soundOnSprite.Visible = false;
                    _soundOffSprite.Visible = true;

                    // Music is paused and its volume set to zero; the on branch below reads that
                    // zero as the cue to resume rather than restart.
                    CCAudioEngine.SharedEngine.PauseBackgroundMusic();
                    CCAudioEngine.SharedEngine.BackgroundMusicVolume = 0;
                }
                else if (_soundOffSprite.BoundingBox.ContainsPoint(location) && !GameSettings.Current.SoundEnabled)
                {
                    SfxManager.PlayButtonEffect();
                    GameSettings.Current.SoundEnabled = true;
                    _soundOnSprite.Visible = true;
                    _soundOffSprite.Visible = false;

                    // Example: muting here leaves the volume at 0, so unmuting resumes at 0.6. If
                    // the volume is any other value, main_theme starts again, looping, and the
                    // volume is then set to 0.6.
                    if (CCAudioEngine.SharedEngine.BackgroundMusicVolume == 0.0f)//muted, but was playing
                    {
                        CCAudioEngine.SharedEngine.BackgroundMusicVolume = 0.6f;
                        CCAudioEngine.SharedEngine.ResumeBackgroundMusic();
                    }
                    else
                    {
                        CCAudioEngine.SharedEngine.PlayBackgroundMusic("main_theme", true);
                        CCAudioEngine.SharedEngine.BackgroundMusicVolume = 0.6f;
                    }
                }

                // Only the setting and the sprites change here. The button sound is played before
                // the flag changes in both directions.
                if (_sfxOnButton.BoundingBox.ContainsPoint(location) && GameSettings.Current.EffectsEnabled)
                {
                    SfxManager.PlayButtonEffect();
                    GameSettings.Current.EffectsEnabled = false;
                    _sfxOnButton.Visible = false;
                    _sfxOffButton.Visible = true;
                }
                else if (_sfxOffButton.BoundingBox.ContainsPoint(location) && !GameSettings.Current.EffectsEnabled)
                {
                    SfxManager.PlayButtonEffect();
                    GameSettings.Current.EffectsEnabled = true;
                    _sfxOnButton.Visible = true;
                    _sfxOffButton.Visible = false;
                }

                if (_backButton.BoundingBox.ContainsPoint(location))
                {
                    SfxManager.PlayButtonEffect();
                    // PopScene returns to the scene underneath, but the restore check below still
                    // runs for this same tap.
                    Director.PopScene();
                }

                if (_restoreButton.BoundingBox.ContainsPoint(location))
                {
                    SfxManager.PlayButtonEffect();
                    // Restore runs on a thread-pool task, so the touch handler returns without
                    // waiting. After restore completes, a recorded remove-ads purchase hides the
                    // banner through the IAdService resolved from the container.
                    Task.Run(async () =>
                    {
                      await PurchaseManager.RestorePurchases();
                      if (PurchaseManager.IsRemoveAdsPurchased)
                      {
                        GameDelegate.Container.Resolve<IAdService>().SetBannerVisible(false);
                      }
                    });
                }
            }
        }
    }
}
