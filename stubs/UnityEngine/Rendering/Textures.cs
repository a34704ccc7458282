// Stand-in for UnityEngine (Unity rendering): Texture, Texture2D and RenderTexture holding real pixel
// arrays (row 0 at the bottom, as in Unity). Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        R16 = 9,
        RFloat = 18
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public class Texture : Object
    {
        int m_width;
        int m_height;
        // Null while every pixel has the fill colour (a cleared target), so large targets cost nothing until drawn into.
        Color[] m_pixels;
        Color m_fill;

        public virtual int width
        {
            get { return m_width; }
            set { Resize(value, m_height); }
        }

        public virtual int height
        {
            get { return m_height; }
            set { Resize(m_width, value); }
        }

        internal void Resize(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = null;
        }

        internal Color GetPixelAt(int x, int y)
        {
            return m_pixels == null ? m_fill : m_pixels[y * m_width + x];
        }

        internal void SetPixelAt(int x, int y, Color color)
        {
            if (m_pixels == null)
            {
                m_pixels = new Color[m_width * m_height];
                Array.Fill(m_pixels, m_fill);
            }
            m_pixels[y * m_width + x] = color;
        }

        internal void Fill(Color color)
        {
            m_pixels = null;
            m_fill = color;
        }

        // Copies another texture's pixels, scaling by nearest pixel when the sizes differ.
        internal void CopyFrom(Texture source)
        {
            if (source.m_pixels == null)
            {
                Fill(source.m_fill);
                return;
            }
            if (source.m_width == m_width && source.m_height == m_height)
            {
                m_pixels = (Color[])source.m_pixels.Clone();
                return;
            }
            for (int y = 0; y < m_height; y++)
                for (int x = 0; x < m_width; x++)
                    SetPixelAt(x, y, source.GetPixelAt(x * source.m_width / m_width, y * source.m_height / m_height));
        }

        internal Color[] CopyPixels()
        {
            Color[] result = new Color[m_width * m_height];
            if (m_pixels == null)
                Array.Fill(result, m_fill);
            else
                Array.Copy(m_pixels, result, result.Length);
            return result;
        }

        internal void SetAll(Color[] colors)
        {
            if (colors.Length != m_width * m_height)
                throw new ArgumentException("Array size must be at least width*height");
            m_pixels = (Color[])colors.Clone();
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        /// <summary>
        /// The format and mipChain arguments are ignored: every texture here stores full Color
        /// values with no mip levels, while Unity allocates the requested format and mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        // Out-of-range coordinates wrap around (Unity's default Repeat wrap mode).
        public Color GetPixel(int x, int y)
        {
            return GetPixelAt(Wrap(x, width), Wrap(y, height));
        }

        public void SetPixel(int x, int y, Color color)
        {
            SetPixelAt(Wrap(x, width), Wrap(y, height), color);
        }

        static int Wrap(int v, int size)
        {
            return ((v % size) + size) % size;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = GetPixelAt(x + i, y + j);
            return result;
        }

        /// <summary>
        /// miplevel is ignored and level 0 is always read; Unity reads the requested mip level,
        /// which is smaller above level 0.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            return GetPixels(x, y, blockWidth, blockHeight);
        }

        public void SetPixels(Color[] colors)
        {
            SetAll(colors);
        }

        public Color32[] GetPixels32()
        {
            Color[] colors = CopyPixels();
            Color32[] result = new Color32[colors.Length];
            for (int i = 0; i < colors.Length; i++)
                result[i] = colors[i];
            return result;
        }

        public Color32[] GetPixels32(int miplevel)
        {
            return GetPixels32();
        }

        // Copies the rectangle from the active render target (the screen, blank black, when none)
        // to destX, destY; pixels outside either texture are skipped.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            int srcWidth = from != null ? from.width : Screen.width, srcHeight = from != null ? from.height : Screen.height;
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    int x = sx + i, y = sy + j, dx = destX + i, dy = destY + j;
                    if (x < 0 || y < 0 || x >= srcWidth || y >= srcHeight || dx < 0 || dy < 0 || dx >= width || dy >= height)
                        continue;
                    SetPixelAt(dx, dy, from != null ? from.GetPixelAt(x, y) : Color.black);
                }
            }
        }

        /// <summary>
        /// Empty: Unity uploads pending pixel changes to the GPU here, but in this stub SetPixel
        /// and SetPixels already change what every read returns.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            Resize(width, height);
        }

        /// <summary>
        /// depth and format are ignored; Unity allocates a depth buffer and the requested pixel
        /// format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            Resize(width, height);
        }

        public static RenderTexture active { get; set; }

        // Frees the texture's GPU memory; there is none here.
        public void Release()
        {
        }
    }
}
