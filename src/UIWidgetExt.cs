using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Highlight signs and scroll helpers for widgets.
    /// </summary>
    public static class UIWidgetExt
    {
        public static Highlightable SetHighlightSignObj(this Component c, GameObject signObj)
        {
            var h = c.GetComponent<Highlightable>();
            if (h == null)
            {
                h = c.gameObject.AddComponent<Highlightable>();
            }
            h.SignObj = signObj;
            return h;
        }

        /// <summary>
        /// Shows the sign set with SetHighlightSignObj; nothing when none was set.
        /// </summary>
        public static void UpdateHighlight(this Button btn, bool highlight)
        {
            var h = btn.GetComponent<Highlightable>();
            if (h != null)
            {
                h.UpdateHighlight(highlight);
            }
        }

        /// <summary>
        /// Scrolls vertically the least needed to bring the item fully into the viewport.
        /// </summary>
        public static void MakeSureScrollShowContentVertical(this ScrollRect scroll, Transform item)
        {
            RectTransform content = scroll.content;
            RectTransform view = scroll.viewport != null ? scroll.viewport : (RectTransform)scroll.transform;
            float range = content.rect.height - view.rect.height;
            if (range <= 0 || !(item is RectTransform rt))
            {
                return;
            }
            // Distances measured down from the top of the content.
            float itemCenter = content.InverseTransformPoint(rt.position).y;
            float top = content.rect.yMax - (itemCenter + rt.rect.yMax);
            float bottom = top + rt.rect.height;
            float offset = (1 - scroll.verticalNormalizedPosition) * range;
            if (top < offset)
            {
                offset = top;
            }
            else if (bottom > offset + view.rect.height)
            {
                offset = bottom - view.rect.height;
            }
            scroll.verticalNormalizedPosition = Mathf.Clamp01(1 - offset / range);
        }

        /// <summary>
        /// The grid form; the cells are placed like list items, so the same rule applies.
        /// </summary>
        public static void MakeSureScrollShowContentVertical2(this ScrollRect scroll, Transform item)
        {
            MakeSureScrollShowContentVertical(scroll, item);
        }
    }
}
