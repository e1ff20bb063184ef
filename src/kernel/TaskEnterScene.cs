/*
 * Task that enters a scene chosen by name, or by id when the name is null or empty. It completes
 * right after EnterScene returns, without waiting for the change to finish.
 */
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskEnterScene : Task
    {
        public int sceneId;
        public string sceneName;

        [Inject] protected Kernel _kernel;

        protected override void DoStart()
        {
            SceneModel sceneModel = null;

            if (!string.IsNullOrEmpty(sceneName))
            {
                sceneModel = _kernel.settings.GetSceneByName(sceneName);
            }
            else
            {
                sceneModel = _kernel.settings.GetSceneById(sceneId);
            }

            _kernel.EnterScene(sceneModel, null);

            Complete();
        }
    }
}
