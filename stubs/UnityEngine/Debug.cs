// Stands in for the Unity engine's Debug: each message is a line on writer (Console.Out if unset),
// warnings and errors with a prefix.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static TextWriter writer;

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void Break() { }

        static void Write(string prefix, object message)
        {
            (writer ?? Console.Out).WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }
}
