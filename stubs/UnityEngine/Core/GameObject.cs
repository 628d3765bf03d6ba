// Stand-in for UnityEngine's GameObject: components, active state, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Builds an object that registers with Engine, takes the scene and build flag current at
    /// creation, and adds its Transform to the component list. SetActive reports a change to
    /// Engine.RefreshLive. SendMessage and Find act only on objects marked m_Live, and component
    /// lookups skip components that are no longer alive.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Live;           // active in hierarchy, not destroyed, not under a held prefab: messages run
        internal bool m_HeldPrefab;     // a root kept by Engine.Prefab (or a copy being made)
        internal bool m_HeldByBuild;    // made while a scene is built: wakes when the whole scene is there
        internal bool m_Dying;          // Destroy is under way
        internal SceneManagement.SceneData m_Scene;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform)) { }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            m_Scene = SceneManagement.SceneManager.SceneForNewObjects();
            m_HeldByBuild = SceneManagement.SceneManager.IsBuilding;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value ?? "Untagged"; }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.RefreshLive(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: " + componentType + " is not a component type");
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
                return m_Transform.GetType() == componentType ? m_Transform : Engine.ReplaceTransform(this, componentType);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            return Engine.AttachComponent(this, c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t && c.IsAlive) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && c.IsAlive) return c;
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        // To every script of the object; an error when none has the method, as the engine reports.
        public void SendMessage(string methodName, object value)
        {
            if (!m_Live) return;
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || !c.IsAlive) continue;
                if (Messages.TrySend(c, methodName, value)) received = true;
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                string first = path.Split('/')[0];
                string rest = path.Substring(first.Length).TrimStart('/');
                foreach (GameObject root in Engine.LiveRoots())
                {
                    if (root.name != first) continue;
                    Transform found = rest.Length == 0 ? root.transform : root.transform.Find(rest);
                    if ((object)found != null && found.gameObject.m_Live) return found.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.m_Live && go.name == name) return go;
            return null;
        }
    }
}
