/*
 * Task that unloads the named scene asynchronously if it is loaded, then starts a memory cleanup
 * coroutine and completes without waiting for it. A scene that is not loaded completes at once.
 */
using System;
using UnityEngine;
using System.Collections;
using zaltanix.taskmanager;
using UnityEngine.SceneManagement;

namespace zaltanix.kernel
{
    public class TaskUnloadScene : Task
    {
        public string sceneName;

        protected override void DoStart()
        {
            Scene scene = SceneManager.GetSceneByName(sceneName);

            if (scene.isLoaded)
            {
                StartCoroutine(UnloadAndWait(scene));
            }
            else
            {
                Complete();
            }
        }

        private IEnumerator UnloadAndWait(Scene scene)
        {
            var loadOp = SceneManager.UnloadSceneAsync(scene);

            while (!loadOp.isDone)
            {
                yield return null;
            }

            StartCoroutine("CleanMemory");

            Complete();
        }

        /// <summary>
        /// Runs at the end of the frame, then forces a garbage collection and frees assets that are
        /// no longer referenced.
        /// </summary>
        private IEnumerator CleanMemory()
        {
            yield return new WaitForEndOfFrame();

            GC.Collect();

            Resources.UnloadUnusedAssets();
        }
    }
}
