// Stand-in for UnityEngine.SceneManagement: scenes are host-registered build actions, loaded on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        public string name;
        public bool isLoaded;
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data == null ? null : m_Data.name; } }

        public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }
    }

    public static class SceneManager
    {
        sealed class Pending
        {
            public string name;
            public bool unload;
            public LoadSceneMode mode;
            public SceneData scene;
            public AsyncOperation operation;
        }

        static readonly Dictionary<string, Action> s_Registered = new Dictionary<string, Action>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static SceneData s_Active;
        static SceneData s_Building;

        internal static readonly SceneData s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };

        static SceneManager() { ResetScenes(); }

        // Host: what LoadScene(sceneName) builds. Objects the action makes belong to that scene and wake when it is done.
        public static void Register(string sceneName, Action build)
        {
            s_Registered[sceneName] = build;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_Pending.Add(new Pending { name = sceneName, mode = mode, operation = new AsyncOperation() });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = s_Loaded.Find(s => s.name == sceneName);
            if (scene == null) throw new ArgumentException("Scene to unload is invalid");
            Pending p = new Pending { name = sceneName, unload = true, scene = scene, operation = new AsyncOperation() };
            s_Pending.Add(p);
            return p.operation;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_Loaded.Find(s => s.name == name));
        }

        // ---- the stand-in's own ----

        internal static bool IsBuilding { get { return s_Building != null; } }

        internal static SceneData SceneForNewObjects() { return s_Building ?? s_Active; }

        internal static void ResetScenes()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Building = null;
            s_Active = new SceneData { name = "Untitled", isLoaded = true };
            s_Loaded.Add(s_Active);
        }

        // Called by Engine.Step: the loads and unloads asked for since the last frame.
        internal static void ProcessPending()
        {
            Pending[] work = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Pending p in work)
            {
                if (p.unload) Unload(p.scene);
                else Load(p.name, p.mode);
                p.operation.Finish();
            }
        }

        static void Unload(SceneData scene)
        {
            foreach (GameObject root in Engine.SceneRoots(scene)) Engine.DestroyNow(root, true);
            scene.isLoaded = false;
            s_Loaded.Remove(scene);
            if (s_Active == scene) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in s_Loaded.ToArray()) Unload(old);

            SceneData scene = new SceneData { name = name };
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = scene;

            Action build;
            // Here a name that was never registered still gives an empty, loaded scene that
            // becomes active, whereas Unity logs an error and loads nothing for a scene not added
            // to the build.
            if (s_Registered.TryGetValue(name, out build))
            {
                SceneData outer = s_Building;
                s_Building = scene;
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { s_Building = outer; }
            }
            scene.isLoaded = true;

            // Everything is there: wake what the build made (roots first-made first), as the engine does after a load.
            List<GameObject> made = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.m_HeldByBuild) { go.m_HeldByBuild = false; made.Add(go); }
            foreach (GameObject go in made)
                if ((object)go.transform.parent == null && !go.m_Destroyed) Engine.RefreshLive(go);
        }
    }
}
