/*
 * Groups five spinning fragments into one falling collectible. The four small fragments and one
 * large fragment end in a curve to a randomly chosen side. The cluster moves at a constant
 * downward velocity. CheckCollision collects at most one untouched fragment per call, and the two
 * properties report when every fragment is collected or faded.
 */
namespace MagnetMadness.Entities
{
    #region Using Directives

    using System.Linq;

    using CocosSharp;

    #endregion

    internal class FragmentCluster : PhysicsEntity
    {
        #region Fields

        private readonly Fragment[] _fragments;

        #endregion

        #region Properties

        public bool IsAllAcquired
        {
            get
            {
                // True only once every fragment has started its pickup effect.
                return this._fragments.Count(f => f.IsAcquired) == this._fragments.Length;
            }
        }

        public bool IsDead
        {
            get
            {
                // True once every fragment's fade has finished, i.e. the whole cluster has been
                // collected and its effects played.
                return this._fragments.Count(f => f.IsDead) == this._fragments.Length;
            }
        }

        public bool IsRight { get; set; }

        #endregion

        #region Constructors and Destructors

        public FragmentCluster()
            : base(EntityType.FragmentCluster)
        {
            this._fragments = new Fragment[5];
            this.CreateSprites();

            // Falls at the negated base speed with zero acceleration, so the speed stays constant.
            this.Velocity.Y = -GameConstants.FragmentBaseSpeed;
            this.Acceleration = new CCPoint(0, 0);
        }

        #endregion

        #region Methods

        private void CreateSprites()
        {
            // Picks the side at random. 1 bends the curve right and sets IsRight, -1 bends it
            // left.
            int xMultiplier = CCRandom.GetRandomInt(0, 1) == 0 ? -1 : 1;
            this.IsRight = xMultiplier == 1;
            var height = CCTextureCache.SharedTextureCache.AddImage("frag_small").PixelsHigh;

            float clusterHeight = 0;
            for (int i = 0; i < this._fragments.Length; i++)
            {
                FragmentType fragType = i == this._fragments.Length - 1 ? FragmentType.Large : FragmentType.Small;

                // Spaces fragments by the small texture's height plus 35, centred on index 2. With
                // height 65 the step is 100, giving -250, -150, -50, 50 and 150.
                this._fragments[i] = new Fragment(fragType) { PositionY = -2.5f * (height + 35) + (i * (height + 35)) };

                // The last fragment is the large one and sits 32 higher.
                if (i == this._fragments.Length - 1)
                {
                    this._fragments[i].PositionY += 32;
                }

                this._fragments[i].RunAction(new CCRepeatForever(new CCRotateBy(4, 360)));

                this.AddChild(this._fragments[i]);

                clusterHeight += this._fragments[i].ContentSize.Height + 30;
            }

            // Drops the upper three fragments by 36 and bends x outward by 0, 62, 160, 225 and 250
            // units, so the cluster forms a curve.
            this._fragments[2].PositionY -= 36;
            this._fragments[3].PositionY -= 36;
            this._fragments[4].PositionY -= 36;
            this._fragments[1].PositionX = 0 + (xMultiplier * 62);
            this._fragments[2].PositionX = 0 + (xMultiplier * 160);
            this._fragments[3].PositionX = 0 + (xMultiplier * 225);
            this._fragments[4].PositionX = 0 + (xMultiplier * 250);

            // Width is fixed at 225. Height is the sum of each fragment's height plus 30.
            this.ContentSize = new CCSize(225, clusterHeight);
        }

        public override bool CheckCollision(CCRect rect)
        {
            // The first untouched fragment that overlaps starts its pickup and ends the search, so
            // one call never collects two fragments.
            foreach (Fragment fragment in this._fragments)
            {
                if (fragment.IsAcquired)
                {
                    continue;
                }

                // Collision only if fragment has no acquired animation
                if (
                    fragment.BoundingBoxTransformedToWorld.IntersectsRect(rect))
                {
                    fragment.RunAcquiredAction();

                    // A fragment was hit. Inform the calling object and handle collision.
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
