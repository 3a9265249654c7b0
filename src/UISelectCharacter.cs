using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    // Pick the character of a new run: left/right step through the characters, Confirm goes on to the
    // difficulty (unlocked characters only), Return goes back.
    public class UISelectCharacter : UIMain
    {
        [SerializeField] private Text NameText;
        [SerializeField] private GameObject LockedObj;
        [SerializeField] private Button LeftBtn;
        [SerializeField] private Button RightBtn;
        [SerializeField] private Button ConfirmBtn;
        [SerializeField] private Button ReturnBtn;

        private readonly List<int> ids = new List<int>();
        private int index;

        private int CurID => ids[index];

        protected override void Awake()
        {
            base.Awake();
            LeftBtn.AddClickOp(() => Step(-1));
            RightBtn.AddClickOp(() => Step(1));
            ConfirmBtn.AddClickOp(OnClickConfirm);
            ReturnBtn.AddClickOp(CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, () => Step(-1));
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, () => Step(1));
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, OnDirectionMove);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
        }

        // Keeps the last pick when shown again.
        public void ShowUI()
        {
            ids.Clear();
            ids.AddRange(CsvManager.Instance.GetCsvCharacters().Keys);
            index = Mathf.Clamp(index, 0, Mathf.Max(0, ids.Count - 1));
            Refresh();
        }

        private void OnDirectionMove(InputDirection dir)
        {
            if (dir == InputDirection.Left)
            {
                Step(-1);
            }
            else if (dir == InputDirection.Right)
            {
                Step(1);
            }
        }

        private void Step(int d)
        {
            if (ids.Count == 0)
            {
                return;
            }
            index = (index + d + ids.Count) % ids.Count;
            Refresh();
        }

        private bool CurUnlocked => GameData.GetData().IsCharacterUnlocked(CurID);

        private void Refresh()
        {
            if (ids.Count == 0)
            {
                NameText.text = "";
                return;
            }
            NameText.text = CurUnlocked ? CsvManager.Instance.GetCsvCharacter(CurID).name : "? ? ?";
            LockedObj.SetActive(!CurUnlocked);
        }

        private void OnClickConfirm()
        {
            if (ids.Count == 0 || !CurUnlocked)
            {
                return;
            }
            CloseUI();
            UIManager.Instance.ShowUIContent<UISelectDifficulty>(nameof(UISelectDifficulty), UILayerType.General).ShowUI(CurID);
        }
    }
}
