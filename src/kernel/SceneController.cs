using System.Collections;
using zaltanix.taskmanager;
using UnityEngine;

namespace zaltanix.kernel
{
    /// <summary>
    /// Runs a scene's enter or exit TaskManager, either of which may be null. Every entry point
    /// first stops both managers, so enter and exit never run at once. The AndWait coroutines then
    /// yield each frame until the started manager reports bootCompleted.
    /// </summary>
    public class SceneController : MonoBehaviour
    {
        public TaskManager enterTasks;
        public TaskManager exitTasks;

        public void Enter()
        {
            StopTasks();

            if (enterTasks != null)
            {
                enterTasks.StartTasks();
            }
        }

        public IEnumerator EnterAndWait()
        {
            StopTasks();

            if (enterTasks != null)
            {
                enterTasks.StartTasks();

                // The coroutine keeps waiting for as long as bootCompleted stays false. A null
                // enterTasks makes it end at once.
                while (!enterTasks.bootCompleted)
                {
                    yield return null;
                }
            }
        }

        public void Exit()
        {
            StopTasks();

            if (exitTasks != null)
            {
                exitTasks.StartTasks();
            }
        }

        public IEnumerator ExitAndWait()
        {
            StopTasks();

            if (exitTasks != null)
            {
                exitTasks.StartTasks();

                while (!exitTasks.bootCompleted)
                {
                    yield return null;
                }
            }
        }

        public void StopTasks()
        {
            if (enterTasks != null)
            {
                enterTasks.StopTasks();
            }

            if (exitTasks != null)
            {
                exitTasks.StopTasks();
            }
        }
    }
}
