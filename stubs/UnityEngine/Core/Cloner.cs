// Stand-in for the engine's Instantiate: copies a hierarchy and its serialized fields, pointing inner references at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();

        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

            GameObject source = original as GameObject;
            if ((object)source == null && original is Component comp) source = comp.gameObject;
            if ((object)source == null)
            {
                // An asset (ScriptableObject, texture...): a new instance with the serialized fields.
                Object asset = (Object)NewInstance(original.GetType());
                map[original] = asset;
                CopyFields(original, asset, map);
                asset.name = original.name + "(Clone)";
                return asset;
            }

            GameObject root = CopyTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);

            root.m_HeldPrefab = false;
            Engine.RefreshLive(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType());
            if ((object)parent == null)
            {
                copy.m_HeldPrefab = true;   // nothing runs until the whole copy is made
                Engine.RefreshLive(copy);
            }
            else
            {
                copy.transform.SetParent(parent, false);
            }
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;

            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = (Component)NewInstance(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledSilently(b.enabled);
                Engine.AttachComponent(copy, cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_Children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static object NewInstance(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // Fields the engine serializes: public or [SerializeField], not static, readonly, const or [NonSerialized].
        internal static IEnumerable<FieldInfo> SerializedFields(Type type, Type stopAt)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != stopAt; t = t.BaseType) chain.Add(t);
            chain.Reverse();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType(), typeof(Object)))
            {
                object v = CopyValue(f.GetValue(from), f.FieldType, map, 0);
                if (!ReferenceEquals(v, Skip)) f.SetValue(to, v);
            }
        }

        // Whether the engine keeps a plain class or struct by value ([Serializable], or an event).
        internal static bool IsSerializableValue(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            if (t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsSerializable || typeof(Events.UnityEventBase).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
        {
            // A null list, array or plain serializable object stays null in the copy; Unity's
            // serializer keeps no null for these fields without SerializeReference and gives the
            // clone an empty list or array or a default instance.
            if (v == null) return null;
            if (v is Object uo)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            // The copy follows the value's runtime type; Unity's serializer, without
            // SerializeReference, goes by the field's declared type, so a derived object in a
            // base-typed field would come back as the base type there.
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > 10) return Skip;
            if (t.IsArray)
            {
                Array src = (Array)v;
                if (src.Rank != 1) return Skip;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object e = CopyValue(src.GetValue(i), t.GetElementType(), map, depth + 1);
                    if (!ReferenceEquals(e, Skip)) dst.SetValue(e, i);
                }
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList dst = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object item in src)
                {
                    object e = CopyValue(item, et, map, depth + 1);
                    dst.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return dst;
            }
            if (!IsSerializableValue(t)) return Skip;
            object copy = t.IsValueType ? v : NewInstance(t);   // a boxed struct is already a copy
            foreach (FieldInfo f in SerializedFields(t, null))
            {
                object fv = CopyValue(f.GetValue(v), f.FieldType, map, depth + 1);
                if (!ReferenceEquals(fv, Skip)) f.SetValue(copy, fv);
            }
            return copy;
        }
    }
}
