using UnityEngine;

namespace zaltanix.ui
{
    /// <summary>
    /// A menu of the interface, known to the UI plug-in by its object's name.
    /// </summary>
    public class BasicMenu : MonoBehaviour
    {
    }
}
