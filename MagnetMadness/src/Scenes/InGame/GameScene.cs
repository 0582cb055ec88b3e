/*
 * Runs one round of the magnet game: the constructor builds the layers, waves, HUD, particle
 * effect, avatar and touch listener, then schedules a 60 Hz update. Each frame UpdateGameState
 * acts on CurrentState; in the playing states it moves the waves, which check orbs, lasers and
 * fragments, then updates the avatar, the platform glow and the distortions. A failed check sets
 * _lastLossType and returns false up the chain, which starts PreLost (death animation) and then
 * Lost, where stats are submitted, score and multiplier are reset and the waves are stacked back
 * above the screen. Score and OrbsCollected are static, so other classes can read them without a
 * reference to the scene.
 */
using System.Linq;
using Autofac;
using CocosSharp;
using System.Collections.Generic;
using MagnetMadness.Entities;
using MagnetMadness.Entities.Spawners;
using MagnetMadness.Entities.Waves;

namespace MagnetMadness.Scenes.InGame
{
    public class GameScene : CCScene
    {
        /// <summary>
        /// Goes up by _scoreMultiplier for each good orb collected and is set back to 0 by the
        /// constructor and by the Lost transition.
        /// </summary>
        public static int Score { get; private set; }

        /// <summary>
        /// Counts good orbs collected this run; the tutorial ends once it reaches 1, and
        /// HandleAchievements reads it before Lost clears it.
        /// </summary>
        public static int OrbsCollected { get; private set; }

        /// <summary>
        /// Holds the state before a change while DoStateTransition runs, because it is assigned
        /// only at the end of that method.
        /// </summary>
        public GameState CurrentState { get; set; }

        private BackgroundLayer _backgroundLayer;
        private LoseLayer _loseLayer;
        private PauseLayer _pauseLayer;
        private PreGameLayer _preGameLayer;

        /// <summary>
        /// Holds the waves, avatar, HUD, particles and distortions; the touch listener is attached
        /// here too, and this layer is hidden on Lost.
        /// </summary>
        private CCLayer _gameplayLayer;

        private CCSpriteSheet _miscSheet;

        private CCLabel _scoreLabel;
        private CCSprite _scoreCircle;
        private CCSprite _pauseButtonSprite;
        private List<object> _pausedNodes;

        private readonly Avatar _playerAvatar;

        private DistortionSpawner _distortionSpawner;

        /// <summary>
        /// Stays between 1 and 4: it goes up when a fragment cluster is fully collected and drops
        /// to 1 when a cluster passes unfinished or the round is lost.
        /// </summary>
        private int _scoreMultiplier = 1;
        /// <summary>
        /// Edge flag for the platform power-up sound: it is true while no platform is both glowing
        /// and powering up, so the sound and surge count fire only on the first frame of a
        /// power-up.
        /// </summary>
        private bool _lastPlatformState;

        private CCRect _viewBounds;

        private CCParticleSystem _orbHitParticles;

        /// <summary>
        /// Counts fragments hit in the current cluster and is passed to the fragment sound; it
        /// returns to 0 when the cluster completes or is removed.
        /// </summary>
        private int _fragCount;

        /// <summary>
        /// Black overlay that starts fully transparent, fades to opacity 200 as the tutorial orb
        /// wave comes near, and fades back to 0 when the tutorial ends.
        /// </summary>
        private CCLayerColor _tutorialLayer;

        /// <summary>
        /// Seconds of actual play, added only in playing states; it slows wave acceleration, gates
        /// one achievement and is reset on loss.
        /// </summary>
        private float _gameTimeElapsed;

        /// <summary>
        /// Stays null when ads are removed; every use is guarded by the same purchase check.
        /// </summary>
        private IAdService _adService;
        private IGameService _gameService;
        private IAnalyticsService _analyticsService;
        /// <summary>
        /// Counts losses only while ads are shown, so the interstitial runs on the 10th, 20th and
        /// so on of those.
        /// </summary>
        private int _deadCount;
        /// <summary>
        /// Set just before a false return in the update path and read by the Lost transition for
        /// analytics.
        /// </summary>
        private LossType _lastLossType;

        // Tracking variables for achievements and analytics
        private int _polaritySwitchCount;
        /// <summary>
        /// Each laser-only wave that passes adds 2 and each wave with an orb or fragments adds 1.
        /// </summary>
        private int _avoidedLaserCount;
        private int _avoidedSurgeCount;
        private int _avoidedBadOrbCount;
        
