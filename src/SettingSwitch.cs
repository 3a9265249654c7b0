using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// An on/off row of the settings panel: a click reports to the panel, which saves and redraws.
    /// </summary>
    public class SettingSwitch : MonoBehaviour
    {
        [SerializeField] private Button Btn;
        [SerializeField] private GameObject OnObj;
        [SerializeField] private GameObject OffObj;
        [SerializeField] private GameObject SelObj;

        public Action Action_OnClickBtn;

        private void Awake()
        {
            Btn.AddClickOp(() => Action_OnClickBtn?.Invoke());
        }

        /// <summary>
        /// Row focus.
        /// </summary>
        public void SetSel(bool b)
        {
            SelObj.SetActive(b);
        }

        public void SetSwitch(bool b)
        {
            OnObj.SetActive(b);
            OffObj.SetActive(!b);
        }
    }
}
