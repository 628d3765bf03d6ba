// Stand-in for UnityEngine's RenderTexture: a pixel store Camera.Render draws into; `active` is what Texture2D.ReadPixels reads.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        int m_Width, m_Height;
        Color[] m_Pixels;

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width < 1 ? 1 : width;
            m_Height = height < 1 ? 1 : height;
            m_Pixels = NewPixels(m_Width, m_Height, Color.white);
        }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        // Host API: the rendered pixels, row 0 at the bottom (index = y * width + x). Writable for a host's own drawing.
        public Color[] pixels { get { return m_Pixels; } }

        // Host API: one pixel, y counted from the bottom like ReadPixels.
        public Color GetPixel(int x, int y)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return new Color(0f, 0f, 0f, 0f);
            return m_Pixels[y * m_Width + x];
        }
    }
}
