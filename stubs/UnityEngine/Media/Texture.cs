// Stand-in for UnityEngine's Texture and TextureFormat: a size; pixels live in Texture2D / RenderTexture.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }

        // Pixels are kept row by row from the bottom row up, as the engine reads them.
        internal static Color[] NewPixels(int w, int h, Color fill)
        {
            Color[] p = new Color[w * h];
            for (int i = 0; i < p.Length; i++) p[i] = fill;
            return p;
        }
    }
}
