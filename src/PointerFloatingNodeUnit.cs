using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Dradavio
{
    // The copy of a dragged node (or its whole subtree) that follows the pointer; never blocks raycasts.
    public class PointerFloatingNodeUnit : MonoBehaviour, IDrawSkillNodeMap
    {
        [SerializeField] private RectTransform MapTrans;
        [SerializeField] private GameObject CompatibleObj, NotCompatibleObj;

        private SkillNodeIcon.Pool iconPool;
        private SkillNodeSlotUnit.Pool slotPool;
        private SkillNodeLineUnit.Pool linePool;

        public DrawMapMode DrawMapMode => DrawMapMode.Drag;
        public BrainNodeUnit BrainNodeUnit => null;
        public List<SkillNodeIcon> SkillNodeIcons { get; } = new List<SkillNodeIcon>();
        public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; } = new List<SkillNodeSlotUnit>();
        public List<SkillNodeLineUnit> SkillNodeLineUnits { get; } = new List<SkillNodeLineUnit>();
        public SkillNodeIcon.Pool MapIconPool => iconPool ??= new SkillNodeIcon.Pool(MapTrans);
        public SkillNodeSlotUnit.Pool MapSlotPool => slotPool ??= new SkillNodeSlotUnit.Pool(MapTrans);
        public SkillNodeLineUnit.Pool MapLinePool => linePool ??= new SkillNodeLineUnit.Pool(MapTrans);

        public void ShowData(SkillNode node, bool onlySelf)
        {
            gameObject.SetActive(true);
            if (onlySelf)
            {
                this.ReleaseAllMapItem();
                var icon = this.GetMapSkillNodeUnit();
                icon.Initialize();
                icon.ShowData(node, SkillNodeIcon.Mode.Component);
                var pos = this.CalcNodePosition(0, 0);
                icon.SetPosition(pos.x, pos.y);
            }
            else
            {
                this.DrawSkillNodeMap(node, false, out _, out _, out _);
            }
            foreach (var g in GetComponentsInChildren<Graphic>(true))
                g.raycastTarget = false;
            SetDraggingReplaceState(DraggingReplaceState.Default);
            FollowPointer();
        }

        public void Hide()
        {
            this.ReleaseAllMapItem();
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

        // UI world space is screen pixels (overlay canvas).
        private void FollowPointer()
        {
            Vector2 p = Mouse.current.position.ReadValue();
            transform.position = new Vector3(p.x, p.y, 0);
        }
    }
}
