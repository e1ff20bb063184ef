// Stand-in for the Google Play Games sign-in service; no sign-in service is reached. Activated, it
// becomes the engine's active social platform; its local user signs in as a stand-in player unless
// a test sets Refuse.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public static bool Refuse { get; set; }

        public bool authenticated { get; private set; }
        public string id { get; private set; }

        public void Authenticate(Action<bool, string> callback) => Authenticate(callback, false);

        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            authenticated = !Refuse;
            id = Refuse ? null : "standin-play-player";
            callback(authenticated, Refuse ? "Sign-in refused" : null);
        }

        internal void SignOut()
        {
            authenticated = false;
            id = null;
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        private readonly PlayGamesLocalUser _user = new PlayGamesLocalUser();

        public ILocalUser localUser => _user;

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut() => _user.SignOut();
    }
}
