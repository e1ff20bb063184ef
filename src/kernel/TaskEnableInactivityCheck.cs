/*
 * Task that turns on RestartManager's inactivity check, which also resets its touch timer, and
 * completes at once.
 */
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskEnableInactivityCheck : Task
    {
        [Inject] private RestartManager _restartManager;

        protected override void DoStart()
        {
            _restartManager.isInactivityCheckDisabled = false;
            Complete();
        }
    }
}
