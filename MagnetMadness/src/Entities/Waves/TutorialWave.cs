/*
 * Tutorial wave that holds a single item: a laser with tutorial text while LaserCount is above
 * zero, otherwise a good orb labelled "Collect!". Each Update starts the text fade on whichever of
 * the two is present.
 */
using System;
using System.Linq;
using CocosSharp;
using MagnetMadness.Scenes.InGame;

namespace MagnetMadness.Entities.Waves
{
    class TutorialWave : Wave
    {
        public TutorialWave(CCSize spawnRect) : base(spawnRect) { }

        public override void PopulateWave()
        {
            // Seeds the random generator from a new GUID's hash so positions vary from run to run.
            CCRandom.Randomize(Guid.NewGuid().GetHashCode());
            RemoveAllChildren();

            if (LaserCount > 0)
            {
                var laser = CreateLaser(true);
                AddChild(laser);
                return;
            }

            var orb = new Orb(OrbType.Good, true);
            var orbOffset = orb.ContentSize.Width / 1.2f;
            // Keeps the orb at least 10 plus width/1.2 from both sides of the wave. Its Y sits
            // height/1.2 above the wave's bottom.
            orb.PositionX = CCRandom.GetRandomFloat(orbOffset + 10, _spawnRect.Width - orbOffset - 10);
            orb.PositionY = orb.ContentSize.Height / 1.2f;

            AddChild(orb);
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            Children.OfType<Orb>().FirstOrDefault()?.RunTutorialTextAction();
            Children.OfType<Laser>().FirstOrDefault()?.RunTutorialTextAction();
        }
    }
}
