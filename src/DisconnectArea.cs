using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Drop zone that takes a dragged map node off the map (Unit: into the node inventory, Component: as one component).
    /// </summary>
    public class DisconnectArea : MonoBehaviour
    {
        [SerializeField] private DisconnectType type;
        [SerializeField] private Image AreaImg;
        [SerializeField] private GameObject HighlightObj;

        public DisconnectType Type => type;

        public void SetShow(bool b)
        {
            gameObject.SetActive(b);
            UpdateHighlight(false);
        }

        public void UpdateHighlight(bool b)
        {
            HighlightObj.SetActive(b);
        }
    }
}
