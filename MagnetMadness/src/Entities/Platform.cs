/*
 * Shows a coloured platform whose sprite plays a timed glow sequence. RunGlowAction plays a sound,
 * clears IsPoweringUp and starts the sequence: glow on, hold for five seconds, flicker three
 * times, set IsPoweringUp, then play the glow back off. IsGlowing reports whether a started
 * sequence is still running. StopGlowAction cancels the sequence, and RestoreToDefaultFrame puts
 * the first frame back.
 */
using System;
using System.Linq;
using CocosSharp;
using MagnetMadness.Entities.Waves;

namespace MagnetMadness.Entities
{
    public class Platform : CCNode
    {
        /// <summary>
        /// A null state, from never starting or after a stop, gives false. Otherwise this is true
        /// until the sequence finishes.
        /// </summary>
        public bool IsGlowing => !_glowActionState?.IsDone ?? false;
        public bool IsPoweringUp { get; set; }
        public CCRect BoundingBox => _sprite.BoundingBoxTransformedToWorld;

        private PlatformColour _colour;
        private CCSprite _sprite;
        private CCAction _glowAction;
        private CCActionState _glowActionState;

        public CCSpriteFrame DefaultFrame;

        public Platform(PlatformColour colour)
        {
            _colour = colour;

            CreateSprites();
        }

        private void CreateSprites()
        {
            var spriteSheet = CCSpriteSheetCache.Instance.AddSpriteSheet("Animations/platform_sheet.plist", "platform_sheet");
            // Orange platforms use frames whose name contains "OP", and every other colour uses
            // "BP".
            var glowFrames = spriteSheet.Frames.Where(x => x.TextureFilename.Contains(_colour == PlatformColour.Orange ? "OP" : "BP")).ToList();
            glowFrames.Sort(GameDelegate.CompareSpriteFrames);

            var animation = new CCAnimation(glowFrames, 0.048f);
            var animate = new CCAnimate(animation);

            DefaultFrame = glowFrames[0];
            _sprite = new CCSprite(glowFrames[0])
            {
                BlendFunc = CCBlendFunc.NonPremultiplied
            };

            _glowAction = new CCSequence(
                animate,
                new CCDelayTime(5f),
                new CCRepeat(new CCSequence(animate.Reverse(), animate), 3),
                new CCCallFunc(() => { IsPoweringUp = true; }),
                animate.Reverse());

            ContentSize = _sprite.ContentSize;

            AddChild(_sprite);
        }

        public void RunGlowAction()
        {
            SfxManager.PlayPlatformPowerDownEffect();
            IsPoweringUp = false;
            // The returned state is kept so StopGlowAction and IsGlowing can track this run.
            _glowActionState = _sprite.RunAction(_glowAction);
        }

        public void StopGlowAction()
        {
            _sprite.StopAction(_glowActionState);
            _glowActionState = null;
        }

        public void RestoreToDefaultFrame()
        {
            _sprite.SpriteFrame = DefaultFrame;
        }
    }
}
