// Stand-in for the engine's script messaging: finds Awake/Start/Update/... and SendMessage targets by reflection at any access level.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Invokes instance methods by name through reflection, caching per type and name each method
    /// of that name with at most one parameter, from the component's own class upward. Pick takes
    /// the first whose parameter count matches and whose parameter accepts the argument (null fits
    /// reference types), else the first parameterless one. Exceptions come unwrapped; Send and
    /// TrySend log them and start an IEnumerator result as a coroutine, Send only while the object
    /// is live.
    /// </summary>
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> s_Cache = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

        // Instance methods of that name with 0 or 1 parameter, nearest class first (a private method in a base class counts).
        static MethodInfo[] Candidates(Type type, string name)
        {
            return s_Cache.GetOrAdd((type, name), key =>
            {
                System.Collections.Generic.List<MethodInfo> found = new System.Collections.Generic.List<MethodInfo>();
                for (Type t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                        if (m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) found.Add(m);
                return found.ToArray();
            });
        }

        static MethodInfo Pick(Type type, string name, object[] args)
        {
            MethodInfo fallback = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == args.Length)
                {
                    if (ps.Length == 0) return m;
                    Type pt = ps[0].ParameterType;
                    if (args[0] == null ? !pt.IsValueType : pt.IsInstanceOfType(args[0])) return m;
                }
                else if (ps.Length == 0 && fallback == null)
                {
                    fallback = m;
                }
            }
            return fallback;
        }

        static object[] ArgsFor(MethodInfo m, object[] args)
        {
            return m.GetParameters().Length == 0 ? Array.Empty<object>() : args;
        }

        // Calls a method by name; exceptions are logged (catch) or passed on. A missing method returns null, or throws when asked.
        public static object Call(object target, string name, object[] args, bool catchExceptions, bool throwIfMissing)
        {
            MethodInfo m = Pick(target.GetType(), name, args);
            if (m == null)
            {
                if (throwIfMissing) throw new MissingMethodException(target.GetType().Name, name);
                return null;
            }
            if (!catchExceptions)
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, ArgsFor(m, args), null);
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, ArgsFor(m, args), null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
                return null;
            }
        }

        // An engine message (Awake, OnEnable, Start, OnApplicationPause(bool)...): an IEnumerator result runs as a coroutine.
        public static void Send(Component c, string name, params object[] args)
        {
            if (Candidates(c.GetType(), name).Length == 0) return;
            object result = Call(c, name, args, true, false);
            if (result is IEnumerator routine && c is MonoBehaviour mb && mb.gameObject.m_Live)
                mb.StartCoroutine(routine);
        }

        // SendMessage: true when the component had a receiver.
        public static bool TrySend(Component c, string name, object value)
        {
            object[] args = value == null ? Array.Empty<object>() : new object[] { value };
            MethodInfo m = Pick(c.GetType(), name, args);
            if (m == null && value == null)
            {
                foreach (MethodInfo cand in Candidates(c.GetType(), name))
                    if (cand.GetParameters().Length == 1) { m = cand; args = new object[] { DefaultOf(cand.GetParameters()[0].ParameterType) }; break; }
            }
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, ArgsFor(m, args), null);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Debug.LogException(e, c);
            }
            return true;
        }

        static object DefaultOf(Type t)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }
    }
}
