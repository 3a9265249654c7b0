using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // The hub between levels of a run: shows where the run stands; Return/Escape goes back to the title.
    public class UILobby : UIMain
    {
        [SerializeField] private Text InfoText;
        [SerializeField] private Button ReturnBtn;

        protected override void Awake()
        {
            base.Awake();
            ReturnBtn.AddClickOp(OnClickReturn);
            AddHotkeyButtonOp(HotkeyDefine.Escape, OnClickReturn);
        }

        public void ShowUI()
        {
            var p = Player.GetPlayer();
            InfoText.text = p == null ? "" : $"Level {p.CurLevelCount}  Cell {p.Cell}  Stored {p.StoredCell}";
        }

        private void OnClickReturn()
        {
            CloseUI();
            UIManager.Instance.ShowUIContent<UIStartGame>(nameof(UIStartGame), UILayerType.General).ShowUI();
        }
    }
}
