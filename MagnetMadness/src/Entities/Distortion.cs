/*
 * Builds a coloured distortion hazard: a looping frame animation with a dark strip behind it.
 * Movement, shaking and fading are prepared at construction but start only when RunFlowDownAction
 * runs. RunFlowDownAction moves the node to the end point given in the constructor. IsMovingDown
 * reports whether that move is still running.
 */
namespace MagnetMadness.Entities
{
    using System.Linq;

    using CocosSharp;

    public class Distortion : CCNode
    {
        #region Fields

        private CCSprite _sprite;

        private readonly CCPoint _flowDownPositionEnd;

        private CCActionState _flowActionState;

        private CCMoveTo _flowDownAction;

        private CCRepeatForever _shakeAction;

        private CCRepeatForever _fadeAction;

        private CCDrawNode _background;

        #endregion

        #region Properties

        public DistortionColour Colour { get; }

        public bool IsMovingDown
        {
            get
            {
                // Reads the state stored by RunFlowDownAction, so it is meaningful only after that
                // call.
                return !this._flowActionState.IsDone;
            }
        }

        public CCRect BoundingBox
        {
            get
            {
                return this._sprite.BoundingBoxTransformedToWorld;
            }
        }

        #endregion

        #region Constructors and Destructors

        public Distortion(DistortionColour colour, CCPoint flowDownPositionEnd)
        {
            this.Colour = colour;
            this._flowDownPositionEnd = flowDownPositionEnd;
            this.CreateSprites();
        }

        #endregion

        #region Methods

        private void CreateSprites()
        {
            CCSpriteSheetCache cache = CCSpriteSheetCache.Instance;

            var sheet = cache.AddSpriteSheet("Animations/distortion_sheet.plist", "distortion_sheet");

            // Blue picks frames whose texture filename contains "blue". Any other colour picks
            // "orange" frames.
            var frames =
                sheet.Frames.Where(x => x.TextureFilename.Contains(this.Colour == DistortionColour.Blue ? "blue" : "orange")).ToList();
            frames.Sort(GameDelegate.CompareSpriteFrames);

            CCAnimate animate = new CCAnimate(new CCAnimation(frames, 0.1f));

            this._sprite = new CCSprite(frames[0]) { BlendFunc = CCBlendFunc.NonPremultiplied };

            this._sprite.AddAction(new CCRepeatForever(animate));

            // Moves to the fixed end point over 4 s, whatever the start position.
            this._flowDownAction = new CCMoveTo(4, this._flowDownPositionEnd);

            CCMoveBy shakeRight = new CCMoveBy(0.05f, new CCPoint(5, 0));
            CCMoveBy shakeLeft = new CCMoveBy(0.05f, new CCPoint(-5, 0));
            // One 0.2 s cycle of four 0.05 s steps: 5 units left and back, then 5 right and back.
            // The net shift is zero, so the shaking does not drift.
            CCSequence shake = new CCSequence(shakeLeft, shakeLeft.Reverse(), shakeRight, shakeRight.Reverse());
            this._shakeAction = new CCRepeatForever(shake);

            // Opacity pulses from full to 75 and back, 1 s each way.
            this._fadeAction = new CCRepeatForever(new CCSequence(new CCFadeTo(1f, 75), new CCFadeTo(1f, 255)));

            this._background = new CCDrawNode();
            // A 55-wide strip from x = -27, centred vertically on the node origin and matching the
            // sprite's height. It is added before the sprite, so it draws behind it.
            this._background.DrawRect(
                new CCRect(-27, -this._sprite.ContentSize.Height / 2, 55, this._sprite.ContentSize.Height),
                new CCColor4B(21, 21, 22));
            this.AddChild(this._background);
            this.AddChild(this._sprite);
            this.ContentSize = this._sprite.ContentSize;
        }

        public void RunFlowDownAction()
        {
            SfxManager.PlayDistortionActiveEffect();
            // The move runs on the node, and its state is kept for IsMovingDown. The shake also
            // runs on the node, while the fade runs only on the sprite.
            this._flowActionState = this.RunActions(this._flowDownAction);
            this.RunAction(this._shakeAction);
            this._sprite.RunAction(this._fadeAction);
        }

        #endregion
    }
}
