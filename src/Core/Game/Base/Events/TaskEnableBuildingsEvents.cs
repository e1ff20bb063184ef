using zaltanix.taskmanager;
using Zenject;

namespace Zaltanix.Core.Game.Base.Events
{
    /// <summary>
    /// Starts the building events when a scene where buildings matter is entered; the buildings that
    /// exist by then (the player's data) raise no created event.
    /// </summary>
    public class TaskEnableBuildingsEvents : Task
    {
        [Inject] private BuildingsEventsDispatcher _dispatcher = null;

        protected override void DoStart()
        {
            _dispatcher.Initialize();
            _dispatcher.Enable();
            Complete();
        }
    }
}
