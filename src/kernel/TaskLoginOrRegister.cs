/*
 * Task that signs the local user in after a geo IP lookup, registering when there is no local user
 * id and logging in otherwise. Success publishes LoginOkEvent and completes the task. Failure
 * publishes LoginErrorEvent and leaves the task unfinished. The one exception is a failed login
 * with both ForceUserId and ForceRegister set, which falls back to registering.
 */
using zaltanix.corebase;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskLoginOrRegister : Task
    {
        [Inject] private IGameStaticModel _gameData;
        [Inject] private ICallUserController _callUserController;
        [Inject] private Zaltanix.Kernel.IMessageBusGlobalSubscriber _messageBus;
        [Inject(Id = "localplayer")] IGameDynamicModel _dynamicModel;
        [Inject] private GameSettings _gameSettings;
        [Inject] private DiContainer _zenject;
        [Inject] private CoreServerSettings _serverSettings;
        [Inject] private ICallGeoIp _callGeoIp;

        protected override void DoStart()
        {
            // The local player model gets its own Zenject injection before any server call runs.
            _zenject.Inject(_dynamicModel);

            // A failed lookup still continues with a null result, so signing in goes ahead whether
            // or not the geo IP call succeeds.
            _callGeoIp.Localize(AfterGeoIp, () => AfterGeoIp(null));
        }

        private void AfterGeoIp(GeoIpResult result)
        {
            // Only an empty id leads to registering; a null id fails the comparison and goes to
            // login. ForceUserId always takes the login path.
            if (_gameData.LocalUserId == "" && _serverSettings.ForceUserId == false)
            {
                DoRegister();
                return;
            }

            DoLogin();
        }

        protected void DoRegister()
        {
            _callUserController.Register(
                delegate()
                {
                    _messageBus.Notify(new LoginOkEvent());
                    Complete();
                },
                delegate(int result, int errorCode)
                {
                    LoginErrorEvent errorEvent = new LoginErrorEvent(result, errorCode);
                    
                    _messageBus.Notify(errorEvent);
                },
                _callGeoIp.geoData
            );
        }

        protected void DoLogin()
        {
            _callUserController.Login(
                delegate()
                {
                    _messageBus.Notify(new LoginOkEvent());
                    Complete();
                },
                delegate(int result, int errorCode)
                {
                    if (_serverSettings.ForceUserId && _serverSettings.ForceRegister)
                    {
                        DoRegister();
                        return;
                    }
                    LoginErrorEvent errorEvent = new LoginErrorEvent(result, errorCode);
                    _messageBus.Notify(errorEvent);
                },
                _callGeoIp.geoData
            );
        }
    }
}
