/*
 * Overlays the paused game with a translucent black layer, a "paused" sprite, a resume button and
 * a home button taken from one sprite sheet. LoadSprites builds these nodes in the constructor,
 * and AddedToScene places them and registers the touch handler. Resuming hands control back to the
 * parent GameScene. Home turns menu ads on and replaces the scene with the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;

namespace MagnetMadness.Scenes.InGame
{
    public class PauseLayer : CCLayer
    {
        CCSpriteSheet _pauseScreenSheet;
        CCSprite _homeButton;
        CCSprite _pausedText;
        CCSprite _playButton;
        CCLayerColor _dimLayer;

        public PauseLayer()
        {
            LoadSprites();
            AddChild(_dimLayer);
            AddChild(_homeButton);
            AddChild(_pausedText);
            AddChild(_playButton);
        }

        void LoadSprites()
        {
            CCSpriteSheetCache sheetCache = CCSpriteSheetCache.Instance;

            // Opacity 180 of 255 dims the game underneath without hiding it; added first, it draws
            // behind the buttons.
            _dimLayer = new CCLayerColor(CCColor4B.Black)
            {
                Opacity = 180
            };

            _pauseScreenSheet = sheetCache.AddSpriteSheet("paused_sprite.plist", "paused_sprite");

            _playButton = new CCSprite(_pauseScreenSheet.Frames.First(f => f.TextureFilename.Contains("resume_button")))
            {
                BlendFunc = CCBlendFunc.NonPremultiplied
            };

            _pausedText = new CCSprite(_pauseScreenSheet.Frames.First(f => f.TextureFilename.Contains("paused_text")));

            _homeButton = new CCSprite(_pauseScreenSheet.Frames.First(f => f.TextureFilename.Contains("home_button")))
            {
                BlendFunc = CCBlendFunc.NonPremultiplied
            };
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            CCRect visibleBounds = VisibleBoundsWorldspace;

            _playButton.Position = visibleBounds.Center;
            _playButton.PositionY -= 200f;

            _pausedText.Position = visibleBounds.Center;
            _pausedText.PositionY += 200f;

            // X is a fixed 200 rather than an offset from the visible bounds, while Y is 200 below
            // the visible top.
            _homeButton.PositionY = visibleBounds.MaxY - 200f;
            _homeButton.PositionX = 200f;

            // Touch listener
            var touchListener = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesEnded = OnTouchesEnded
            };

            AddEventListener(touchListener, this);
        }

        /// <summary>
        /// Only the first touch counts. The resume branch returns early, so one touch never
        /// triggers both buttons.
        /// </summary>
        public void OnTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {
            // Make sure that this scene is active
            if (touches.Count > 0 && Visible)
            {
                CCPoint touchPos = touches[0].Location;

                if (_playButton.BoundingBox.ContainsPoint(touchPos))
                {
                    SfxManager.PlayButtonEffect();
                    var parent = Parent as GameScene;
                    parent.DoStateTransition(GameStateVars.Current.TutorialComplete ? GameState.Playing : GameState.PlayingTutorial);
                    return;
                }

                if (_homeButton.BoundingBox.ContainsPoint(touchPos))
                {
                    SfxManager.PlayButtonEffect();
                    // Ads are switched on before the menu scene is built.
                    Menu.MenuScene.EnableAds = true;
                    Director.ReplaceScene(new Menu.MenuScene(GameView));
                }
            }
        }
    }
}
