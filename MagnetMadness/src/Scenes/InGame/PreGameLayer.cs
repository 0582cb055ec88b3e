/*
 * Walks the player through three instruction slides before play; they can be paged with the arrow
 * sprites or with horizontal drags across the slide border. Touch moves add up the drag distance.
 * On touch end the layer steps one slide and moves the selected indicator. It enables the confirm
 * button once the last slide is reached. A confirm tap tells the parent what comes next: a
 * GameScene switches to tutorial play and a MenuScene shows its menu layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;

namespace MagnetMadness.Scenes.InGame
{
    public class PreGameLayer : CCLayer
    {
        /// <summary>
        /// Set true on reaching the last slide and never set false here; AddedToScene reads it to
        /// pick the enabled or disabled confirm frame.
        /// </summary>
        public bool IsButtonEnabled
        {
            get;
            set;
        }

        public PreGameLayer()
        {
            LoadSprites();

            var touchListener = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesEnded = OnTouchesEnded,
                OnTouchesMoved = OnTouchesMoved
            };

            AddEventListener(touchListener, this);
        }

        void LoadSprites()
        {
            CCSpriteSheetCache sheetCache = CCSpriteSheetCache.Instance;

            _currentSlideIndex = 0;

            _pregameSheet = sheetCache.AddSpriteSheet("pregameslide_sprite.plist", "pregameslide_sprite");

            _slideBackground = new CCSprite(_pregameSheet.Frames.First(f => f.TextureFilename.Contains("pregame_border")));
            AddChild(_slideBackground);

            // Slide textures are loaded by name, pregame_slide1 to pregame_slide3, not from the
            // sheet; only the first starts visible.
            _instructionSlides = new CCSprite[3];

            for (int i = 0; i < 3; i++)
            {
                _instructionSlides[i] = new CCSprite("pregame_slide" + (i + 1)) { Visible = i == 0 };
                AddChild(_instructionSlides[i]);
            }

            // The confirm and indicator sprites start without frames; AddedToScene assigns them.
            _confirmButton = new CCSprite { AnchorPoint = CCPoint.AnchorMiddle };
            AddChild(_confirmButton);

            _slideIndicators = new CCSprite[3];

            for (int i = 0; i < 3; i++)
            {
                _slideIndicators[i] = new CCSprite { AnchorPoint = CCPoint.AnchorMiddle };
                AddChild(_slideIndicators[i]);
            }

            var arrowSpriteFrame = _pregameSheet.Frames.First(f => f.TextureFilename.Contains("pregame_arrow"));

            _leftArrow = new CCSprite(arrowSpriteFrame) { FlipX = true };
            _rightArrow = new CCSprite(arrowSpriteFrame);

            AddChild(_leftArrow);
            AddChild(_rightArrow);

            var label = new CCLabel("Tap!", "Fonts/gotham", 50) { PositionX = 1140f, PositionY = 410f, Rotation = -30 };
            AddChild(label);
        }

        /// <summary>
        /// Resets paging to the first slide each time the layer joins a scene but keeps
        /// IsButtonEnabled, so a player who already reached the last slide sees an active confirm
        /// button at once.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            CCRect visibleBounds = VisibleBoundsWorldspace;

            _slideBackground.PositionX = visibleBounds.Center.X;
            _slideBackground.PositionY = visibleBounds.MaxY - _slideBackground.ContentSize.Height /2f - 300f;

            for (int i = 0; i < _instructionSlides.Length; ++i)
            {
                _instructionSlides[i].PositionX = visibleBounds.Center.X;
                _instructionSlides[i].PositionY = visibleBounds.MaxY - _instructionSlides[i].ContentSize.Height/2f - 450f;
                _instructionSlides[i].BlendFunc = CCBlendFunc.NonPremultiplied;
                _instructionSlides[i].Visible = i == 0;
            }

            _currentSlideIndex = 0;

            for (int i = 0; i < _slideIndicators.Length; ++i)
            {
                // Indicators sit at X 460, 720 and 980, 260 apart; only the first gets the
                // selected frame.
                _slideIndicators[i].PositionX = 460 + 260 * i;
                _slideIndicators[i].PositionY = 640f;
                _slideIndicators[i].SpriteFrame = _pregameSheet.Frames.First(f => f.TextureFilename == (i == 0 ? "selected_slide.png" : "unselected_slide.png"));
            }

            _confirmButton.PositionX = visibleBounds.Center.X;
            _confirmButton.PositionY = 350f;
            _confirmButton.SpriteFrame = _pregameSheet.Frames.First(f => f.TextureFilename == (IsButtonEnabled ? "pregame_ok.png" : "pregame_ok_disabled.png"));

            _leftArrow.PositionX = 250f;
            _leftArrow.PositionY = 640f;

            _rightArrow.PositionX = 1190f;
            _rightArrow.PositionY = 640f;
        }

        CCSpriteSheet _pregameSheet;
        CCSprite _slideBackground;
        CCSprite[] _instructionSlides;
        CCSprite _confirmButton;
        CCSprite[] _slideIndicators;

        int _currentSlideIndex;

        CCSprite _leftArrow;
        CCSprite _rightArrow;

        /// <summary>
        /// Net X drag of the current gesture, positive to the right; cleared at every touch end.
        /// </summary>
        float _swipeLengthX;

        /// <summary>
        /// Movement counts only while the touch is inside the slide border, so drags elsewhere
        /// never page.
        /// </summary>
        void OnTouchesMoved(List<CCTouch> touches, CCEvent touchEvent)
        {
            CCPoint touch = touches[0].Location;

            if (_slideBackground.BoundingBox.ContainsPoint(touch))
            {
                _swipeLengthX += touch.X - touches[0].PreviousLocation.X;
            }
        }

        void OnTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {
            // Make sure that this scene is active
            if (touches.Count <= 0 || !Visible)
            {
                return;
            }

            CCPoint touchPos = touches[0].Location;

            // A left-arrow tap or a drag over 50 points to the right goes back a slide; for
            // example, moving from X 300 to 360 gives +60 and steps from slide 1 to 0. A drag over
            // 50 points to the left or a right-arrow tap goes forward. The index checks stop
            // paging below slide 0 or past slide 2.
            bool swipeLeft = (_leftArrow.BoundingBox.ContainsPoint(touchPos) || _swipeLengthX > 50) && _currentSlideIndex > 0;
            bool swipeRight = (_rightArrow.BoundingBox.ContainsPoint(touchPos) || _swipeLengthX < -50) && _currentSlideIndex < 2;

            if (swipeLeft || swipeRight)
            {
                _instructionSlides[_currentSlideIndex].Visible = false;
                _slideIndicators[_currentSlideIndex].SpriteFrame = _pregameSheet.Frames.First(f => f.TextureFilename == "unselected_slide.png");

                // The pre-increment already changes the field and the assignment stores that same
                // value, so the net step is one. If both flags hold, swipeLeft wins.
                _currentSlideIndex = swipeLeft ? --_currentSlideIndex : ++_currentSlideIndex;

                _instructionSlides[_currentSlideIndex].Visible = true;
                _slideIndicators[_currentSlideIndex].SpriteFrame = _pregameSheet.Frames.First(f => f.TextureFilename == "selected_slide.png");
            }

            _swipeLengthX = 0;

            // Runs before the confirm hit test, so the touch that reaches slide 2 can also confirm
            // if it lands on the button.
            if (_currentSlideIndex == 2 && !IsButtonEnabled)
            {
                IsButtonEnabled = true;

                _confirmButton.SpriteFrame = _pregameSheet.Frames.First(f => f.TextureFilename == "pregame_ok.png");
            }

            if (_confirmButton.BoundingBox.ContainsPoint(touchPos) && IsButtonEnabled)
            {
                // With no parent, or a parent that is neither scene type, the tap does nothing.
                CCNode parent = Parent;

                if (parent != null)
                {
                    var gameScene = parent as GameScene;

                    if (gameScene != null)
                    {
                        gameScene.DoStateTransition(GameState.PlayingTutorial);
                    }
                    else
                    {
                        var menuScene = parent as Menu.MenuScene;

                        if (menuScene != null)
                        {
                            menuScene.ShowMenuLayer();
                        }
                    }
                }
            }
        }
    }
}
