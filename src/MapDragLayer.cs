using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dradavio
{
    /// <summary>
    /// Catches drags on the empty map area and reports the pointer's screen position.
    /// </summary>
    public class MapDragLayer : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        public Action<Vector2> Action_OnBeginDrag;
        public Action<Vector2> Action_OnDrag;

        public void OnBeginDrag(PointerEventData eventData) => Action_OnBeginDrag?.Invoke(eventData.position);
        public void OnDrag(PointerEventData eventData) => Action_OnDrag?.Invoke(eventData.position);
    }
}
