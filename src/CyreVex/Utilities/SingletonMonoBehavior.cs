/*
 * Singleton<T> lazily constructs a plain object on the first read of Instance.
 * SingletonMonoBehavior<T> keeps the first component to run Awake and destroys the GameObject of
 * any later copy.
 */
using UnityEngine;

namespace CyreVex.Utilities
{
    public class Singleton<T> where T : new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (Singleton<T>._instance == null)
                {
                    Singleton<T>._instance = new T();
                }
                return Singleton<T>._instance;
            }
        }
    }

    public class SingletonMonoBehavior<T> : MonoBehaviour where T : Component
    {
		public static T Instance { get; private set; }

		/// <summary>
		/// Subclasses that override Awake must call this base method, or Instance is never set.
		/// </summary>
		public virtual void Awake()
        {
            if (Instance == null)
            {
                Instance = this as T;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }
}