        /// <summary>
        /// Number of normal waves kept in rotation, stacked 1280 units apart.
        /// </summary>
        private const int ActiveWaveCount = 4;

        public GameScene(CCGameView gameView) : base (gameView)
        {
            // Bounds in design-resolution units, used for HUD placement and the bad-orb threshold.
            _viewBounds = new CCRect(0, 0, gameView.DesignResolution.Width, gameView.DesignResolution.Height);
            CurrentState = GameState.PreGame;

            OrbsCollected = Score = 0;

            // CreateLayers must run first, because CreateSpawners reads the background platforms
            // and the HUD sprites are added to the gameplay layer.
            CreateLayers();
            CreateSpawners();
            CreateSprites();

            // Init ad service if not purchased
            if (!PurchaseManager.IsRemoveAdsPurchased)
            {
                // Resolved before the transition below, because entering Playing hides the banner
                // through this service.
                _adService = GameDelegate.Container.Resolve<IAdService>();
            }
            _gameService = GameDelegate.Container.Resolve<IGameService>();
            _analyticsService = GameDelegate.Container.Resolve<IAnalyticsService>();

            _orbHitParticles = new CCParticleExplosion(new CCPoint(0, 0), CCEmitterMode.Radius)
            {
                Visible = false,
                StartRadius = 50f,
                EndRadius = 360f,
                EndRadiusVar = 0.2f,
                StartRadiusVar = 0.2f,
                BlendFunc = CCBlendFunc.NonPremultiplied,
                Duration = 0.5f,
                Life = 0.5f,
                LifeVar = 0.5f,
                AutoRemoveOnFinish = false,
                TotalParticles = 150,
                StartColor = new CCColor4F(CCColor3B.Yellow),
                EndColor = new CCColor4F(CCColor3B.Yellow)
            };

            // Stopped at once so nothing bursts at construction; UpdateOrb moves it to a collected
            // orb and calls ResetSystem, and AutoRemoveOnFinish false keeps it reusable.
            _orbHitParticles.StopSystem();

            _gameplayLayer.AddChild(_orbHitParticles);

            // Hidden until the PreGame or Playing path makes it visible.
            _playerAvatar = new Avatar(GameStateVars.Current.CurrentAvatarId)
            {
                PositionY = 10,
                PositionX = _viewBounds.Center.X,
                AnchorPoint = CCPoint.AnchorMiddleTop,
                Visible = false
            };
            _gameplayLayer.AddChild(_playerAvatar);

            if (GameStateVars.Current.TutorialComplete)
            {
                // A returning player skips PreGame; the transition sees PreGame as the prior state
                // and shows the HUD and avatar.
                DoStateTransition(GameState.Playing);
            }

            var touchEventListener = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesBegan = OnTouchesBegan,
                OnTouchesEnded = OnTouchesEnded
            };
            // Add to the game layer so it doesn't receive input while paused
            _gameplayLayer.AddEventListener(touchEventListener, _gameplayLayer);

            // Fixed 1/60 s interval; UpdateFrame is the only entry into the per-frame logic.
            Schedule(UpdateFrame, 1f / 60f);
        }

        /// <summary>
        /// Nodes added at the same z-order draw in the order added, so from back to front this
        /// gives background, tutorial dimming, gameplay, lose, pause and, for first-time players,
        /// the pre-game layer.
        /// </summary>
        private void CreateLayers()
        {
            _backgroundLayer = new BackgroundLayer();
            AddLayer(_backgroundLayer);
            _loseLayer = new LoseLayer
            {
                Visible = false
            };
            _pauseLayer = new PauseLayer
            {
                Visible = false
            };
            _gameplayLayer = new CCLayer();
            _tutorialLayer = new CCLayerColor(CCColor4B.Black)
            {
                Opacity = 0
            };

            AddLayer(_tutorialLayer);
            AddLayer(_gameplayLayer);
            AddChild(_loseLayer);
            AddChild(_pauseLayer);

            // Players who finished the tutorial get no pre-game layer, so _preGameLayer stays null
            // and later code checks for that.
            if (GameStateVars.Current.TutorialComplete)
            {
                return;
            }
            _preGameLayer = new PreGameLayer();
            AddChild(_preGameLayer);
        }

