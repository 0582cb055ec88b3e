namespace MagnetMadness.Entities
{
    #region Using Directives

    using System.Linq;

    using CocosSharp;

    #endregion

    /// <summary>
    /// Falling group of five fragments: four small ones and one big one at the end. They fan out in
    /// a curve to a randomly chosen side and fall at a fixed 900 units per second.
    /// </summary>
    internal class FragmentCluster : PhysicsEntity
    {
        #region Fields

        private readonly Fragment[] _fragmets;

        #endregion

        #region Properties

        public bool IsAllAcquired
        {
            get
            {
                // Vacuously true for an empty array, but the constructor always creates five
                // fragments.
                return this._fragmets.Count(f => f.IsAcquired) == this._fragmets.Length;
            }
        }

        public bool IsDead
        {
            get
            {
                return this._fragmets.Count(f => f.IsDead) == this._fragmets.Length;
            }
        }

        public bool IsRight { get; set; }

        #endregion

        #region Constructors and Destructors

        public FragmentCluster()
            : base(EntityType.FragmentCluster)
        {
            this._fragmets = new Fragment[5];
            this.CreateSprites();

            this.Velocity.Y = -900;
            this.Acceleration = new CCPoint(0, 0);
        }

        #endregion

        #region Methods

        private void CreateSprites()
        {
            int xMultiplier = CCRandom.GetRandomInt(0, 1) == 0 ? -1 : 1;
            this.IsRight = xMultiplier == 1;
            var height = CCTextureCache.SharedTextureCache.AddImage("frag_small").PixelsHigh;

            float height1 = 0;
            for (int i = 0; i < this._fragmets.Length; i++)
            {
                FragmentType fragType = i == this._fragmets.Length - 1 ? FragmentType.Large : FragmentType.Small;

                // Stacks fragments at one-height-plus-35 steps centred on 0, so index 2 sits at y
                // = 0. The last, big fragment is raised a further 32.
                this._fragmets[i] = new Fragment(fragType) { PositionY = -2.5f * (height + 35) + (i * (height + 35)) };

                if (i == this._fragmets.Length - 1)
                {
                    this._fragmets[i].PositionY += 32;
                }

                this._fragmets[i].RunAction(new CCRepeatForever(new CCRotateBy(4, 360)));

                this.AddChild(this._fragmets[i]);

                // The content height is estimated with 30 spacing while positions use 35, so it
                // does not match the exact layout.
                height1 += this._fragmets[i].ContentSize.Height + 30;
            }

            // Moves the upper three fragments down 36 and shifts x outward step by step, so the
            // cluster bends toward the side given by xMultiplier.
            this._fragmets[2].PositionY -= 36;
            this._fragmets[3].PositionY -= 36;
            this._fragmets[4].PositionY -= 36;
            this._fragmets[1].PositionX = 0 + (xMultiplier * 62);
            this._fragmets[2].PositionX = 0 + (xMultiplier * 160);
            this._fragmets[3].PositionX = 0 + (xMultiplier * 225);
            this._fragmets[4].PositionX = 0 + (xMultiplier * 250);

            this.ContentSize = new CCSize(225, height1);
        }

        /// <summary>
        /// Collects at most one fragment per call and returns at the first hit, so overlapping
        /// fragments are taken on successive frames.
        /// </summary>
        public override bool CheckCollision(CCRect rect)
        {
            foreach (Fragment fragmet in this._fragmets)
            {
                if (fragmet.IsAcquired)
                {
                    continue;
                }

                // Collision only if fragment has no acquired animation
                if (
                    fragmet.BoundingBoxTransformedToWorld.IntersectsRect(rect))
                {
                    fragmet.RunAcquiredAction();

                    // A fragment was hit. Inform the calling object and handle collision.
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
