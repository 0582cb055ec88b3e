/*
 * Plays the game's one-shot sound effects by name through CocosSharp's shared audio engine. Every
 * method checks GameSettings.Current.EffectsEnabled before playing, so switching effects off
 * silences them all without checks at the call sites. The setting is read on each call, so a
 * change applies from the next effect on. Background music is not handled here.
 */
using CocosSharp;

namespace MagnetMadness
{
    class SfxManager
    {
		public static void PlayButtonEffect()
		{
			if ( GameSettings.Current.EffectsEnabled )
			{
				CCAudioEngine.SharedEngine.PlayEffect( "button" );
			}
		}

        public static void PlayAvatarDeathEffect()
        {
            if ( GameSettings.Current.EffectsEnabled )
            {
                CCAudioEngine.SharedEngine.PlayEffect( "avatar_death" );
            }
        }

        public static void PlayAvatarUnlockEffect()
        {
            if ( GameSettings.Current.EffectsEnabled )
            {
                CCAudioEngine.SharedEngine.PlayEffect( "avatar_unlock" );
            }
        }

        public static void PlayDistortionActiveEffect()
        {
            if ( GameSettings.Current.EffectsEnabled )
            {
                CCAudioEngine.SharedEngine.PlayEffect( "distortion_active" );
            }
        }

        public static void PlayPlatformPowerDownEffect()
        {
            if ( GameSettings.Current.EffectsEnabled )
            {
                CCAudioEngine.SharedEngine.PlayEffect( "platform_power_down" );
            }
        }

        public static void PlayPlatformPowerUpEffect()
        {
            if ( GameSettings.Current.EffectsEnabled )
            {
                CCAudioEngine.SharedEngine.PlayEffect( "platform_power_up" );
            }
        }

        public static void PlayOrbCollectEffect()
        {
            if ( GameSettings.Current.EffectsEnabled )
            {
                CCAudioEngine.SharedEngine.PlayEffect( "orb_collect" );
            }
        }

        /// <summary>
        /// The name is built from the id, so id 3 plays "fragment_3"; the id range is not checked.
        /// </summary>
        public static void PlayFragmentEffect(int id)
        {
            if ( GameSettings.Current.EffectsEnabled )
            {
                CCAudioEngine.SharedEngine.PlayEffect( "fragment_" + id );
            }
        }

        public static void PlayGameStartEffect()
        {
            if ( GameSettings.Current.EffectsEnabled )
            {
                // The game-start sound is stored under the effect name "play".
                CCAudioEngine.SharedEngine.PlayEffect( "play" );
            }
        }
    }
}
