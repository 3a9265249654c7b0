using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// One skill node drawn as an icon: on the workshop map, in the node inventory, in component views.
    /// </summary>
    public class SkillNodeIcon : MonoBehaviour, IConnectedByLine, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerClickHandler
    {
        public enum Mode
        {
            Default,
            Component,
            Inventory,
        }

        public class Pool : ViewPool<SkillNodeIcon> { public Pool(Transform parent) : base(parent) { } }

        [SerializeField] private Image IconImg; // not read, but its Graphic is what the pointer hits
        [SerializeField] private Text NameText;
        [SerializeField] private GameObject SelObj, PosSelObj, ReplaceSelObj;
        [SerializeField] private GameObject CompatibleObj, PartlyCompatibleObj, NotCompatibleObj;

        public SkillNode SkillNode { get; private set; }
        public Mode CurMode { get; private set; }
        public RectTransform Rect => transform as RectTransform;
        public Vector2 StartPos => Rect.anchoredPosition + new Vector2(Rect.sizeDelta.x * Rect.localScale.x / 2, 0);
        public Vector2 EndPos => Rect.anchoredPosition - new Vector2(Rect.sizeDelta.x * Rect.localScale.x / 2, 0);

        public Action<SkillNodeIcon> Action_OnBeginDrag;
        public Action<SkillNodeIcon, PointerEventData> Action_OnDrag;
        public Action<SkillNodeIcon, PointerEventData> Action_OnEndDrag;
        public Action<SkillNodeIcon> Action_OnPointerEnter;
        public Action<SkillNodeIcon> Action_OnClickIconBtn;

        /// <summary>
        /// Reset after being taken from a pool.
        /// </summary>
        public void Initialize()
        {
            Action_OnBeginDrag = null;
            Action_OnDrag = null;
            Action_OnEndDrag = null;
            Action_OnPointerEnter = null;
            Action_OnClickIconBtn = null;
            transform.localScale = Vector3.one;
            SetToDefault();
        }

        public void ShowData(SkillNode node, Mode mode)
        {
            SkillNode = node;
            CurMode = mode;
            name = UniqueName(transform, "SkillNodeIcon_" + node.ID);
            NameText.text = NodeName(node);
            // Component views (mini trees, the dragged copy, detail) only show; clicks and drops go to what is below.
            foreach (var g in GetComponentsInChildren<Graphic>(true))
            {
                g.raycastTarget = mode != Mode.Component;
            }
        }

        public void SetPosition(float x, float y)
        {
            Rect.anchoredPosition = new Vector2(x, y);
        }

        public void SetToDefault()
        {
            SetSelState(NodeSelState.Default);
            SetCompatibleState(CompatibleState.Default);
        }

        public void SetSelState(NodeSelState s) => ShowSelState(s, SelObj, PosSelObj, ReplaceSelObj);

        /// <summary>
        /// Shows the frame of selection state s among a node view's three frames (the slot and component views too).
        /// </summary>
        public static void ShowSelState(NodeSelState s, GameObject sel, GameObject posSel, GameObject replaceSel)
        {
            sel.SetActive(s == NodeSelState.Selected);
            posSel.SetActive(s == NodeSelState.PositionSelected);
            replaceSel.SetActive(s == NodeSelState.ReplaceSelected);
        }

        public void SetCompatibleState(CompatibleState s) => ShowCompatibleState(s, CompatibleObj, PartlyCompatibleObj, NotCompatibleObj);

        /// <summary>
        /// Shows the mark of compatibility s among a node view's three marks (the component view too).
        /// </summary>
        public static void ShowCompatibleState(CompatibleState s, GameObject compatible, GameObject partly, GameObject not)
        {
            compatible.SetActive(s == CompatibleState.Compatible);
            partly.SetActive(s == CompatibleState.PartlyCompatible);
            not.SetActive(s == CompatibleState.NotCompatible);
        }

        /// <summary>
        /// Display name of a node (also used by the other workshop views).
        /// </summary>
        public static string NodeName(SkillNode node)
        {
            return node?.CsvSkillNode?.name ?? "";
        }

        /// <summary>
        /// A view item's name; one more active item of that name under the same parent makes it "name#2", and so on.
        /// </summary>
        public static string UniqueName(Transform t, string baseName)
        {
            string n = baseName;
            for (int k = 2; t.parent != null && Taken(t, n); k++)
            {
                n = baseName + "#" + k;
            }
            return n;
        }

        private static bool Taken(Transform t, string n)
        {
            foreach (Transform s in t.parent)
            {
                if (s != t && s.gameObject.activeSelf && s.name == n)
                    return true;
            }
            return false;
        }

        public void OnBeginDrag(PointerEventData eventData) => Action_OnBeginDrag?.Invoke(this);
        public void OnDrag(PointerEventData eventData) => Action_OnDrag?.Invoke(this, eventData);
        public void OnEndDrag(PointerEventData eventData) => Action_OnEndDrag?.Invoke(this, eventData);
        public void OnPointerEnter(PointerEventData eventData) => Action_OnPointerEnter?.Invoke(this);
        public void OnPointerClick(PointerEventData eventData) => Action_OnClickIconBtn?.Invoke(this);
    }
}
