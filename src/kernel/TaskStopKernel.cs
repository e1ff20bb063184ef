using Zaltanix.Kernel;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskStopKernel : Task
    {
        [Inject] private Kernel _kernel;
        [Inject] private IMessageBusGlobalSubscriber _globalMessageBus;
        [Inject] private RestartManager _restartManager;

        protected override void DoStart()
        {
            // Drops every global bus subscription before the kernel's tasks are stopped; the restart
            // manager subscribes again so that a later sync error restarts too.
            _globalMessageBus.ClearAll();
            _restartManager.SubscribeToEvents();
            _kernel.StopTasks();

            Complete();
        }
    }
}
