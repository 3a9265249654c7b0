using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// The workshop's node detail panel; its gameObject.activeSelf is the "details open" flag.
    /// </summary>
    public class SkillNodeInfoUnit : MonoBehaviour
    {
        [SerializeField] private Text NameText;
        [SerializeField] private Text DescText;
        [SerializeField] private ScrollRect DescScroll;
        [SerializeField] private GameObject RStickHintObj;
        [SerializeField] private GameObject HighlightObj;
        [SerializeField] private float ScrollSpeed = 1f;

        private SkillNode node;

        /// <summary>
        /// null shows an empty panel.
        /// </summary>
        public void SetSkillNode(SkillNode node)
        {
            this.node = node;
            DescScroll.verticalNormalizedPosition = 1f;
            Refresh();
        }

        public void Refresh()
        {
            NameText.text = SkillNodeIcon.NodeName(node);
            DescText.text = node?.CsvSkillNode?.desc ?? "";
        }

        /// <summary>
        /// dir 1 scrolls down, -1 up (right stick, every frame while held).
        /// </summary>
        public void ManualScroll(int dir)
        {
            DescScroll.verticalNormalizedPosition = Mathf.Clamp01(DescScroll.verticalNormalizedPosition - dir * ScrollSpeed * Time.deltaTime);
        }

        /// <summary>
        /// Shows the right-stick scroll hint.
        /// </summary>
        public void SetWithR(bool b)
        {
            RStickHintObj.SetActive(b);
        }

        public void UpdateHighlight(bool b)
        {
            HighlightObj.SetActive(b);
        }
    }
}
