/*
 * Adds public velocity and acceleration, which Update integrates each frame, plus a collision test
 * that subclasses override.
 */
using CocosSharp;

namespace MagnetMadness.Entities
{
    public class PhysicsEntity : Entity
    {
        public CCPoint Velocity;
        public CCPoint Acceleration;

        public virtual bool CheckCollision(CCRect rect)
        {
            return false;
        }

        public override void Update(float dt)
        {
            // Velocity changes first, so the position uses this frame's velocity. For example, dt
            // 0.5, velocity 0 and acceleration 10 move the entity 2.5.
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
        }

        public PhysicsEntity(EntityType type) : base(type) { }
    }
}
