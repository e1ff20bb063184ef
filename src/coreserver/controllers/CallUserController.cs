using System;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.controllers
{
    public interface ICallUserController
    {
        void Register(Action onOk, Action<int, int> onError, GeoIpResult geoData);
        void Login(Action onOk, Action<int, int> onError, GeoIpResult geoData);
    }

    /// <summary>
    /// Registers or logs the user in. On success the device keeps the user id, the server settings
    /// take the session, and the server's clock is noted; the player's data from the reply has
    /// already gone into the local player.
    /// </summary>
    public class CallUserController : ICallUserController
    {
        [Inject] private CallFactory _callFactory = null;
        [Inject] private IGameStaticModel _gameData = null;
        [Inject] private CoreServerSettings _serverSettings = null;
        [Inject] private ServerTimeController _serverTime = null;
        [Inject(Id = "localplayer")] private UserModel _player = null;

        public void Register(Action onOk, Action<int, int> onError, GeoIpResult geoData)
        {
            Send(_callFactory.Create<CallRegister>(), onOk, onError, geoData);
        }

        public void Login(Action onOk, Action<int, int> onError, GeoIpResult geoData)
        {
            CallLogin call = _callFactory.Create<CallLogin>();
            call.callParameters["id_user"] = _gameData.LocalUserId;
            Send(call, onOk, onError, geoData);
        }

        private void Send(CallRegister call, Action onOk, Action<int, int> onError, GeoIpResult geoData)
        {
            if (geoData != null)
            {
                call.callParameters["country"] = geoData.country;
            }

            call.Call(reply =>
            {
                _gameData.LocalUserId = _player.id_user;
                _serverSettings.session = call.session;
                if (call.time > 0)
                {
                    _serverTime.SetServerTimestamp(call.time);
                }

                onOk();
            }, reply => onError(reply.result, reply.errorCode));
        }
    }
}
