using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Dradavio
{
    public static class UIExt
    {
        public static void RegUpdate(this IUpdate u, bool reg = true)
        {
            GameDriver.I?.RegUpdate(u, reg); // none while the game shuts down
        }

        /// <summary>
        /// A short tip that hides itself.
        /// </summary>
        public static void ShowGeneralTip(this MonoBehaviour ui, string tip)
        {
            UIManager.Instance.ShowTip(tip);
        }

        /// <summary>
        /// The confirm window with only a Confirm button (it just closes the window).
        /// </summary>
        public static void ShowGeneralConfirm(this MonoBehaviour ui, string tip)
        {
            ShowWindow().ShowUI(tip, null, null, true, false);
        }

        public static void ShowGeneralConfirmReturn(this MonoBehaviour ui, string tip, Action onConfirm)
        {
            ShowWindow().ShowUI(tip, onConfirm, null, true, true);
        }

        /// <summary>
        /// Only a Return button; onReturn runs when the player closes the window.
        /// </summary>
        public static void ShowGeneralReturn(this MonoBehaviour ui, string tip, Action onReturn)
        {
            ShowWindow().ShowUI(tip, null, onReturn, false, true);
        }

        private static UIGeneralConfirmWindow ShowWindow() =>
            UIManager.Instance.ShowUIContent<UIGeneralConfirmWindow>(nameof(UIGeneralConfirmWindow), UILayerType.General);

        /// <summary>
        /// The top-most UI object under the mouse; the event system's own object when there is none.
        /// </summary>
        public static GameObject GetCurrentPointerObj()
        {
            var es = EventSystem.current;
            var data = new PointerEventData(es) { position = Mouse.current.position.ReadValue() };
            var hits = new List<RaycastResult>();
            es.RaycastAll(data, hits);
            return hits.Count > 0 ? hits[0].gameObject : es.gameObject;
        }
    }
}
