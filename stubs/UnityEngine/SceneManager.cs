// Stand-in for the game engine's scene manager (UnityEngine.SceneManagement). The host registers
// each scene by name with a builder that creates its objects; no scene files are read.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;

        public string name { get; internal set; }
        public bool isLoaded => handle != 0 && SceneManager.IsLoaded(handle);
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly List<Scene> _loaded = new List<Scene>();
        private static int _nextHandle = 1;
        private static Scene _active;
        private static int _building;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in only: the host tells which objects a scene holds.</summary>
        public static void RegisterScene(string name, Action builder) => _builders[name] = builder;

        internal static int NewObjectSceneHandle => _building != 0 ? _building : Active().handle;

        public static Scene GetActiveScene() => Active();

        public static Scene GetSceneByName(string name)
        {
            foreach (Scene s in _loaded)
            {
                if (s.name == name) return s;
            }
            return new Scene { name = name };
        }

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!_builders.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }

            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene s in _loaded.ToArray()) Unload(s.handle);
            }

            var scene = new Scene { name = name, handle = _nextHandle++ };
            _loaded.Add(scene);
            if (mode == LoadSceneMode.Single || _active.handle == 0) _active = scene;
            _building = scene.handle;
            try
            {
                builder();
            }
            finally
            {
                _building = 0;
            }
            sceneLoaded?.Invoke(scene, mode);
        }

        /// <summary>The load happens on the next frame, when the operation becomes done.</summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            EngineLoop.frameTasks.Add(() =>
            {
                LoadScene(name, mode);
                op.progress = 1;
                op.done = true;
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);

        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            EngineLoop.frameTasks.Add(() =>
            {
                Unload(GetSceneByName(name).handle);
                op.progress = 1;
                op.done = true;
            });
            return op;
        }

        internal static bool IsLoaded(int handle) => _loaded.Exists(s => s.handle == handle);

        internal static Scene SceneOf(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return new Scene { name = "DontDestroyOnLoad", handle = handle };
            Scene found = _loaded.Find(s => s.handle == handle);
            return found;
        }

        internal static void Reset()
        {
            _builders.Clear();
            _loaded.Clear();
            _active = default(Scene);
            sceneLoaded = null;
        }

        private static Scene Active()
        {
            if (_active.handle == 0)
            {
                _active = new Scene { name = "", handle = _nextHandle++ };
                _loaded.Add(_active);
            }
            return _active;
        }

        private static void Unload(int handle)
        {
            if (handle == 0) return;
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (go.sceneHandle == handle) go.DestroyObject();
            }
            _loaded.RemoveAll(s => s.handle == handle);
            if (_active.handle == handle)
            {
                _active = _loaded.Count > 0 ? _loaded[0] : default(Scene);
            }
        }
    }
}
