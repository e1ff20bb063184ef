/*
 * Editor-created installer asset that binds its two inspector-assigned settings objects into the
 * Zenject container, so other classes can have them injected.
 */
using Zaltanix.Core.Game.Server.Engine;
using Zaltanix.Frameworks.Assertion.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Game
{
    [CreateAssetMenuAttribute(fileName = "DebugSettings", menuName = "Installers/Debug Settings")]
    public class DebugSettings : ScriptableObjectInstaller
    {
        public WebCallJsonEngineSettings WebCallEngineSettings;
        public AssertionSystemSettings AssertionSystem;

        /// <summary>
        /// Each object is bound as a single instance under its own type, so injecting either type
        /// yields the object assigned in this asset.
        /// </summary>
        public override void InstallBindings()
        {
            Container.BindInstance(WebCallEngineSettings);
            Container.BindInstance(AssertionSystem);
        }
    }
}
