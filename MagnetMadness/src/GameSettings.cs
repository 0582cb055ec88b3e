/*
 * The player's sound and effects switches, both on by default, kept in one shared instance that
 * Current creates on first read and that can be replaced.
 */
using Newtonsoft.Json;

namespace MagnetMadness
{
    public class GameSettings
    {
        [JsonIgnore]
        private static GameSettings _current;

        public bool SoundEnabled = true;
        public bool EffectsEnabled = true;

        [JsonIgnore]
        public static GameSettings Current {
            get {
                return _current ?? ( _current = new GameSettings() );
            }
            set {
                _current = value;
            }
        }
    }
}
