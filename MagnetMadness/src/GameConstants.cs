/*
 * Fixed game-wide numbers: the design resolution, and for lasers, orbs and fragments a spawn
 * interval with a base and a maximum speed, while distortions have only a spawn interval.
 */
using Autofac;

namespace MagnetMadness
{
    public class GameConstants
    {
        /// <summary>
        /// Twice 720 by 1280, giving 1440 by 2560, which GameDelegate.LoadGame sets as the design
        /// resolution.
        /// </summary>
        public const int ScreenWidth = 720 * 2;
        public const int ScreenHeight = 1280 * 2;

        public const float LaserSpawnInterval = 2f;
        public const float LaserBaseSpeed = 900f;
        public const float LaserMaxSpeed = 1400f;

        public const float OrbSpawnInterval = 2f;
        public const float OrbBaseSpeed = 900f;
        public const float OrbMaxSpeed = 1400f;

        public const float FragmentSpawnInterval = 2f;
        public const float FragmentBaseSpeed = 900;
        public const float FragmentMaxSpeed = 1400f;

        public const float DistortionSpawnInterval = 5f;
    }
}
