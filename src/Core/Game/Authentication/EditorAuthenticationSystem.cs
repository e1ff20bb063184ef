/*
 * Simulates a social sign-in without calling any platform: success or failure depends only on the
 * _forceEditorSocial flag. A successful sign-in reports the fixed id in _forcedEditorSocialUserId.
 * Authenticate answers synchronously through the given callbacks. SignOff only clears the local
 * _authenticated flag and leaves the HasBeenAuthenticated preference unchanged.
 */
using System;
using Zaltanix.Core.Game.Base.Warehouses;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.Core.Game.Authentication
{
    public class EditorAuthenticationSystem : IAuthenticationSystem
    {
        private string _forcedEditorSocialUserId = "forcedSocialUserId000001";
        
        private bool _forceEditorSocial;
        
        private Action<string> _onAuthenticationSucceed;
        private Action<string> _onAuthenticationError;

        private bool _authenticated;

        public string SocialNetworkName
        {
            get { return "Editor"; }
        }

        public void Authenticate(Action<string> OnSucceed, Action<string> OnError)
        {
            _onAuthenticationSucceed = OnSucceed;
            _onAuthenticationError = OnError;
            // _authenticated copies the flag at sign-in so SignOff can drop it while
            // _forceEditorSocial stays set.
            _authenticated = _forceEditorSocial;

            if (_forceEditorSocial)
            { 
                PlayerPrefsX.SetBool("HasBeenAuthenticated", true);
                // GetUserId is called after _authenticated is set above; called before,
                // IsAuthenticated would be false and the callback would get null.
                _onAuthenticationSucceed?.Invoke(GetUserId());
            }
            else
            _onAuthenticationError?.Invoke("Force user social is false, so authentication error");
        }

        public bool IsAuthenticated()
        {
            // Both flags must be true, because SignOff clears only _authenticated.
            return _forceEditorSocial && _authenticated;
        }
        
         public string GetUserId()
        {
            if (!IsAuthenticated()) return null;
            if (_forceEditorSocial) return _forcedEditorSocialUserId;
            else return null;
        }

        public void SignOff()
        {
            _authenticated = false;
        }
    }
}