        private void CreateSprites()
        {
            CreateHudElements();
        }

        private void CreateHudElements()
        {
            var cache = CCSpriteSheetCache.Instance;

            // First throws if no frame's texture name contains the text, so the sheet must hold
            // the pause and score frames.
            _miscSheet = cache.AddSpriteSheet("pregame_instructions.plist", "pregame_instructions");
            _pauseButtonSprite = new CCSprite(_miscSheet.Frames.First(f => f.TextureFilename.Contains("pause_button")))
            {
                PositionY = _viewBounds.MaxY - 200,
                PositionX = 200,
                Visible = false
            };
            _gameplayLayer.AddChild(_pauseButtonSprite);

            Score = 0;
            _scoreLabel = new CCLabel("0", "Fonts/gotham", 50, CCLabelFormat.SpriteFont)
            {
                PositionX = _viewBounds.MaxX - 200,
                PositionY = _viewBounds.MaxY - 200,
                Color = CCColor3B.White,
                Visible = false
            };
            _scoreCircle = new CCSprite(_miscSheet.Frames.First(f => f.TextureFilename.Contains("score")))
            {
                // Shares the label's position so the score sits on its circle in the top-right
                // corner.
                Position = _scoreLabel.Position,
                Visible = false
            };
            _gameplayLayer.AddChild(_scoreLabel);
            _gameplayLayer.AddChild(_scoreCircle);
        }

        private void CreateSpawners()
        {
            // The spawn strip runs from the blue platform's right edge to the orange platform's
            // left edge; for example, blue at x 100 and orange at x 1000, each 200 wide, give min
            // 200, max 900 and a width of 700.
            float minSpawnX = _backgroundLayer.BluePlatform.PositionX + _backgroundLayer.BluePlatform.ContentSize.Width / 2;
            float maxSpawnX = _backgroundLayer.OrangePlatform.PositionX - _backgroundLayer.OrangePlatform.ContentSize.Width / 2;

            var spawnRect = new CCSize(maxSpawnX - minSpawnX, 1280f);

            if (GameStateVars.Current.TutorialComplete)
            {
                AddNormalWaves(spawnRect, minSpawnX);
            }
            else
            {
                // The tutorial uses two waves 1280 apart: the first has only an orb and the second
                // one laser and no orb, tagged Level so the tutorial end can remove them.
                for (int i = 0; i < 2; i++)
                {
                    var wave = new TutorialWave(spawnRect)
                    {
                        PositionX = minSpawnX,
                        PositionY = GameConstants.ScreenHeight + 1280 * i,
                        ContainsOrb = i == 0,
                        LaserCount = i == 0 ? 0 : 1,
                    };
                    wave.PopulateWave();
                    _gameplayLayer.AddChild(wave, 0, (int)GameNodeTags.Level);
                }
            }

            _distortionSpawner = new DistortionSpawner(_backgroundLayer, _viewBounds);
            _distortionSpawner.OnEntitySpawned += DistortionSpawned;
        }

        /// <summary>
        /// Handles spawner output: a distortion is dropped if two are already on the layer or if
        /// the platform of its colour is already glowing; otherwise it starts falling and its wall
        /// shakes.
        /// </summary>
        private void DistortionSpawned(Distortion distortion)
        {
            // Prevent too many spawns
            if (_gameplayLayer.Children.OfType<Distortion>().ToList().Count == 2 || (distortion.Colour == DistortionColour.Blue && _backgroundLayer.BluePlatform.IsGlowing) || (distortion.Colour == DistortionColour.Orange && _backgroundLayer.OrangePlatform.IsGlowing))
            {
                // Rejected distortions are never added to the layer, so they are disposed here.
                distortion.Dispose();
                return;
            }
            _gameplayLayer.AddChild(distortion, 0, (int)GameNodeTags.Distortion);
            distortion.RunFlowDownAction();

            if (distortion.Colour == DistortionColour.Blue)
            {
                _backgroundLayer.BlueWall.RunShakeAction();
            }
            else
            {
                _backgroundLayer.OrangeWall.RunShakeAction();
            }
        }
        
