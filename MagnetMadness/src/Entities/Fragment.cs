/*
 * Shows one collectible fragment sprite and plays its pickup effect. RunAcquiredAction spins and
 * scales the node while fading the sprite. IsAcquired turns true once that starts, and IsDead
 * turns true once the fade completes.
 */
namespace MagnetMadness.Entities
{
    using CocosSharp;

    public class Fragment : CCNode
    {
        #region Fields

        private CCSprite _sprite;

        private CCActionState _acquiredActionState;

        #endregion

        #region Properties

        public bool IsAcquired
        {
            get
            {
                return this._acquiredActionState != null;
            }
        }

        public bool IsDead
        {
            get
            {
                // False before acquisition and while the 0.5 s fade is still running.
                return this._acquiredActionState?.IsDone ?? false;
            }
        }

        public FragmentType Type { get; set; }

        #endregion

        #region Constructors and Destructors

        public Fragment(FragmentType type)
        {
            this.Type = type;
            this.CreateSprites();
        }

        #endregion

        #region Methods

        private void CreateSprites()
        {
            // The sprite name comes from the type, e.g. FragmentType.Large gives "frag_large".
            string fragName = "frag_" + this.Type.ToString().ToLower();

            this._sprite = new CCSprite(fragName);
            this.AddChild(this._sprite);
            this.ContentSize = this._sprite.ContentSize;
        }

        public void RunAcquiredAction()
        {
            // Run acquire action
            this.RunAction(
                new CCParallel(new CCRotateBy(0.5f, 360), new CCScaleTo(0.5f, 6)));
            // Only the fade's state is kept, so IsDead follows the fade rather than the spin and
            // scale.
            this._acquiredActionState = this._sprite.RunAction(new CCFadeOut(0.5f));
        }

        #endregion
    }
}
