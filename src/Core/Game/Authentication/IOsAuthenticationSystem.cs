/*
 * Signs the player in to Game Center through Unity's Social API and passes the result to the
 * caller and to analytics. Authenticate stores the callbacks and starts sign-in on the active
 * local user. AuthenticateCallback then runs either the success callback with the user id or the
 * error callback with the info text. Only success writes the HasBeenAuthenticated preference.
 * SignOff has an empty body, so IsAuthenticated keeps following the platform's own sign-in state.
 */
using System;
using Zaltanix.Core.Analytics;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenject;

namespace Zaltanix.Core.Game.Authentication
{
    public class IOsAuthenticationSystem : IAuthenticationSystem
    {
        [Inject] private IAnalyticsProvider _analyticsProvider = null;

        private Action<string> _onAuthenticationSucceed;
        private Action<string> _onAuthenticationError;

        public string SocialNetworkName
        {
            get { return "GameCenter"; }
        }
        
        public void Authenticate(Action<string> onSucceed, Action<string> onError)
        {
            _onAuthenticationSucceed = onSucceed;
            _onAuthenticationError = onError;
            
            // No platform is activated here, unlike the Android version; sign-in goes through
            // whatever Social.Active already is.
            Social.Active.localUser.Authenticate(AuthenticateCallback);
        }

        private void AuthenticateCallback(bool isSucceed, string info)
        {
            if (isSucceed)
            {
                PlayerPrefsX.SetBool("HasBeenAuthenticated", true);
                SendAutheticationSuccessAnalytic();
                _onAuthenticationSucceed.Invoke(Social.Active.localUser.id);
                return;
            }

            // The failure path leaves HasBeenAuthenticated as it was, so a true value saved by an
            // earlier success survives a failed sign-in.
            SendAuthenticationFailedAnalytic();
            _onAuthenticationError.Invoke(info);
        }
        
        public bool IsAuthenticated()
        {
            return Social.Active.localUser.authenticated;
        }
        
        public string GetUserId()
        {
            if (!IsAuthenticated()) return null;
            
            return Social.Active.localUser.id;
        }

        // Unabled to log Game Center account out programatically
        public void SignOff()
        {
        }
        
        private void SendAutheticationSuccessAnalytic()
        {
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            // The category path names Game Center, so these events stay apart from the Google Play
            // ones sent by the Android version.
            var designEvent = new DesignEvent("Success", dictionary, new string[] {"Social", "Game Center", "Authentication"});
            _analyticsProvider.SendEvent(designEvent);
        }
            
        private void SendAuthenticationFailedAnalytic()
        {
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            var designEvent = new DesignEvent("Fail", dictionary, new string[] {"Social", "Game Center", "Authentication"});
            _analyticsProvider.SendEvent(designEvent);
        }
    }
}
