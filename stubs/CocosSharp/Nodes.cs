// Stand-in for CocosSharp's scenes, layers, sprites, labels, draw nodes and particle systems,
// written for this project. They keep their properties; nothing is drawn.

namespace CocosSharp
{
    /// <summary>
    /// The root of a tree of layers, run by the view's director.
    /// </summary>
    public class CCScene : CCNode
    {
        internal readonly CCGameView _gameView;

        public CCScene(CCGameView gameView)
        {
            _gameView = gameView;
            _scene = this;
        }

        internal override bool IgnoresAnchorPoint => true;

        public void AddLayer(CCLayer layer)
        {
            AddChild(layer);
        }

        public void AddLayer(CCLayer layer, int zOrder)
        {
            AddChild(layer, zOrder);
        }

        public void AddLayer(CCLayer layer, int zOrder, int tag)
        {
            AddChild(layer, zOrder, tag);
        }
    }

    /// <summary>
    /// A layer with its own camera; once in a scene it takes the visible size as its content size.
    /// </summary>
    public class CCLayer : CCNode
    {
        internal override bool IgnoresAnchorPoint => true;

        protected override void AddedToScene()
        {
            base.AddedToScene();
            ContentSize = VisibleBoundsWorldspace.Size;
        }
    }

    /// <summary>
    /// A layer filled with one colour.
    /// </summary>
    public class CCLayerColor : CCLayer
    {
        public CCLayerColor(CCColor4B color)
        {
            Color = new CCColor3B(color.R, color.G, color.B);
            Opacity = color.A;
        }
    }

    /// <summary>
    /// An image: a frame of a sprite sheet or a whole texture; its size is the frame's or the
    /// texture's.
    /// </summary>
    public class CCSprite : CCNode
    {
        private CCSpriteFrame _spriteFrame;

        public static float DefaultTexelToContentSizeRatio = 1f;

        public CCSprite()
        {
            AnchorPoint = CCPoint.AnchorMiddle;
        }

        public CCSprite(string fileName) : this()
        {
            Texture = CCTextureCache.SharedTextureCache.AddImage(fileName);
            ContentSize = new CCSize(Texture.PixelsWide / DefaultTexelToContentSizeRatio, Texture.PixelsHigh / DefaultTexelToContentSizeRatio);
        }

        public CCSprite(CCSpriteFrame spriteFrame) : this()
        {
            SpriteFrame = spriteFrame;
        }

        public CCTexture2D Texture { get; private set; }
        public CCBlendFunc BlendFunc { get; set; }
        public bool IsAntialiased { get; set; }
        public bool FlipX { get; set; }

        public CCSpriteFrame SpriteFrame
        {
            get { return _spriteFrame; }
            set
            {
                _spriteFrame = value;
                Texture = value.Texture;
                ContentSize = value.ContentSize;
            }
        }
    }

    /// <summary>
    /// A line of text in a registered font.
    /// </summary>
    public class CCLabel : CCNode
    {
        public CCLabel(string text, string fontName, float fontSize)
        {
            Text = text;
            AnchorPoint = CCPoint.AnchorMiddle;
        }

        public CCLabel(string text, string fontName, float fontSize, CCLabelFormat labelFormat) : this(text, fontName, fontSize)
        {
        }

        public CCLabel(string text, string fontName, float fontSize, CCTextAlignment horizontalAlignment) : this(text, fontName, fontSize)
        {
            HorizontalAlignment = horizontalAlignment;
        }

        public string Text { get; set; }
        public CCTextAlignment HorizontalAlignment { get; set; }
    }

    /// <summary>
    /// A node that draws shapes; it keeps none, since nothing is drawn.
    /// </summary>
    public class CCDrawNode : CCNode
    {
        public void DrawRect(CCRect rect, CCColor4B fillColor)
        {
        }
    }

    /// <summary>
    /// A particle emitter that keeps its settings; it emits nothing, so stopping and restarting it
    /// change nothing.
    /// </summary>
    public class CCParticleSystem : CCNode
    {
        public CCParticleSystem(CCPoint position)
        {
            Position = position;
        }

        public CCBlendFunc BlendFunc { get; set; }
        public bool AutoRemoveOnFinish { get; set; }
        public int TotalParticles { get; set; }
        public float Duration { get; set; }
        public float Life { get; set; }
        public float LifeVar { get; set; }
        public float Speed { get; set; }
        public float RadialAccel { get; set; }
        public float StartRadius { get; set; }
        public float StartRadiusVar { get; set; }
        public float EndRadius { get; set; }
        public float EndRadiusVar { get; set; }
        public float StartSize { get; set; }
        public float EndSize { get; set; }
        public CCPoint Gravity { get; set; }
        public CCColor4F StartColor { get; set; }
        public CCColor4F EndColor { get; set; }
        public CCTexture2D Texture { get; set; }
        public CCRect TextureRect { get; set; }

        public void StopSystem()
        {
        }

        public void ResetSystem()
        {
        }
    }

    /// <summary>
    /// A particle system drawn as quads.
    /// </summary>
    public class CCParticleSystemQuad : CCParticleSystem
    {
        public CCParticleSystemQuad(CCPoint position) : base(position)
        {
        }
    }

    /// <summary>
    /// A burst of particles outward.
    /// </summary>
    public class CCParticleExplosion : CCParticleSystemQuad
    {
        public CCParticleExplosion(CCPoint position, CCEmitterMode emitterMode) : base(position)
        {
        }
    }

    /// <summary>
    /// Particles that bloom like a flower.
    /// </summary>
    public class CCParticleFlower : CCParticleSystemQuad
    {
        public CCParticleFlower(CCPoint position, CCEmitterMode emitterMode) : base(position)
        {
        }
    }
}
