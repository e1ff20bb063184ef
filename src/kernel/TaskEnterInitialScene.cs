/*
 * Task that enters the initial scene from settings. It waits for any main scene change to end,
 * enters the scene, waits until that change ends, then completes.
 */
using System.Collections;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskEnterInitialScene : Task
    {
        [Inject] protected Kernel _kernel;

        protected override void DoStart()
        {
            StartCoroutine(WaitAndEnterScene());
        }

        private IEnumerator WaitAndEnterScene()
        {
            int initialId = _kernel.settings.initialSceneId;
            // The scene is looked up before any waiting, so the id in settings when the task
            // starts is the one used.
            SceneModel sceneModel = _kernel.settings.GetSceneById(initialId);

            while (_kernel.changingMainScene)
            {
                yield return null;
            }

            _kernel.EnterScene(sceneModel, null);

            while (_kernel.changingMainScene)
            {
                yield return null;
            }

            Complete();
        }
    }
}
