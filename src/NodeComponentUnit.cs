/*
 * A pooled inventory row that draws a node's subtree into its own SkillNodeMap and forwards drag,
 * hover, click and split-button input to callbacks set by the owner. Initialize must run on each
 * reuse before the owner assigns callbacks, because it clears every callback and resets the
 * selection and compatibility markers. The split listener is added only once and reads whatever
 * callback is current when the button is clicked. The owner does not position rows; LateUpdate
 * lays them out in a single column by sibling index.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// One entry of the component inventory: a detached subtree drawn as a small tree.
    /// </summary>
    public class NodeComponentUnit : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerClickHandler
    {
        public class Pool : ViewPool<NodeComponentUnit> { public Pool(Transform parent) : base(parent) { } }

        /// <summary>
        /// A fixed row size shared by ShowData and LateUpdate.
        /// </summary>
        private const float Width = 300f, RowHeight = 128f;

        [SerializeField] private Image BgImg;
        [SerializeField] private RectTransform MapTrans;
        [SerializeField] private Text NameText;
        [SerializeField] private Button SplitBtn;
        [SerializeField] private GameObject SelObj, PosSelObj, ReplaceSelObj;
        [SerializeField] private GameObject CompatibleObj, PartlyCompatibleObj, NotCompatibleObj;

        private SkillNodeMap map;
        private bool splitHooked;

        public SkillNode SkillNode { get; private set; }

        public Action<NodeComponentUnit> Action_OnBeginDrag;
        public Action<NodeComponentUnit, PointerEventData> Action_OnDrag;
        public Action<NodeComponentUnit, PointerEventData> Action_OnEndDrag;
        public Action<NodeComponentUnit> Action_OnPointerEnter;
        public Action<NodeComponentUnit> Action_OnClickUnitBtn;
        public Action<NodeComponentUnit> Action_OnClickSplitBtn;

        /// <summary>
        /// Created on first use and kept for the unit's lifetime, so each redraw reuses the same
        /// map.
        /// </summary>
        private SkillNodeMap Map => map ??= new SkillNodeMap(DrawMapMode.ComponentInventory, MapTrans);

        private RectTransform Rect => transform as RectTransform;

        public void Initialize()
        {
            // The flag stops pooled reuse from stacking listeners; the lambda calls whichever
            // split callback is set at click time.
            if (!splitHooked)
            {
                splitHooked = true;
                SplitBtn.AddClickOp(() => Action_OnClickSplitBtn?.Invoke(this));
            }
            Action_OnBeginDrag = null;
            Action_OnDrag = null;
            Action_OnEndDrag = null;
            Action_OnPointerEnter = null;
            Action_OnClickUnitBtn = null;
            Action_OnClickSplitBtn = null;
            SetCompatibleState(CompatibleState.Default);
            SetSelState(NodeSelState.Default);
        }

        public void ShowData(SkillNode node)
        {
            SkillNode = node;
            name = SkillNodeIcon.UniqueName(transform, "NodeComponentUnit_" + node.ID);
            NameText.text = SkillNodeIcon.NodeName(node);
            Map.DrawSkillNodeMap(node, false, out _, out _, out _);
            Rect.sizeDelta = new Vector2(Width, RowHeight);
            BgImg.rectTransform.sizeDelta = Rect.sizeDelta;
            // The map's origin sits 24 units in from the row's left edge: -150 + 24 = -126 for a
            // 300-wide row.
            MapTrans.anchoredPosition = new Vector2(-Width / 2 + 24f, 0);
        }

        public void SetCompatibleState(CompatibleState s) => SkillNodeIcon.ShowCompatibleState(s, CompatibleObj, PartlyCompatibleObj, NotCompatibleObj);

        public void SetSelState(NodeSelState s) => SkillNodeIcon.ShowSelState(s, SelObj, PosSelObj, ReplaceSelObj);

        /// <summary>
        /// One column from the content's top-left, in sibling order (the workshop reorders units by sibling index).
        /// </summary>
        private void LateUpdate()
        {
            // For example, sibling index 2 gives y = -128 × 2.5 = -320, the middle of the third
            // row, and x = 150 puts the left edge at 0.
            Rect.anchoredPosition = new Vector2(Width / 2, -RowHeight * (transform.GetSiblingIndex() + 0.5f));
        }

        /// <summary>
        /// Each handler does nothing while its callback is null, which is the state right after
        /// Initialize.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData) => Action_OnBeginDrag?.Invoke(this);
        public void OnDrag(PointerEventData eventData) => Action_OnDrag?.Invoke(this, eventData);
        public void OnEndDrag(PointerEventData eventData) => Action_OnEndDrag?.Invoke(this, eventData);
        public void OnPointerEnter(PointerEventData eventData) => Action_OnPointerEnter?.Invoke(this);
        public void OnPointerClick(PointerEventData eventData) => Action_OnClickUnitBtn?.Invoke(this);
    }
}
