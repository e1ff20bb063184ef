using UnityEngine;

namespace zaltanix.taskmanager
{
    /// <summary>
    /// Runs its tasks in order, each one when the previous completes. bootCompleted turns true once
    /// the last has completed.
    /// </summary>
    public class TaskManager : MonoBehaviour
    {
        public Task[] tasks = new Task[0];

        public bool bootCompleted { get; private set; }

        private int _current = -1;

        public bool isRunning
        {
            get { return _current >= 0; }
        }

        /// <summary>
        /// Starts the list from the first task, stopping a run that is still going.
        /// </summary>
        public void StartTasks()
        {
            StopTasks();
            bootCompleted = false;
            RunNext();
        }

        public void StopTasks()
        {
            if (_current >= 0)
            {
                Task running = tasks[_current];
                _current = -1;
                running.Stop();
            }
        }

        internal void OnTaskCompleted(Task task)
        {
            if (_current >= 0 && tasks[_current] == task)
            {
                RunNext();
            }
        }

        private void RunNext()
        {
            while (true)
            {
                _current++;
                if (_current >= tasks.Length)
                {
                    _current = -1;
                    bootCompleted = true;
                    return;
                }

                Task task = tasks[_current];
                if (!(task.dontRunAgain && task.hasCompleted))
                {
                    task.Run(this);
                    return;
                }
            }
        }
    }
}
