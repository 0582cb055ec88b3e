/*
 * Builds a falling pickup from an orb sprite, a looping glow ring and a small particle burst, and
 * moves it down through the inherited velocity update. Bad orbs prepare a frame animation that a
 * caller starts with RunBadOrbAction and can reset with RestoreDefaultFrame. Collision and
 * BoundingBox both use only the orb sprite's world rectangle, so the glow, particles and label
 * play no part in hits. An optional "Collect!" label is attached at creation, and
 * RunTutorialTextAction fades it out and removes it.
 */
using CocosSharp;
using System;
using System.Linq;

namespace MagnetMadness.Entities
{
    public class Orb : PhysicsEntity
    {
        private CCSprite _orbSprite;
        private CCSprite _orbGlowSprite;
        private CCAnimate _badOrbAction;
        private CCActionState _badOrbState;
        private CCParticleSystemQuad _particleSystem;

        /// <summary>
        /// Hides the inherited Entity.Type, so code reading an Orb through an Entity reference gets
        /// EntityType.Orb, not this OrbType.
        /// </summary>
        public OrbType Type;

        public CCRect BoundingBox => _orbSprite.BoundingBoxTransformedToWorld;

        public Orb(OrbType type, bool appendTutorialText = false) 
            : base(EntityType.Orb)
        {
            Type = type;
            // Negative Y makes the orb fall at the base speed, and PhysicsEntity.Update applies it
            // every frame.
            Velocity.Y = -GameConstants.OrbBaseSpeed;

            CreateSprites(appendTutorialText);
        }

        private void CreateSprites(bool appendTutorialText)
        {
            var spriteSheetCache = CCSpriteSheetCache.Instance;
            var badOrbSpriteSheet = spriteSheetCache.AddSpriteSheet("Animations/bad_orb.plist", "bad_orb");
            var badOrbSpriteFrames = badOrbSpriteSheet.Frames;
            // Frames are sorted with the game's comparer, so the animation and the frame picks
            // below follow that order.
            badOrbSpriteFrames.Sort(GameDelegate.CompareSpriteFrames);

            // Good and bad orbs both start on the first frame whose texture name contains "-a".
            _orbSprite = new CCSprite(badOrbSpriteFrames.First(f => f.TextureFilename.Contains("-a")));
            if (Type == OrbType.Bad)
            {
                // Only bad orbs get the animation, at 0.1 s per frame. For good orbs _badOrbAction
                // stays null, and RestoreDefaultFrame reads it, so that method is for bad orbs.
                _badOrbAction = new CCAnimate(new CCAnimation(badOrbSpriteFrames, 0.1f));
            }

            var spriteSheet = spriteSheetCache.AddSpriteSheet("Animations/orb_sheet.plist", "orb_sheet");
            var largeParticleFrame = spriteSheet.Frames.First(f => f.TextureFilename.Contains("orb_large_particle"));

            // Three large white particles that keep the same size, centred on the orb's origin,
            // with one frame of the orb sheet as their texture.
            _particleSystem = new CCParticleExplosion(new CCPoint(0, 0), CCEmitterMode.Gravity)
            {
                TotalParticles = 3,
                Life = 3f,
                LifeVar = 0.2f,
                StartSize = 50,
                EndSize = 50,
                Duration = 3,
                StartColor = new CCColor4F(1f, 1f, 1f, 1f),
                EndColor = new CCColor4F(1f, 1f, 1f, 1f),
                BlendFunc = CCBlendFunc.NonPremultiplied,
                Texture = largeParticleFrame.Texture,
                TextureRect = largeParticleFrame.TextureRectInPixels
            };

            var glowFrames = spriteSheet.Frames.Where(f => f.TextureFilename.Contains("glowring")).ToList();
            glowFrames.Sort(GameDelegate.CompareSpriteFrames);

            _orbGlowSprite = new CCSprite(glowFrames[0])
            {
                BlendFunc = CCBlendFunc.NonPremultiplied
            };

            var glowAction = new CCAnimate(new CCAnimation(glowFrames, 0.1f));
            // The glow plays forward and then reversed at 0.1 s per frame, looping forever as a
            // pulse.
            _orbGlowSprite.AddAction(new CCRepeatForever(new CCSequence(glowAction, glowAction.Reverse())), false);

            if (appendTutorialText)
            {
                var collectLabel = new CCLabel("Collect!", "Fonts/gotham", 50, CCTextAlignment.Left)
                {
                    PositionX = _orbSprite.ContentSize.Width + 60
                };
                AddChild(collectLabel);
            }

            // The order of adding sets the draw order: particles at the back, then the orb, then
            // the glow ring on top.
            AddChild(_particleSystem);
            AddChild(_orbSprite);
            AddChild(_orbGlowSprite);

            // The content size follows the orb sprite alone, with no space for the label or the
            // glow.
            ContentSize = _orbSprite.ContentSize;
        }

        public void RunBadOrbAction()
        {
            // The stored state lets the animation start only once per orb. Later calls do nothing,
            // even after it has finished.
            if (_badOrbState == null)
            {
                _badOrbState = _orbSprite.RunAction(_badOrbAction);
            }
        }

        public void RestoreDefaultFrame()
        {
            _orbSprite.SpriteFrame = _badOrbAction.Animation.Frames[0].SpriteFrame;
        }

        public override bool CheckCollision(CCRect rect)
        {
            // The test runs in world space, so callers must pass a rect in world coordinates.
            return _orbSprite.BoundingBoxTransformedToWorld.IntersectsRect(rect);
        }

        public void RunTutorialTextAction()
        {
            var tutorialLabel = Children.OfType<CCLabel>().FirstOrDefault();
            // A label exists only if the orb was built with tutorial text, and it removes itself
            // after fading, so null means there is nothing to do.
            if (tutorialLabel == null) return;

            // Tag 1 marks the running fade. Repeated per-frame calls see it and don't start a
            // second copy. The label waits 1.4 s, then fades over 0.5 s.
            if (tutorialLabel.GetActionState(1) == null)
            {
                var sequence = new CCSequence(new CCDelayTime(1.4f), new CCFadeOut(0.5f), new CCRemoveSelf())
                {
                    Tag = 1
                };

                tutorialLabel.RunAction(sequence);
            }
        }
    }
}
