using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // The fun-mode bans: how many triggers and effectors are banned; Return/Escape closes.
    public class UIFunMode : UIMain
    {
        [SerializeField] private Text InfoText;
        [SerializeField] private Button ReturnBtn;

        protected override void Awake()
        {
            base.Awake();
            ReturnBtn.AddClickOp(CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
        }

        public void ShowUI()
        {
            var gd = GameData.GetData();
            InfoText.text = $"Banned triggers {gd.GetFunModeTriggers()?.Count ?? 0}  Banned effectors {gd.GetFunModeEffectors()?.Count ?? 0}";
        }
    }
}
