/*
 * Draws the play area behind the game: a near-black fill, a wall at each side, a platform beside
 * each wall near the bottom, and a backdrop of six line sprites and six node sprites in a child
 * layer that can be hidden. A schedule about 60 times a second moves every backdrop sprite down
 * 300 units per second and sends each one that leaves the bottom back to the top. All positions
 * are set in AddedToScene, where the visible bounds are read. The remaining public methods pass
 * glow, stop and frame-reset calls to the walls and platforms.
 */
using CocosSharp;
using MagnetMadness.Entities;

namespace MagnetMadness.Scenes
{
    internal class BackgroundLayer : CCLayerColor
    {
        /// <summary>
        /// Paired by index with _backgroundNodes: line i and node i start at the same position and
        /// scroll together.
        /// </summary>
        private CCSprite[] _backgroundLines;
        private CCSprite[] _backgroundNodes;
        /// <summary>
        /// Holds all twelve backdrop sprites, so IsBackgroundVisible hides them together while the
        /// walls and platforms stay drawn.
        /// </summary>
        private readonly CCLayer _dynamicLayer;

        public Wall BlueWall { get; }
        public Wall OrangeWall { get; }
        public Platform BluePlatform { get; }
        public Platform OrangePlatform { get; }

        public bool IsBackgroundVisible
        {
            get { return _dynamicLayer.Visible; }
            set { _dynamicLayer.Visible = value; }
        }

        public BackgroundLayer() : base(new CCColor4B(21, 21, 22))
        {
            BlueWall = new Wall(WallColour.Blue);
            OrangeWall = new Wall(WallColour.Orange);
            BluePlatform = new Platform(PlatformColour.Blue);
            OrangePlatform = new Platform(PlatformColour.Orange);

            _backgroundLines = new CCSprite[6];
            _backgroundNodes = new CCSprite[6];
            _dynamicLayer = new CCLayer();

            // Loads dyna_bg1 to dyna_bg6 and dyna_bgfore1 to dyna_bgfore6; each node is added
            // after its line, so at equal z-order it draws over it.
            for ( int i = 0; i < 6; i++ )
            {
                _backgroundLines[i] = new CCSprite("dyna_bg" + (i+1));
                _backgroundNodes[i] = new CCSprite("dyna_bgfore" + (i+1));
                _dynamicLayer.AddChild( _backgroundLines[i] );
                _dynamicLayer.AddChild( _backgroundNodes[i] );
            }

            // The backdrop layer is added before the walls and platforms, so they draw on top of
            // it.
            AddChild( _dynamicLayer );
            AddChild( BlueWall );
            AddChild( OrangeWall );
            AddChild( BluePlatform );
            AddChild( OrangePlatform );

            // Movement is scaled by dt, so the speed stays 300 units per second even when ticks
            // arrive late.
            Schedule( UpdateBackground, 1.0f / 60.0f );
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

			var visibleBounds = VisibleBoundsWorldspace;

            // Position Walls and Platforms
            BlueWall.PositionX = BlueWall.ContentSize.Width / 2.0f;
            // Each wall is centred vertically with its outer edge on its side of the screen.
            BlueWall.PositionY = visibleBounds.Center.Y;

            OrangeWall.PositionX = visibleBounds.MaxX - OrangeWall.ContentSize.Width / 2.0f;
            OrangeWall.PositionY = visibleBounds.Center.Y;

            // Each platform sits just inside its wall, its centre 1.5 platform heights up; for
            // example, with a wall 40 wide and a platform 200 wide, the blue centre is at left
            // edge plus 140.
            BluePlatform.PositionX = visibleBounds.LowerLeft.X + BlueWall.ContentSize.Width + BluePlatform.ContentSize.Width / 2.0f;
            BluePlatform.PositionY = BluePlatform.ContentSize.Height * 1.5f;

            // Mirrors the blue platform using the blue wall and blue platform sizes.
            OrangePlatform.PositionX = visibleBounds.MaxX - BlueWall.ContentSize.Width - BluePlatform.ContentSize.Width / 2.0f;
            OrangePlatform.PositionY = BluePlatform.ContentSize.Height * 1.5f;

            for ( int i = 0; i < 6; i++ )
            {
                // Stacks the pairs upward from the screen centre, pair i at centre Y plus i line
                // heights; each node uses its line's height.
                _backgroundLines[i].PositionX = _backgroundNodes[i].PositionX = visibleBounds.Center.X;
                _backgroundLines[i].PositionY = _backgroundNodes[i].PositionY = visibleBounds.Center.Y + _backgroundLines[i].ContentSize.Height * i;
            }
        }

        public void RunPlatformGlowAction()
        {
            OrangePlatform.RunGlowAction();
            BluePlatform.RunGlowAction();
        }

        /// <summary>
        /// Besides stopping the platform glow, this also stops both walls' power-down and shake
        /// actions.
        /// </summary>
        public void StopPlatformGlowAction()
        {
            OrangePlatform.StopGlowAction();
            BluePlatform.StopGlowAction();
            BlueWall.StopPowerDownAction();
            OrangeWall.StopPowerDownAction();
            BlueWall.StopShakeAction();
            OrangeWall.StopShakeAction();
        }

        private void UpdateBackground(float dt)
        {
            for (int i = 0; i < _backgroundNodes.Length; ++i)
            {
                // Once a sprite is fully below the bottom edge it jumps to the top of the stack:
                // up 6 heights, so the part of a step that took it past the edge is kept, e.g.
                // height 400 puts -205 at 2195.
                if (_backgroundNodes[i].PositionY <= -(_backgroundNodes[i].ContentSize.Height / 2.0f))
                {
                    // The factor 6 equals the count, so changing the six sprites needs this
                    // changed too.
                    _backgroundNodes[i].PositionY += _backgroundNodes[i].ContentSize.Height * 6f;
                }

                // The wrap check runs before the move, so a sprite can sit up to one step past the
                // edge for one frame.
                _backgroundNodes[i].PositionY += -300f * dt;

                // Lines wrap the same way as the nodes, each by its own height.
                if (_backgroundLines[i].PositionY <= -(_backgroundLines[i].ContentSize.Height / 2.0f))
                {
                    _backgroundLines[i].PositionY += _backgroundLines[i].ContentSize.Height * 6f;
                }

                _backgroundLines[i].PositionY += -300f * dt;
            }
        }

        public void OnTouchesEnded(System.Collections.Generic.List<CCTouch> touches, CCEvent touchEvent)
        {
            if ( touches.Count > 0 )
            {
                var pt = touches[0].Location;
            }
        }

		/// <summary>
		/// Sets all four walls and platforms back to their default frames.
		/// </summary>
		public void RestorePlatformFrames()
		{
			OrangePlatform.RestoreToDefaultFrame();
			BluePlatform.RestoreToDefaultFrame();
			BlueWall.RestoreToDefaultFrame();
			OrangeWall.RestoreToDefaultFrame();
		}
    }
}
