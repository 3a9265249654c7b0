using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Pause menu over the battle: time stands still while it is open; Continue (or Return/Escape) closes
    /// it and brings the music back up, Setting opens the settings on top, Return to main menu saves the run
    /// and shows the title.
    /// </summary>
    public class UIPause : UIMain
    {
        [SerializeField] private Text TitleText;
        [SerializeField] private Button ContinueBtn;
        [SerializeField] private Button SettingBtn;
        [SerializeField] private Button ReturnToMainMenuBtn;

        protected override void Awake()
        {
            base.Awake();
            ContinueBtn.AddClickOp(CloseUI);
            SettingBtn.AddClickOp(OnClickSetting);
            ReturnToMainMenuBtn.AddClickOp(OnClickReturnToMainMenu);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, CloseUI);
        }

        public void ShowUI()
        {
            TitleText.text = "暂停".Localize();
            SetFreeze(true);
        }

        /// <summary>
        /// The title follows a language change made in the settings opened from here.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            TitleText.text = "暂停".Localize();
        }

        private void OnClickSetting()
        {
            UIManager.Instance.ShowUIContent<UISetting>(nameof(UISetting), UILayerType.General).ShowUI();
        }

        private void OnClickReturnToMainMenu()
        {
            CloseUI();
            MapSceneManager.Instance.ReturnToTitle();
        }

        public override void CloseUI()
        {
            base.CloseUI();
            SetFreeze(false);
            SoundManager.Instance.SetBgmVolumeRecover();
        }

        private static void SetFreeze(bool b)
        {
            if (GameDriver.I != null)
            {
                GameDriver.I.TimeFreeze = b;
            }
        }
    }
}
