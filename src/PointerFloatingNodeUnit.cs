/*
 * Shows a dragged node under the pointer, either as a single icon at the map's first cell or as
 * the node's whole drawn subtree, and moves it to the mouse position every frame. ShowData
 * activates and positions it at once, and Hide releases the map items before deactivating.
 * SetDraggingReplaceState toggles the compatible and not-compatible markers; Default shows
 * neither.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// The copy of a dragged node (or its whole subtree) that follows the pointer; never blocks raycasts.
    /// </summary>
    public class PointerFloatingNodeUnit : MonoBehaviour
    {
        [SerializeField] private RectTransform MapTrans;
        [SerializeField] private GameObject CompatibleObj, NotCompatibleObj;

        private SkillNodeMap map;

        private SkillNodeMap Map => map ??= new SkillNodeMap(DrawMapMode.Drag, MapTrans);

        public void ShowData(SkillNode node, bool onlySelf)
        {
            gameObject.SetActive(true);
            if (onlySelf)
            {
                // Clears icons left from an earlier drag before placing the single one.
                Map.ReleaseAllMapItem();
                var icon = Map.GetMapSkillNodeUnit();
                icon.Initialize();
                icon.ShowData(node, SkillNodeIcon.Mode.Component);
                var pos = Map.CalcNodePosition(0, 0);
                icon.SetPosition(pos.x, pos.y);
            }
            else
            {
                Map.DrawSkillNodeMap(node, false, out _, out _, out _);
            }
            // Runs after drawing so newly created icons are covered too, which lets drop events
            // reach whatever lies underneath.
            foreach (var g in GetComponentsInChildren<Graphic>(true))
            {
                g.raycastTarget = false;
            }
            SetDraggingReplaceState(DraggingReplaceState.Default);
            FollowPointer();
        }

        public void Hide()
        {
            Map.ReleaseAllMapItem();
            gameObject.SetActive(false);
        }

        public void SetDraggingReplaceState(DraggingReplaceState s)
        {
            CompatibleObj.SetActive(s == DraggingReplaceState.Compatible);
            NotCompatibleObj.SetActive(s == DraggingReplaceState.NotCompatible);
        }

        private void Update()
        {
            FollowPointer();
        }

        /// <summary>
        /// UI world space is screen pixels (overlay canvas).
        /// </summary>
        private void FollowPointer()
        {
            // Reads the mouse from the Input System and sets z to 0.
            Vector2 p = Mouse.current.position.ReadValue();
            transform.position = new Vector3(p.x, p.y, 0);
        }
    }
}
