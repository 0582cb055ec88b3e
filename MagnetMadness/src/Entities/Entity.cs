/*
 * Base scene node that records which EntityType it represents, set once at construction.
 */
using CocosSharp;

namespace MagnetMadness.Entities
{
    public class Entity : CCNode
    {
        public EntityType Type { get; }

        public Entity(EntityType type)
        {
            Type = type;
        }
    }
}
