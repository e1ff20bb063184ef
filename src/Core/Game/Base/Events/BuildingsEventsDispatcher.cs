/*
 * Polls the building warehouse on a timer and turns changes in building state into message-bus
 * events. Initialize takes a first snapshot of each building's IsBuilding value by id. While the
 * dispatcher is enabled, Tick then runs CheckForEvents about once every checkCycle seconds. Each
 * check compares every building with the snapshot and raises BuildingCreatedEvent for unseen ids
 * and BuildingFinishedEvent for builds that ended or whose remaining time ran out. The snapshot is
 * then refreshed. Both Initialize and Enable must have been called before any check runs.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.buildings;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Game.Base.Events
{
    public class BuildingsEventsDispatcher : ITickable, IInitializable
    {
        [Inject] private IWarehouse<Building> _buildingsWarehouse = null;
        [Inject] private IMessageBus _messageBus = null;
        [Inject] private BuildingSystem _buildingSystem = null;

        /// <summary>
        /// Seconds between checks, measured by adding Time.deltaTime in Tick.
        /// </summary>
        public float checkCycle = 1f;
        
        private bool _isInitialized = false;
        private float _timeElapsed;
        private bool _isEnabled = false;
        /// <summary>
        /// Last seen IsBuilding value per building id. Entries are added but never removed here, so
        /// a building that leaves the warehouse keeps its entry.
        /// </summary>
        private IDictionary<string, BuildingStateNode> _buildingsStateHistory;
        
        class BuildingStateNode
        {
            public string id;
            public bool isBuilding;
        }

        public void Enable()
        {
            _isEnabled = true;
            _timeElapsed = 0f;
        }

        public void Disable()
        {
            _isEnabled = false;
        }
        
        public void Tick()
        {
            if (!_isEnabled)
            {
                return;
            }
            
            if (!_isInitialized)
                return;

            // The check fires on the tick after the threshold is reached, and that tick adds no
            // time. For example, with checkCycle 1 and 0.3 s frames, the elapsed time reads 0,
            // 0.3, 0.6, 0.9 and 1.2, so the check runs on the fifth tick.
            if (_timeElapsed >= checkCycle)
            {
                _timeElapsed = 0f;
                CheckForEvents();
                return;
            }

             _timeElapsed += Time.deltaTime;
        }

        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            _timeElapsed = 0f;
            // Repeat calls return early above, so this first snapshot is built only once.
            _buildingsStateHistory = new Dictionary<string, BuildingStateNode>();
            UpdateHistory();
        }

        public void CheckForEvents()
        {
            // Detection must run before UpdateHistory, because both checks compare against the
            // snapshot from the previous cycle.
            foreach (Building building in _buildingsWarehouse)
            {
                CheckIsNew(building);
                CheckFinishedBuilding(building);
            }

            UpdateHistory();
        }

        private void UpdateHistory()
        {
            foreach (Building building in _buildingsWarehouse)
            {
                BuildingStateNode stateNode;
                // A new id gets its node here, so a building announced once by CheckIsNew is not
                // announced as new again.
                if (!_buildingsStateHistory.TryGetValue(building.Id, out stateNode))
                {
                    stateNode = new BuildingStateNode();
                    _buildingsStateHistory.Add(building.Id, stateNode);
                }
                stateNode.isBuilding = building.IsBuilding;
            }
        }

        private void CheckIsNew(Building building)
        {
            if(!_buildingsStateHistory.ContainsKey(building.Id))
            {
                _messageBus.Notify<BuildingCreatedEvent>(new BuildingCreatedEvent(){building = building});
            }
        }

        private void CheckFinishedBuilding(Building building)
        {
            BuildingStateNode buildingState;
            // A building just reported as new has no entry yet, so its build state is first
            // checked on the next cycle.
            if (_buildingsStateHistory.TryGetValue(building.Id, out buildingState))
            {
                // A build that ended since the last snapshot raises the event; the return skips
                // the remaining-time test.
                if (buildingState.isBuilding && !building.IsBuilding)
                {
                    _messageBus.Notify<BuildingFinishedEvent>(new BuildingFinishedEvent(){building = building});
                    return;
                }

                if (building.IsBuilding)
                {
                    // A build still running with zero or less time left is completed through
                    // BuildingSystem.FinishBuild and announced straight away.
                    int remainingTime = _buildingSystem.CalculateBuildRemainingTime(building.Id, building.Level);
                    if (remainingTime <= 0)
                    {
                        _buildingSystem.FinishBuild(building.Id, true);
                        _messageBus.Notify<BuildingFinishedEvent>(new BuildingFinishedEvent()
                        {
                            building = building
                        });
                    }
                }
            }
        }
        
    }
}
