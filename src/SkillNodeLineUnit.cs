using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// A straight bar joining a node to its parent: x size is the length, y size the thickness.
    /// </summary>
    public class SkillNodeLineUnit : MonoBehaviour
    {
        public class Pool : ViewPool<SkillNodeLineUnit> { public Pool(Transform parent) : base(parent) { } }

        [SerializeField] private Image LineImg;
        [SerializeField] private float Thickness = 4f;

        private Vector2 from, to;

        private RectTransform Rect => transform as RectTransform;

        public void Initialize()
        {
            transform.localScale = Vector3.one;
            // Lines never catch the pointer: drops go to the nodes and slots.
            foreach (var g in GetComponentsInChildren<Graphic>(true))
            {
                g.raycastTarget = false;
            }
        }

        public void SetPosition(Vector2 from, Vector2 to)
        {
            this.from = from;
            this.to = to;
            UpdateOnUI();
        }

        /// <summary>
        /// Both ends are local to the map the line sits in, so a map move needs no change; this re-applies them.
        /// </summary>
        public void UpdateOnUI()
        {
            Vector2 d = to - from;
            Rect.pivot = new Vector2(0.5f, 0.5f);
            Rect.anchoredPosition = (from + to) / 2;
            Rect.sizeDelta = new Vector2(d.magnitude, Thickness);
            Rect.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
            LineImg.rectTransform.sizeDelta = Rect.sizeDelta;
        }
    }
}
