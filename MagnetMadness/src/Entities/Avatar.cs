/*
 * Drives the player avatar, which swings along a fixed arc between a right rest angle and a left
 * rest angle, with orange frames for moving left and blue frames for moving right. On
 * construction, CreateSprites loads both avatar sheets, picks this AvatarId's frames and splits
 * them by colour, and CreateAnimations builds each colour's blink and landing actions from fixed
 * frame indices. The game sets IsAvatarMovingLeft, and each Update step advances the angle with an
 * accelerating angular velocity and plays landing or random idle blinks. UpdateOrientation then
 * turns the angle into position and tilt. RunDeathAction ends normal play by moving the node off
 * screen.
 */
namespace MagnetMadness.Entities
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using CocosSharp;

    #endregion

    public class Avatar : CCNode
    {
        #region Fields

        /// <summary>
        /// Angle in degrees along the arc: 42 is the right rest angle, 138 the left one and 90 the
        /// top. Update adds whole steps, so the angle can pass either end by up to one frame's
        /// step.
        /// </summary>
        private double _avatarAngle = 42;

        /// <summary>
        /// In degrees per second squared. From rest, velocity reaches the 150 cap checked in Update
        /// after about 0.5 s (300 * 0.5 = 150).
        /// </summary>
        private float _angularAcceleration = 300;

        private CCSpriteSheet[] _avatarSheets;

        /// <summary>
        /// Picks both the sheet and the frames: ids above 7 read the second sheet, and frames are
        /// matched by texture filenames that contain the id's digits.
        /// </summary>
        public int AvatarId;

        private CCSprite _avatarSprite;

        /// <summary>
        /// Sorted frames per colour, used by fixed index: 0 while moving, 1 idle, 1 to 3 blink, 4
        /// then 1 landing, 5 dead. Each list therefore needs at least six frames.
        /// </summary>
        private Dictionary<AvatarColour, List<CCSpriteFrame>> _avatarFrames;

        /// <summary>
        /// Lists are indexed by casting AvatarAnimations values, so each list holds the blink
        /// sequence first and the landing animation second.
        /// </summary>
        private Dictionary<AvatarColour, List<CCAction>> _avatarAnimations;

        private AvatarState _avatarState = AvatarState.Idle;

        private bool _isAvatarMovingLeft;

        /// <summary>
        /// Set by the IsAvatarMovingLeft setter and cleared by the next Update, which then restarts
        /// the swing from zero velocity.
        /// </summary>
        private bool _directionChanged;

        private float _angularVelocity;

        private AvatarColour _avatarColourState;

        private CCActionState _deathActionState;

        private CCAction _deathMoveAction;

        /// <summary>
        /// Seconds spent idle since the last blink check. It grows only while the state is Idle.
        /// </summary>
        private float _idleTime;

        #endregion

        #region Properties

        public bool IsAvatarMovingLeft
        {
            get
            {
                return this._isAvatarMovingLeft;
            }

            set
            {
                // Setting the same direction again does not flag a change, so a held input does
                // not keep resetting the angular velocity.
                if (value != this._isAvatarMovingLeft)
                {
                    this._directionChanged = true;
                }

                this._isAvatarMovingLeft = value;
            }
        }

        public AvatarColour AvatarColourState
        {
            get
            {
                return this._avatarColourState;
            }
        }

        public bool IsIdle
        {
            get
            {
                return this._avatarState == AvatarState.Idle;
            }
        }

        public CCRect CollisionRect
        {
            get
            {
                // Keeps the sprite's world-space origin but forces a 140 by 140 size, whatever the
                // current frame's size.
                CCRect rect = this._avatarSprite.BoundingBoxTransformedToWorld;
                rect.Size.Width = 140f;
                rect.Size.Height = 140f;
                return rect;
            }
        }

        public bool IsDying
        {
            get
            {
                // Reads the action state that RunDeathAction stores, so it is meaningful only
                // after that call.
                return !this._deathActionState.IsDone;
            }
        }

        #endregion

        #region Constructors and Destructors

        public Avatar(int avatarId)
        {
            this.AvatarId = avatarId;
            this.CreateSprites();
            this.CreateAnimations();
        }

        #endregion

        #region Methods

        private void CreateSprites()
        {
            CCSpriteSheetCache cache = CCSpriteSheetCache.Instance;

            // Both sheets are kept because RefreshSprites filters them again when AvatarId
            // changes.
            this._avatarSheets = new[]
                                     {
                                         cache.AddSpriteSheet("Animations/avatar_sheet_1.plist", "avatar_sheet_1"),
                                         cache.AddSpriteSheet("Animations/avatar_sheet_2.plist", "avatar_sheet_2")
                                     };
            List<CCSpriteFrame> frames =
                this.AvatarId > 7
                    ? this._avatarSheets[1].Frames.Where(x => x.TextureFilename.Contains(this.AvatarId.ToString())).ToList()
                    : this._avatarSheets[0].Frames.Where(x => x.TextureFilename.Contains(this.AvatarId.ToString())).ToList();

            // Sorting makes the fixed frame indices used below pick the same frame each time.
            frames.Sort(GameDelegate.CompareSpriteFrames);

            this._avatarFrames = new Dictionary<AvatarColour, List<CCSpriteFrame>>
                                     {
                                         {
                                             AvatarColour.Blue,
                                             frames.Where(x => x.TextureFilename.Contains("blue")).ToList()
                                         },
                                         {
                                             AvatarColour.Orange,
                                             frames.Where(x => x.TextureFilename.Contains("orange")).ToList()
                                         }
                                     };

            // Starts on the idle frame. The middle-bottom anchor puts the sprite's bottom centre
            // on the node's origin, which is the point the node rotates about.
            this._avatarSprite = new CCSprite(this._avatarFrames[this._avatarColourState][1])
                                     {
                                         Color = CCColor3B.White,
                                         AnchorPoint = CCPoint.AnchorMiddleBottom,
                                         BlendFunc = CCBlendFunc.NonPremultiplied
                                     };

            this.AddChild(this._avatarSprite);
        }

        /// <summary>
        /// Rebuilds the frame lists from the cached sheets, for example after AvatarId changes, and
        /// rebuilds the animations. Like CreateSprites, it sorts the frames, so the fixed frame
        /// indices pick the same frames.
        /// </summary>
        public void RefreshSprites()
        {
            List<CCSpriteFrame> frames =
                this.AvatarId > 7
                    ? this._avatarSheets[1].Frames.Where(x => x.TextureFilename.Contains(this.AvatarId.ToString())).ToList()
                    : this._avatarSheets[0].Frames.Where(x => x.TextureFilename.Contains(this.AvatarId.ToString())).ToList();
            frames.Sort(GameDelegate.CompareSpriteFrames);

            this._avatarFrames = new Dictionary<AvatarColour, List<CCSpriteFrame>>
                                     {
                                         {
                                             AvatarColour.Blue,
                                             frames.Where(x => x.TextureFilename.Contains("blue")).ToList()
                                         },
                                         {
                                             AvatarColour.Orange,
                                             frames.Where(x => x.TextureFilename.Contains("orange")).ToList()
                                         }
                                     };

            this._avatarSprite.SpriteFrame = this._avatarFrames[this._avatarColourState][1];
            this._avatarSprite.BlendFunc = CCBlendFunc.NonPremultiplied;
            this.CreateAnimations();
        }

        private void CreateAnimations()
        {
            // Blink frames 1, 2 and 3 at 0.06 s each, so 0.18 s in each direction.
            CCAnimate orangeAnimation = new CCAnimate(new CCAnimation(this._avatarFrames[AvatarColour.Orange].GetRange(1, 3), 0.06f));

            CCAnimate blueAnimation = new CCAnimate(new CCAnimation(this._avatarFrames[AvatarColour.Blue].GetRange(1, 3), 0.06f));

            // The blink plays the three frames eased in, then in reverse. Landing shows frame 4
            // for 0.2 s and then idle frame 1.
            this._avatarAnimations =
                new Dictionary<AvatarColour, List<CCAction>>
                    {
                        {
                            AvatarColour.Orange,
                            new List<CCAction>
                                                  {
                                                      new CCSequence(new CCEaseIn(orangeAnimation, 0.5f), orangeAnimation.Reverse()),
                                                      new CCAnimate(
                                                          new CCAnimation(
                                                              new List<CCSpriteFrame>
                                                                  {
                                                                      this._avatarFrames[AvatarColour.Orange][4],
                                                                      this._avatarFrames[AvatarColour.Orange][1]
                                                                  },
                                                              0.2f)
                                                          )
                                                  }
                        },
                        {
                            AvatarColour.Blue,
                            new List<CCAction>
                                {
                                    new CCSequence(new CCEaseIn(blueAnimation, 0.5f), blueAnimation.Reverse()),
                                    new CCAnimate(
                                        new CCAnimation(
                                            new List<CCSpriteFrame>
                                                {
                                                    this._avatarFrames[AvatarColour.Blue][4], this._avatarFrames[AvatarColour.Blue][1]
                                                },
                                            0.2f))
                                }
                        }
                    };
        }

        public void RunDeathAction()
        {
            // Stops queued frame swaps and animations on the sprite so they cannot replace the
            // death frame set below.
            this._avatarSprite.StopAllActions();

            // Eases the node 80 units up over 0.5 s, then drops it to y = -200 over 1 s. The run's
            // state feeds IsDying.
            this._deathMoveAction =
                new CCSequence(
                    new CCEaseOut(new CCMoveTo(0.5f, new CCPoint(this.PositionX, this.PositionY + 80)), 2),
                    new CCEaseIn(new CCMoveTo(1f, new CCPoint(this.PositionX, -200)), 2));

            SfxManager.PlayAvatarDeathEffect();
            this._deathActionState = this.RunAction(this._deathMoveAction);

            this._avatarSprite.SpriteFrame = this._avatarFrames[this.AvatarColourState][5];

            // In the Dead state, RunBlinkAction and RunLandingAction return at once.
            // SetAvatarIdleFrame is the only method here that leaves Dead.
            this._avatarState = AvatarState.Dead;
        }

        public void RunBlinkAction()
        {
            if (this._avatarState == AvatarState.Dead)
            {
                return;
            }

            this._avatarSprite.RunAction(this._avatarAnimations[this._avatarColourState][(int)AvatarAnimations.Blinking]);
        }

        public void RunLandingAction()
        {
            if (this._avatarState == AvatarState.Dead)
            {
                return;
            }

            this._avatarSprite.RunAction(this._avatarAnimations[this._avatarColourState][(int)AvatarAnimations.Landing]);
            // Going back to Idle lets Update count idle time again for blinks.
            this._avatarState = AvatarState.Idle;
        }

        public void SetAvatarIdleFrame()
        {
            // Resets the sprite to the current colour's idle frame and the state to Idle, whatever
            // the state was.
            this._avatarSprite.SpriteFrame = this._avatarFrames[this._avatarColourState][1];
            this._avatarState = AvatarState.Idle;
        }

        public override void Update(float deltaTime)
        {
            // The check comes before this frame's time is added, so it runs once per 0.5 s of
            // idling. Each check has a 30% chance to blink (random above 0.7).
            if (this._idleTime >= 0.5f)
            {
                this._idleTime = 0;
                if (CCRandom.GetRandomFloat(0, 1) > 0.7f)
                {
                    this.RunBlinkAction();
                }
            }

            if (this.IsIdle)
            {
                this._idleTime += deltaTime;
            }

            if (this._directionChanged)
            {
                this._directionChanged = false;
                this._angularVelocity = 0;
                this._idleTime = 0;
            }

            // The cap is tested before adding, so velocity can end slightly above 150, e.g. 140 +
            // 300 * 0.05 = 155.
            if (this._angularVelocity < 150f)
            {
                this._angularVelocity = this._angularVelocity + (this._angularAcceleration * deltaTime);
            }

            if (this.IsAvatarMovingLeft)
            {
                // Moving left: while below 138 the avatar turns orange, shows its moving frame and
                // gains angle. Once at or past 138, it lands only if it was still MovingLeft, so
                // landing runs once per swing.
                if (this._avatarAngle < 138)
                {
                    // The moving-frame swap is queued as an instant action on the sprite on every
                    // frame of movement.
                    this._avatarSprite.RunAction(
                        new CCCallFunc(
                            () =>
                                {
                                    this._avatarSprite.SpriteFrame = this._avatarFrames[AvatarColour.Orange][0];
                                }));
                    this._avatarColourState = AvatarColour.Orange;
                    this._avatarState = AvatarState.MovingLeft;

                    this._avatarAngle = this._avatarAngle + (this._angularVelocity * deltaTime);
                }
                else if (this._avatarState == AvatarState.MovingLeft)
                {
                    this.RunLandingAction();
                }
            }
            else if (this._avatarAngle > 42)
            {
                // Not moving left and still above 42: the avatar turns blue and loses angle until
                // it reaches the right rest angle.
                this._avatarSprite.RunAction(
                    new CCCallFunc(
                        () =>
                            {
                                this._avatarSprite.SpriteFrame = this._avatarFrames[AvatarColour.Blue][0];
                            }));
                this._avatarColourState = AvatarColour.Blue;
                this._avatarAngle = this._avatarAngle - (this._angularVelocity * deltaTime);
                this._avatarState = AvatarState.MovingRight;
            }
            else if (this._avatarState == AvatarState.MovingRight)
            {
                // The avatar has reached the right rest angle after a right swing, so it plays
                // landing once, which sets Idle.
                this.RunLandingAction();
            }
            // Runs on every update, so position and tilt always follow the current angle.
            this.UpdateOrientation();
        }

        private void UpdateOrientation()
        {
            // Needs a parent node, so Update must run only after the avatar is added to one.
            CCRect boundsRect = this.Parent.VisibleBoundsWorldspace;

            double alpha = this._avatarAngle * (Math.PI / 180);
            double sin = Math.Sin(alpha);
            double cos = Math.Cos(alpha);

            // Tilt grows linearly away from 90 degrees. At 42, 30 * 48 / 50 = 28.8, negated to
            // -28.8 because the angle is below 90. At 138, it is +28.8.
            double rotation = 30 * Math.Abs((this._avatarAngle - 90) / 50);
            this.Rotation = (float)(this._avatarAngle < 90 ? 0 - rotation : rotation);

            // A point on an ellipse around the visible centre. At 42 degrees, X = centre + 700 *
            // 0.743 ≈ centre + 520 and Y = 400 * 0.669 - 30 ≈ 238. At 90 degrees, X = centre and Y
            // = 370.
            this.PositionX = (float)(boundsRect.Center.X + (700 * cos));
            this.PositionY = (float)(400 * sin) - 30;
        }

        #endregion
    }
}
