// Stand-in for the game engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms) as
// Game Center serves it; no sign-in service is reached. The local user signs in as a stand-in
// player unless a test sets Refuse.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public class LocalUserStandIn : ILocalUser
    {
        public static bool Refuse { get; set; }

        public bool authenticated { get; protected set; }
        public string id { get; protected set; }

        public void Authenticate(Action<bool, string> callback)
        {
            authenticated = !Refuse;
            id = Refuse ? null : "standin-player";
            callback(authenticated, Refuse ? "Sign-in refused" : null);
        }
    }

    public class LocalPlatformStandIn : ISocialPlatform
    {
        public ILocalUser localUser { get; } = new LocalUserStandIn();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new LocalPlatformStandIn();
    }

    public enum RuntimePlatform { LinuxEditor, Android, IPhonePlayer }
}
