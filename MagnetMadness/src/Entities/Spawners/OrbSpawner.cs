/*
 * Spawns orbs at a fixed interval along the bottom edge of a given rectangle, relying on the base
 * spawner for timing and handing each orb to OnEntitySpawned.
 */
using CocosSharp;
using MagnetMadness.Scenes.InGame;

namespace MagnetMadness.Entities.Spawners
{
    class OrbSpawner : Spawner<Orb>
    {
        public OrbSpawner(CCRect spawnRect)
        {
            SpawnRect = spawnRect;
            SpawnInterval = GameConstants.OrbSpawnInterval;
            IsSpawning = true;
        }

        protected override void Spawn()
        {
            var orbType = OrbType.Good;

            // Orbs are all good until 30 are collected; after that each is bad with a 20% chance.
            if (GameScene.OrbsCollected >= 30)
                orbType = CCRandom.Float_0_1() < 0.80f ? OrbType.Good : OrbType.Bad;

            var orb = new Orb(orbType, false);

            // Keeps orbs off the sides: a 30-wide orb gives 30/1.5 + 10 = 30, so in a rect
            // spanning 0 to 300, X falls between 30 and 270.
            var spawnPadding = orb.BoundingBox.Size.Width / 1.5f + 10;
            orb.PositionX = CCRandom.GetRandomFloat(SpawnRect.Origin.X + spawnPadding, SpawnRect.Origin.X + SpawnRect.Size.Width - spawnPadding);
            orb.PositionY = SpawnRect.Origin.Y + orb.BoundingBox.Size.Height / 2;

            OnEntitySpawned?.Invoke(orb);
        }
    }
}
