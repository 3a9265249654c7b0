/*
 * Computes the bounding box around a node's icon and every related icon in the same map content,
 * then sizes and centres this frame over that box with a margin on each side. Hide only
 * deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Frame drawn around a node and its whole subtree on the map (group selection).
    /// </summary>
    public class MapComponentSelectFrame : MonoBehaviour
    {
        [SerializeField] private float Margin = 8f;

        private RectTransform Rect => transform as RectTransform;

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ShowData(SkillNodeIcon icon)
        {
            // Joins the map's content so it moves with the map.
            transform.SetParent(icon.transform.parent, false);
            // As the first sibling it draws behind the icons.
            transform.SetAsFirstSibling();
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            // Every icon under the same parent is checked, and only those that pass IsParent
            // against the chosen node widen the box.
            foreach (var n in icon.transform.parent.GetComponentsInChildren<SkillNodeIcon>())
            {
                if (!SkillNodeEx.IsParent(icon.SkillNode, n.SkillNode, true))
                    continue;
                Vector2 p = n.Rect.anchoredPosition, half = n.Rect.sizeDelta / 2;
                minX = Mathf.Min(minX, p.x - half.x);
                minY = Mathf.Min(minY, p.y - half.y);
                maxX = Mathf.Max(maxX, p.x + half.x);
                maxY = Mathf.Max(maxY, p.y + half.y);
            }
            // With a centred pivot the midpoint of min and max becomes the position. For example,
            // x from 0 to 200 places the frame at 100 with a width of 200 + 16.
            Rect.pivot = new Vector2(0.5f, 0.5f);
            Rect.anchoredPosition = new Vector2(minX + maxX, minY + maxY) / 2;
            Rect.sizeDelta = new Vector2(maxX - minX + Margin * 2, maxY - minY + Margin * 2);
            foreach (var g in GetComponentsInChildren<Graphic>(true))
            {
                g.raycastTarget = false;
            }
            gameObject.SetActive(true);
        }
    }
}
