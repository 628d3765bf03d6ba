using UnityEngine;

namespace CyreVex
{
    /// <summary>
    /// The game's log. Each line is the tag followed by the message, written to the engine's
    /// console, so "[Boot]" and "Loaded" give "[Boot] Loaded".
    /// </summary>
    public static class Logger
    {
        public static void Info(object message, string tag = "")
        {
            Debug.Log(Format(message, tag));
        }

        public static void Warning(object message, string tag = "")
        {
            Debug.LogWarning(Format(message, tag));
        }

        public static void Error(object message, string tag = "")
        {
            Debug.LogError(Format(message, tag));
        }

        /// <summary>
        /// An info line that must stand out among the others; it is marked rather than raised to a
        /// warning, since nothing is wrong.
        /// </summary>
        public static void Important(object message, string tag = "")
        {
            Debug.Log("[IMPORTANT] " + Format(message, tag));
        }

        private static string Format(object message, string tag)
        {
            // A null message is written as "Null", as the engine's console does.
            string text = message != null ? message.ToString() : "Null";
            return string.IsNullOrEmpty(tag) ? text : tag + " " + text;
        }
    }
}
