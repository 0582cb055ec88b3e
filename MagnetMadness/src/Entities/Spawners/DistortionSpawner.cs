/*
 * Spawner that, at each interval, may emit distortions above the spawn area, lined up on the blue
 * wall, the orange wall or both from the background layer. Each distortion is built with a point
 * at its wall's X and Y -300, starts 200 above the top of the spawn rect and is made visible.
 */
using CocosSharp;
using MagnetMadness.Scenes;
using MagnetMadness.Scenes.InGame;

namespace MagnetMadness.Entities.Spawners
{
    class DistortionSpawner : Spawner<Distortion>
    {
        private BackgroundLayer _backgroundLayer;

        public DistortionSpawner(BackgroundLayer backgroundLayer, CCRect spawnRect)
        {
            SpawnRect = spawnRect;
            _backgroundLayer = backgroundLayer;
            SpawnInterval = GameConstants.DistortionSpawnInterval;
        }

        protected override void Spawn()
        {
            // About 30% of intervals spawn nothing.
            if (CCRandom.Float_0_1() < .3f) return;

            // Once 80 orbs are collected, about 35% of the spawns that go ahead place one
            // distortion on each wall. That is 0.7 × 0.35 ≈ 24.5% of all intervals.
            if (GameScene.OrbsCollected >= 80 && CCRandom.Float_0_1() > .65f)
            {
                OnEntitySpawned?.Invoke(new Distortion(DistortionColour.Blue, new CCPoint(_backgroundLayer.BlueWall.PositionX, -300)) { PositionX = _backgroundLayer.BlueWall.PositionX, PositionY = SpawnRect.MaxY + 200, Visible = true });

                OnEntitySpawned?.Invoke(new Distortion(DistortionColour.Orange, new CCPoint(_backgroundLayer.OrangeWall.PositionX, -300)) { PositionX = _backgroundLayer.OrangeWall.PositionX, PositionY = SpawnRect.MaxY + 200, Visible = true });
                return;
            }

            // Otherwise one wall is picked at even odds.
            OnEntitySpawned?.Invoke(CCRandom.Float_0_1() > .5f
                ? new Distortion(DistortionColour.Blue, new CCPoint(_backgroundLayer.BlueWall.PositionX, -300)) { PositionX = _backgroundLayer.BlueWall.PositionX, PositionY = SpawnRect.MaxY + 200, Visible = true }
                : new Distortion(DistortionColour.Orange, new CCPoint(_backgroundLayer.OrangeWall.PositionX, -300)) { PositionX = _backgroundLayer.OrangeWall.PositionX, PositionY = SpawnRect.MaxY + 200, Visible = true });
        }
    }
}
