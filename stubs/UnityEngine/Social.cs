// Stands in for the Unity engine's Social: no account and no network, so every request fails.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { callback(false); }

        public static void ShowLeaderboardUI() { }
    }
}
