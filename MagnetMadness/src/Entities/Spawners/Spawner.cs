/*
 * Times entity spawning for subclasses that override Spawn and raise OnEntitySpawned, while the
 * owner calls Update every frame with elapsed seconds. After StartDelay the first spawn comes at
 * once, then one every SpawnInterval seconds.
 */
using System;
using CocosSharp;

namespace MagnetMadness.Entities.Spawners
{
    class Spawner<T>
    {
        protected CCRect SpawnRect;

        public float TimeSinceLastSpawn;

        public float SpawnInterval;

        public Action<T> OnEntitySpawned;

        private bool _isSpawning;
        public bool IsSpawning
        {
            get { return _isSpawning; }
            set
            {
                _isSpawning = value;

                // Turning spawning off resets the delay and the first-spawn flag, so turning it
                // back on waits out StartDelay again and then spawns at once; TimeSinceLastSpawn
                // is kept.
                if (!value)
                {
                    _currentDelayTime = 0;
                    _doneInitialSpawn = false;
                }
            }
        }

        public float StartDelay;
        private float _currentDelayTime;

        private bool _doneInitialSpawn;

        public void Update(float deltaTime)
        {
            if (IsSpawning)
            {
                // The frame that finishes the delay still returns, so with StartDelay 1 and
                // 0.6-second frames the first spawn comes on the third frame.
                if (_currentDelayTime < StartDelay)
                {
                    _currentDelayTime += deltaTime;
                    return;
                }

                TimeSinceLastSpawn += deltaTime;

                // The flag forces a spawn on the first frame after the delay, whatever time has
                // passed.
                if (TimeSinceLastSpawn >= SpawnInterval || !_doneInitialSpawn)
                {
                    TimeSinceLastSpawn = 0;
                    _doneInitialSpawn = true;

                    Spawn();
                }
            }
        }

        /// <summary>
        /// Does nothing here; subclasses create the entity.
        /// </summary>
        protected virtual void Spawn() { }
    }
}
