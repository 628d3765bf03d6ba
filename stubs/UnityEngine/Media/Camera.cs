// Stand-in for UnityEngine's Camera: orthographic maths between screen, viewport and world, and Render() drawing the live LineRenderers over white into targetTexture.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] RenderTexture m_TargetTexture;

        // The first enabled camera on an active object tagged MainCamera, else the first such camera at all.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if ((object)first == null) first = c;
                }
                // Falling back to a camera without the MainCamera tag is this stub's own
                // behaviour; Unity's Camera.main gives null when no enabled camera carries that
                // tag.
                return first;
            }
        }

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        float Aspect { get { int h = pixelHeight; return h > 0 ? (float)pixelWidth / h : 1f; } }
        float HalfWidth { get { return m_OrthographicSize * Aspect; } }

        /// <summary>
        /// Only the camera's position enters this maths: its rotation and projection mode are
        /// ignored and the view is always orthographic, whereas Unity applies the full transform
        /// and projects in perspective unless the camera is set to orthographic.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float hw = HalfWidth, hh = m_OrthographicSize;
            return new Vector3(
                hw != 0f ? (position.x - c.x) / (2f * hw) + 0.5f : 0.5f,
                hh != 0f ? (position.y - c.y) / (2f * hh) + 0.5f : 0.5f,
                position.z - c.z);
        }


        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            int w = pixelWidth, h = pixelHeight;
            float vx = w > 0 ? position.x / w : 0f, vy = h > 0 ? position.y / h : 0f;
            Vector3 c = transform.position;
            return new Vector3(c.x + (vx - 0.5f) * 2f * HalfWidth, c.y + (vy - 0.5f) * 2f * m_OrthographicSize, c.z + position.z);
        }

        // Clears the target to white and draws every live, active, enabled LineRenderer, lowest sortingOrder first.
        public void Render()
        {
            // With no target texture this stub draws nothing, while Unity's Render then draws to
            // the screen.
            if (m_TargetTexture == null) return;
            Draw(m_TargetTexture);
        }

        // What the screen shows (for ReadPixels with no active RenderTexture): Camera.main's picture at screen size.
        internal static RenderTexture RenderScreen()
        {
            var rt = new RenderTexture(Screen.width, Screen.height, 24);
            Camera cam = main;
            if (cam != null)
            {
                RenderTexture saved = cam.m_TargetTexture;
                cam.m_TargetTexture = rt;
                try { cam.Draw(rt); } finally { cam.m_TargetTexture = saved; }
            }
            return rt;
        }

        void Draw(RenderTexture rt)
        {
            int W = rt.width, H = rt.height;
            Color[] px = rt.pixels;
            // The clear colour here is fixed white and only LineRenderers are drawn, whereas Unity
            // clears by the camera's clear flags and background colour and draws every visible
            // renderer.
            for (int i = 0; i < px.Length; i++) px[i] = Color.white;

            var lines = new List<LineRenderer>();
            foreach (LineRenderer lr in FindObjectsOfType<LineRenderer>())
            {
                if (lr.enabled && lr.gameObject.activeInHierarchy && lr.positionCount >= 2) lines.Add(lr);
            }
            // Stable order: sorting order, then creation.
            lines.Sort((a, b) => a.sortingOrder != b.sortingOrder ? a.sortingOrder.CompareTo(b.sortingOrder) : a.GetInstanceID().CompareTo(b.GetInstanceID()));

            float pixelsPerUnit = m_OrthographicSize > 0f ? H / (2f * m_OrthographicSize) : 0f;
            int[] stamp = new int[W * H];
            int lineNo = 0;
            foreach (LineRenderer lr in lines)
            {
                lineNo++;
                DrawLine(lr, px, stamp, lineNo, W, H, pixelsPerUnit);
            }
        }

        void DrawLine(LineRenderer lr, Color[] px, int[] stamp, int lineNo, int W, int H, float ppu)
        {
            List<Vector3> pts = lr.Points;
            int n = pts.Count;
            float[] sx = new float[n], sy = new float[n], along = new float[n];
            for (int i = 0; i < n; i++)
            {
                Vector3 v = WorldToViewportPoint(pts[i]);
                sx[i] = v.x * W;
                sy[i] = v.y * H;
                along[i] = i == 0 ? 0f : along[i - 1] + Dist(pts[i - 1], pts[i]);
            }
            float total = along[n - 1];

            Keyframe[] keys = lr.WidthKeys;
            if (keys != null)
            {
                keys = (Keyframe[])keys.Clone();
                Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
            }
            float[] radius = new float[n];
            for (int i = 0; i < n; i++)
            {
                float t = total > 0f ? along[i] / total : (n > 1 ? (float)i / (n - 1) : 0f);
                radius[i] = Math.Max(0f, lr.WidthAt(t, keys)) * ppu * 0.5f;
            }

            Color c0 = lr.startColor, c1 = lr.endColor;
            for (int s = 0; s + 1 < n; s++)
            {
                float ax = sx[s], ay = sy[s], bx = sx[s + 1], by = sy[s + 1];
                float ra = radius[s], rb = radius[s + 1];
                float rmax = Math.Max(ra, rb);
                int x0 = Math.Max(0, (int)Math.Floor(Math.Min(ax, bx) - rmax));
                int x1 = Math.Min(W - 1, (int)Math.Ceiling(Math.Max(ax, bx) + rmax));
                int y0 = Math.Max(0, (int)Math.Floor(Math.Min(ay, by) - rmax));
                int y1 = Math.Min(H - 1, (int)Math.Ceiling(Math.Max(ay, by) + rmax));
                float dx = bx - ax, dy = by - ay;
                float len2 = dx * dx + dy * dy;
                float ta = total > 0f ? along[s] / total : 0f, tb = total > 0f ? along[s + 1] / total : 1f;
                for (int y = y0; y <= y1; y++)
                {
                    float cy = y + 0.5f;
                    for (int x = x0; x <= x1; x++)
                    {
                        int idx = y * W + x;
                        if (stamp[idx] == lineNo) continue;
                        float cx = x + 0.5f;
                        float u = len2 > 0f ? ((cx - ax) * dx + (cy - ay) * dy) / len2 : 0f;
                        if (u < 0f) u = 0f; else if (u > 1f) u = 1f;
                        float qx = ax + dx * u - cx, qy = ay + dy * u - cy;
                        float r = ra + (rb - ra) * u;
                        if (r < 0.5f) r = 0.5f; // a hairline still covers a pixel
                        if (qx * qx + qy * qy > r * r) continue;
                        stamp[idx] = lineNo;
                        float t = ta + (tb - ta) * u;
                        Color col = new Color(c0.r + (c1.r - c0.r) * t, c0.g + (c1.g - c0.g) * t, c0.b + (c1.b - c0.b) * t, c0.a + (c1.a - c0.a) * t);
                        px[idx] = Blend(px[idx], col);
                    }
                }
            }
        }

        static float Dist(Vector3 a, Vector3 b)
        {
            float x = a.x - b.x, y = a.y - b.y, z = a.z - b.z;
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }

        static Color Blend(Color dst, Color src)
        {
            float a = src.a;
            if (a >= 1f) return new Color(src.r, src.g, src.b, 1f);
            if (a <= 0f) return dst;
            return new Color(src.r * a + dst.r * (1f - a), src.g * a + dst.g * (1f - a), src.b * a + dst.b * (1f - a), a + dst.a * (1f - a));
        }
    }
}
