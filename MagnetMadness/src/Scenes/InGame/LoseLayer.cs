/*
 * Shows the end-of-round score screen: a sprite-sheet overlay with like, share, home, options and
 * play buttons, three score labels and a hidden "NEW BEST!" label with a particle burst. The
 * constructor builds every node through LoadSprites and adds it as a child. AddedToScene then
 * positions the nodes against the visible bounds and registers the touch handler. The owner fills
 * the labels through the write-only Displayed properties and calls RunNewBestScoreAction to
 * animate a new record. OnTouchesEnded hit-tests the first touch against each button.
 */
using System;
using System.Linq;
using CocosSharp;
using MagnetMadness.Scenes.Menu;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Autofac;

namespace MagnetMadness.Scenes.InGame
{
    public class LoseLayer : CCLayer
    {
        /// <summary>
        /// Registered in the shared sprite-sheet cache; every sprite below takes its frame from it
        /// by matching part of the frame's texture file name.
        /// </summary>
        CCSpriteSheet _scoreScreenSheet;
        CCSprite _scoreOverlaySprite;
        CCSprite _likeButton;
        CCSprite _shareButton;
        CCSprite _homeButtonSprite;
        CCSprite _optionsButtonSprite;
        CCSprite _playButtonSprite;
        CCLabel _scoreLabel;
        CCLabel _bestScoreLabel;
        CCLabel _goldLabel;
        CCLabel _newBestLabel;
        /// <summary>
        /// Created stopped and hidden, so no burst plays until RunNewBestScoreAction resets it.
        /// </summary>
        CCParticleSystem _newBestParticles;

        /// <summary>
        /// These write-only setters only replace label text, so they work any time after
        /// construction because LoadSprites creates the labels in the constructor.
        /// </summary>
        public int DisplayedScore
        {
            set { _scoreLabel.Text = value.ToString(); }
        }

        public int DisplayedBestScore
        {
            set { _bestScoreLabel.Text = value.ToString(); }
        }

        public string DisplayedGoldAmount
        {
            set { _goldLabel.Text = value; }
        }

        public LoseLayer()
        {
            LoadSprites();
            AddChild(_scoreOverlaySprite);
            AddChild(_likeButton);
            AddChild(_shareButton);
            AddChild(_homeButtonSprite);
            AddChild(_optionsButtonSprite);
            AddChild(_playButtonSprite);
            AddChild(_bestScoreLabel);
            AddChild(_scoreLabel);
            AddChild(_goldLabel);
            AddChild(_newBestLabel);
            AddChild(_newBestParticles);
        }

