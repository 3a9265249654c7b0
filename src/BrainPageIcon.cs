using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// One page button per brain at the top of the workshop.
    /// </summary>
    public class BrainPageIcon : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Text IndexText;
        [SerializeField] private GameObject HighlightObj;
        [SerializeField] private GameObject WarningObj;
        [SerializeField] private Animator LimitAni;

        private int index;

        public Action<int> Action_OnClickBrainIcon;

        public void SetIndex(int i)
        {
            index = i;
            IndexText.text = (i + 1).ToString();
        }

        public void ShowData(BrainNode brain)
        {
            WarningObj.SetActive(brain.UnEffectReason != BrainUnEffectReason.NormalEffect);
        }

        public void UpdateHighlight(bool b)
        {
            HighlightObj.SetActive(b);
        }

        /// <summary>
        /// Flashes the page when the brain's node capacity stops a connect.
        /// </summary>
        public void PlayLimitAni()
        {
            LimitAni.Play("limit", 0, 0f);
        }

        public void OnPointerClick(PointerEventData eventData) => Action_OnClickBrainIcon?.Invoke(index);
    }
}
