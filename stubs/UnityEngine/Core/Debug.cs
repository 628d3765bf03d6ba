// Stand-in for UnityEngine's Debug: logs to a writer the host picks and keeps the lines for tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        // Where log lines go (null = silent).
        public static TextWriter Output { get; set; } = Console.Out;

        // "Log: ...", "Warning: ...", "Error: ..." lines, in order (cleared by Engine.Reset).
        public static List<string> Logs { get; } = new List<string>();

        static void Write(string kind, object message)
        {
            string line = kind + ": " + (message == null ? "Null" : message.ToString());
            lock (s_Lock)
            {
                Logs.Add(line);
                TextWriter w = Output;
                if (w != null) w.WriteLine(line);
            }
        }

        internal static void ClearLogs()
        {
            lock (s_Lock) Logs.Clear();
        }

        public static void Log(object message) { Write("Log", message); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the message to that object in
        /// the Editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            lock (s_Lock)
            {
                Logs.Add("Error: " + exception.GetType().Name + ": " + exception.Message);
                TextWriter w = Output;
                if (w != null) w.WriteLine("Error: " + exception);
            }
        }
    }
}
