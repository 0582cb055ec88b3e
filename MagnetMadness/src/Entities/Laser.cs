/*
 * Builds a laser obstacle with a back-and-forth frame animation and a constant downward velocity.
 * It can optionally carry a red "Avoid!" label that RunTutorialTextAction later fades and removes.
 * Collision uses a box inset from the sprite's world bounds.
 */
namespace MagnetMadness.Entities
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;

    using CocosSharp;

    #endregion

    public class Laser : Obstacle
    {
        #region Fields

        private CCSprite _laserSprite;

        #endregion

        #region Properties

        public sealed override CCRect SpawnRect
        {
            get
            {
                // Comes from the sprite's bounds in this node's local space.
                return this._laserSprite.BoundingBox;
            }
            set
            {
                base.SpawnRect = value;
            }
        }

        #endregion

        #region Constructors and Destructors

        public Laser(bool appendTutorialText = false)
            : base(EntityType.Laser)
        {
            this.ObstacleType = ObstacleType.Laser;
            this.CreateSprites(appendTutorialText);

            // Falls at the negated base speed with zero acceleration.
            this.Velocity.Y = -GameConstants.LaserBaseSpeed;
            this.Acceleration = new CCPoint(0f, 0f);
        }

        #endregion

        #region Methods

        private void CreateSprites(bool appendTutorialText)
        {
            CCSpriteSheetCache cache = CCSpriteSheetCache.Instance;

            var sheet = cache.AddSpriteSheet("Animations/laser_sprite.plist", "laser_sprite");
            // Uses every frame of the laser sheet, sorted so the animation plays in frame order.
            List<CCSpriteFrame> frames = sheet.Frames;
            frames.Sort(GameDelegate.CompareSpriteFrames);

            CCAnimate animate = new CCAnimate(new CCAnimation(frames, 0.1f));

            this._laserSprite = new CCSprite(frames[0]) { BlendFunc = CCBlendFunc.NonPremultiplied };

            // Animate the laser consistently back and forth
            this._laserSprite.AddAction(
                new CCRepeatForever(new CCSequence(animate, animate.Reverse())));

            // Add 'Avoid!' dialog only when the first laser appears
            if (appendTutorialText)
            {
                // Placed 20 units past the sprite's width, to the right of the laser.
                var label = new CCLabel("Avoid!", "Fonts/gotham", 50, CCTextAlignment.Left)
                                {
                                    PositionX = this._laserSprite.ContentSize.Width + 20,
                                    Color = CCColor3B.Red
                                };
                this.AddChild(label);
            }

            this.AddChild(this._laserSprite);
            this.ContentSize = this._laserSprite.ContentSize;
        }

        public override bool CheckCollision(CCRect rect)
        {
            CCRect r = this._laserSprite.BoundingBoxTransformedToWorld;

            // Insets the world box by 50 on the left and bottom, 50 on the right and 30 on top.
            // For example, a 300 by 200 box at the origin becomes 200 by 120 at (50, 50).
            r.Origin.X += 50;
            r.Origin.Y += 50;
            r.Size.Width -= 100;
            r.Size.Height -= 80;
            return r.IntersectsRect(rect);
        }

        public void RunTutorialTextAction()
        {
            // Finds the "Avoid!" label. Once the label has been removed, no label is found and the
            // method returns.
            CCLabel labelChild = this.Children.OfType<CCLabel>().FirstOrDefault();

            if (labelChild == null)
            {
                return;
            }

            // Tag 1 marks a sequence already started, so repeated calls do not stack fades. The
            // label waits 3.3 s, fades over 0.5 s and then removes itself.
            if (labelChild.GetActionState(1) == null)
            {
                labelChild.RunAction(
                    new CCSequence(new CCDelayTime(3.3f), new CCFadeOut(0.5f), new CCRemoveSelf(true))
                        {
                            Tag = 1
                        });
            }
        }

        #endregion
    }
}
