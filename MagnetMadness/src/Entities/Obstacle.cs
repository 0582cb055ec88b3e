/*
 * Base for obstacles: a physics entity with an ObstacleType and an overridable spawn rectangle.
 */
namespace MagnetMadness.Entities
{
    #region Using Directives

    using CocosSharp;

    #endregion

    public class Obstacle : PhysicsEntity
    {
        #region Public Fields

        public ObstacleType ObstacleType;

        #endregion

        #region Constructors and Destructors

        public Obstacle(EntityType type)
            : base(type)
        {
        }

        #endregion

        #region Public Properties

        public virtual CCRect SpawnRect { get; set; }

        #endregion
    }
}
