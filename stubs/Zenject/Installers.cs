// Replacement for the dependency-injection framework (Zenject): installers, factories and the
// scene context that installs, injects the objects of the loaded scenes and initializes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        public DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }

    /// <summary>Creates the contract's bound type (or the type itself) through the container.</summary>
    public class Factory<TValue>
    {
        [Inject] private DiContainer _container = null;

        public virtual TValue Create() => (TValue)_container.InstantiateContract(typeof(TValue), new object[0]);
    }

    public class Factory<TParam1, TParam2, TValue>
    {
        [Inject] private DiContainer _container = null;

        public virtual TValue Create(TParam1 param1, TParam2 param2) => (TValue)_container.InstantiateContract(typeof(TValue), new object[] { param1, param2 });
    }

    /// <summary>
    /// Holds the container and its installers. When its scene has loaded (or Run is called) it
    /// installs, injects every object of the loaded scenes, then initializes; it injects each scene
    /// loaded later, and ticks the tickables every frame.
    /// </summary>
    public class SceneContext : MonoBehaviour
    {
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        private List<ITickable> _tickables = new List<ITickable>();

        public DiContainer Container { get; private set; }
        public bool HasRun => Container != null;

        private void Awake()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        public void Run()
        {
            if (HasRun) return;
            Container = new DiContainer();
            foreach (ScriptableObjectInstaller installer in ScriptableObjectInstallers)
            {
                installer.Container = Container;
                installer.InstallBindings();
            }
            foreach (MonoInstaller installer in Installers)
            {
                installer.Container = Container;
                installer.InstallBindings();
            }
            Container.InjectAll(SceneBehaviours(null));
            foreach (IInitializable initializable in Container.ResolveAll<IInitializable>()) initializable.Initialize();
            _tickables = Container.ResolveAll<ITickable>();
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (!HasRun) Run();
            else Container.InjectAll(SceneBehaviours(scene.name));
        }

        private void Update()
        {
            foreach (ITickable tickable in _tickables) tickable.Tick();
        }

        private IEnumerable<object> SceneBehaviours(string sceneName) =>
            Object.FindObjectsOfType<MonoBehaviour>(true)
                .Where(b => b != this && !(b is MonoInstaller) && (sceneName == null || b.gameObject.scene.name == sceneName));
    }
}
