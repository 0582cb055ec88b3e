/*
 * Spawner that creates one laser per interval at a random X inside the spawn rect and emits it as
 * an obstacle.
 */
using CocosSharp;

namespace MagnetMadness.Entities.Spawners
{
    class ObstacleSpawner : Spawner<Obstacle>
    {
        public ObstacleSpawner(CCRect spawnRect)
        {
            SpawnRect = spawnRect;
            SpawnInterval = GameConstants.LaserSpawnInterval;
        }

        protected override void Spawn()
        {
            var laser = new Laser();
            // The margin is two-thirds of the laser's own SpawnRect width, kept from both sides. Y
            // is half the laser's height above the rect origin.
            var laserOffset = laser.SpawnRect.Size.Width / 1.5f;
            laser.PositionX = CCRandom.GetRandomFloat(SpawnRect.Origin.X + laserOffset, SpawnRect.Origin.X + SpawnRect.Size.Width - laserOffset);
            laser.PositionY = SpawnRect.Origin.Y + laser.BoundingBox.Size.Height / 2f;

            OnEntitySpawned?.Invoke(laser);
        }
    }
}
