// Stand-in for UnityEngine.Texture / Texture2D / TextureFormat / FilterMode / TextureWrapMode (Unity engine):
// a CPU-side pixel buffer. Rows are stored bottom-up (row 0 is the bottom row), as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Pixel layouts a texture can have; the stand-in keeps every pixel as a float Color whatever the format.
    /// </summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGBAFloat = 20,
    }

    /// <summary>
    /// How a texture is sampled between pixels.
    /// </summary>
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
    }

    /// <summary>
    /// How texture coordinates outside 0..1 are treated.
    /// </summary>
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    /// <summary>
    /// Base class of textures: size and sampling settings.
    /// </summary>
    public abstract class Texture : Object
    {
        #region Properties
        /// <summary>
        /// Width in pixels.
        /// </summary>
        public int width => m_Width;

        /// <summary>
        /// Height in pixels.
        /// </summary>
        public int height => m_Height;

        /// <summary>
        /// Sampling between pixels (Bilinear by default).
        /// </summary>
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        /// <summary>
        /// Treatment of coordinates outside the texture (Repeat by default, as in Unity).
        /// </summary>
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        #endregion

        #region Fields
        protected int m_Width;
        protected int m_Height;
        #endregion
    }

    /// <summary>
    /// A 2D texture holding its pixels as Colors, bottom row first.
    /// </summary>
    public sealed class Texture2D : Texture
    {
        #region Properties
        /// <summary>
        /// The pixel format given at creation (or set by LoadImage).
        /// </summary>
        public TextureFormat format { get => m_Format; internal set => m_Format = value; }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a RGBA32 texture with a mip chain.
        /// </summary>
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// Creates a texture of the given size and format, with or without a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Format = textureFormat;
            m_MipChain = mipChain;
            Resize(width, height);
        }

        /// <summary>
        /// Sets one pixel; coordinates outside the texture are clamped or repeated per wrapMode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)] = color;
        }

        /// <summary>
        /// Replaces all pixels of mip level 0 (bottom row first); the array must hold width*height colors.
        /// </summary>
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
                throw new ArgumentException($"SetPixels needs {m_Pixels.Length} colors.");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        /// <summary>
        /// A copy of all pixels of mip level 0, bottom row first.
        /// </summary>
        public Color[] GetPixels()
        {
            return GetPixels(0);
        }

        /// <summary>
        /// A copy of the pixels of a mip level; levels above 0 hold what the last Apply generated.
        /// </summary>
        public Color[] GetPixels(int miplevel)
        {
            if (miplevel == 0)
                return (Color[])m_Pixels.Clone();
            if (miplevel < 0 || miplevel > m_Mips.Count)
                throw new ArgumentException($"Invalid mip level {miplevel}.");
            return (Color[])m_Mips[miplevel - 1].Clone();
        }

        /// <summary>
        /// A copy of a block of pixels of mip level 0, its bottom row first.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException("GetPixels block is outside the texture.");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(m_Pixels, (y + row) * m_Width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        /// <summary>
        /// Bilinearly filtered color at normalized coordinates (u, v); pixel centers lie at (i + 0.5) / size and
        /// neighbours outside the texture are clamped or repeated per wrapMode.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f;
            float fy = v * m_Height - 0.5f;
            int x0 = (int)MathF.Floor(fx);
            int y0 = (int)MathF.Floor(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color bottom = Lerp(Pixel(x0, y0), Pixel(x0 + 1, y0), tx);
            Color top = Lerp(Pixel(x0, y0 + 1), Pixel(x0 + 1, y0 + 1), tx);
            return Lerp(bottom, top, ty);
        }

        /// <summary>
        /// Applies the pixel changes: regenerates the mip levels (each a 2x2 box average of the one below).
        /// </summary>
        public void Apply()
        {
            m_Mips.Clear();
            if (!m_MipChain)
                return;
            Color[] source = m_Pixels;
            int w = m_Width, h = m_Height;
            while (w > 1 || h > 1)
            {
                int mw = Math.Max(1, w / 2), mh = Math.Max(1, h / 2);
                Color[] mip = new Color[mw * mh];
                for (int y = 0; y < mh; y++)
                {
                    for (int x = 0; x < mw; x++)
                    {
                        int sx0 = Math.Min(2 * x, w - 1), sx1 = Math.Min(2 * x + 1, w - 1);
                        int sy0 = Math.Min(2 * y, h - 1), sy1 = Math.Min(2 * y + 1, h - 1);
                        mip[y * mw + x] = Lerp(Lerp(source[sy0 * w + sx0], source[sy0 * w + sx1], 0.5f),
                                               Lerp(source[sy1 * w + sx0], source[sy1 * w + sx1], 0.5f), 0.5f);
                    }
                }
                m_Mips.Add(mip);
                source = mip;
                w = mw;
                h = mh;
            }
        }

        /// <summary>
        /// Sets a new size; all pixels become transparent black.
        /// </summary>
        internal void Resize(int width, int height)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException($"Invalid texture size {width}x{height}.");
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
            Apply();
        }

        /// <summary>
        /// The stored pixel array itself (no copy), for the image codecs.
        /// </summary>
        internal Color[] RawPixels => m_Pixels;

        private Color Pixel(int x, int y)
        {
            return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
        }

        private int Wrap(int i, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat)
                return ((i % size) + size) % size;
            return Math.Clamp(i, 0, size - 1);
        }

        private static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        #endregion

        #region Fields
        private TextureFormat m_Format;
        private readonly bool m_MipChain;
        private Color[] m_Pixels;
        private readonly List<Color[]> m_Mips = new List<Color[]>();
        #endregion
    }
}
