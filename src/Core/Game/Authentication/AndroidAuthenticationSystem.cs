/*
 * Signs the player in to Google Play Games through Unity's Social API. It reports the result to
 * the caller, to analytics and to a saved HasBeenAuthenticated preference. Authenticate stores the
 * two callbacks, activates the Play Games platform and starts sign-in. AuthenticateCallback later
 * runs one of those callbacks depending on the result. IsAuthenticated and GetUserId read the
 * active local user, and SignOff signs out and sets the preference to false.
 */
using System;
using Zaltanix.Core.Analytics;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenject;

namespace Zaltanix.Core.Game.Authentication
{
    public class AndroidAuthenticationSystem : IAuthenticationSystem
    {
        [Inject] private IAnalyticsProvider _analyticsProvider = null;

        private Action<string> _onAuthenticationSucceed;
        private Action<string> _onAuthenticationError;
        
        public string SocialNetworkName
        {
            get { return "GooglePlay"; }
        }
        
        public void Authenticate(Action<string> onSucceed, Action<string> onError)
        {
            // The callbacks are kept in fields because the result arrives later in
            // AuthenticateCallback; a second call before that replaces them.
            _onAuthenticationSucceed = onSucceed;
            _onAuthenticationError = onError;
            
            PlayGamesPlatform.Activate();
            // The cast relies on Activate having made Play Games the active social platform; with
            // any other platform active it would throw InvalidCastException.
            var user = (PlayGamesLocalUser)Social.Active.localUser;
            user.Authenticate(AuthenticateCallback, false);
        }

        void AuthenticateCallback(bool isSucceed, string info)
        {
            if (isSucceed)
            {
                // On success the preference is written and the analytics event is sent before the
                // caller's callback runs, so that callback already sees the flag set; it receives
                // the local user's id.
                PlayerPrefsX.SetBool("HasBeenAuthenticated", true);
                SendAutheticationSuccessAnalytic();
                _onAuthenticationSucceed.Invoke(Social.Active.localUser.id);
                return;
            }

            // Failure sets the preference to false, whereas the iOS version leaves it unchanged.
            PlayerPrefsX.SetBool("HasBeenAuthenticated", false);
            SendAuthenticationFailedAnalytic();
            _onAuthenticationError.Invoke(info);
        }

        public bool IsAuthenticated()
        {
            return Social.Active.localUser.authenticated;
        }
        
        public string GetUserId()
        {
            // Returns null instead of an id while no user is signed in.
            if (!IsAuthenticated()) return null;
            
            return Social.Active.localUser.id;
        }

        public void SignOff()
        {
            PlayGamesPlatform.Instance.SignOut();
            PlayerPrefsX.SetBool("HasBeenAuthenticated", false);
        }
        
        private void SendAutheticationSuccessAnalytic()
        {
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            var designEvent = new DesignEvent("Success", dictionary, new string[] {"Social", "Google Play Game Services", "Authentication"});
            _analyticsProvider.SendEvent(designEvent);
        }
            
        private void SendAuthenticationFailedAnalytic()
        {
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            var designEvent = new DesignEvent("Fail", dictionary, new string[] {"Social", "Google Play Game Services", "Authentication"});
            _analyticsProvider.SendEvent(designEvent);
        }
    }
}
