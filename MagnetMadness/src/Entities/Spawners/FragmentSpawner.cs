/*
 * Spawner that places one fragment cluster per interval at a random X inside the spawn rect, kept
 * in from both sides, with Y set to the rect origin plus half the cluster's height.
 */
using CocosSharp;

namespace MagnetMadness.Entities.Spawners
{
    class FragmentSpawner : Spawner<FragmentCluster>
    {
        public FragmentSpawner(CCRect spawnRect)
        {
            SpawnRect = spawnRect;
            SpawnInterval = GameConstants.FragmentSpawnInterval;
        }

        protected override void Spawn()
        {
            var fragmentCluster = new FragmentCluster();
            // The margin is two-thirds of the cluster's width. A width of 150 gives 100, so X lies
            // between origin + 100 and the right edge - 100.
            var clusterOffset = fragmentCluster.BoundingBox.Size.Width / 1.5f;
            fragmentCluster.PositionX = CCRandom.GetRandomFloat(SpawnRect.Origin.X + clusterOffset, SpawnRect.Origin.X + SpawnRect.Size.Width - clusterOffset);

            // The cluster then moves by half the margin (50 in the example): left for clusters
            // marked IsRight, right for the others.
            if (fragmentCluster.IsRight)
            {
                fragmentCluster.PositionX -= clusterOffset/2f;
            }
            else
            {
                fragmentCluster.PositionX += clusterOffset/2f;
            }

            fragmentCluster.PositionY = SpawnRect.Origin.Y + fragmentCluster.BoundingBox.Size.Height/2f;

            OnEntitySpawned?.Invoke(fragmentCluster);
        }
    }
}
