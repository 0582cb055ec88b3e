/*
 * Shows the avatar store: a scrollable layer holding the gold count, headings, a three-column grid
 * of fifteen avatars and a pulsing indicator over the selected one. The constructor may show the
 * ad banner, builds both layers, calls LoadSprites and hooks touch moves and touch ends on the
 * main layer. OnTouchesMoved scrolls the main layer and sets _isScrolling, and the next
 * OnTouchesEnded consumes that flag so a drag is not taken as a tap. A tap on an avatar either
 * selects an unlocked one or buys a locked one with gold, updating GameStateVars.Current,
 * achievements and the gold label.
 */
using Autofac;
using CocosSharp;
using MagnetMadness.Entities;
using MagnetMadness.Scenes.InGame;
using System.Linq;

namespace MagnetMadness.Scenes.Store
{
	class StoreScene : FadeScene
	{
        CCLayer _mainLayer;
        CCLayerColor _backgroundLayer;
        CCSprite _background;
        CCLabel _goldLabel;
        /// <summary>
        /// Index i holds the avatar whose id is i + 1, because GameStateVars stores avatar ids
        /// starting at 1.
        /// </summary>
        StoreAvatar[] _avatars;
        CCSprite _selectIndicator;
        CCRect _viewBounds;
        CCSprite _backButton;
        /// <summary>
        /// Set by any move past the threshold, even one the scroll bounds reject, and cleared by
        /// the next touch end.
        /// </summary>
        bool _isScrolling = false;
        IGameService _gameService;

        public StoreScene(CCGameView gameView) : base(gameView, 0.5f)
        {
            // The banner is shown unless the remove-ads purchase has been recorded.
            if(!PurchaseManager.IsRemoveAdsPurchased) GameDelegate.Container.Resolve<IAdService>().SetBannerVisible(true);

            _gameService = GameDelegate.Container.Resolve<IGameService>();

            this._backgroundLayer = new CCLayerColor(new CCColor4B(21, 21, 22));

            this._mainLayer = new CCLayer();
            this.AddChild(_backgroundLayer, 0);
            this.AddChild(_mainLayer, 0);

            LoadSprites();

            var eventListener = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesEnded = OnTouchesEnded,
                OnTouchesMoved = OnTouchesMoved
            };

            _mainLayer.AddEventListener(eventListener, _mainLayer);
        }

        void LoadSprites()
        {
            _viewBounds = new CCRect(0, 0, GameView.DesignResolution.Width, GameView.DesignResolution.Height);

            var miniMags = CCSpriteSheetCache.Instance.AddSpriteSheet("mini_mags_sheet.plist", "mini_mags_sheet");

            _goldLabel = new CCLabel(GameStateVars.CalculateGoldText(), "Fonts/gotham", 50, CCLabelFormat.SpriteFont)
            {
                PositionX = _viewBounds.MaxX - 160,
                PositionY = _viewBounds.MaxY - 440,
                Color = new CCColor3B(255, 242, 0)
            };

            _mainLayer.AddChild(_goldLabel);

            _background = new CCSprite(miniMags.Frames.First(f => f.TextureFilename.Contains("mini_mags_page")))
            {
                PositionX = _viewBounds.Center.X,
                BlendFunc = CCBlendFunc.NonPremultiplied
            };
            // Y is set after construction because it needs ContentSize: the centre at MaxY -
            // height / 2 - 220 puts the sprite's top edge 220 below the top of the view.
            _background.PositionY = _viewBounds.MaxY - _background.ContentSize.Height / 2 - 220;
            _mainLayer.AddChild(_background);

            _backButton = new CCSprite(miniMags.Frames.First(f => f.TextureFilename.Contains("back_button")))
            {
                PositionX = 200,
                PositionY = _viewBounds.MaxY - 340
            };
            _mainLayer.AddChild(_backButton);

            _mainLayer.AddChild(new CCLabel("MAGS", "Fonts/gotham", 70, CCLabelFormat.SpriteFont)
            {
                PositionX = _viewBounds.Center.X,
                PositionY = _viewBounds.MaxY - _background.ContentSize.Height - 160,
                Color = new CCColor3B(55, 179, 74)
            });

            _mainLayer.AddChild(new CCLabel("SWITCH UP YOUR LOOK AND UNLOCK\nMORE BY TAPPING THEM!", "Fonts/gotham", 44, CCLabelFormat.SpriteFont)
            {
                PositionX = _viewBounds.Center.X,
                PositionY = _viewBounds.MaxY - _background.ContentSize.Height - 380,
                Color = new CCColor3B(131, 237, 143),
                HorizontalAlignment = CCTextAlignment.Center
            });

            _selectIndicator = new CCSprite("store_selection_indicator")
            {
                Scale = 1.1f,
            };

            // The same ScaleBy and its reverse form a 4-second grow-and-shrink loop. The fade loop
            // runs alongside it, dipping opacity to 75 and back over 3 seconds.
            var selectScaleBy = new CCScaleBy(2f, 1.1f);
            _selectIndicator.AddAction(new CCRepeatForever(new CCSequence(selectScaleBy, selectScaleBy.Reverse())), false);

            _selectIndicator.AddAction(new CCRepeatForever(new CCSequence(new CCFadeTo(1.5f, 75), new CCFadeTo(1.5f, 255))), false);

            _mainLayer.AddChild(_selectIndicator);

            //setup avatar
            _avatars = new StoreAvatar[15];
            // Grid: x = 170 + (i % 3) * 456 gives columns at 170, 626 and 1082. Y starts 1350
            // below the top and drops 416 after every third avatar; for example, i = 4 lands at x
            // 626 in the second row, at MaxY - 1766.
            var yOffset = _viewBounds.MaxY - 1350;
            for (int i = 0; i < _avatars.Length; i++)
            {
                var isUnlocked = GameStateVars.Current.AvatarsUnlocked.Contains(i + 1);

                _avatars[i] = new StoreAvatar(i,isUnlocked);

                int xOffset = 170 + ( i % 3 * 456);
                if (isUnlocked)
                {
                    _avatars[i].PositionX = xOffset;
                    _avatars[i].PositionY = yOffset;
                }
                else
                {
                    _avatars[i].PositionX = xOffset;
                    _avatars[i].PositionY = yOffset;
                }
                if ((i + 1) % 3 == 0)
                {
                    yOffset -= 416;
                }

                _mainLayer.AddChild(_avatars[i]);

                // The indicator is placed once for the stored selection; CurrentAvatarId starts at
                // 1, hence the -1.
                if (i == GameStateVars.Current.CurrentAvatarId - 1)
                    SetSelectIndicator(i);
            }
        }

