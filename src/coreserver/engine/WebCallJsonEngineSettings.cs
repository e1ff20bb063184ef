using UnityEngine;

namespace Zaltanix.Core.Game.Server.Engine
{
    /// <summary>
    /// Settings asset of the web call engine, bound by DebugSettings; the engine reads none of it
    /// yet.
    /// </summary>
    [CreateAssetMenu(fileName = "WebCallJsonEngineSettings", menuName = "Zaltanix/Web Call Json Engine Settings")]
    public class WebCallJsonEngineSettings : ScriptableObject
    {
    }
}
