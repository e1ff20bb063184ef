using System;

namespace Zaltanix.Core.Game.Authentication
{
    /// <summary>
    /// Sign-in with the platform's social network.
    /// </summary>
    public interface IAuthenticationSystem
    {
        string SocialNetworkName { get; }

        /// <summary>
        /// onSucceed gets the signed-in user's id; onError the service's message.
        /// </summary>
        void Authenticate(Action<string> onSucceed, Action<string> onError);
        bool IsAuthenticated();

        /// <summary>
        /// Null when nobody is signed in.
        /// </summary>
        string GetUserId();
        void SignOff();
    }
}
