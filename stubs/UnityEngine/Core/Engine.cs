// Stand-in for the engine's player loop: the host steps frames and the stand-in runs the scripts' messages in the engine's order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();

        // ---- host API ----

        // Destroys every object without messages and clears all engine state.
        public static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                go.m_Live = false;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Components.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            while (s_Posted.TryDequeue(out _)) { }
            SceneManagement.SceneManager.ResetScenes();
            Resources.ResetRegistry();
            Input.SetTouches();
            Time.ResetClock();
            Application.ResetState();
            Debug.ClearLogs();
            PlayerPrefs.Reload();
        }

        // One frame of the player loop.
        public static void Step(float seconds = 1f / 30f)
        {
            Action action;
            while (s_Posted.TryDequeue(out action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }

            Time.Advance(seconds);
            SceneManagement.SceneManager.ProcessPending();

            // Start, before the first Update of each behaviour.
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Started || !c.m_Awoken || !IsRunning(c)) continue;
                c.m_Started = true;
                Messages.Send(c, "Start");
            }

            // Update and LateUpdate passes run here but no FixedUpdate pass exists, unlike Unity's
            // player loop, which also sends FixedUpdate on its fixed timestep.
            foreach (Component c in s_Components.ToArray())
                if (c.m_Started && IsRunning(c)) Messages.Send(c, "Update");

            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.ReadyAfterUpdate) co.Advance();

            foreach (Component c in s_Components.ToArray())
                if (c.m_Started && IsRunning(c)) Messages.Send(c, "LateUpdate");

            // Animators tick after LateUpdate in this stub; in Unity the Animator is evaluated
            // between Update and LateUpdate, so LateUpdate can override animated values.
            foreach (Component c in s_Components.ToArray())
                if (c is Animator animator && IsRunning(c)) animator.Tick();

            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.WaitsForEndOfFrame) co.Advance();

            // Due destructions run after the end-of-frame coroutines here; Unity carries out
            // Destroy after the Update loop and before rendering, so ahead of code waiting on
            // WaitForEndOfFrame.
            DestroyDue();
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_Objects.RemoveAll(go => go.m_Destroyed);
        }

        // Steps until that much simulated (unscaled) time has passed.
        public static void Run(float seconds, float frame = 1f / 30f)
        {
            float end = Time.time + seconds;
            while (Time.time < end - frame * 0.001f) Step(Math.Min(frame, end - Time.time));
        }

        // Steps until done() is true (checked before each frame); false when maxSeconds passed first.
        public static bool RunUntil(Func<bool> done, float maxSeconds, float frame = 1f / 30f)
        {
            float end = Time.time + maxSeconds;
            while (!done())
            {
                if (Time.time >= end) return false;
                Step(frame);
            }
            return true;
        }

        public static void SendApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }

        public static void SendApplicationFocus(bool focus) { SendToAll("OnApplicationFocus", focus); }

        static void SendToAll(string message, bool value)
        {
            foreach (Component c in s_Components.ToArray())
                if (c is MonoBehaviour && IsRunning(c)) Messages.Send(c, message, value);
        }

        // Thread-safe: runs on the game thread at the start of the next Step.
        public static void Post(Action action)
        {
            if (action != null) s_Posted.Enqueue(action);
        }

        // A held prefab root: it and its children run nothing and are not found until Instantiate copies them.
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_HeldPrefab = true;
            go.m_Scene = null;
            RefreshLive(go);
            return go;
        }

        // ---- the stand-in's own bookkeeping ----

        static bool IsRunning(Component c)
        {
            return !c.m_Destroyed && c.m_GameObject.m_Live && c.IsSwitchedOn;
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            go.m_Live = go.m_ActiveSelf && !go.m_HeldPrefab && !go.m_HeldByBuild;
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_Objects.ToArray();
        }

        internal static IEnumerable<GameObject> LiveRoots()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go.m_Live && (object)go.transform.m_Parent == null) yield return go;
        }

        internal static IEnumerable<GameObject> SceneRoots(SceneManagement.SceneData scene)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && (object)go.transform.m_Parent == null && go.m_Scene == scene) yield return go;
        }

        internal static IEnumerable<T> FindLive<T>() where T : Object
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Live) continue;
                if (go is T g) yield return g;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is T t && !c.m_Destroyed) yield return t;
            }
        }

        internal static Component AttachComponent(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            s_Components.Add(c);
            if (go.m_Live) Activate(c);
            return c;
        }

        // AddComponent<RectTransform> on a plain object: the RectTransform takes the Transform's place.
        internal static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = go;
            t.localPosition = old.localPosition;
            t.localScale = old.localScale;
            t.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            foreach (Transform child in old.m_Children) { child.m_Parent = t; t.m_Children.Add(child); }
            old.m_Children.Clear();
            old.m_Destroyed = true;
            go.m_Components[go.m_Components.IndexOf(old)] = t;
            go.m_Transform = t;
            s_Components.Add(t);
            return t;
        }

        // Brings the subtree's message state in line with its active state: Awake/OnEnable or OnDisable, parents first.
        internal static void RefreshLive(GameObject go)
        {
            Transform parent = go.m_Transform.m_Parent;
            bool parentLive = (object)parent == null ? !go.m_HeldPrefab && !go.m_HeldByBuild : parent.m_GameObject.m_Live;
            RefreshNode(go, parentLive);
        }

        static void RefreshNode(GameObject go, bool parentLive)
        {
            bool live = parentLive && go.m_ActiveSelf && !go.m_Destroyed && !go.m_Dying;
            if (live != go.m_Live)
            {
                go.m_Live = live;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (go.m_Live != live) break;   // a message switched it back
                    if (c.m_Destroyed) continue;
                    if (live) Activate(c);
                    else Deactivate(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                RefreshNode(child.m_GameObject, go.m_Live);
        }

        static void Activate(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Send(c, "Awake");
            }
            if (!c.m_Destroyed && c.m_GameObject.m_Live && c.IsSwitchedOn && !c.m_EnableCalled)
            {
                c.m_EnableCalled = true;
                Messages.Send(c, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (c.m_EnableCalled)
            {
                c.m_EnableCalled = false;
                Messages.Send(c, "OnDisable");
            }
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void OnBehaviourSwitched(Behaviour b)
        {
            if (b.m_Destroyed || (object)b.m_GameObject == null || !b.m_GameObject.m_Live || !b.m_Awoken) return;
            if (b.enabled && !b.m_EnableCalled)
            {
                b.m_EnableCalled = true;
                Messages.Send(b, "OnEnable");
            }
            else if (!b.enabled && b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                Messages.Send(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void DestroyDue()
        {
            for (int round = 0; round < 10; round++)
            {
                List<KeyValuePair<Object, float>> due = s_PendingDestroy.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key, true);
            }
        }

        internal static void DestroyNow(Object obj, bool messages)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.m_Dying) return;
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree) g.m_Dying = true;
                if (messages)
                {
                    RefreshLive(go);  // OnDisable through the subtree, coroutines stopped
                    foreach (GameObject g in tree)
                        foreach (Component c in g.m_Components.ToArray())
                            if (c.m_Awoken && !c.m_Destroyed) Messages.Send(c, "OnDestroy");
                }
                Transform parent = go.m_Transform.m_Parent;
                if ((object)parent != null) parent.m_Children.Remove(go.m_Transform);
                foreach (GameObject g in tree)
                {
                    g.m_Live = false;
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components)
                    {
                        c.m_Destroyed = true;
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (messages)
                {
                    if (c.m_EnableCalled) { c.m_EnableCalled = false; Messages.Send(c, "OnDisable"); }
                    if (c.m_Awoken) Messages.Send(c, "OnDestroy");
                }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, into);
        }
    }
}