		void SetSelectIndicator(int i)
		{
			this._selectIndicator.Position = _avatars[i].BoundingBoxTransformedToWorld.Center;
		}

		void OnTouchesMoved(System.Collections.Generic.List<CCTouch> ccTouches, CCEvent ccEvent)
		{
			var pos = _mainLayer.Position;

			// Only the first touch drives scrolling; deltaY is its vertical movement since the
			// previous event.
			var deltaY = ccTouches[0].Location.Y - ccTouches[0].PreviousLocation.Y;

			// little threshold for scroll
			if (System.Math.Abs(deltaY) < 5)
				return;

			pos.Y += deltaY;

			// A move is applied only while the new Y stays strictly between 0 and a third of the
			// layer's height. Example: from 0, dragging down by 10 gives -10 and is ignored, while
			// dragging up by 10 is applied.
			if (pos.Y > 0 && pos.Y < _mainLayer.ContentSize.Height / 3)
				_mainLayer.Position = pos;

			_isScrolling = true;
		}

		void OnTouchesEnded(System.Collections.Generic.List<CCTouch> touches, CCEvent touchEvent)
		{
			if (touches.Count > 0)
			{
				var location = touches[0].Location;

				// The bounding box is in the main layer's space, so the layer's scroll offset is
				// added before comparing it with the touch location.
				var backButtonWorldRect = _backButton.BoundingBox;
				backButtonWorldRect.Origin += _mainLayer.Position;

				if (backButtonWorldRect.ContainsPoint(location))
				{
					SfxManager.PlayButtonEffect();
					Director.PopScene();
					return;
				}

				// scrolling detection by touch moved events
				if (_isScrolling)
				{
					// The back button is checked before this flag, so it works even on the touch
					// that ends a drag; any other touch after a drag only clears the flag.
					_isScrolling = false;
					return;
				}

				for (int i = 0; i < _avatars.Length; i++)
				{
					var avatarWorldRect = _avatars[i].BoundingBoxTransformedToWorld;
					// The avatar's box is offset by the main layer's scroll position, as the back
					// button's is.
					avatarWorldRect.Origin += _mainLayer.Position;

					if (avatarWorldRect.ContainsPoint(location))
					{
						if (_avatars[i].IsUnlocked)
						{
							GameStateVars.Current.CurrentAvatarId = i + 1;
							SfxManager.PlayButtonEffect();

							// The achievement is requested on every tap of an unlocked avatar made
							// while exactly 13 avatars are unlocked.
							if (GameStateVars.Current.AvatarsUnlocked.Count == 13)
							{
								_gameService.UnlockAchievement(_gameService.NotJustWindowShopping);
							}
						}
						else
						{
							// Price comes from the index: i 0 and 1 cost 50, otherwise (i - 1) *
							// 100, so i = 5 costs 400 and i = 14 costs 1300.
							var goldToUnlock = i > 1 ? (i - 1) * 100 : 50;
							if (GameStateVars.Current.GoldAmount < goldToUnlock)
							{
								// Not enough gold: the avatar shakes, and neither the selection
								// nor the indicator changes.
								_avatars[i].RunShakeAction();
								return;
							}
							GameStateVars.Current.CurrentAvatarId = i + 1;

							// Both achievement checks read the unlocked count from before this
							// avatar is added below.
							if (GameStateVars.Current.AvatarsUnlocked.Count >= 1)
							{
								_gameService.UnlockAchievement(_gameService.ThisLookIsSoYou);
							}
							if (GameStateVars.Current.AvatarsUnlocked.Count == 13)
							{
								_gameService.UnlockAchievement(_gameService.NotJustWindowShopping);
							}

							GameStateVars.Current.AvatarsUnlocked.Add(i + 1);

							// Gold is deducted and the label is rebuilt from GameStateVars so the
							// header shows the new balance.
							GameStateVars.Current.GoldAmount -= goldToUnlock;
							_goldLabel.Text = GameStateVars.CalculateGoldText();

							_avatars[i].Unlock();
							SfxManager.PlayAvatarUnlockEffect();
						}

						// Reached after both a selection and a purchase; the return stops the scan
						// at the first avatar hit.
						SetSelectIndicator(i);

						return;
					}
				}
			}
		}

        public override void OnExit()
        {
            base.OnExit();
            _mainLayer.RemoveFromParent();
            _backgroundLayer.RemoveFromParent();
            // Removes the store's sheet from the cache, so any new StoreScene loads it again in
            // LoadSprites.
            CCSpriteSheetCache.Instance.Remove("mini_mags_sheet");
        }
	}
}