        /// <summary>
        /// Moves every wave and runs its orb, laser and fragment checks; it returns false on the
        /// first loss, and waves after that one are not updated that frame.
        /// </summary>
        private bool UpdateWaves(float deltaTime)
        {
            foreach (var wave in _gameplayLayer.Children.OfType<Wave>())
            {
                // Each frame speed gains 80·2^(-0.2t)·dt downward, so acceleration halves every 5
                // s of play: at t=0 and dt=1/60 speed changes by about 1.33, and at t=5 by about
                // 0.67.
                double newSpeed = wave.Velocity.Y - 80 * System.Math.Pow(2, -0.2f * _gameTimeElapsed) * deltaTime;
                // Downward speed is capped at 1400 units per second.
                wave.Velocity.Y = (float)(newSpeed < -1400f ? -1400f : newSpeed);
                float lastPositionY = wave.PositionY;
                wave.Update(deltaTime);

                // Check for tutorial orb target
                var tutorialWave = wave as TutorialWave;
                // Once the orb wave in the tutorial drops below 2380, the dimming fade starts; the
                // action-tag check keeps a running fade from being restarted each frame.
                if (wave.ContainsOrb && tutorialWave != null && wave.PositionY < 2380f && _tutorialLayer.GetActionState((int)CCActionTag.ColorFade) == null)
                {
                    _tutorialLayer.RunAction(new CCFadeTo(0.5f, 200) { Tag = (int)CCActionTag.ColorFade });
                }

                var orb = wave.Children.OfType<Orb>().FirstOrDefault();
                if (orb != null)
                {
                    // UpdateOrb sets the loss type itself, since an orb can fail in more than one
                    // way.
                    if (!UpdateOrb(orb))
                    {
                        return false;
                    }
                }

                // Check for laser collisions
                if (!UpdateObstacles(wave.Children.OfType<Obstacle>()))
                {
                    _lastLossType = LossType.HitLaser;
                    return false;
                }

                // Check for bonus collisions
                if (wave.ContainsFragment && !wave.FragmentsCollected)
                {
                    var fragmentCluster = wave.Children.OfType<FragmentCluster>().FirstOrDefault();
                    if (fragmentCluster != null)
                    {
                        UpdateFragments(fragmentCluster);
                    }
                }

                // Reset wave. A tutorial wave, which stays below, counts only in the frame it
                // passes.
                if (wave.PositionY < -1280f && (tutorialWave == null || lastPositionY >= -1280f))
                {
                    // All entities passed
                    if (wave.ContainsFragment || wave.ContainsOrb)
                    {
                        _avoidedLaserCount++;
                    }
                    else
                    {
                        _avoidedLaserCount += 2; // No orb or fragments included so both lasers avoided
                    }
                    // A normal wave leaving at -1280 jumps to 3840, which is 5120 higher, or four
                    // wave heights, keeping the four waves 1280 apart; it is refilled for its next
                    // pass.
                    if (!(wave is TutorialWave))
                    {
                        wave.PositionY = 3840f;
                        wave.PopulateWave();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks obstacles in enumeration order and stops after the first whose PositionY is not
        /// above 10, after still testing that one for collision; later ones are skipped that frame.
        /// </summary>
        private bool UpdateObstacles(IEnumerable<Obstacle> obstacles)
        {
            foreach (var o in obstacles)
            {
                if (o.CheckCollision(_playerAvatar.CollisionRect))
                {
                    return false;
                }
                // Update remaining until avatar passes over
                if (!(o.PositionY > 10f))
                {
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false when the player loses by this orb: a good orb that falls to world Y -80 or
        /// lower counts as missed, and a bad orb that touches the avatar counts as hit.
        /// </summary>
        private bool UpdateOrb(Orb orb)
        {
            bool orbCollision = orb.CheckCollision(_playerAvatar.CollisionRect);
            var orbWorldPos = orb.BoundingBoxTransformedToWorld.Origin;
            if (orb.Type == OrbType.Good)
            {
                // The miss test runs before collision, so a good orb below -80 is a loss even if
                // it also overlaps the avatar.
                if (orbWorldPos.Y <= -80f)
                {
                    _lastLossType = LossType.MissedOrb;
                    return false;
                }
                if (!orbCollision) return true;
                SfxManager.PlayOrbCollectEffect();
                _orbHitParticles.Position = orbWorldPos;
                _orbHitParticles.Visible = true;
                _orbHitParticles.ResetSystem();
                // A multiplier of 3, for example, makes one orb worth 3 points.
                Score += _scoreMultiplier;
                OrbsCollected++;
                orb.RemoveFromParent(true);
            }
            else
            {
                // Fall to bottom
                if (orbWorldPos.Y < _viewBounds.Size.Height * 0.85f)
                {
                    // Called on every frame the bad orb is below 85% of the view height, not only
                    // once.
                    orb.RunBadOrbAction();
                }
                if (orbCollision)
                {
                    // Lose handling
                    _lastLossType = LossType.HitBadOrb;
                    return false;
                }
                // Reached only when no collision happened, so the orb counts as avoided once it
                // gets to Y 10 or lower.
                if (orbWorldPos.Y <= 10f)
                {
                    _avoidedBadOrbCount++;
                    orb.RemoveFromParent(true);
                }
            }
            return true;
        }

        /// <summary>
        /// Lets the spawner run first, which may call DistortionSpawned, then handles the first
        /// distortion that has stopped moving down: its wall powers down, its platform starts
        /// glowing and it is removed.
        /// </summary>
        private void UpdateDistortions(float deltaTime)
        {
            _distortionSpawner.Update(deltaTime);
            foreach (var distortion in _gameplayLayer.Children.OfType<Distortion>())
            {
                if (!distortion.IsMovingDown)
                {
                    if (distortion.Colour == DistortionColour.Blue)
                    {
                        _backgroundLayer.BlueWall.StopShakeAction();
                        _backgroundLayer.BlueWall.RunPowerDownAction();
                        _backgroundLayer.BluePlatform.RunGlowAction();
                    }
                    else
                    {
                        _backgroundLayer.OrangeWall.StopShakeAction();
                        _backgroundLayer.OrangeWall.RunPowerDownAction();
                        _backgroundLayer.OrangePlatform.RunGlowAction();
                    }
                    distortion.RemoveFromParent(true);
                    // Leaving the loop right after RemoveFromParent keeps the enumeration of
                    // Children from continuing over a changed collection, and it handles at most
                    // one distortion per frame.
                    break;
                }
            }
        }

        /// <summary>
        /// Ends a cluster when it falls to world Y -30 or lower or reports dead; otherwise it tests
        /// for a hit, and a hit that completes the cluster raises the multiplier and shows it.
        /// </summary>
        private void UpdateFragments(FragmentCluster fragmentCluster)
        {
            if (fragmentCluster == null)
            {
                return;
            }
            var fragPos = fragmentCluster.BoundingBoxTransformedToWorld.Origin;
            if (fragPos.Y <= -30f || fragmentCluster.IsDead)
            {
                // Missed them
                if (fragPos.Y <= -30f && !fragmentCluster.IsAllAcquired)
                {
                    // Reset multiplier when player misses platform, e.g player's fault
                    _scoreMultiplier = 1;
                }
                // The count is cleared on both exits, even when the multiplier is kept because the
                // cluster was finished or died.
                _fragCount = 0;
                fragmentCluster.RemoveFromParent(true);
            }
            else if (!fragmentCluster.IsAllAcquired)
            {
                // Check for fragment collision
                if (!fragmentCluster.CheckCollision(_playerAvatar.CollisionRect)) return;
                // The pre-increment sends 1 for the first fragment hit, 2 for the second, and so
                // on.
                SfxManager.PlayFragmentEffect(++_fragCount);

                // Delete cluster when collected and show bonus indicator
                if (!fragmentCluster.IsAllAcquired) return;
                _fragCount = 0;
                if (_scoreMultiplier < 4)
                {
                    _scoreMultiplier++;
                }
                // True whenever a cluster completes while the multiplier is already at 4 after 30
                // s of play, not only on the step that reaches 4.
                if (_scoreMultiplier == 4 && _gameTimeElapsed >= 30f)
                {
                    _gameService.UnlockAchievement(_gameService.OnARoll);
                }

                var indicator = new CCLabel("x" + _scoreMultiplier, "Fonts/gotham", 50, CCLabelFormat.SpriteFont)
                {
                    Position = fragPos
                };
                // Grows 8 times and fades over one second in parallel, then removes itself, so no
                // cleanup is needed here.
                indicator.RunAction(new CCSequence(new CCParallel(new CCScaleBy(1f, 8f), new CCFadeOut(1f)), new CCRemoveSelf()));
                _gameplayLayer.AddChild(indicator);
            }
        }

        private void UpdateStaticElements()
        {
            _scoreLabel.Text = Score.ToString();
        }

        /// <summary>
        /// Runs one-time work for entering a state and then sets CurrentState; the Playing branch
        /// switches on the old CurrentState to choose between leaving PreGame, Paused or Lost.
        /// </summary>
        public void DoStateTransition(GameState state)
        {
            // Code ran once on state transition
            switch (state)
            {
                case GameState.PreLost:
                    // UpdateGameState waits for the avatar to stop dying before moving on to Lost.
                    _playerAvatar.RunDeathAction();
                    break;
                case GameState.Lost:
                    if (!PurchaseManager.IsRemoveAdsPurchased)
                    {
                        _adService.SetBannerVisible(true);
                        // Interstitial every 10 deaths
                        if (++_deadCount % 10 == 0)
                        {
                            _adService.RunInterstitial();
                        }
                    }

                    // Logged before the resets below, so it reports the ended run's score, orbs,
                    // loss type and play time.
                    _analyticsService.LogPlayerLostEvent(Score, OrbsCollected, _lastLossType, _gameTimeElapsed);
                    // Reset timer
                    _gameTimeElapsed = 0;
                    _playerAvatar.SetAvatarIdleFrame();
                    // Platforms, glow, the spawner and distortions are cleared so the next run
                    // starts without a surge; spawning turns on again at score 20.
                    _backgroundLayer.RestorePlatformFrames();
                    _backgroundLayer.StopPlatformGlowAction();
                    _distortionSpawner.IsSpawning = false;
                    _gameplayLayer.RemoveAllChildrenByTag((int)GameNodeTags.Distortion, true);

                    _gameplayLayer.Visible = false;
                    _backgroundLayer.IsBackgroundVisible = false;

                    // Update and cache state
                    var currentState = GameStateVars.Current;
                    // Gold goes up by the raw score of the run.
                    currentState.GoldAmount += Score;
                    _gameService.SubmitScore(Score);

                    // A score of zero never counts as a new best.
                    if (currentState.BestScore < Score)
                    {
                        currentState.BestScore = Score;
                        _loseLayer.RunNewBestScoreAction();
                    }
                    // Must run before OrbsCollected is cleared below, since it submits that count
                    // as progress.
                    HandleAchievements();

                    _loseLayer.DisplayedScore = Score;
                    _loseLayer.DisplayedBestScore = currentState.BestScore;
                    _loseLayer.DisplayedGoldAmount = GameStateVars.CalculateGoldText();
                    _loseLayer.Visible = true;

                    Score = 0;
                    OrbsCollected = 0;
                    _scoreMultiplier = 1;

                    // Move all waves back to start
                    var waves = _gameplayLayer.Children.OfType<Wave>().ToList();
                    // Waves are stacked by child order, 1280 apart from the screen top, refilled
                    // and given a downward speed of 900.
                    for (int i = 0; i < waves.Count; i++)
                    {
                        waves[i].PositionY = GameConstants.ScreenHeight + 1280 * i;
                        waves[i].PopulateWave();
                        waves[i].Velocity.Y = -60 * 15f;
                    }
                    break;
                case GameState.Paused:
                    _pauseButtonSprite.Visible = false;
                    _pauseLayer.Visible = true;
                    // Keeps the paused targets so the Paused-to-Playing branch can resume exactly
                    // these.
                    _pausedNodes = GameView.ActionManager.PauseAllRunningActions();
                    GameView.AudioEngine.PauseAllEffects();
                    break;
                case GameState.PlayingTutorial:
                case GameState.Playing:
                    if (!PurchaseManager.IsRemoveAdsPurchased)
                    {
                        _adService.SetBannerVisible(false);
                    }
                    // Playing is also entered straight from PreGame, from Paused and from Lost;
                    // other prior states only hide the banner.
                    switch (CurrentState)
                    {
                        case GameState.PreGame:
                            // Null when the tutorial was complete at construction.
                            if (_preGameLayer != null)
                            {
                                _preGameLayer.Visible = false;
                            }
                            _pauseButtonSprite.Visible = true;
                            _scoreCircle.Visible = true;
                            _scoreLabel.Visible = true;
                            _playerAvatar.Visible = true;
                            break;
                        case GameState.Paused:
                            _pauseButtonSprite.Visible = true;
                            _pauseLayer.Visible = false;
                            GameView.ActionManager.ResumeTargets(_pausedNodes);
                            GameView.AudioEngine.ResumeAllEffects();
                            break;
                        case GameState.Lost:
                            _loseLayer.Visible = false;
                            _gameplayLayer.Visible = true;
                            _backgroundLayer.IsBackgroundVisible = true;
                            break;
                    }
                    break;
            }
            CurrentState = state;
        }

        /// <summary>
        /// Unlocks the score achievements from the saved best, submits this run's counters as
        /// progress when above 0, then clears the counters; it leaves OrbsCollected to the caller.
        /// </summary>
        private void HandleAchievements()
        {
            if (GameStateVars.Current.BestScore >= 5)
            {
                _gameService.UnlockAchievement(_gameService.WelcomeToTheMadness);
            }
            if (GameStateVars.Current.BestScore >= 80)
            {
                _gameService.UnlockAchievement(_gameService.Veteran);
            }
            if (OrbsCollected > 0)
            {
                _gameService.SubmitAchievementProgress(_gameService.BulkUpSeason, OrbsCollected);
            }
            if (_polaritySwitchCount > 0)
            {
                _gameService.SubmitAchievementProgress(_gameService.WhatsMyColour, _polaritySwitchCount);
            }
            // Submit achievements
            if (_avoidedLaserCount > 0)
            {
                _gameService.SubmitAchievementProgress(_gameService.Spicy, _avoidedLaserCount);
            }
            if (_avoidedSurgeCount > 0)
            {
                _gameService.SubmitAchievementProgress(_gameService.NoPlatformNoProblem, _avoidedSurgeCount);
            }
            if (_avoidedBadOrbCount > 0)
            {
                _gameService.SubmitAchievementProgress(_gameService.Deceptive, _avoidedBadOrbCount);
            }

            // Reset trackers
            _avoidedLaserCount = _polaritySwitchCount = _avoidedSurgeCount = _avoidedBadOrbCount = 0;
        }

        /// <summary>
        /// Lets PreGame update only the avatar and PreLost wait for the death animation; Paused,
        /// Lost and PreGame stop here, and playing states run the full game step.
        /// </summary>
        private void UpdateGameState(float deltaTime)
        {
            // Pre game can be updated since avatar shows in background
            switch (CurrentState)
            {
                case GameState.PreGame:
                    _playerAvatar.Update(deltaTime);
                    _playerAvatar.Visible = true;
                    return;
                case GameState.PreLost:
                    if (_playerAvatar.IsDying)
                    {
                        return;
                    }
                    // After this the state is Lost, so the check below returns.
                    DoStateTransition(GameState.Lost);
                    break;
            }

            // Update absolutely stopped while pause & Game Over
            if (CurrentState == GameState.Paused || CurrentState == GameState.Lost || CurrentState == GameState.PreGame)
            {
                return;
            }

            _gameTimeElapsed = _gameTimeElapsed + deltaTime;

            // End of tutorial
            if (OrbsCollected == 1 && CurrentState == GameState.PlayingTutorial)
            {
                // First throws if no tutorial wave has one laser; those waves remain until the
                // tutorial ends.
                var tutorialWave = _gameplayLayer.Children.OfType<TutorialWave>().First(x => x.LaserCount == 1);
                // The tutorial ends only once the laser wave has also passed fully below the
                // screen.
                if (tutorialWave.PositionY <= -1280f)
                {
                    _tutorialLayer.RunAction(new CCFadeTo(0.5f, 0));
                    // Set directly instead of through DoStateTransition, since the HUD is already
                    // shown and only the waves change.
                    CurrentState = GameState.Playing;
                    GameStateVars.Current.TutorialComplete = true;

                    float minSpawnX = _backgroundLayer.BluePlatform.PositionX + _backgroundLayer.BluePlatform.ContentSize.Width / 2;
                    float maxSpawnX = _backgroundLayer.OrangePlatform.PositionX - _backgroundLayer.OrangePlatform.ContentSize.Width / 2;

                    var spawnRect = new CCSize(maxSpawnX - minSpawnX, 1280f);

                    // Only the Level-tagged tutorial waves are removed; the normal waves added
                    // next carry no tag.
                    _gameplayLayer.RemoveAllChildrenByTag((int)GameNodeTags.Level, true);
                    AddNormalWaves(spawnRect, minSpawnX);
                }
            }

            // Start distortions after a certain point
            if (Score >= 20)
            {
                // Set on every frame from score 20 onward; the Lost transition turns it off.
                _distortionSpawner.IsSpawning = true;
            }

            if (!UpdateWaves(deltaTime))
            {
                // The loss type was set by whichever check failed inside the wave update.
                DoStateTransition(GameState.PreLost);
                return;
            }

            _playerAvatar.Update(deltaTime);

            // Check for distortion collision
            if (_playerAvatar.IsIdle)
            {
                // Standing still with the opposite-colour platform glowing loses: an orange avatar
                // with the blue platform glowing, or a blue avatar with the orange one.
                if ((_playerAvatar.AvatarColourState == AvatarColour.Orange && _backgroundLayer.BluePlatform.IsGlowing) || (_playerAvatar.AvatarColourState == AvatarColour.Blue && _backgroundLayer.OrangePlatform.IsGlowing))
                {
                    _lastLossType = LossType.HitDistortion;
                    _lastPlatformState = false; // don't play platform powerup sound
                    DoStateTransition(GameState.PreLost);
                    return;
                }
            }

            // Sound and surge count fire only when the flag is true, meaning the previous frame
            // had no platform powering up.
            if ((_backgroundLayer.BluePlatform.IsGlowing && _backgroundLayer.BluePlatform.IsPoweringUp) || (_backgroundLayer.OrangePlatform.IsPoweringUp && _backgroundLayer.OrangePlatform.IsGlowing))
            {
                if (_lastPlatformState)
                {
                    SfxManager.PlayPlatformPowerUpEffect();
                    _lastPlatformState = false;
                    _avoidedSurgeCount++;
                }
            }
            else
            {
                _lastPlatformState = true;
            }

            UpdateDistortions(deltaTime);
            UpdateStaticElements();
        }

        /// <summary>
        /// Adds the rotating waves 1280 apart from the screen top: index 0 carries the orb and
        /// index 2 the fragments, so, for example, the fragment wave starts 2560 above the screen.
        /// </summary>
        private void AddNormalWaves(CCSize spawnRect, float minSpawnX)
        {
            for (int i = 0; i < ActiveWaveCount; i++)
            {
                var wave = new Wave(spawnRect)
                {
                    PositionX = minSpawnX,
                    PositionY = GameConstants.ScreenHeight + 1280 * i,
                    ContainsOrb = i == 0,
                    ContainsFragment = i == 2
                };
                wave.PopulateWave();
                _gameplayLayer.AddChild(wave);
            }
        }

        protected void UpdateFrame(float deltaTime)
        {
            UpdateGameState(deltaTime);
        }

        #region Input Handling

        /// <summary>
        /// Each touch event in a playing state flips the avatar's direction once and counts one
        /// polarity switch, however many touches it holds, unless the first touch is on the pause
        /// button.
        /// </summary>
        private void OnTouchesBegan(List<CCTouch> touches, CCEvent touchEvent)
        {
            if (touches.Count <= 0)
            {
                return;
            }

            if (CurrentState != GameState.Playing && CurrentState != GameState.PlayingTutorial)
            {
                return;
            }

            // Don't switch polarity on back button hit
            if (_pauseButtonSprite.BoundingBox.ContainsPoint(touches[0].Location))
            {
                if (CurrentState == GameState.Playing || CurrentState == GameState.PlayingTutorial)
                {
                    return;
                }
            }

            _polaritySwitchCount++;
            _playerAvatar.IsAvatarMovingLeft = !_playerAvatar.IsAvatarMovingLeft;
        }

        /// <summary>
        /// Pauses when the first lifted touch is over the pause button during play; resuming is
        /// left to other code, since this listener sits on the gameplay layer.
        /// </summary>
        private void OnTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {
            if (touches.Count <= 0)
            {
                return;
            }

            var touch = touches[0];
            if (_pauseButtonSprite.BoundingBox.ContainsPoint(touch.Location))
            {
                if (CurrentState == GameState.Playing || CurrentState == GameState.PlayingTutorial)
                {
                    DoStateTransition(GameState.Paused);
                }
            }
        }

        #endregion //Input Handling
    }
}
