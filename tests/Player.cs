using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using MagnetMadness.Entities;
using MagnetMadness.Entities.Waves;
using MagnetMadness.Example;

namespace MagnetMadness.Tests
{
    /// <summary>
    /// Plays a round as a player would, watching the screen: before each frame it taps so the magnet
    /// swings under the lowest orb or fragment coming down, and out of the way of lasers and bad orbs,
    /// except the kind of hazard that it is told to steer into.
    /// </summary>
    internal static class Player
    {
        public enum Hazard
        {
            None,
            Laser,
            BadOrb
        }

        public static bool PlayUntil(AppHost host, Func<bool> goal, float seconds, Hazard chase = Hazard.None)
        {
            for (int frame = 0; frame < seconds * 60 && !goal(); frame++)
            {
                Steer(host, chase);
                host.Frame();
            }
            return goal();
        }

        private static void Steer(AppHost host, Hazard chase)
        {
            var layer = host.RunningScene.Children.First(c => c.Children.OfType<Avatar>().Any());
            var avatar = layer.Children.OfType<Avatar>().First();
            var magnet = avatar.CollisionRect;
            var coming = new List<(CCRect Box, Hazard Kind, float Speed)>();
            foreach (var wave in layer.Children.OfType<Wave>())
            {
                float speed = -wave.Velocity.Y;
                foreach (var child in wave.Children)
                {
                    var orb = child as Orb;
                    if (orb != null)
                    {
                        coming.Add((orb.BoundingBox, orb.Type == OrbType.Bad ? Hazard.BadOrb : Hazard.None, speed));
                    }
                    else if (child is FragmentCluster)
                    {
                        coming.AddRange(child.Children.OfType<Fragment>().Where(f => !f.IsAcquired).Select(f => (f.BoundingBoxTransformedToWorld, Hazard.None, speed)));
                    }
                    else if (child is Laser)
                    {
                        // The part of the laser that hits (Laser.CheckCollision).
                        var box = child.Children.OfType<CCSprite>().First().BoundingBoxTransformedToWorld;
                        coming.Add((new CCRect(box.MinX + 50, box.MinY + 50, box.Size.Width - 100, box.Size.Height - 80), Hazard.Laser, speed));
                    }
                }
            }
            coming = coming.Where(c => c.Box.MaxY > magnet.MinY).OrderBy(c => c.Box.MinY).ToList();
            var target = coming.FirstOrDefault(c => c.Kind == Hazard.None || c.Kind == chase);
            var hazard = coming.FirstOrDefault(c => c.Kind != Hazard.None && c.Kind != chase);
            float x = magnet.Center.X;
            float goal = target.Speed > 0 ? target.Box.Center.X : x;
            if (hazard.Speed > 0 && (target.Speed == 0 || hazard.Box.MinY < target.Box.MinY))
            {
                // Where the magnet's centre must not be while the hazard passes it.
                float left = hazard.Box.MinX - 90;
                float right = hazard.Box.MaxX + 90;
                float centre = (left + right) / 2;
                var spots = new List<float>();
                if (goal <= left || goal >= right)
                {
                    spots.Add(goal);
                }
                if (left > 215)
                {
                    spots.Add(left - 15);
                }
                if (right < 1175)
                {
                    spots.Add(right + 15);
                }
                // Too close to swing across under it: stay on this side, if it has a safe spot.
                if ((hazard.Box.MinY - magnet.MaxY) / hazard.Speed < 0.8f && spots.Any(s => (s < centre) == (x < centre)))
                {
                    spots = spots.Where(s => (s < centre) == (x < centre)).ToList();
                }
                goal = spots.Count == 0 ? x : spots.OrderBy(s => Math.Abs(s - goal)).First();
            }
            if ((goal < x - 10 && !avatar.IsAvatarMovingLeft) || (goal > x + 10 && avatar.IsAvatarMovingLeft))
            {
                host.Tap(720, 1280);
            }
        }
    }
}
