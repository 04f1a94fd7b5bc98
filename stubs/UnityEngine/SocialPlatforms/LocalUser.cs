// Stands in for the Unity engine's local user: there is no account, so it never signs in.
using System;

namespace UnityEngine.SocialPlatforms
{
    sealed class LocalUser : ILocalUser
    {
        public void Authenticate(Action<bool> callback) { callback(false); }
        public bool authenticated { get { return false; } }
    }
}
