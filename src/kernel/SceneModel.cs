/*
 * Serializable description of one scene: its name, its id, its load type and the name of the
 * GameObject holding its SceneController, plus its runtime load progress.
 */
using System;
using UnityEngine;

namespace zaltanix.kernel
{
    [Serializable]
    public class SceneModel
    {
        public enum LOAD_TYPE
        {
            SYNC,
            ADDITIVE_SYNC,
            ASYNC,
            ADDITIVE_ASYNC
        }

        public string sceneName;

        public int id;

        public SceneController sceneController
        {
            get
            {
                // The controller is looked up by name on every read. A missing object logs an
                // error and gives null.
                GameObject go = GameObject.Find(sceneControllerName);

                if (go == null)
                {
                    Debug.LogError("Unable to find scene controller named " + sceneControllerName +
                                   " for scene model " + sceneName);
                    return null;
                }

                return go.GetComponent<SceneController>();
            }
        }

        public LOAD_TYPE loadType = LOAD_TYPE.ASYNC;

        public string sceneControllerName;

        /// <summary>
        /// NonSerialized keeps this runtime value out of serialized data. SceneLoad writes it
        /// during loading.
        /// </summary>
        [NonSerialized] public float loadProgress;

        public bool isAsync
        {
            get { return loadType == LOAD_TYPE.ASYNC || loadType == LOAD_TYPE.ADDITIVE_ASYNC; }
        }

        public bool isAdditive
        {
            get { return loadType == LOAD_TYPE.ADDITIVE_SYNC || loadType == LOAD_TYPE.ADDITIVE_ASYNC; }
        }
    }
}
