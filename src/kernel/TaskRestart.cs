/*
 * Task that asks RestartManager to restart, which starts its restart tasks, and completes at once
 * without waiting for them.
 */
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskRestart : Task
    {
        [Inject] private RestartManager _restartManager;

        protected override void DoStart()
        {
            _restartManager.Restart();
            Complete();
        }
    }
}
