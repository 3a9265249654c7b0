using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// The one message window (UIExt.ShowGeneral*): a tip with a Confirm and/or a Return button. The pressed
    /// button closes the window, then runs its callback; a later call replaces the content.
    /// </summary>
    public class UIGeneralConfirmWindow : UIMain
    {
        [SerializeField] private Text TipText;
        [SerializeField] private Button ConfirmBtn;
        [SerializeField] private Button ReturnBtn;

        private Action onConfirm;
        private Action onReturn;

        protected override void Awake()
        {
            base.Awake();
            ConfirmBtn.AddClickOp(OnClickConfirm);
            ReturnBtn.AddClickOp(OnClickReturn);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturn);
        }

        public void ShowUI(string tip, Action onConfirm, Action onReturn, bool showConfirm, bool showReturn)
        {
            TipText.text = tip;
            this.onConfirm = onConfirm;
            this.onReturn = onReturn;
            ConfirmBtn.gameObject.SetActive(showConfirm);
            ReturnBtn.gameObject.SetActive(showReturn);
        }

        private void OnClickConfirm()
        {
            if (ConfirmBtn.gameObject.activeSelf)
            {
                Close(onConfirm);
            }
        }

        /// <summary>
        /// Escape on a confirm-only window just closes it.
        /// </summary>
        private void OnClickReturn()
        {
            if (ReturnBtn.gameObject.activeSelf)
            {
                Close(onReturn);
            }
            else
            {
                Close(null);
            }
        }

        private void Close(Action cb)
        {
            CloseUI();
            cb?.Invoke();
        }
    }
}
