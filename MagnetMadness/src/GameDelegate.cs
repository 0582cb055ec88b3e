/*
 * Starts the game once a CCGameView is ready. LoadGame fixes a 1440 by 2560 design resolution
 * shown whole, registers the content folders and runs the splash scene. CompareSpriteFrames orders
 * sprite frames by texture file name, ignoring case.
 */
using System.Collections.Generic;
using Autofac;
using CocosSharp;
using MagnetMadness.Scenes;
using MagnetMadness.Scenes.Menu;

namespace MagnetMadness
{
    public static class GameDelegate
    {
		/// <summary>
		/// PurchaseManager resolves its purchase verifier from this container.
		/// </summary>
		public static IContainer Container { get; set; }

        public static void LoadGame(object sender, System.EventArgs e)
        {
            var gameView = sender as CCGameView;

            // When the event sender is anything other than a CCGameView, nothing is set up and no
            // scene runs.
            if (gameView == null)
            {
                return;
            }

            var fileList = new List<string>() { "Fonts", "Sounds", "Images", "Animations", "Data" };
            gameView.DesignResolution = new CCSizeI(GameConstants.ScreenWidth, GameConstants.ScreenHeight);
            gameView.ResolutionPolicy = CCViewResolutionPolicy.ShowAll;

            fileList.Add("Images/Ld");

            // A ratio of 1 makes a sprite's content size equal its texture size in texels.
            CCSprite.DefaultTexelToContentSizeRatio = 1;
            gameView.ContentManager.SearchPaths = fileList;

            var scene = new SplashScene(gameView);

            gameView.RunWithScene(scene); 
        }

		public static int CompareSpriteFrames(CCSpriteFrame x, CCSpriteFrame y)
		{
			// Frames on the same texture compare equal, so a sort groups frames by texture but
			// gives no order inside one texture.
			if (x.TextureFilename != y.TextureFilename)
				return string.Compare(x.TextureFilename, y.TextureFilename, System.StringComparison.OrdinalIgnoreCase);

			return 0;
		}
    }
}
