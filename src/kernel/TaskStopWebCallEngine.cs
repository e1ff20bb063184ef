/*
 * Task that stops the injected web call engine and completes straight away.
 */
using zaltanix.coreserver.engine;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskStopWebCallEngine : Task
    {
        [Inject] private IWebCallEngine _webEngine;

        protected override void DoStart()
        {
            _webEngine.Stop();
            Complete();
        }
    }
}
