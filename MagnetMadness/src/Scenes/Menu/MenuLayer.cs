/*
 * Builds the main menu's buttons and logo from one sprite sheet, positions them once the layer
 * joins a scene, and turns taps into actions. The constructor creates every sprite and registers a
 * touch listener. AddedToScene then places the sprites around the visible center.
 * OnTouchesEndedAsync sends a released touch to each button whose box contains it. Play runs
 * DoPlayTransition and then replaces the scene, options and store push new scenes, and the other
 * buttons call resolved services, start the remove-ads purchase, or ask the parent MenuScene to
 * show its tutorial layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using CocosSharp;
using MagnetMadness.Scenes.InGame;
using MagnetMadness.Scenes.Menu;
using MagnetMadness.Scenes.Options;
using MagnetMadness.Scenes.Store;

namespace MagnetMadness.Scenes.Menu
{
    class MenuLayer : CCLayer
    {
        CCSprite _playSprite;
        CCSprite _optionsSprite;
        CCSprite _boardsSprite;
        CCSprite _storeSprite;
        CCSprite _achieveSprite;
        CCSprite _rateUsSprite;
        CCSprite _tutorialSprite;
        CCSprite _noAdsSprite;

        CCSprite _logo;

        /// <summary>
        /// Set on the first play tap and never cleared, so further taps during the transition
        /// cannot start a second scene replacement.
        /// </summary>
        bool _playTransitionStarted;

        /// <summary>
        /// Lets the owning scene hide the no-ads button; only Visible changes, and the sprite is
        /// not removed.
        /// </summary>
        public bool IsNoAdsButtonVisible {
            get { return _noAdsSprite.Visible; }
            set { _noAdsSprite.Visible = value; }
        }

        public MenuLayer() 
        {
            CreateSprites();
            // Sprites are created first so the handler never sees null fields; actions fire when a
            // touch is released, not when it is pressed.
            var touchListener = new CCEventListenerTouchAllAtOnce { OnTouchesEnded = OnTouchesEndedAsync };
            AddEventListener(touchListener, this);
        }

        void CreateSprites() {
            // Registers the sheet in the shared cache under "main_menu_sprite", the same key
            // MenuScene.UnloadSprites removes.
            var spriteSheet = CCSpriteSheetCache.Instance.AddSpriteSheet("main_menu_sprite.plist", "main_menu_sprite");

            // Each frame is chosen by a substring of its texture file name, and First throws if no
            // frame matches.
            var playSpriteFrame = spriteSheet.Frames.First(x => x.TextureFilename.Contains("play_button"));
            _playSprite = new CCSprite(playSpriteFrame) { Color=CCColor3B.White, BlendFunc=CCBlendFunc.NonPremultiplied, IsAntialiased=true };

            // Pulse: scale up by 1.1 over 2 s, back down over 2 s, then pause. One play cycle is 2
            // + 2 + 1 = 5 s, while the other buttons pause 1.5 s for a 5.5 s cycle, so they drift
            // out of step with play.
            var scaleBy = new CCScaleBy(2, 1.1f);
            _playSprite.AddAction(new CCRepeatForever(scaleBy, scaleBy.Reverse(), new CCDelayTime(1)));

            var optionsSpriteFrame = spriteSheet.Frames.First(x => x.TextureFilename.Contains("options_button"));
            _optionsSprite = new CCSprite(optionsSpriteFrame) { Color=CCColor3B.White, BlendFunc=CCBlendFunc.NonPremultiplied };
            _optionsSprite.AddAction(new CCRepeatForever(scaleBy, scaleBy.Reverse(), new CCDelayTime(1.5f)));
           
            var boardsSpriteFrame = spriteSheet.Frames.First(x => x.TextureFilename.Contains("leaderboard_button"));
            _boardsSprite = new CCSprite(boardsSpriteFrame) { Color=CCColor3B.White, BlendFunc=CCBlendFunc.NonPremultiplied };
            _boardsSprite.AddAction(new CCRepeatForever(scaleBy, scaleBy.Reverse(), new CCDelayTime(1.5f)));

            var storeSpriteFrame = spriteSheet.Frames.First(x => x.TextureFilename.Contains("store_button"));
            _storeSprite = new CCSprite(storeSpriteFrame) { Color=CCColor3B.White, BlendFunc=CCBlendFunc.NonPremultiplied };
            _storeSprite.AddAction(new CCRepeatForever(scaleBy, scaleBy.Reverse(), new CCDelayTime(1.5f)));

            var achieveSpriteFrame = spriteSheet.Frames.First(x => x.TextureFilename.Contains("achievements_button"));
            _achieveSprite = new CCSprite(achieveSpriteFrame) { Color=CCColor3B.White, BlendFunc=CCBlendFunc.NonPremultiplied };
            _achieveSprite.AddAction(new CCRepeatForever(scaleBy, scaleBy.Reverse(), new CCDelayTime(1.5f)));

            var glowSpriteFrame = spriteSheet.Frames.First(x => x.TextureFilename.Contains("logo_wglow"));
            _logo = new CCSprite(glowSpriteFrame) { Color=CCColor3B.White, BlendFunc=CCBlendFunc.NonPremultiplied };

            // sprites not visible at the beginning
            var rateUsSpriteFrame = spriteSheet.Frames.First(x => x.TextureFilename.Contains("rate_button"));
            _rateUsSprite = new CCSprite(rateUsSpriteFrame) { BlendFunc=CCBlendFunc.NonPremultiplied };

            var tutorialSpriteFrame = spriteSheet.Frames.First(x => x.TextureFilename.Contains("tutorial_button"));
            _tutorialSprite = new CCSprite(tutorialSpriteFrame) { BlendFunc=CCBlendFunc.NonPremultiplied };

            var noAdsSpriteFrame = spriteSheet.Frames.First(x => x.TextureFilename.Contains("no_ads"));
            _noAdsSprite = new CCSprite(noAdsSpriteFrame) { BlendFunc=CCBlendFunc.NonPremultiplied };

            // add at the beginning to hide the remaining sprites
            AddChild(_rateUsSprite);
            AddChild(_tutorialSprite);

            // Once the purchase is recorded the no-ads sprite is never added, so this layer never
            // draws it.
            if (!PurchaseManager.IsRemoveAdsPurchased) {
                AddChild(_noAdsSprite);
            }

            AddChild(_logo);
            AddChild(_playSprite);
            AddChild(_optionsSprite);
            AddChild(_boardsSprite);
            AddChild(_storeSprite);
            AddChild(_achieveSprite);
        }

        /// <summary>
        /// Placement needs VisibleBoundsWorldspace, so it happens here after the layer is in a
        /// scene, not in the constructor; X is taken from the center, Y values are fixed design
        /// units.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();
            var visibleBounds = VisibleBoundsWorldspace;

            _playSprite.PositionX = visibleBounds.Center.X;
            _playSprite.PositionY = 1000;

            _optionsSprite.PositionX = visibleBounds.Center.X + 450;
            _optionsSprite.PositionY = 900;

            _boardsSprite.PositionX = visibleBounds.Center.X - 250;
            // Leaderboard and achievements sit lower by two-thirds of the play button's height, so
            // a 300-unit-tall play button puts them at 1000 - 200 = 800.
            _boardsSprite.PositionY = 1000 - _playSprite.ContentSize.Height / 1.5f;

            _storeSprite.PositionX = visibleBounds.Center.X - 450;
            _storeSprite.PositionY = 900;

            _achieveSprite.PositionX = visibleBounds.Center.X + 250;
            _achieveSprite.PositionY = 1000 - _playSprite.ContentSize.Height / 1.5f;

            _logo.PositionX = visibleBounds.Center.X;
            _logo.PositionY = 1800;

            // Rate and tutorial mirror each other about the center, each shifted by half its own
            // width minus 20, and sit at their frame height minus 20 above the bottom.
            _rateUsSprite.PositionX = visibleBounds.Center.X + _rateUsSprite.SpriteFrame.ContentSize.Width/2 - 20;
            _rateUsSprite.PositionY = _rateUsSprite.SpriteFrame.ContentSize.Height - 20;

            _tutorialSprite.PositionX = visibleBounds.Center.X - _tutorialSprite.SpriteFrame.ContentSize.Width / 2 + 20;
            _tutorialSprite.PositionY = _tutorialSprite.SpriteFrame.ContentSize.Height - 20;

            _noAdsSprite.PositionX = visibleBounds.Center.X;
            _noAdsSprite.PositionY = _noAdsSprite.SpriteFrame.ContentSize.Height/2;
        }

        /// <summary>
        /// Only the first touch is tested. The checks are separate ifs, so a point inside several
        /// boxes runs every matching action, except the no-ads branch, which returns before the
        /// rate and tutorial checks.
        /// </summary>
        public async void OnTouchesEndedAsync(List<CCTouch> touches, CCEvent touchEvent)
        {
            if (touches.Count > 0) {
                var touchPos = touches[0].Location;
                if (_playSprite.BoundingBox.ContainsPoint(touchPos)) {
                    if (_playTransitionStarted)
                        return;
                    _playTransitionStarted = true;
                    SfxManager.PlayGameStartEffect();
                    // Waits for the exit animation, about 0.8 s, before replacing the scene, so
                    // the menu animates out first.
                    await DoPlayTransition();
                    Director.ReplaceScene(new GameScene(GameView));
                }

                if (_optionsSprite.BoundingBox.ContainsPoint(touchPos)) {
                    Director.PushScene(new OptionsScene(GameView));
                    SfxManager.PlayButtonEffect();
                }

                if (_storeSprite.BoundingBox.ContainsPoint(touchPos)) {
                    Director.PushScene(new StoreScene(GameView));
                    SfxManager.PlayButtonEffect();
                }

                if (_boardsSprite.BoundingBox.ContainsPoint(touchPos)) {
                    GameDelegate.Container.Resolve<IGameService>().ShowLeaderboard();
                }

                if (_achieveSprite.BoundingBox.ContainsPoint(touchPos)) {
                    GameDelegate.Container.Resolve<IGameService>().ShowAchievements();
                }

                if (_noAdsSprite.BoundingBox.ContainsPoint(touchPos)) {
                    HandleRemoveAdsPurchase();
                    return;
                }

                if (_rateUsSprite.BoundingBox.ContainsPoint(touchPos)) {
                    GameDelegate.Container.Resolve<IStoreHelper>().OpenStorePage();
                }

                // The tutorial request goes through the parent scene, which swaps this layer out;
                // if the parent is not a MenuScene, nothing happens.
                var menuScene = Parent as MenuScene;
                if (_tutorialSprite.BoundingBox.ContainsPoint(touchPos)) {
                    menuScene?.ShowTutorialLayer();
                }
            }
        }

        /// <summary>
        /// Does nothing when the purchase is already recorded. Otherwise the store call runs on a
        /// thread-pool task with a fresh GUID string for each attempt. A failed purchase leaves the
        /// flag, button and banner unchanged, and a successful one records the flag, removes the
        /// button and hides the ad banner.
        /// </summary>
        void HandleRemoveAdsPurchase() {
            if (PurchaseManager.IsRemoveAdsPurchased)
                return;

            Task.Run(async () => {
                var successful = await PurchaseManager.PurchaseProduct(PurchaseManager.RemoveAdsSku, Guid.NewGuid().ToString());
                if (!successful)
                    return;

                PurchaseManager.IsRemoveAdsPurchased = true;

                _noAdsSprite.RemoveFromParent();
                GameDelegate.Container.Resolve<IAdService>().SetBannerVisible(false);
            });
        }

        /// <summary>
        /// Starts exit animations on every sprite but awaits only the logo's, which lasts 0.2 + 0.6
        /// = 0.8 s. The leaderboard and achievements actions start 0.15 s late, so they are still
        /// running when the await returns.
        /// </summary>
        async Task DoPlayTransition() {
            _playSprite.RunAction(new CCParallel(
                new CCScaleBy(0.8f, 2.0f),
                new CCFadeOut(0.5f)
            ));

            // Options slides 500 units right, and store 500 left, with an ease-in of rate 0.8
            // while fading out over 0.5 s.
            var optionsAction = new CCParallel(
                new CCEaseIn(new CCMoveBy(0.8f, new CCPoint(500, 0)), 0.8f),
                new CCFadeOut(0.5f)
            );
            _optionsSprite.RunAction(optionsAction);

            var storeAction = new CCParallel(
                new CCEaseIn(new CCMoveBy(0.8f, new CCPoint(-500, 0)), 0.8f),
                new CCFadeOut(0.5f)
                );
            _storeSprite.RunAction(storeAction);

            // Achievements and leaderboard repeat the options and store motion after a 0.15 s
            // delay, so they slide the same way slightly later.
            _achieveSprite.RunAction(new CCSequence(
                new CCDelayTime(0.15f),
                optionsAction
            ));

            _boardsSprite.RunAction(new CCSequence(
                new CCDelayTime(0.15f),
                storeAction
            ));

            // The bottom buttons hop 100 up in 0.2 s, then drop 500 over 0.6 s while fading.
            _rateUsSprite.RunAction(new CCParallel(
                new CCSequence(
                    new CCMoveBy(0.2f, new CCPoint(0, 100)),
                    new CCMoveBy(0.6f, new CCPoint(0, -500))
                ),
                new CCFadeOut(0.5f) 
            ));

            _tutorialSprite.RunAction(new CCParallel(
                new CCSequence(
                    new CCMoveBy(0.2f, new CCPoint(0, 100)),
                    new CCMoveBy(0.6f, new CCPoint(0, -500))
                ),
                new CCFadeOut(0.5f)
            ));

            _noAdsSprite.RunAction(new CCParallel(
                new CCSequence(
                    new CCMoveBy(0.2f, new CCPoint(0, 100)),
                    new CCMoveBy(0.6f, new CCPoint(0, -500))
                ),
                new CCFadeOut(0.5f) 
            ));

            // The logo moves the opposite way: 100 down, then 1000 up.
            await _logo.RunActionAsync(new CCParallel(
                new CCSequence(
                    new CCMoveBy(0.2f, new CCPoint(0, -100)),
                    new CCMoveBy(0.6f, new CCPoint(0, 1000))
                ),
                new CCFadeOut(0.5f)
            ));
        }
    }
}
