using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Shows a sign object while its owner is highlighted (added by UIWidgetExt.SetHighlightSignObj).
    /// </summary>
    public class Highlightable : MonoBehaviour
    {
        public GameObject SignObj;

        public void UpdateHighlight(bool v)
        {
            if (SignObj != null)
            {
                SignObj.SetActive(v);
            }
        }
    }
}
