/*
 * Spins the target about its own up axis as the pointer drags; a 10-pixel rightward drag rotates
 * it by -10 degrees.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zaltanix.Core.Game.Utils
{
    public class RotateTargetByTouch : MonoBehaviour, IDragHandler
    {
        public GameObject target;
        public void OnDrag(PointerEventData eventData)
        {
            target.transform.Rotate(Vector3.up * -eventData.delta.x, Space.Self);
        }
    }
}
