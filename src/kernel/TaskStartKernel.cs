/*
 * Task that starts the kernel's own tasks and completes without waiting for them to finish.
 */
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskStartKernel : Task
    {
        [Inject] private Kernel _kernel;

        protected override void DoStart()
        {
            _kernel.StartTasks();
            Complete();
        }
    }
}
