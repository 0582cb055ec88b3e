/*
 * Keeps a private list of waves, created empty, and its Update does no work.
 */
using MagnetMadness.Entities.Waves;
using System.Collections.Generic;

namespace MagnetMadness.Entities
{
    class WaveManager
    {
        private List<Wave> _waves;

        public WaveManager()
        {
            _waves = new List<Wave>();
        }

        public void Update()
        {
        }
    }
}
