// Stand-in for UnityEngine's Texture2D: a CPU pixel store with GetPixel(s)/SetPixel(s), ReadPixels from RenderTexture.active, PNG encode/decode (BigGustave).
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        int m_Width, m_Height;
        TextureFormat m_Format;
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Format = textureFormat;
            Init(width, height);
        }

        void Init(int w, int h)
        {
            m_Width = w < 1 ? 1 : w;
            m_Height = h < 1 ? 1 : h;
            m_Pixels = NewPixels(m_Width, m_Height, new Color(1f, 1f, 1f, 1f));
        }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }
        public TextureFormat format { get { return m_Format; } }

        public Color GetPixel(int x, int y)
        {
            x = x < 0 ? 0 : (x >= m_Width ? m_Width - 1 : x);
            y = y < 0 ? 0 : (y >= m_Height ? m_Height - 1 : y);
            return m_Pixels[y * m_Width + x];
        }

        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = Store(color);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            if (colors.Length != m_Pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = Store(colors[i]);
        }

        public void Apply() { }

        // Copies a block of RenderTexture.active (the screen, i.e. Camera.main's picture, when none is active)
        // into this texture at (destX, destY); both y from the bottom.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            if (src == null) src = Camera.RenderScreen();
            int sx = (int)source.x, sy = (int)source.y;
            int w = (int)source.width, h = (int)source.height;
            Color[] sp = src.pixels;
            int sw = src.width, sh = src.height;
            for (int j = 0; j < h; j++)
            {
                int ry = sy + j, dy = destY + j;
                if (ry < 0 || ry >= sh || dy < 0 || dy >= m_Height) continue;
                for (int i = 0; i < w; i++)
                {
                    int rx = sx + i, dx = destX + i;
                    if (rx < 0 || rx >= sw || dx < 0 || dx >= m_Width) continue;
                    m_Pixels[dy * m_Width + dx] = Store(sp[ry * sw + rx]);
                }
            }
        }

        // The format without alpha keeps colours opaque.
        Color Store(Color c)
        {
            if (m_Format == TextureFormat.RGB24) c.a = 1f;
            return c;
        }

        static byte ToByte(float v)
        {
            if (v <= 0f) return 0;
            if (v >= 1f) return 255;
            return (byte)Math.Round(v * 255f);
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = m_Format != TextureFormat.RGB24;
            // Always RGBA (opaque without alpha): for an RGB image of few colours the library picks a palette whose rows
            // come out a byte short at odd widths, which no reader opens. The engine loads any PNG as RGBA too.
            var builder = BigGustave.PngBuilder.Create(m_Width, m_Height, true);
            for (int y = 0; y < m_Height; y++)
            {
                int row = m_Height - 1 - y; // PNG rows go top-down
                for (int x = 0; x < m_Width; x++)
                {
                    Color c = m_Pixels[y * m_Width + x];
                    builder.SetPixel(new BigGustave.Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), alpha ? ToByte(c.a) : (byte)255, false), x, row);
                }
            }
            using (var ms = new MemoryStream())
            {
                builder.Save(ms, null);
                return ms.ToArray();
            }
        }

        // Replaces size and pixels with the PNG's; false (texture unchanged) when the bytes are not a PNG.
        public bool LoadImage(byte[] data)
        {
            BigGustave.Png png;
            try
            {
                if (data == null || data.Length == 0) return false;
                png = BigGustave.Png.Open(data, (BigGustave.IChunkVisitor)null);
            }
            catch (Exception)
            {
                return false;
            }
            m_Format = png.HasAlphaChannel ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Init(png.Width, png.Height);
            for (int row = 0; row < m_Height; row++)
            {
                int y = m_Height - 1 - row;
                for (int x = 0; x < m_Width; x++)
                {
                    BigGustave.Pixel p = png.GetPixel(x, row);
                    m_Pixels[y * m_Width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, png.HasAlphaChannel ? p.A / 255f : 1f);
                }
            }
            return true;
        }

        // Decoding helper for bundles and downloads: a new texture from PNG bytes, or null.
        internal static Texture2D FromPng(byte[] data, string name)
        {
            var tex = new Texture2D(1, 1);
            if (!tex.LoadImage(data)) return null;
            tex.name = name ?? "";
            return tex;
        }
    }
}
