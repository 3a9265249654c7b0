using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Pick the character of a new run: one item per row of the character table (locked ones show "? ? ?"),
    /// Left/Right or a click selects, Confirm goes on to the difficulty (unlocked characters only), Return closes.
    /// </summary>
    public class UISelectCharacter : UIMain
    {
        [SerializeField] private RectTransform ListTrans;
        [SerializeField] private Button ItemTemplate; // a Button with its name Text and a SelectedObj child
        [SerializeField] private Button ConfirmBtn;
        [SerializeField] private Button ReturnBtn;

        private readonly List<int> ids = new List<int>();
        private readonly List<Button> items = new List<Button>();
        private int index;

        private int CurID => ids[index];

        protected override void Awake()
        {
            base.Awake();
            ConfirmBtn.AddClickOp(OnClickConfirm);
            ReturnBtn.AddClickOp(CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, () => Select(index - 1));
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, () => Select(index + 1));
            AddHotkeyButtonOp(HotkeyDefine.GeneralLB, () => Select(index - 1));
            AddHotkeyButtonOp(HotkeyDefine.GeneralRB, () => Select(index + 1));
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
        }

        /// <summary>
        /// Rebuilds the list (unlocks may have changed); keeps the last pick.
        /// </summary>
        public void ShowUI()
        {
            foreach (var item in items)
            {
                Destroy(item.gameObject);
            }
            items.Clear();
            ids.Clear();
            var data = GameData.GetData();
            foreach (var kv in CsvManager.Instance.GetCsvCharacters())
            {
                int i = ids.Count;
                ids.Add(kv.Key);
                var item = Instantiate(ItemTemplate, ListTrans);
                item.name = $"char_{kv.Key}";
                item.gameObject.SetActive(true);
                item.GetComponent<Text>().text = data.IsCharacterUnlocked(kv.Key) ? kv.Value.name : "? ? ?";
                item.AddClickOp(() => Select(i));
                items.Add(item);
            }
            Select(index);
        }

        /// <summary>
        /// The names are rebuilt in the current language.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            ShowUI();
        }

        private void Select(int i)
        {
            if (ids.Count == 0)
            {
                return;
            }
            index = (i + ids.Count) % ids.Count;
            for (int k = 0; k < items.Count; k++)
            {
                items[k].transform.Find("SelectedObj").gameObject.SetActive(k == index);
            }
        }

        private void OnClickConfirm()
        {
            if (ids.Count == 0 || !GameData.GetData().IsCharacterUnlocked(CurID))
            {
                return;
            }
            CloseUI();
            UIManager.Instance.ShowUIContent<UISelectDifficulty>(nameof(UISelectDifficulty), UILayerType.General).ShowUI(CurID);
        }
    }
}
