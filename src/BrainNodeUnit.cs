/*
 * Shows one BrainNode as a clickable UI element. ShowData keeps the node and displays its name,
 * the marker object follows the selection state, and a click hands this unit to
 * Action_OnClickBrainBtn. StartPos and EndPos are the right and left edge midpoints that
 * IConnectedByLine lines attach to.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// The brain (root) of the workshop map.
    /// </summary>
    public class BrainNodeUnit : MonoBehaviour, IConnectedByLine, IPointerClickHandler
    {
        [SerializeField] private Text NameText;
        [SerializeField] private GameObject SelObj;

        public BrainNode BrainNode { get; private set; }
        private RectTransform Rect => transform as RectTransform;
        /// <summary>
        /// Half the scaled width on x only; with sizeDelta.x 200 and scale 0.5 this is (50, 0), so
        /// StartPos lies 50 right and EndPos 50 left of the anchored position.
        /// </summary>
        private Vector2 HalfWidth => new Vector2(Rect.sizeDelta.x * Rect.localScale.x / 2, 0);
        public Vector2 StartPos => Rect.anchoredPosition + HalfWidth;
        public Vector2 EndPos => Rect.anchoredPosition - HalfWidth;

        public Action<BrainNodeUnit> Action_OnClickBrainBtn;

        public void ShowData(BrainNode node)
        {
            BrainNode = node;
            NameText.text = SkillNodeIcon.NodeName(node);
        }

        public void SetPosition(float x, float y)
        {
            Rect.anchoredPosition = new Vector2(x, y);
        }

        public void SetSelState(NodeSelState s)
        {
            SelObj.SetActive(s == NodeSelState.Selected);
        }

        /// <summary>
        /// With no handler assigned, a click does nothing.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => Action_OnClickBrainBtn?.Invoke(this);
    }
}
