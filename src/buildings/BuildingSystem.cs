using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.buildingservice;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace zaltanix.buildings
{
    public class BuildingSystem
    {
        [Inject] private IWarehouse<Building> _buildings = null;
        [Inject] private ServerTimeController _serverTime = null;
        [Inject] private CallFactory _callFactory = null;

        /// <summary>
        /// The template's build time for that level less the seconds since the build started, by
        /// the server clock; 0 or less once the time is up.
        /// </summary>
        public int CalculateBuildRemainingTime(string id, int level)
        {
            Building building = _buildings.Find(id);
            int buildTime = building.Template.build_times[level - 1];
            return buildTime - (_serverTime.GetServerTimestamp() - building.Data.buildStartTime);
        }

        /// <summary>
        /// The building stops building; with notifyServer the server is told.
        /// </summary>
        public void FinishBuild(string id, bool notifyServer)
        {
            Building building = _buildings.Find(id);
            building.Data.isBuilding = false;

            if (notifyServer)
            {
                CallFinishBuild call = _callFactory.Create<CallFinishBuild>();
                call.Id = id;
                call.Time = _serverTime.GetServerTimestamp();
                call.Call(null, null);
            }
        }
    }
}

namespace zaltanix.coreserver.calls.buildingservice
{
    public class CallFinishBuild : CallWithTime
    {
        public CallFinishBuild()
        {
            command = "building/finish";
        }

        [Newtonsoft.Json.JsonIgnore] public string Id { get { return Get<string>("id"); } set { Set("id", value); } }
    }
}
