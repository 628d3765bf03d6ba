using UnityEngine;

namespace CyreVex
{
    /// <summary>
    /// The device's key-value store, on top of PlayerPrefs. Every change is saved at once, so a
    /// value set just before the app is killed is still there on the next launch.
    /// </summary>
    public static class OfflineData
    {
        /// <summary>
        /// True for a key set by any of the setters, whatever its value.
        /// </summary>
        public static bool ContainsKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Booleans are kept as the ints 1 and 0, so SetBool(key, false) still makes the key exist.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
