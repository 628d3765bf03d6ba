using UnityEngine;

/// <summary>
/// Resizes textures on the CPU.
/// </summary>
public static class TextureScale
{
    /// <summary>
    /// Nearest-neighbour scale of src into a new width x height texture of the same format; each
    /// target pixel takes the source pixel its centre falls on. src is left unchanged.
    /// </summary>
    public static void Point(Texture2D src, int width, int height, out Texture2D result)
    {
        Color[] srcPixels = src.GetPixels();
        int srcWidth = src.width;
        int srcHeight = src.height;
        Color[] pixels = new Color[width * height];

        for (int y = 0; y < height; y++)
        {
            // Rows and columns are mapped from the pixel centres, e.g. 128 columns into 64 take
            // columns 1, 3, 5 ...
            int sy = Mathf.Min(srcHeight - 1, (int)((y + 0.5f) * srcHeight / height));
            for (int x = 0; x < width; x++)
            {
                int sx = Mathf.Min(srcWidth - 1, (int)((x + 0.5f) * srcWidth / width));
                pixels[y * width + x] = srcPixels[sy * srcWidth + sx];
            }
        }

        result = new Texture2D(width, height, src.format, false);
        result.SetPixels(pixels);
        result.Apply();
    }
}
