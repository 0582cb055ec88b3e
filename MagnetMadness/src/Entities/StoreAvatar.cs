/*
 * Builds a store tile for one avatar. Unlocked tiles show the avatar art scaled to the 216×216
 * tile, and locked ones show a padlock with a price label and coin icon. Unlock swaps the padlock
 * for the art and removes the price parts. RunShakeAction plays a short sideways shake, built on
 * first use, that doesn't stack on itself. Avatar 0 gets no price or shake.
 */
using System;
using System.Linq;
using CocosSharp;
using MagnetMadness.Scenes.InGame;

namespace MagnetMadness.Entities
{
    class StoreAvatar : CCNode
    {
        public bool IsUnlocked { get; set; }

        private CCSprite _avatar;
        private CCSprite _coin;
        private CCLabel _priceLabel;
        private int _avatarId;

        /// <summary>
        /// Tile size in points. SetAvatarSprite scales the art to it, except for a few ids.
        /// </summary>
        public const int AvatarHeight = 216;
        public const int AvatarWidth = 216;

        private Lazy<CCAction> _shakeAction;

        public StoreAvatar(int avatarId, bool isUnlocked = false)
        {
            _avatarId = avatarId;
            IsUnlocked = isUnlocked;

            LoadSprites();
        }

        private void LoadSprites()
        {
            var miniMagsSheet = CCSpriteSheetCache.Instance.AddSpriteSheet("mini_mags_sheet.plist", "mini_mags_sheet");
            _avatar = new CCSprite();

            if (IsUnlocked)
            {
                SetAvatarSprite();
            }
            else
            {
                _avatar.SpriteFrame = miniMagsSheet.Frames.First(f => f.TextureFilename.Contains("padlock_button"));
            }

            AddChild(_avatar);
            ContentSize = new CCSize(AvatarWidth, AvatarHeight);

            // Avatar 0 and unlocked avatars skip the price label, coin and shake, so those fields
            // stay null.
            if (_avatarId == 0 || IsUnlocked)
                return;

            // Avatar 1 costs 50, and each later id costs (id - 1) × 100: id 2 costs 100, and id 11
            // costs 1000.
            var price = _avatarId > 1 ? (_avatarId - 1)*100 : 50;
            // Prices of 1000 and up are shown in thousands: 1000 shows "1k" and 1500 shows "1.5k".
            var priceText = price >= 1000 ? (price / 1000f) + "k" : price.ToString();
            _priceLabel = new CCLabel(priceText, "Fonts/gotham", 44, CCLabelFormat.SpriteFont)
            {
                PositionX = _avatar.BoundingBox.MinX + (price >= 100 ? 80 : 70),
                PositionY = _avatar.BoundingBox.MinY - 60,
                Color = CCColor3B.White,
                HorizontalAlignment = CCTextAlignment.Left
            };
            AddChild(_priceLabel);

            _coin = new CCSprite(miniMagsSheet.Frames.First(f => f.TextureFilename.Contains("single_coin")))
            {
                PositionX = _avatar.BoundingBox.MinX + (price >= 100 ? 180 : 150),
                PositionY = _avatar.BoundingBox.MinY - 50
            };
            AddChild(_coin);

            // Lazy, so the shake is built on the first request and reused after that.
            _shakeAction = new Lazy<CCAction>(() =>
            {
                const float shakeTime = 0.06f;
                const float shakeDisplacement = 10f;
                const int maxShakes = 3;

                // Right 10, left 20, right 10 brings the avatar back to its start. Three repeats
                // of 0.06 s steps last 0.54 s.
                var sequence = new CCSequence(
                    new CCMoveBy(shakeTime, new CCPoint(shakeDisplacement, 0)),
                    new CCMoveBy(shakeTime, new CCPoint(-2 * shakeDisplacement, 0)),
                    new CCMoveBy(shakeTime, new CCPoint(shakeDisplacement, 0)));

                // Tag 1 is what RunShakeAction checks to avoid overlapping shakes.
                return new CCRepeat(sequence, maxShakes)
                {
                    Tag = 1
                };
            });
        }

        private void SetAvatarSprite()
        {
            // The name suffix alternates by id: id 0 → "blue_1", id 1 → "orange_2", id 2 →
            // "blue_3".
            var avatarSheetPostfix = (_avatarId + 1) % 2 == 0 ? "orange_" + (_avatarId + 1) : "blue_" + (_avatarId + 1);
            var spriteSheetCache = CCSpriteSheetCache.Instance;
            var avatarSheetOne = spriteSheetCache.AddSpriteSheet("Animations/avatar_sheet_1.plist", "avatar_sheet_1");
            var avatarSheetTwo = spriteSheetCache.AddSpriteSheet("Animations/avatar_sheet_2.plist", "avatar_sheet_2");
            // Ids above 6 take frames from the second sheet, and ids 0–6 from the first.
            var frames = _avatarId > 6 ? avatarSheetTwo.Frames : avatarSheetOne.Frames;
            frames.Sort(GameDelegate.CompareSpriteFrames);

            _avatar.SpriteFrame = frames.First(x => x.TextureFilename.Contains(avatarSheetPostfix));

            // Ids 8, 9 and 13 get larger targets. For example, id 8 is stretched to 276 wide with
            // the anchor moved in from the left. Other ids fill exactly 216×216, so 108-wide art
            // gets ScaleX 2.
            switch (_avatarId)
            {
                case 8:
                    _avatar.ScaleX = (AvatarWidth + 60) / _avatar.ContentSize.Width;
                    _avatar.ScaleY = AvatarHeight / _avatar.ContentSize.Height;
                    _avatar.AnchorPoint = new CCPoint(.15f, 0);
                    break;
                case 9:
                    _avatar.ScaleX = (AvatarWidth + 5) / _avatar.ContentSize.Width;
                    _avatar.ScaleY = (AvatarHeight + 30) / _avatar.ContentSize.Height;
                    break;
                case 13:
                    _avatar.ScaleX = (AvatarWidth + 70) / _avatar.ContentSize.Width;
                    _avatar.ScaleY = (AvatarHeight + 80) / _avatar.ContentSize.Height;
                    _avatar.AnchorPoint = new CCPoint(.12f, 0);
                    break;
                default:
                    _avatar.ScaleX = AvatarWidth / _avatar.ContentSize.Width;
                    _avatar.ScaleY = AvatarHeight / _avatar.ContentSize.Height;
                    break;
            }

            _avatar.BlendFunc = CCBlendFunc.NonPremultiplied;
        }

        public void Unlock()
        {
            // Calls after the first do nothing. The first removes the price parts and loads the
            // avatar art over the padlock.
            if (IsUnlocked) return;

            IsUnlocked = true;
            _coin.RemoveFromParent();
            _priceLabel.RemoveFromParent();

            SetAvatarSprite();
        }

        public void RunShakeAction()
        {
            // The tag-1 lookup keeps a second shake from starting while one is running.
            if (_avatar.GetActionState(1) == null)
                _avatar.RunAction(_shakeAction.Value);
        }
    }
}
