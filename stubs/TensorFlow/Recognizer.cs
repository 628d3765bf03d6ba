// Stand-in for the drawing model's inference inside TensorFlowSharp: stroke templates and the drawn input, both fitted into 64x64 and dilated, compared by overlap (Dice).
using System;
using System.Collections.Generic;

namespace TensorFlow
{
    /// <summary>
    /// Stands in for a trained network with template matching: TFGraph.Import calls Rasterize once
    /// per model line, and Score fits the fed pixels into the same 64x64 box, dilates them as the
    /// templates are, and gives each template 2 × shared ink ÷ (drawn ink + template ink). A fitted
    /// mask equal to a template's scores 1, one sharing no pixel with it scores 0, and the scores
    /// need not sum to 1 across classes.
    /// </summary>
    static class Recognizer
    {
        const int Size = 64;
        const int Margin = 4;
        const int Box = Size - 2 * Margin;
        const float LineRadius = 1.5f;

        // Strokes of points in 0..1 (y downwards), fitted into the box keeping aspect, centred, drawn ~3 px thick, then dilated.
        internal static bool[,] Rasterize(List<List<float[]>> strokes)
        {
            var image = new bool[Size, Size];
            if (strokes.Count == 0) return image;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (List<float[]> stroke in strokes)
                foreach (float[] p in stroke)
                {
                    minX = Math.Min(minX, p[0]); maxX = Math.Max(maxX, p[0]);
                    minY = Math.Min(minY, p[1]); maxY = Math.Max(maxY, p[1]);
                }
            float extent = Math.Max(Math.Max(maxX - minX, maxY - minY), 1e-6f);
            float scale = (Box - 1) / extent;
            float offsetX = Margin + (Box - 1 - (maxX - minX) * scale) / 2;
            float offsetY = Margin + (Box - 1 - (maxY - minY) * scale) / 2;
            foreach (List<float[]> stroke in strokes)
                for (int i = 0; i < stroke.Count; i++)
                {
                    float[] a = stroke[i], b = stroke[Math.Min(i + 1, stroke.Count - 1)];
                    float ax = offsetX + (a[0] - minX) * scale, ay = offsetY + (a[1] - minY) * scale;
                    float bx = offsetX + (b[0] - minX) * scale, by = offsetY + (b[1] - minY) * scale;
                    int steps = (int)Math.Ceiling(Math.Max(Math.Abs(bx - ax), Math.Abs(by - ay)) * 4) + 1;
                    for (int s = 0; s <= steps; s++)
                        Stamp(image, ax + (bx - ax) * s / steps, ay + (by - ay) * s / steps);
                }
            return Dilate(image);
        }

        static void Stamp(bool[,] image, float cx, float cy)
        {
            for (int y = (int)Math.Floor(cy - LineRadius); y <= (int)Math.Ceiling(cy + LineRadius); y++)
                for (int x = (int)Math.Floor(cx - LineRadius); x <= (int)Math.Ceiling(cx + LineRadius); x++)
                    if (x >= 0 && y >= 0 && x < Size && y < Size && (x - cx) * (x - cx) + (y - cy) * (y - cy) <= LineRadius * LineRadius)
                        image[y, x] = true;
        }

        static bool[,] Dilate(bool[,] image)
        {
            var result = new bool[Size, Size];
            for (int y = 0; y < Size; y++)
                for (int x = 0; x < Size; x++)
                    for (int dy = -1; dy <= 1 && !result[y, x]; dy++)
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            int sx = x + dx, sy = y + dy;
                            if (sx >= 0 && sy >= 0 && sx < Size && sy < Size && image[sy, sx]) { result[y, x] = true; break; }
                        }
            return result;
        }

        // Input: width*height floats, top row first, ink where value > -0.5. One Dice score per template (all 0 without ink).
        internal static float[] Score(List<bool[,]> templates, float[] pixels, int width, int height)
        {
            var scores = new float[templates.Count];
            bool[,] drawn = FitInk(pixels, width, height);
            if (drawn == null) return scores;
            int drawnCount = Count(drawn);
            for (int c = 0; c < templates.Count; c++)
            {
                bool[,] template = templates[c];
                int both = 0;
                for (int y = 0; y < Size; y++)
                    for (int x = 0; x < Size; x++)
                        if (template[y, x] && drawn[y, x]) both++;
                int total = drawnCount + Count(template);
                scores[c] = total == 0 ? 0f : 2f * both / total;
            }
            return scores;
        }

        // Crops the ink's bounding box and fits it into the box like the templates (a target pixel is ink when any source pixel under it is), then dilates.
        static bool[,] FitInk(float[] pixels, int width, int height)
        {
            int x0 = width, y0 = height, x1 = -1, y1 = -1;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (pixels[y * width + x] > -0.5f)
                    {
                        x0 = Math.Min(x0, x); x1 = Math.Max(x1, x);
                        y0 = Math.Min(y0, y); y1 = Math.Max(y1, y);
                    }
            if (x1 < 0) return null;
            int w = x1 - x0 + 1, h = y1 - y0 + 1;
            float scale = (float)Box / Math.Max(w, h);
            float offsetX = Margin + (Box - w * scale) / 2, offsetY = Margin + (Box - h * scale) / 2;
            var image = new bool[Size, Size];
            for (int ty = 0; ty < Size; ty++)
                for (int tx = 0; tx < Size; tx++)
                {
                    int sx0 = Math.Max(x0, x0 + (int)Math.Floor((tx - offsetX) / scale));
                    int sx1 = Math.Min(x1, x0 + (int)Math.Ceiling((tx + 1 - offsetX) / scale) - 1);
                    int sy0 = Math.Max(y0, y0 + (int)Math.Floor((ty - offsetY) / scale));
                    int sy1 = Math.Min(y1, y0 + (int)Math.Ceiling((ty + 1 - offsetY) / scale) - 1);
                    for (int sy = sy0; sy <= sy1 && !image[ty, tx]; sy++)
                        for (int sx = sx0; sx <= sx1; sx++)
                            if (pixels[sy * width + sx] > -0.5f) { image[ty, tx] = true; break; }
                }
            return Dilate(image);
        }

        static int Count(bool[,] image)
        {
            int n = 0;
            foreach (bool ink in image) if (ink) n++;
            return n;
        }
    }
}
