// Stand-in for UnityEngine's AssetBundle. The stand-in's bundle format is a zip: each entry is an asset named by its lower-case path.
// TextAsset = the entry's bytes/text; Texture2D/Sprite = a PNG entry; GameObject = a blank held prefab named after the entry;
// Material / ScriptableObject types (e.g. TMP_FontAsset) = a plain new instance named after the entry.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // entry path (lower case, '/' separated) -> bytes
        readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>();
        readonly List<string> m_Order = new List<string>();
        // loaded assets, one per (entry, kind), so repeated loads give the same object
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        AssetBundle() { }

        // Opens zip bytes as a bundle; null (with an error logged, as the engine does) when they are not a bundle.
        internal static AssetBundle Open(byte[] data, string name)
        {
            var bundle = new AssetBundle();
            bundle.name = name ?? "";
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(data ?? new byte[0], false), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/") || e.FullName.EndsWith("\\")) continue;
                        string path = e.FullName.Replace('\\', '/').ToLowerInvariant();
                        using (var s = e.Open())
                        using (var ms = new MemoryStream())
                        {
                            s.CopyTo(ms);
                            if (!bundle.m_Entries.ContainsKey(path)) bundle.m_Order.Add(path);
                            bundle.m_Entries[path] = ms.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle '" + bundle.name + "'.");
                return null;
            }
            return bundle;
        }

        public string[] GetAllAssetNames()
        {
            return m_Order.ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (type == null) throw new ArgumentNullException("type");
            foreach (string path in Match(name))
            {
                Object o = Load(path, type);
                if (o != null) return o;
            }
            return null;
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            var list = new List<T>();
            foreach (string path in Match(name))
            {
                T o = Load(path, typeof(T)) as T;
                if (o != null) { list.Add(o); break; }
            }
            return list.ToArray();
        }

        public Object[] LoadAllAssets(Type type)
        {
            var list = new List<Object>();
            foreach (string path in m_Order)
            {
                if (!Fits(path, type)) continue;
                Object o = Load(path, type);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        // Unload(true) also destroys what was loaded from it; the bundle itself then counts as null.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Loaded.Values)
                {
                    if (o != null) DestroyImmediate(o);
                }
            }
            m_Loaded.Clear();
            m_Entries.Clear();
            m_Order.Clear();
            DestroyImmediate(this);
        }

        // Entry paths a name stands for: the full lower-case path, else the file name without (or with) extension.
        IEnumerable<string> Match(string name)
        {
            string n = name.Replace('\\', '/').ToLowerInvariant();
            if (m_Entries.ContainsKey(n)) yield return n;
            foreach (string path in m_Order)
            {
                if (path == n) continue;
                string file = path.Substring(path.LastIndexOf('/') + 1);
                int dot = file.LastIndexOf('.');
                string stem = dot > 0 ? file.Substring(0, dot) : file;
                if (stem == n || file == n) yield return path;
            }
        }

        static string Ext(string path)
        {
            string file = path.Substring(path.LastIndexOf('/') + 1);
            int dot = file.LastIndexOf('.');
            return dot >= 0 ? file.Substring(dot).ToLowerInvariant() : "";
        }

        static bool IsImage(string path)
        {
            string e = Ext(path);
            return e == ".png" || e == ".jpg" || e == ".jpeg";
        }

        // Whether an entry is an asset of this type when listing all of them.
        static bool Fits(string path, Type type)
        {
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture)) return IsImage(path);
            if (type == typeof(TextAsset)) return !IsImage(path) && Ext(path) != ".prefab" && Ext(path) != ".mat";
            if (type == typeof(GameObject)) return Ext(path) == ".prefab";
            if (type == typeof(Material)) return Ext(path) == ".mat";
            return true;
        }

        // The entry as an asset of `type` (the base Object type: chosen by extension); null when it cannot be one.
        Object Load(string path, Type type)
        {
            if (type == typeof(Object))
            {
                string e = Ext(path);
                if (IsImage(path)) type = typeof(Texture2D);
                else if (e == ".prefab") type = typeof(GameObject);
                else if (e == ".mat") type = typeof(Material);
                else type = typeof(TextAsset);
            }
            if (type == typeof(Texture)) type = typeof(Texture2D);

            string key = path + "|" + type.FullName;
            Object found;
            if (m_Loaded.TryGetValue(key, out found) && found != null) return found;

            string file = path.Substring(path.LastIndexOf('/') + 1);
            int dot = file.LastIndexOf('.');
            string stem = dot > 0 ? file.Substring(0, dot) : file;
            byte[] data = m_Entries[path];

            Object made = null;
            if (type == typeof(TextAsset))
            {
                made = TextAsset.FromBytes(data, stem);
            }
            else if (type == typeof(Texture2D))
            {
                made = Texture2D.FromPng(data, stem);
            }
            else if (type == typeof(Sprite))
            {
                Texture2D tex = Load(path, typeof(Texture2D)) as Texture2D;
                if (tex != null)
                {
                    Sprite s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    s.name = stem;
                    made = s;
                }
            }
            else if (type == typeof(GameObject))
            {
                made = Engine.Prefab(stem);
            }
            else if (type == typeof(Material))
            {
                made = new Material(Shader.Find("Standard"));
                made.name = stem;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = stem;
                TMPro.TMP_FontAsset font = so as TMPro.TMP_FontAsset;
                if (font != null && font.material == null)
                {
                    font.material = new Material(Shader.Find("TextMeshPro/Distance Field"));
                    font.material.name = stem + " Material";
                }
                made = so;
            }
            if (made != null) m_Loaded[key] = made;
            return made;
        }
    }
}
