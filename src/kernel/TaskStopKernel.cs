using Zaltanix.Kernel;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskStopKernel : Task
    {
        [Inject] private Kernel _kernel;
        [Inject] private IMessageBusGlobalSubscriber _globalMessageBus;

        protected override void DoStart()
        {
            // Drops every global bus subscription before the kernel's tasks are stopped.
            _globalMessageBus.ClearAll();
            _kernel.StopTasks();

            Complete();
        }
    }
}