        /// <summary>
        /// Each lookup uses LINQ First, which throws InvalidOperationException when no frame name
        /// contains the text, so a missing frame fails at construction.
        /// </summary>
        void LoadSprites()
        {
            CCSpriteSheetCache sheetCache = CCSpriteSheetCache.Instance;

            _scoreScreenSheet = sheetCache.AddSpriteSheet("lose_sprite.plist", "lose_sprite");

            _scoreOverlaySprite = new CCSprite(_scoreScreenSheet.Frames.First(f => f.TextureFilename.Contains("score_overlay")))
            {
                BlendFunc = CCBlendFunc.NonPremultiplied
            };

            _likeButton = new CCSprite(_scoreScreenSheet.Frames.First(f => f.TextureFilename.Contains("like_button")));

            _shareButton = new CCSprite(_scoreScreenSheet.Frames.First(f => f.TextureFilename.Contains("share_button")));

            // One loop shared by the like and share buttons: +5, -10, +5 points on X at 0.14 s
            // each. The 0.42 s cycle swings a button between 5 left and 5 right of its start and
            // ends where it began, so it never drifts.
            var repeatAction = new CCRepeatForever(new CCSequence(new CCMoveBy(0.14f, new CCPoint(5f, 0)),
                                                                  new CCMoveBy(0.14f, new CCPoint(-10f, 0)),
                                                                  new CCMoveBy(0.14f, new CCPoint(5f, 0))));
            _likeButton.RunAction(repeatAction);
            _shareButton.RunAction(repeatAction);

            _homeButtonSprite = new CCSprite(_scoreScreenSheet.Frames.First(f => f.TextureFilename.Contains("home_button")))
            {
                BlendFunc = CCBlendFunc.NonPremultiplied
            };

            _optionsButtonSprite = new CCSprite(_scoreScreenSheet.Frames.First(f => f.TextureFilename.Contains("options_button")))
            {
                BlendFunc = CCBlendFunc.NonPremultiplied
            };

            _playButtonSprite = new CCSprite(_scoreScreenSheet.Frames.First(f => f.TextureFilename.Contains("play_button")))
            {
                BlendFunc = CCBlendFunc.NonPremultiplied
            };

            // With Duration 0.8 s and Life 1.5 ± 0.1 s, a burst emits for 0.8 s and its last
            // particles fade about 1.5 s later. AutoRemoveOnFinish false keeps the node as a child
            // so ResetSystem can replay it.
            _newBestParticles = new CCParticleFlower(CCPoint.Zero, CCEmitterMode.Gravity)
            {
                StartRadius = 100f,
                EndRadius = 1200f,
                EndRadiusVar = 5f,
                StartRadiusVar = 5f,
                BlendFunc = CCBlendFunc.NonPremultiplied,
                Duration = 0.8f,
                Life = 1.5f,
                LifeVar = 0.1f,
                AutoRemoveOnFinish = false,
                TotalParticles = 200,
                Speed = 400f,
                RadialAccel = 20f,
                StartColor = new CCColor4F(CCColor3B.Orange),
                EndColor = new CCColor4F(CCColor3B.White),
                Gravity = new CCPoint(0f, -380f),
                Visible = false
            };
            _newBestParticles.StopSystem();

            // All three labels start at "0" until the Displayed setters run; colors, positions and
            // the score label's 1.4 scale are applied in AddedToScene.
            _scoreLabel = new CCLabel("0", "Fonts/gotham", 124, CCLabelFormat.SpriteFont);
            _bestScoreLabel = new CCLabel("0", "Fonts/gotham", 124, CCLabelFormat.SpriteFont);
            _goldLabel = new CCLabel("0", "Fonts/gotham", 124, CCLabelFormat.SpriteFont);

            _newBestLabel = new CCLabel("NEW BEST!", "Fonts/gotham", 70, CCTextAlignment.Center)
            {
                Visible = false
            };
        }

        /// <summary>
        /// Positions are offsets from the centre of the visible world bounds; for example, like and
        /// share sit ±300 on X and +480 on Y, so the layout follows the visible area.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            CCRect visibleBounds = VisibleBoundsWorldspace;

            _scoreOverlaySprite.Position = visibleBounds.Center;

            _likeButton.PositionX = visibleBounds.Center.X - 300f;
            _likeButton.PositionY = visibleBounds.Center.Y + 480f;

            _shareButton.PositionX = visibleBounds.Center.X + 300f;
            _shareButton.PositionY = visibleBounds.Center.Y + 480f;

            _homeButtonSprite.PositionX = visibleBounds.Center.X - 460f;
            _homeButtonSprite.PositionY = visibleBounds.Center.Y - 790f;

            _optionsButtonSprite.PositionX = visibleBounds.Center.X + 460f;
            _optionsButtonSprite.PositionY = visibleBounds.Center.Y - 790f;

            _playButtonSprite.Position = visibleBounds.Center;
            _playButtonSprite.PositionY -= 730f;

            _goldLabel.Position = visibleBounds.Center;
            _goldLabel.PositionX -= 250;
            _goldLabel.PositionY -= 460;
            _goldLabel.Color = new CCColor3B(255, 255, 32);

            _bestScoreLabel.Position = visibleBounds.Center;
            _bestScoreLabel.PositionX += 250f;
            _bestScoreLabel.PositionY -= 460f;
            _bestScoreLabel.Color = new CCColor3B(68, 199, 244);

            _scoreLabel.Position = visibleBounds.Center;
            _scoreLabel.PositionY += 40f;
            _scoreLabel.Color = new CCColor3B(255, 156, 26);
            _scoreLabel.Scale = 1.4f;

