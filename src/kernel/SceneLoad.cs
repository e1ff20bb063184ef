/*
 * Static coroutine helpers that load a SceneModel's scene as its loadType asks: single or
 * additive, sync or async. They move scene.loadProgress from 0 to 1 along the way.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace zaltanix.kernel
{
    public class SceneLoad : MonoBehaviour
    {
        public static IEnumerator LoadScene(SceneModel scene)
        {
            scene.loadProgress = 0;

            // A loadType outside these four loads nothing, yet loadProgress still goes from 0 to
            // 1.
            switch (scene.loadType)
            {
                case SceneModel.LOAD_TYPE.SYNC:
                    LoadScene(scene, LoadSceneMode.Single);
                    break;
                case SceneModel.LOAD_TYPE.ADDITIVE_SYNC:
                    LoadScene(scene, LoadSceneMode.Additive);
                    break;
                case SceneModel.LOAD_TYPE.ASYNC:
                    // Yielding the nested IEnumerator makes the calling coroutine resume only
                    // after the async load finishes.
                    yield return LoadSceneAsync(scene, LoadSceneMode.Single);
                    break;
                case SceneModel.LOAD_TYPE.ADDITIVE_ASYNC:
                    yield return LoadSceneAsync(scene, LoadSceneMode.Additive);
                    break;
            }

            scene.loadProgress = 1.0f;
        }

        public static void LoadScene(SceneModel scene, LoadSceneMode loadSceneMode)
        {
            SceneManager.LoadScene(scene.sceneName, loadSceneMode);
        }

        public static IEnumerator LoadSceneAsync(SceneModel scene, LoadSceneMode loadSceneMode)
        {
            var sceneNameToLoad = scene.sceneName;

            var loadOp = SceneManager.LoadSceneAsync(sceneNameToLoad, loadSceneMode);

            while (!loadOp.isDone)
            {
                yield return null;
                // Progress is read after each frame's yield, and LoadScene sets it to 1 once the
                // loop ends.
                scene.loadProgress = loadOp.progress;
            }
        }
    }
}
