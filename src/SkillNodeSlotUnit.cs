/*
 * A clickable marker for one EmptyNode (an open child position) on a node map. It is taken from a
 * pool, reset by Initialize, bound with ShowData and placed with SetPosition. StartPos and EndPos
 * are the points on its right and left edges where connection lines attach. A pointer click
 * reports the unit itself through Action_OnClickSlotBtn.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// An empty child position (EmptyNode) on a node map.
    /// </summary>
    public class SkillNodeSlotUnit : MonoBehaviour, IConnectedByLine, IPointerClickHandler
    {
        public enum State
        {
            Default,
            Available,
            NotAvailable,
        }

        public class Pool : ViewPool<SkillNodeSlotUnit> { public Pool(Transform parent) : base(parent) { } }

        [SerializeField] private Image SlotImg; // not read, but its Graphic is what the pointer hits
        [SerializeField] private GameObject AvailableObj, NotAvailableObj;
        [SerializeField] private GameObject SelObj, PosSelObj, ReplaceSelObj;

        public EmptyNode EmptyNode { get; private set; }
        public RectTransform Rect => transform as RectTransform;
        /// <summary>
        /// This is half the scaled width to the right of anchoredPosition: a width of 100 at scale
        /// 0.5, placed at (200, 0), gives (225, 0); EndPos mirrors it to the left at (175, 0).
        /// </summary>
        public Vector2 StartPos => Rect.anchoredPosition + new Vector2(Rect.sizeDelta.x * Rect.localScale.x / 2, 0);
        public Vector2 EndPos => Rect.anchoredPosition - new Vector2(Rect.sizeDelta.x * Rect.localScale.x / 2, 0);

        public Action<SkillNodeSlotUnit> Action_OnClickSlotBtn;

        public void Initialize()
        {
            // Clearing the callback stops a reused pooled unit from calling the previous owner's
            // handler; the owner must assign it again after each Initialize.
            Action_OnClickSlotBtn = null;
            transform.localScale = Vector3.one;
            SetAvailableState(State.Default);
            SetSelState(NodeSelState.Default);
        }

        public void ShowData(EmptyNode node)
        {
            EmptyNode = node;
            // The name is built from the parent node's ID and the child index; with no ParentNode
            // the ID part is empty, which gives "Slot__" followed by the index.
            name = SkillNodeIcon.UniqueName(transform, "Slot_" + node.ParentNode?.ID + "_" + node.ChildIndex);
        }

        public void SetPosition(float x, float y)
        {
            Rect.anchoredPosition = new Vector2(x, y);
        }

        public void SetAvailableState(State s)
        {
            // Default turns both markers off, and each other state turns on only its own marker.
            AvailableObj.SetActive(s == State.Available);
            NotAvailableObj.SetActive(s == State.NotAvailable);
        }

        public void SetSelState(NodeSelState s) => SkillNodeIcon.ShowSelState(s, SelObj, PosSelObj, ReplaceSelObj);

        public void OnPointerClick(PointerEventData eventData) => Action_OnClickSlotBtn?.Invoke(this);
    }
}