            _newBestLabel.Position = visibleBounds.Center;
            _newBestLabel.PositionY -= 160;
            _newBestLabel.Color = CCColor3B.White;

            _newBestParticles.Position = visibleBounds.Center;
            _newBestParticles.PositionY += 100f;

            // Touch listener
            var touchListener = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesEnded = OnTouchesEnded
            };

            AddEventListener(touchListener, this);
        }

        /// <summary>
        /// The score label goes from 5x scale and zero opacity to 1.4x and full opacity in 0.3 s.
        /// After a 0.2 s delay the "NEW BEST!" label does the same, ending at 1x. Being async void,
        /// this returns to the caller at the await, and the particles start only after the label
        /// sequence finishes, about 0.5 s in.
        /// </summary>
        public async void RunNewBestScoreAction()
        {
            _scoreLabel.Opacity = 0;
            _scoreLabel.Scale = 5f;
            _scoreLabel.RunAction(new CCParallel(new CCScaleTo(0.3f, 1.4f),
                                                       new CCFadeTo(0.3f, 255)));

            _newBestLabel.Visible = true;
            _newBestLabel.Opacity = 0;
            _newBestLabel.Scale = 5f;
            await _newBestLabel.RunActionAsync(new CCSequence(new CCDelayTime(0.2f),
                                                        new CCParallel(new CCScaleTo(0.3f, 1f),
                                                                       new CCFadeTo(0.3f, 255))));
            // Visible is needed as well as ResetSystem because the emitter was created hidden and
            // stopped.
            _newBestParticles.Visible = true;
            _newBestParticles.ResetSystem();

        }

        /// <summary>
        /// async void lets the browser and share calls be awaited inside an event callback. Only
        /// the first touch is tested. Each button has its own if rather than else-if, so a point
        /// inside two bounding boxes fires both actions.
        /// </summary>
        async void OnTouchesEnded(System.Collections.Generic.List<CCTouch> touches, CCEvent touchEvent)
        {
            // Make sure that this scene is active
            if (touches.Count > 0 && Visible)
            {
                CCPoint touchPos = touches[0].Location;

                if (_playButtonSprite.BoundingBox.ContainsPoint(touchPos))
                {
                    SfxManager.PlayButtonEffect();
                    // A direct cast, which throws InvalidCastException if the parent is not a
                    // GameScene.
                    var parent = (GameScene)Parent;
                    // Hidden so the label does not carry into the next lose screen unless
                    // RunNewBestScoreAction runs again.
                    _newBestLabel.Visible = false;
                    // Players who have not finished the tutorial go to the tutorial state instead
                    // of normal play.
                    parent.DoStateTransition(GameStateVars.Current.TutorialComplete ? GameState.Playing : GameState.PlayingTutorial);
                }

                if (_optionsButtonSprite.BoundingBox.ContainsPoint(touchPos))
                {
                    SfxManager.PlayButtonEffect();
                    // PushScene keeps the current scene on the director's stack under the options
                    // scene; the home button's ReplaceScene discards it.
                    Director.PushScene(new Options.OptionsScene(GameView));
                }

                if (_homeButtonSprite.BoundingBox.ContainsPoint(touchPos))
                {
                    SfxManager.PlayButtonEffect();

                    Director.ReplaceScene(new MenuScene(GameView));
                }

                if (_likeButton.BoundingBox.ContainsPoint(touchPos))
                {
                    SfxManager.PlayButtonEffect();

                    await CrossShare.Current.OpenBrowser("https://social.example/game-page/", null);
                }

                if (_shareButton.BoundingBox.ContainsPoint(touchPos))
                {
                    SfxManager.PlayButtonEffect();

                    // Resolve throws if no IStoreHelper is registered in the Autofac container.
                    var store = GameDelegate.Container.Resolve<IStoreHelper>();
                    
                    // The text uses the label's current text, so it reports whatever
                    // DisplayedScore last set.
                    await CrossShare.Current.Share(new ShareMessage()
                    {
                        Text = "Just scored " + _scoreLabel.Text + " in Magnet Madness. Try to beat me!",
                        Title = "Magnet Madness",
                        Url = store.StorePageUrl
                    }, null);
                }
            }
        }
    }
}
