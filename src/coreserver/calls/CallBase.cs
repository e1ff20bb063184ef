using System;
using System.Collections.Generic;
using zaltanix.corebase;
using zaltanix.coreserver.engine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// A server call: the command and parameters sent, and the reply's fields filled back in by the
    /// web call engine. Subclasses add their parameters and the reply fields they read; the other
    /// fields of a successful reply are the player's data and go into the local player.
    /// </summary>
    public class CallBase
    {
        public enum ePriority
        {
            PRIORITY_NOW,
            PRIORITY_URGENT,
            PRIORITY_NORMAL
        }

        [JsonIgnore] public ePriority priority = ePriority.PRIORITY_NORMAL;
        [JsonIgnore] public string command;
        [JsonIgnore] public Dictionary<string, object> callParameters = new Dictionary<string, object>();
        [JsonIgnore] public int leftTries;

        public int result;
        public int errorCode;

        [Inject] private IWebCallEngine _webCallEngine = null;
        [InjectOptional(Id = "localplayer")] private IGameDynamicModel _localPlayer = null;

        [JsonExtensionData] private IDictionary<string, JToken> _playerData = null;

        private Action<CallBase> _onSuccess;
        private Action<CallBase> _onError;

        public virtual void Call(Action<CallBase> onSuccess, Action<CallBase> onError)
        {
            _onSuccess = onSuccess;
            _onError = onError;
            _webCallEngine.AddNewCall(this);
        }

        protected void Set(string name, object value)
        {
            callParameters[name] = value;
        }

        protected T Get<T>(string name)
        {
            object value;
            return callParameters.TryGetValue(name, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Calls back error when the reply is a server error, as the web call engine judges it,
        /// and success otherwise.
        /// </summary>
        public virtual void ProcessResult()
        {
            bool isError = WebCallJsonEngine.IsServerReplyError(this);
            if (!isError && _localPlayer != null && _playerData != null && _playerData.Count > 0)
            {
                _localPlayer.Populate(JsonConvert.SerializeObject(_playerData));
            }

            Action<CallBase> callback = isError ? _onError : _onSuccess;
            if (callback != null)
            {
                callback(this);
            }
        }
    }

    /// <summary>
    /// Makes calls through the container, so each is injected.
    /// </summary>
    public class CallFactory
    {
        [Inject] private DiContainer _container = null;

        public T Create<T>() where T : CallBase
        {
            return _container.Instantiate<T>();
        }
    }
}
