// Stand-in for UnityEngine's ScriptableObject: data assets made with CreateInstance (Awake and OnEnable run at creation).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Messages.Call(so, "Awake", Array.Empty<object>(), true, false);
            Messages.Call(so, "OnEnable", Array.Empty<object>(), true, false);
            return so;
        }
    }
}
