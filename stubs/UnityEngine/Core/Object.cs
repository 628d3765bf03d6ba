// Stand-in for UnityEngine's Object: names, ids, destroyed-equals-null, Destroy, Instantiate, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Ids come from an atomically incremented counter and serve as hashes; ==, Equals and bool
    /// treat destroyed objects as null via IsAlive. Destroy calls skip those and defer to Engine,
    /// DontDestroyOnLoad reassigns the root's scene, and Instantiate and finds defer to Cloner and
    /// Engine.
    /// </summary>
    public class Object
    {
        static int s_NextId;

        readonly int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? ""; }
        }

        public int GetInstanceID() { return m_InstanceId; }

        public override int GetHashCode() { return m_InstanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if ((object)o == null && other != null) return false;
            return this == o;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // A destroyed object (or a component of a destroyed game object) counts as null.
        internal virtual bool IsAlive { get { return !m_Destroyed; } }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || !o.IsAlive;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component c) go = c.gameObject;
            if ((object)go == null) return;
            go.transform.root.gameObject.m_Scene = SceneManagement.SceneManager.s_DontDestroy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Engine.FindLive<T>()) return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return new List<T>(Engine.FindLive<T>()).ToArray();
        }
    }
}
