using UnityEngine;

namespace zaltanix.taskmanager
{
    /// <summary>
    /// One step of a TaskManager's list. DoStart runs when the manager starts it, and Complete ends
    /// it so the manager goes on with the next one. With dontRunAgain set, a task that has completed
    /// once is skipped by later runs.
    /// </summary>
    public class Task : MonoBehaviour
    {
        public bool dontRunAgain;

        public bool isRunning { get; private set; }
        public bool hasCompleted { get; private set; }

        private TaskManager _manager;

        internal void Run(TaskManager manager)
        {
            _manager = manager;
            isRunning = true;
            DoStart();
        }

        internal void Stop()
        {
            isRunning = false;
            _manager = null;
            StopAllCoroutines();
        }

        protected virtual void DoStart()
        {
        }

        /// <summary>
        /// Ignored unless the task is running, so a task stopped by its manager cannot move it on.
        /// </summary>
        public virtual void Complete()
        {
            if (!isRunning)
            {
                return;
            }

            isRunning = false;
            hasCompleted = true;
            TaskManager manager = _manager;
            _manager = null;
            manager.OnTaskCompleted(this);
        }
    }
}
