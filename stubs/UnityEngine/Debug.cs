// Stand-in for UnityEngine.Debug: errors go to standard error; plain logs and warnings only when UNITY_LOG=1.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static bool _verbose { get { return Environment.GetEnvironmentVariable("UNITY_LOG") == "1"; } }

        public static void Log(object message) { if (_verbose) Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { if (_verbose) Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }
}
