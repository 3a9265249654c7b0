using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// A button that reports the pointer entering it (the title menu selects by hover).
    /// </summary>
    public class DradavioButton : Button
    {
        public Action<DradavioButton, PointerEventData> Action_OnPointerEnter;

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            Action_OnPointerEnter?.Invoke(this, eventData);
        }
    }
}
