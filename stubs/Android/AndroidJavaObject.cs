// Stand-in for UnityEngine's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI): Java class names are routed to small C# stand-ins.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string ClassName;
        // The stand-in behind the Java object: a JavaStandIn, a string, an object[] (Java array); null for a class.
        internal readonly object Instance;

        public AndroidJavaObject(string className, params object[] args) : this(className, JavaClasses.New(className, Unwrap(args)), true) { }

        internal AndroidJavaObject(string className, object instance, bool standIn)
        {
            ClassName = className;
            Instance = instance;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)Invoke(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            JavaClasses.CallStatic(ClassName, methodName, Unwrap(args));
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)JavaClasses.CallStatic(ClassName, methodName, Unwrap(args));
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)JavaClasses.GetStatic(ClassName, fieldName);
        }

        /// <summary>
        /// Does nothing here, unlike Unity, whose Dispose releases the JNI reference the object
        /// holds.
        /// </summary>
        public void Dispose() { }

        object Invoke(string methodName, object[] args)
        {
            var target = Instance as JavaStandIn;
            if (target == null) throw JavaClasses.NoSuchMethod(ClassName, methodName);
            return target.Call(methodName, Unwrap(args));
        }

        // Java objects passed as arguments reach the stand-ins as what they stand for.
        static object[] Unwrap(object[] args)
        {
            var result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                var javaObject = args[i] as AndroidJavaObject;
                result[i] = javaObject != null && !(javaObject is AndroidJavaClass) ? javaObject.Instance : args[i];
            }
            return result;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Accepts any class name without looking the class up, unlike Unity, which throws when the
        /// Java class cannot be found.
        /// </summary>
        public AndroidJavaClass(string className) : base(className, null, true) { }
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// Always gives 0 without attaching anything, where Unity attaches the calling thread to
        /// the Java VM and returns the JNI result code.
        /// </summary>
        public static int AttachCurrentThread()
        {
            return 0;
        }
    }

    // A Java object's behaviour in C#; answers Java objects as AndroidJavaObject.
    abstract class JavaStandIn
    {
        internal abstract object Call(string method, object[] args);
    }

    // The Java classes the game reaches: constructors, static methods and static fields.
    static class JavaClasses
    {
        static readonly AndroidJavaObject currentActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity", new ActivityStandIn(), true);

        internal static object New(string className, object[] args)
        {
            switch (className)
            {
                case "java.lang.String": return (string)args[0];
                case "co.cyrevex.cyrevexsdk.AndroidSDK": return new NativeSdkStandIn();
                case "co.cyrevex.cyrevexsdk.IAPHelper": return new BillingHelperStandIn();
                default: throw new Exception("java.lang.ClassNotFoundException: " + className);
            }
        }

        internal static object CallStatic(string className, string method, object[] args)
        {
            if (className == "java.lang.reflect.Array" && method == "newInstance")
                return new AndroidJavaObject("[Ljava.lang.Object;", new object[(int)args[1]], true);
            if (className == "java.lang.reflect.Array" && method == "set")
            {
                ((object[])args[0])[(int)args[1]] = args[2];
                return null;
            }
            throw NoSuchMethod(className, method);
        }

        internal static object GetStatic(string className, string field)
        {
            if (className == "com.unity3d.player.UnityPlayer" && field == "currentActivity") return currentActivity;
            throw new Exception("java.lang.NoSuchFieldError: " + className + "." + field);
        }

        /// <summary>
        /// Java errors surface as plain System.Exception carrying the Java error name, unlike
        /// Unity, which raises them as AndroidJavaException.
        /// </summary>
        internal static Exception NoSuchMethod(string className, string method)
        {
            return new Exception("java.lang.NoSuchMethodError: " + className + "." + method);
        }
    }

    // The game's activity; its application context has nothing the game calls.
    class ActivityStandIn : JavaStandIn
    {
        static readonly AndroidJavaObject applicationContext = new AndroidJavaObject("android.app.Application", new ContextStandIn(), true);

        internal override object Call(string method, object[] args)
        {
            if (method == "getApplicationContext") return applicationContext;
            throw JavaClasses.NoSuchMethod("com.unity3d.player.UnityPlayerActivity", method);
        }
    }

    class ContextStandIn : JavaStandIn
    {
        internal override object Call(string method, object[] args)
        {
            throw JavaClasses.NoSuchMethod("android.app.Application", method);
        }
    }

    // The game's native SDK: the country is the machine's region (empty when the machine has none: invariant "IV").
    class NativeSdkStandIn : JavaStandIn
    {
        internal override object Call(string method, object[] args)
        {
            if (method != "GetCountryCode") throw JavaClasses.NoSuchMethod("co.cyrevex.cyrevexsdk.AndroidSDK", method);
            string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            return region == "IV" ? "" : region;
        }
    }
}
