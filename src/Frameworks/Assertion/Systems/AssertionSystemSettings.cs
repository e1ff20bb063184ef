using UnityEngine;

namespace Zaltanix.Frameworks.Assertion.Systems
{
    /// <summary>
    /// Settings asset of the assertion system, bound by DebugSettings; nothing reads it yet.
    /// </summary>
    [CreateAssetMenu(fileName = "AssertionSystemSettings", menuName = "Zaltanix/Assertion System Settings")]
    public class AssertionSystemSettings : ScriptableObject
    {
    }
}
