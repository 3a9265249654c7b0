using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // End-of-run summary; Confirm or Return/Escape ends the run save and goes back to the title.
    public class UISummary : UIMain
    {
        [SerializeField] private Text InfoText;
        [SerializeField] private Button ReturnBtn;

        protected override void Awake()
        {
            base.Awake();
            ReturnBtn.AddClickOp(OnClickReturn);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturn);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickReturn);
        }

        public void ShowUI()
        {
            var p = Player.GetPlayer();
            InfoText.text = p == null ? "" : $"{(p.Cleared ? "通关" : "失败").Localize()}  {"关卡数".Localize()} {p.CurFinishedLevelCount}";
        }

        /// <summary>
        /// The summary is rebuilt in the current language.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            ShowUI();
        }

        private void OnClickReturn()
        {
            CloseUI();
            GameSaveManager.Instance.DeleteSave();
            UIManager.Instance.ShowUIContent<UIStartGame>(nameof(UIStartGame), UILayerType.General).ShowUI();
        }
    }
}
