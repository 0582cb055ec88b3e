/*
 * Falling container node that holds one laser near its top and, optionally, an orb or fragment
 * cluster below it, all placed within a spawn size. PopulateWave clears the previous children,
 * rebuilds them from ContainsOrb and ContainsFragment, and then sizes the wave to the spawn area.
 * The wave moves down at 900 per second through PhysicsEntity.Update. FragmentsCollected and
 * OrbCollected turn true once no child of that kind remains, which includes a wave that never had
 * one.
 */
using CocosSharp;
using MagnetMadness.Scenes.InGame;
using System;
using System.Linq;

namespace MagnetMadness.Entities.Waves
{
    public class Wave : PhysicsEntity
    {
        public int LaserCount = 1;

        public bool ContainsOrb { get; set; }
        public bool ContainsFragment { get; set; }
        public bool FragmentsCollected => !Children.OfType<FragmentCluster>().ToList().Any();
        public bool OrbCollected => !Children.OfType<Orb>().ToList().Any();

        protected CCSize _spawnRect;
        /// <summary>
        /// Static, so it is shared by all waves and lasts across games. After a bad orb spawns, the
        /// next bad roll becomes good, so two bad orbs never appear in a row.
        /// </summary>
        private static bool _previousBadOrbSpawned;

        public Wave(CCSize spawnRect) : base(EntityType.Wave)
        {
            _spawnRect = spawnRect;
            // Moves down at 900 units per second.
            Velocity.Y = -900;
        }

        protected Laser CreateLaser(bool appendText = false)
        {
            var laser = new Laser(appendText);
            // The laser stays 10 plus two-thirds of its width from both sides. Its Y is the wave
            // height minus two-thirds of its height, which puts it at the top.
            var laserOffset = laser.SpawnRect.Size.Width / 1.5f;
            laser.PositionX = CCRandom.GetRandomFloat(laserOffset + 10, _spawnRect.Width - laserOffset - 10);
            laser.PositionY = _spawnRect.Height - laser.SpawnRect.Size.Height / 1.5f;

            return laser;
        }

        private FragmentCluster CreateFragmentCluster(Laser laser)
        {
            var fragmentCluster = new FragmentCluster();
            var fragmentOffset = fragmentCluster.BoundingBox.Size.Width / 1.5f;
            // Two-thirds of the cluster width is kept from each side, then the cluster moves half
            // that margin, left when IsRight and right otherwise.
            fragmentCluster.PositionX = CCRandom.GetRandomFloat(fragmentOffset, _spawnRect.Width - fragmentOffset);

            if (fragmentCluster.IsRight)
            {
                fragmentCluster.PositionX -= fragmentOffset / 2f;
            }
            else
            {
                fragmentCluster.PositionX += fragmentOffset / 2f;
            }

            // The Y range runs from the wave bottom up to just below the laser band, with
            // two-thirds of the cluster height as a margin at each end.
            fragmentCluster.PositionY = CCRandom.GetRandomFloat(fragmentCluster.ContentSize.Height / 1.5f, _spawnRect.Height - laser.SpawnRect.Size.Height - fragmentCluster.ContentSize.Height / 1.5f);

            return fragmentCluster;
        }

        private Orb CreateOrb(Laser laser)
        {
            var score = GameScene.Score;
            // Below a score of 60 every orb is good. From 60, a roll gives 80% good and 20% bad
            // before the alternation rule below.
            var orbType = score >= 60 ? (CCRandom.Float_0_1() < .8f ? OrbType.Good : OrbType.Bad) : OrbType.Good;

            if (orbType == OrbType.Bad)
            {
                if (_previousBadOrbSpawned)
                {
                    orbType = OrbType.Good;
                }

                _previousBadOrbSpawned = !_previousBadOrbSpawned;
            }

            var orb = new Orb(orbType);
            var orbOffset = orb.ContentSize.Width * .83f;
            orb.PositionX = CCRandom.GetRandomFloat(orbOffset + 10, _spawnRect.Width - orbOffset - 10);            
            // For example, with a wave height of 1000, laser height 100 and orb height 50, the
            // margin is 60, so Y lies between 60 and 840.
            var laserOffset = orb.ContentSize.Height * 1.2f;
            orb.PositionY = CCRandom.GetRandomFloat(laserOffset, _spawnRect.Height - laser.SpawnRect.Size.Height - laserOffset);

            return orb;
        }

        public virtual void PopulateWave()
        {
            // Same GUID seeding as the tutorial wave, so each populate draws new positions.
            CCRandom.Randomize(Guid.NewGuid().GetHashCode());
            RemoveAllChildren();

            var laser = CreateLaser();
            AddChild(laser);

            // ContainsOrb takes priority. With only ContainsFragment, a cluster or an orb is
            // chosen at even odds.
            if (ContainsOrb)
            {
                var orb = CreateOrb(laser);                
                AddChild(orb);
            }
            else if (ContainsFragment)
            {
                var pickup = CCRandom.Float_0_1() > .5f ? CreateFragmentCluster(laser) : (CCNode)CreateOrb(laser);
                AddChild(pickup);
            }

            // The size is set last, to the full spawn area.
            ContentSize = _spawnRect;
        }
    }
}
