// Stand-in for CocosSharp's geometry, colour and option types, written for this project.
using System;

namespace CocosSharp
{
    /// <summary>
    /// A point or vector in design space, y up.
    /// </summary>
    public struct CCPoint
    {
        public static readonly CCPoint Zero = new CCPoint(0, 0);
        public static readonly CCPoint AnchorMiddle = new CCPoint(0.5f, 0.5f);
        public static readonly CCPoint AnchorMiddleTop = new CCPoint(0.5f, 1f);
        public static readonly CCPoint AnchorMiddleBottom = new CCPoint(0.5f, 0f);

        public float X;
        public float Y;

        public CCPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static CCPoint operator +(CCPoint a, CCPoint b)
        {
            return new CCPoint(a.X + b.X, a.Y + b.Y);
        }

        public static CCPoint operator -(CCPoint a, CCPoint b)
        {
            return new CCPoint(a.X - b.X, a.Y - b.Y);
        }

        public static CCPoint operator -(CCPoint a)
        {
            return new CCPoint(-a.X, -a.Y);
        }

        public static CCPoint operator *(CCPoint a, float f)
        {
            return new CCPoint(a.X * f, a.Y * f);
        }
    }

    /// <summary>
    /// A width and height in design units.
    /// </summary>
    public struct CCSize
    {
        public float Width;
        public float Height;

        public CCSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// A width and height in whole pixels, as the view's design resolution.
    /// </summary>
    public struct CCSizeI
    {
        public int Width;
        public int Height;

        public CCSizeI(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// An axis-aligned rectangle: its lower-left origin and its size.
    /// </summary>
    public struct CCRect
    {
        public static readonly CCRect Zero = new CCRect(0, 0, 0, 0);

        public CCPoint Origin;
        public CCSize Size;

        public CCRect(float x, float y, float width, float height)
        {
            Origin = new CCPoint(x, y);
            Size = new CCSize(width, height);
        }

        public float MinX => Origin.X;
        public float MinY => Origin.Y;
        public float MaxX => Origin.X + Size.Width;
        public float MaxY => Origin.Y + Size.Height;
        public CCPoint Center => new CCPoint(Origin.X + Size.Width / 2, Origin.Y + Size.Height / 2);
        public CCPoint LowerLeft => Origin;

        public bool ContainsPoint(CCPoint point)
        {
            return point.X >= MinX && point.X <= MaxX && point.Y >= MinY && point.Y <= MaxY;
        }

        public bool IntersectsRect(CCRect rect)
        {
            return !(MaxX < rect.MinX || rect.MaxX < MinX || MaxY < rect.MinY || rect.MaxY < MinY);
        }

        /// <summary>
        /// The smallest rectangle holding the given points.
        /// </summary>
        internal static CCRect Enclosing(CCPoint[] points)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (var p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            return new CCRect(minX, minY, maxX - minX, maxY - minY);
        }
    }

    /// <summary>
    /// An opaque colour, a byte a channel.
    /// </summary>
    public struct CCColor3B
    {
        public static readonly CCColor3B White = new CCColor3B(255, 255, 255);
        public static readonly CCColor3B Yellow = new CCColor3B(255, 255, 0);
        public static readonly CCColor3B Orange = new CCColor3B(255, 127, 0);
        public static readonly CCColor3B Red = new CCColor3B(255, 0, 0);

        public byte R;
        public byte G;
        public byte B;

        public CCColor3B(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
    }

    /// <summary>
    /// A colour with alpha, a byte a channel.
    /// </summary>
    public struct CCColor4B
    {
        public static readonly CCColor4B Black = new CCColor4B(0, 0, 0);

        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public CCColor4B(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }
    }

    /// <summary>
    /// A colour with alpha, 0 to 1 a channel.
    /// </summary>
    public struct CCColor4F
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public CCColor4F(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public CCColor4F(CCColor3B color) : this(color.R / 255f, color.G / 255f, color.B / 255f, 1f)
        {
        }
    }

    /// <summary>
    /// How a sprite blends with what lies under it; kept, never used, since nothing is drawn.
    /// </summary>
    public struct CCBlendFunc
    {
        public static readonly CCBlendFunc NonPremultiplied = new CCBlendFunc();
    }

    /// <summary>
    /// How the design resolution fits the screen.
    /// </summary>
    public enum CCViewResolutionPolicy
    {
        ShowAll
    }

    /// <summary>
    /// How a label's glyphs are made.
    /// </summary>
    public enum CCLabelFormat
    {
        SpriteFont
    }

    /// <summary>
    /// Horizontal alignment of a label's text.
    /// </summary>
    public enum CCTextAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// How a particle system moves its particles.
    /// </summary>
    public enum CCEmitterMode
    {
        Gravity,
        Radius
    }

    /// <summary>
    /// The engine's random numbers, on System.Random.
    /// </summary>
    public static class CCRandom
    {
        private static Random _random = new Random();

        public static void Randomize(int seed)
        {
            _random = new Random(seed);
        }

        public static float Float_0_1()
        {
            return (float)_random.NextDouble();
        }

        public static float GetRandomFloat(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }

        /// <summary>
        /// Both bounds included.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            return _random.Next(min, max + 1);
        }
    }
}
