using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;
using zaltanix.json;
using Zenject;

namespace zaltanix.corebase.user
{
    /// <summary>
    /// The local player: the data the server sends for the user, refreshed by each reply that
    /// carries it.
    /// </summary>
    public class UserModel : IGameDynamicModel
    {
        [Inject] private IJsonSystem _json = null;

        public string id_user = "";
        public string clanId = "";
        public int clanLeaveDate;
        public int clanExpelDate;
        public bool isTutorialRunning;
        public int funnel = -1;
        public int first_session;
        public Dictionary<string, ReactiveProperty<int>> resources = new Dictionary<string, ReactiveProperty<int>>();

        [JsonIgnore]
        public string Id
        {
            get { return id_user; }
        }

        public void Populate(string json)
        {
            _json.PopulateObject(json, this);
        }
    }
}
