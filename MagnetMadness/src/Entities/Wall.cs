/*
 * Draws a coloured wall sprite with three separate effects: a power-down animation sequence, a
 * sideways shake of the whole node, and an opacity pulse on the sprite. Each Run method keeps the
 * returned action state, so the matching Stop method can cancel that run. StopShakeAction also
 * ends the pulse and puts the node back where the shake began. RestoreToDefaultFrame resets the
 * frame and opacity after the effects, and IsPoweredDown is true while a started power-down is
 * still running.
 */
using CocosSharp;
using MagnetMadness.Entities.Waves;
using System;
using System.Linq;

namespace MagnetMadness.Entities
{
    class Wall : CCNode
    {
        /// <summary>
        /// A null state, from never starting or after a stop, gives false. Otherwise this is true
        /// until the sequence finishes.
        /// </summary>
        public bool IsPoweredDown => !_powerDownState?.IsDone ?? false;

        private WallColour _colour;
        private CCSprite _sprite;
        private CCAction _powerDownAction;
        private CCFiniteTimeAction _shakeAction;
        private CCFiniteTimeAction _fadeAction;
        private CCActionState _shakeActionState;
        private CCActionState _powerDownState;
        private CCActionState _fadeActionState;
        private CCPoint _shakeStartPosition;

        public CCSpriteFrame DefaultFrame;

        public Wall(WallColour colour)
        {
            _colour = colour;

            CreateSprites();
        }

        private void CreateSprites()
        {
            var spriteSheet = CCSpriteSheetCache.Instance.AddSpriteSheet("Animations/wall_sheet.plist", "wall_sheet");
            // Orange walls use frames containing "o2", and every other colour uses "b2".
            var onFrames = spriteSheet.Frames.Where(x => x.TextureFilename.Contains(_colour == WallColour.Orange ? "o2" : "b2")).ToList();
            onFrames.Sort(GameDelegate.CompareSpriteFrames);

            var animation = new CCAnimation(onFrames, 0.048f);
            var animate = new CCAnimate(animation);

            DefaultFrame = onFrames[0];
            _sprite = new CCSprite(onFrames[0])
            {
                BlendFunc = CCBlendFunc.NonPremultiplied
            };

            // Plays on at 0.048 s per frame, holds for 5 s, flickers three times, then plays off.
            // This matches the platform glow but has no callback.
            _powerDownAction = new CCSequence(animate, new CCDelayTime(5f), new CCRepeat(new CCSequence(animate.Reverse(), animate), 3), animate.Reverse());

            const float shakeTime = 0.05f;
            const float shakeDisplacement = 5f;
            var moveRight = new CCMoveBy(shakeTime, new CCPoint(shakeDisplacement, 0));
            var moveLeft = new CCMoveBy(shakeTime, new CCPoint(-shakeDisplacement, 0));
            // Each leg returns to its start: left 5 and back, then right 5 and back, taking 0.2 s
            // per cycle.
            var shakeSequence = new CCSequence(moveLeft, moveLeft.Reverse(), moveRight, moveRight.Reverse());

            _shakeAction = new CCRepeatForever(shakeSequence);
            // Opacity falls to 75 over 1 s and rises back to 255, looping forever.
            _fadeAction = new CCRepeatForever(new CCSequence(new CCFadeTo(1f, 75), new CCFadeTo(1f, 255)));

            ContentSize = _sprite.ContentSize;

            AddChild(_sprite);
        }

        public void RunPowerDownAction()
        {
            _powerDownState = _sprite.RunAction(_powerDownAction);
        }

        public void StopPowerDownAction()
        {
            _sprite.StopAction(_powerDownState);
            _powerDownState = null;
        }

        public void RunShakeAction()
        {
            // The shake moves the wall node while the fade runs on the sprite, so the two actions
            // run at the same time. Where it starts is kept, so that a stop puts the wall back.
            _shakeStartPosition = Position;
            _shakeActionState = RunAction(_shakeAction);
            _fadeActionState = _sprite.RunAction(_fadeAction);
        }

        public void StopShakeAction()
        {
            StopAction(_shakeActionState);
            _sprite.StopAction(_fadeActionState);
            // The position is restored only when a shake was running, so a stop without a start
            // leaves the node where it is.
            if (_shakeActionState != null)
                Position = _shakeStartPosition;
            _shakeActionState = null;
        }

        public void RestoreToDefaultFrame()
        {
            _sprite.SpriteFrame = DefaultFrame;
            // Opacity is reset too, because a stopped pulse can leave the sprite partly faded.
            _sprite.Opacity = 255;
        }
    }
}
