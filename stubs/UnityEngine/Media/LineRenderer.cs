// Stand-in for UnityEngine's LineRenderer: a polyline's points, widths (start/end, curve) and colours, drawn by Camera.Render.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LineTextureMode
    {
        Stretch = 0,
        Tile = 1,
        DistributePerSegment = 2,
        RepeatPerSegment = 3,
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;
        [SerializeField] AnimationCurve m_WidthCurve;
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] Color m_EndColor = Color.white;
        [SerializeField] LineTextureMode m_TextureMode;
        [SerializeField] int m_NumCornerVertices;

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                int n = value < 0 ? 0 : value;
                while (m_Positions.Count > n) m_Positions.RemoveAt(m_Positions.Count - 1);
                while (m_Positions.Count < n) m_Positions.Add(new Vector3(0f, 0f, 0f));
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count) throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds");
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Count) throw new IndexOutOfRangeException("LineRenderer.GetPosition index out of bounds");
            return m_Positions[index];
        }

        // Copies min(positionCount, array length) points; returns how many.
        public int GetPositions(Vector3[] positions)
        {
            if (positions == null) throw new ArgumentNullException("positions");
            int n = Math.Min(positions.Length, m_Positions.Count);
            for (int i = 0; i < n; i++) positions[i] = m_Positions[i];
            return n;
        }

        // Sets the first min(positionCount, array length) points (positionCount itself is not changed).
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) throw new ArgumentNullException("positions");
            int n = Math.Min(positions.Length, m_Positions.Count);
            for (int i = 0; i < n; i++) m_Positions[i] = positions[i];
        }

        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; m_WidthCurve = null; } }
        public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; m_WidthCurve = null; } }

        // The width along the line (time 0..1 = fraction of its length); unset: start/end widths.
        public AnimationCurve widthCurve
        {
            get { return m_WidthCurve ?? AnimationCurve.Linear(0f, m_StartWidth, 1f, m_EndWidth); }
            set { m_WidthCurve = value; }
        }

        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public Color endColor { get { return m_EndColor; } set { m_EndColor = value; } }
        /// <summary>
        /// Texture mode and corner vertices are only stored here and Camera's drawing ignores both,
        /// while Unity uses them to build the line mesh.
        /// </summary>
        public LineTextureMode textureMode { get { return m_TextureMode; } set { m_TextureMode = value; } }
        public int numCornerVertices { get { return m_NumCornerVertices; } set { m_NumCornerVertices = value; } }

        // Drops points closer than `tolerance` (world units) to the simplified line (Ramer-Douglas-Peucker).
        public void Simplify(float tolerance)
        {
            int n = m_Positions.Count;
            if (n < 3) return;
            bool[] keep = new bool[n];
            keep[0] = keep[n - 1] = true;
            var stack = new Stack<(int, int)>();
            stack.Push((0, n - 1));
            while (stack.Count > 0)
            {
                var (a, b) = stack.Pop();
                if (b - a < 2) continue;
                float maxD = -1f;
                int idx = -1;
                for (int i = a + 1; i < b; i++)
                {
                    float d = DistanceToSegment(m_Positions[i], m_Positions[a], m_Positions[b]);
                    if (d > maxD) { maxD = d; idx = i; }
                }
                if (maxD > tolerance)
                {
                    keep[idx] = true;
                    stack.Push((a, idx));
                    stack.Push((idx, b));
                }
            }
            var kept = new List<Vector3>();
            for (int i = 0; i < n; i++) if (keep[i]) kept.Add(m_Positions[i]);
            m_Positions = kept;
        }

        static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            float abx = b.x - a.x, aby = b.y - a.y, abz = b.z - a.z;
            float apx = p.x - a.x, apy = p.y - a.y, apz = p.z - a.z;
            float len2 = abx * abx + aby * aby + abz * abz;
            float t = len2 > 0f ? (apx * abx + apy * aby + apz * abz) / len2 : 0f;
            if (t < 0f) t = 0f; else if (t > 1f) t = 1f;
            float dx = apx - abx * t, dy = apy - aby * t, dz = apz - abz * t;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        // For Camera.Render: the width at fraction t of the line's length, in world units.
        internal float WidthAt(float t, Keyframe[] keys)
        {
            float w;
            if (keys != null && keys.Length > 0)
            {
                if (t <= keys[0].time) w = keys[0].value;
                else if (t >= keys[keys.Length - 1].time) w = keys[keys.Length - 1].value;
                else
                {
                    w = keys[keys.Length - 1].value;
                    for (int i = 1; i < keys.Length; i++)
                    {
                        if (t <= keys[i].time)
                        {
                            float span = keys[i].time - keys[i - 1].time;
                            float u = span > 0f ? (t - keys[i - 1].time) / span : 1f;
                            // Keys are joined by straight lines here and their tangents are
                            // ignored, whereas Unity's AnimationCurve uses the tangents between
                            // keys.
                            w = keys[i - 1].value + (keys[i].value - keys[i - 1].value) * u;
                            break;
                        }
                    }
                }
            }
            else w = m_StartWidth + (m_EndWidth - m_StartWidth) * t;
            return w;
        }

        internal Keyframe[] WidthKeys { get { return m_WidthCurve != null ? m_WidthCurve.keys : null; } }

        internal List<Vector3> Points { get { return m_Positions; } }
    }
}
