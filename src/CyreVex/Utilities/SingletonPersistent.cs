using UnityEngine;

namespace CyreVex.Utilities
{
    /// <summary>
    /// Like <see cref="SingletonMonoBehavior{T}"/>, and kept across scene loads. The first instance
    /// to wake becomes Instance; any later one destroys its own GameObject.
    /// </summary>
    public class SingletonPersistent<T> : MonoBehaviour where T : Component
    {
        public static T Instance { get; private set; }

        public virtual void Awake()
        {
            if (Instance == null)
            {
                Instance = this as T;
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }

    /// <summary>
    /// A persistent singleton that needs no scene object: reading Instance before one exists
    /// creates a GameObject named after T with a T on it.
    /// </summary>
    public class SingletonPersistentAutoCreate<T> : MonoBehaviour where T : Component
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    // AddComponent runs Awake at once, which makes the new component the instance.
                    new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return _instance;
            }
        }

        public virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }
}
