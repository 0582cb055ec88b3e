/*
 * The first scene: it shows a logo at the centre of the design resolution, fading in over 0.8
 * seconds. After one second it loads shared assets and replaces itself with the menu scene.
 */
using CocosSharp;
using MagnetMadness.Scenes.Menu;

namespace MagnetMadness.Scenes
{
    class SplashScene : FadeScene
    {
        private CCSprite _vellazaLogo;
        private CCLayer _splashLayer;

        public static bool ResourcesLoaded { get; set; }

        public SplashScene(CCGameView gameView) : base( gameView, 0.8f )
        {
            // FadeScene.OnExit then skips its fade once when the menu replaces this scene.
            _disableNextOutroFade = true;
            _splashLayer  = new CCLayer();
            _vellazaLogo   = new CCSprite("vellaza_logo")
            {
                Position = new CCPoint
                {
                    X = gameView.DesignResolution.Width / 2,
                    Y = gameView.DesignResolution.Height / 2
                },
                BlendFunc = CCBlendFunc.NonPremultiplied
            };

            AddChild( _splashLayer );
            _splashLayer.AddChild( _vellazaLogo );
            // Runs once, one second after construction; all of LoadResources happens in that
            // single tick.
            ScheduleOnce( LoadResources, 1f );
        }

        /// <summary>
        /// Loads shared assets ahead of use: menu music, sprite sheets registered under the names
        /// given, the gotham font at four sizes and three textures, then moves to the menu.
        /// </summary>
        private void LoadResources(float deltaTime)
        {
            CCAudioEngine.SharedEngine.PreloadBackgroundMusic( "main_theme" );

            CCSpriteSheetCache.Instance.AddSpriteSheet( "Animations/avatar_sheet_1.plist", "avatar_sheet_1" );
            CCSpriteSheetCache.Instance.AddSpriteSheet( "Animations/avatar_sheet_2.plist", "avatar_sheet_2" );
            CCSpriteSheetCache.Instance.AddSpriteSheet( "Animations/distortion_sheet.plist", "distortion_sheet" );
            CCSpriteSheetCache.Instance.AddSpriteSheet( "Animations/laser_sprite.plist", "laser_sprite" );
            CCSpriteSheetCache.Instance.AddSpriteSheet( "Animations/orb_sheet.plist", "orb_sheet" );
            CCSpriteSheetCache.Instance.AddSpriteSheet( "Animations/bad_orb.plist", "bad_orb" );
            CCSpriteSheetCache.Instance.AddSpriteSheet( "Animations/platform_sheet.plist", "platform_sheet" );
            // These four sheets are read from the search-path root, not from Animations.
            CCSpriteSheetCache.Instance.AddSpriteSheet( "pregame_instructions.plist", "pregame_instructions" );
            CCSpriteSheetCache.Instance.AddSpriteSheet( "lose_sprite.plist", "lose_sprite" );
			CCSpriteSheetCache.Instance.AddSpriteSheet( "paused_sprite.plist", "paused_sprite" );
			CCSpriteSheetCache.Instance.AddSpriteSheet( "main_menu_sprite.plist", "main_menu_sprite" );

			CCSpriteFontCache.SharedSpriteFontCache.RegisterFont( "Fonts/gotham", 50, 70, 106, 124 );
			// The label is created with the registered font and thrown away; only the side effects
			// of constructing it matter.
			new CCLabel("", "Fonts/gotham", 50);

            CCTextureCache.SharedTextureCache.AddImage( "background" );
			CCTextureCache.SharedTextureCache.AddImage("frag_small");
			CCTextureCache.SharedTextureCache.AddImage("frag_large");

            // Replace, rather than push, so the splash is not kept on the scene stack.
            Director.ReplaceScene( new MenuScene( GameView ) );
        }
    }
}
