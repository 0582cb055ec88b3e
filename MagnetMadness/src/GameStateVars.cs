/*
 * The player's progress (best score, gold, chosen avatar, unlocked avatars, tutorial flag), kept
 * in one shared instance that Current creates on first read and that can be replaced; the static
 * members are kept out of JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MagnetMadness
{
    public class GameStateVars
    {
	    [JsonIgnore]
        private static GameStateVars _current;

        public int BestScore { get; set; }
        public int GoldAmount { get; set; }

        public int CurrentAvatarId { get; set; }
        public List<int> AvatarsUnlocked { get; set; }
        public bool TutorialComplete { get; set; }

        [JsonIgnore]
        public static GameStateVars Current {
            get {
                return _current ?? ( _current = new GameStateVars() );
            }
            set {
                _current = value;
            }
        }

        public GameStateVars()
        {
            AvatarsUnlocked = new List<int>();
        }

        /// <summary>
        /// Appends rather than replaces, so each call adds another 1 to AvatarsUnlocked.
        /// </summary>
        public void SetDefaults()
        {
            AvatarsUnlocked.Add( 1 );
            CurrentAvatarId = 1;
        }

		/// <summary>
		/// Shortens gold for display using integer division: 9999 stays "9999", 15500 gives "15K"
		/// and 2500000 gives "2M"; anything below 10000, negatives included, prints in full.
		/// </summary>
		public static string CalculateGoldText() 
		{
			int gold = Current.GoldAmount;

			if (gold >= 10000 && gold < 1000000)
				return (gold / 1000) + "K";

			if (gold >= 1000000)
				return (gold / 1000000) + "M";
			
			return gold.ToString();
        }
    }
}
