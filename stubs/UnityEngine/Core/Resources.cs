// Stand-in for UnityEngine's Resources: Load answers what the host registered under a path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        // Host: what Load(path) answers.
        public static void Register(string path, Object asset)
        {
            s_Assets[Normalize(path)] = asset;
        }

        static string Normalize(string path) { return path.Replace('\\', '/').Trim('/'); }

        public static Object Load(string path)
        {
            Object asset;
            return s_Assets.TryGetValue(Normalize(path), out asset) && asset != null ? asset : null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            if (asset == null) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            // A prefab asked for by one of its components.
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// Unloads nothing and returns an operation that is already done, whereas Unity frees
        /// unreferenced assets asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }

        internal static void ResetRegistry() { s_Assets.Clear(); }
    }
}
