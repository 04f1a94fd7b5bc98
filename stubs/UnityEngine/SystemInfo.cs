// Stands in for the Unity engine's SystemInfo: it answers from this machine.
using System;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
    }
}
