// Stand-in for CocosSharp's content loading, textures, sprite sheets, animations and fonts, written
// for this project. Content/ beside the app's assemblies is the root; a missing file throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CocosSharp
{
    /// <summary>
    /// Finds content files under Content/, directly or through the search paths.
    /// </summary>
    public class CCContentManager
    {
        public static CCContentManager SharedContentManager { get; } = new CCContentManager();

        public List<string> SearchPaths { get; set; } = new List<string>();

        internal string FindFile(string name)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Content");
            foreach (var folder in new[] { "" }.Concat(SearchPaths))
            {
                string path = Path.Combine(root, folder, name);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            throw new FileNotFoundException("Content not found: " + name, name);
        }
    }

    /// <summary>
    /// An image's name and size; its pixels are never read.
    /// </summary>
    public class CCTexture2D
    {
        internal CCTexture2D(string name, int pixelsWide, int pixelsHigh)
        {
            Name = name;
            PixelsWide = pixelsWide;
            PixelsHigh = pixelsHigh;
        }

        public string Name { get; }
        public int PixelsWide { get; }
        public int PixelsHigh { get; }
    }

    /// <summary>
    /// Loads images once, by name.
    /// </summary>
    public class CCTextureCache
    {
        private readonly Dictionary<string, CCTexture2D> _textures = new Dictionary<string, CCTexture2D>();

        public static CCTextureCache SharedTextureCache { get; } = new CCTextureCache();

        /// <summary>
        /// Finds name.png and takes its size from the PNG header.
        /// </summary>
        public CCTexture2D AddImage(string fileName)
        {
            CCTexture2D texture;
            if (!_textures.TryGetValue(fileName, out texture))
            {
                string path = CCContentManager.SharedContentManager.FindFile(Path.HasExtension(fileName) ? fileName : fileName + ".png");
                byte[] header = new byte[24];
                using (var stream = File.OpenRead(path))
                {
                    stream.ReadExactly(header, 0, header.Length);
                }
                texture = new CCTexture2D(fileName, ReadBigEndian(header, 16), ReadBigEndian(header, 20));
                _textures[fileName] = texture;
            }
            return texture;
        }

        private static int ReadBigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }

    /// <summary>
    /// One frame of a sprite sheet: its name and its place in the sheet.
    /// </summary>
    public class CCSpriteFrame
    {
        internal CCSpriteFrame(string textureFilename, CCTexture2D texture, CCRect rect)
        {
            TextureFilename = textureFilename;
            Texture = texture;
            TextureRectInPixels = rect;
            ContentSize = new CCSize(rect.Size.Width / CCSprite.DefaultTexelToContentSizeRatio, rect.Size.Height / CCSprite.DefaultTexelToContentSizeRatio);
        }

        public string TextureFilename { get; }
        public CCTexture2D Texture { get; }
        public CCRect TextureRectInPixels { get; }
        public CCSize ContentSize { get; }
    }

    /// <summary>
    /// The frames of one plist, in the order the plist gives them.
    /// </summary>
    public class CCSpriteSheet
    {
        private static readonly Regex RectPattern = new Regex(@"-?[\d.]+");

        internal CCSpriteSheet(string plistPath)
        {
            var texture = new CCTexture2D(Path.GetFileNameWithoutExtension(plistPath), 0, 0);
            Frames = new List<CCSpriteFrame>();
            var frames = ValueOf(XDocument.Load(plistPath).Root.Element("dict"), "frames");
            foreach (var key in frames.Elements("key"))
            {
                var numbers = RectPattern.Matches(ValueOf(key.ElementsAfterSelf().First(), "frame").Value).Select(m => float.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                Frames.Add(new CCSpriteFrame(key.Value, texture, new CCRect(numbers[0], numbers[1], numbers[2], numbers[3])));
            }
        }

        public List<CCSpriteFrame> Frames { get; }

        /// <summary>
        /// The element that follows the given key in a plist dict.
        /// </summary>
        private static XElement ValueOf(XElement dict, string key)
        {
            return dict.Elements("key").First(k => k.Value == key).ElementsAfterSelf().First();
        }
    }

    /// <summary>
    /// Loads sprite sheets once and keeps them by name, so the same sheet object comes back.
    /// </summary>
    public class CCSpriteSheetCache
    {
        private readonly Dictionary<string, CCSpriteSheet> _sheets = new Dictionary<string, CCSpriteSheet>();

        public static CCSpriteSheetCache Instance { get; } = new CCSpriteSheetCache();

        public CCSpriteSheet AddSpriteSheet(string fileName, string name)
        {
            CCSpriteSheet sheet;
            if (!_sheets.TryGetValue(name, out sheet))
            {
                sheet = new CCSpriteSheet(CCContentManager.SharedContentManager.FindFile(fileName));
                _sheets[name] = sheet;
            }
            return sheet;
        }

        public void Remove(string name)
        {
            _sheets.Remove(name);
        }
    }

    /// <summary>
    /// Frames shown in turn, each for DelayPerUnit seconds.
    /// </summary>
    public class CCAnimation
    {
        public CCAnimation(List<CCSpriteFrame> frames, float delayPerUnit)
        {
            Frames = frames.Select(f => new CCAnimationFrame(f)).ToList();
            DelayPerUnit = delayPerUnit;
        }

        public List<CCAnimationFrame> Frames { get; }
        public float DelayPerUnit { get; }
        public float Duration => Frames.Count * DelayPerUnit;
    }

    /// <summary>
    /// One frame of an animation.
    /// </summary>
    public class CCAnimationFrame
    {
        internal CCAnimationFrame(CCSpriteFrame spriteFrame)
        {
            SpriteFrame = spriteFrame;
        }

        public CCSpriteFrame SpriteFrame { get; }
    }

    /// <summary>
    /// Registers sprite fonts by name; nothing is drawn, so no font is read or kept.
    /// </summary>
    public class CCSpriteFontCache
    {
        public static CCSpriteFontCache SharedSpriteFontCache { get; } = new CCSpriteFontCache();

        public void RegisterFont(string fontName, params int[] sizes)
        {
        }
    }
}
