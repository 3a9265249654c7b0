using UnityEngine;

namespace Dradavio
{
    // Shows a sign object while its owner is highlighted (added by UIWidgetExt.SetHighlightSignObj).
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
