// Stand-in for UnityEngine's Transform: the parent/child tree and local/world position and scale (nothing in the game rotates).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        [SerializeField] Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        /// <summary>
        /// Unity's own enumerator reads children by index as it goes rather than over a copy.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Over a snapshot, so a loop may reparent or destroy children.
            return m_Children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if ((object)newParent == m_Parent) return;
            for (Transform t = newParent; (object)t != null; t = t.m_Parent)
                if ((object)t == this) throw new InvalidOperationException("SetParent: a transform can't be its own ancestor");

            Vector3 worldPos = position;
            Vector3 worldScale = lossyScale;

            SceneManagement.SceneData oldScene = root.gameObject.m_Scene;
            if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = newParent;
            if ((object)newParent != null) newParent.m_Children.Add(this);
            else gameObject.m_Scene = oldScene;

            if (worldPositionStays)
            {
                position = worldPos;
                Vector3 ps = (object)m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            Engine.RefreshLive(gameObject);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        // A child by name, or a path of names separated by '/'.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.m_Children)
                    if (child.name == part) { next = child; break; }
                if ((object)next == null) return null;
                current = next;
            }
            return current;
        }

        public void SetAsLastSibling()
        {
            // A root transform is left where it is, whereas Unity also reorders root objects
            // within their scene.
            if ((object)m_Parent == null) return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Add(this);
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Internal here, whereas Unity's lossyScale is public and read-only.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        /// <summary>
        /// Applies scale and offset only, and is private, whereas Unity's public TransformPoint
        /// also applies rotation.
        /// </summary>
        Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalPosition + Vector3.Scale(m_LocalScale, point);
            return (object)m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = ((object)m_Parent == null ? point : m_Parent.InverseTransformPoint(point)) - m_LocalPosition;
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
