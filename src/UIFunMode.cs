/*
 * On first show, builds one toggle button per distinct basic_id in the skill-node table, skipping
 * brains, and records which ids are triggers. items[k] always shows organs[k]. Select moves the
 * highlight with wrap-around and redraws every banned mark from GameData. Toggle flips one organ
 * in either the trigger or the effector ban list, depending on its kind, then stores both lists
 * and redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Edits the fun-mode bans: one item per organ of the skill-node table (brains excepted); a click, or
    /// Up/Down and Confirm, bans or allows it and stores the trigger and effector bans in GameData at once.
    /// </summary>
    public class UIFunMode : UIMain
    {
        [SerializeField] private RectTransform ListTrans;
        [SerializeField] private Button ItemTemplate; // a Button with its name Text and BannedObj, SelectedObj children
        [SerializeField] private Button ReturnBtn;

        private readonly List<Button> items = new List<Button>();
        /// <summary>
        /// The basic_id shown by items[k]; duplicate ids are skipped while building, so the first
        /// table row with an id is the only one used.
        /// </summary>
        private readonly List<int> organs = new List<int>();
        /// <summary>
        /// Ids whose first row is a Trigger, DiffuseTrigger or Aura; bans for these go to the
        /// trigger list, and bans for all other ids go to the effector list.
        /// </summary>
        private readonly HashSet<int> triggers = new HashSet<int>();
        private int index;

        protected override void Awake()
        {
            base.Awake();
            ReturnBtn.AddClickOp(CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, () => Select(index - 1));
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, () => Select(index + 1));
            AddHotkeyButtonOp(HotkeyDefine.Confirm, () => Toggle(index));
        }

        public void ShowUI()
        {
            // The list is built only once; later calls reuse the buttons and just refresh the
            // highlight and banned marks.
            if (items.Count == 0)
            {
                foreach (var csv in CsvManager.Instance.GetCsvSkillNodes().Values)
                {
                    var type = (EnumNodeType)csv.node_type;
                    if (type == EnumNodeType.Brain || organs.Contains(csv.basic_id))
                    {
                        continue;
                    }
                    if (type == EnumNodeType.Trigger || type == EnumNodeType.DiffuseTrigger || type == EnumNodeType.Aura)
                    {
                        triggers.Add(csv.basic_id);
                    }
                    // Each button captures its own index, so a click toggles that organ even after
                    // index has moved elsewhere.
                    int i = organs.Count;
                    organs.Add(csv.basic_id);
                    var item = Instantiate(ItemTemplate, ListTrans);
                    item.name = $"organ_{csv.basic_id}";
                    item.gameObject.SetActive(true);
                    item.GetComponent<Text>().text = csv.name;
                    item.AddClickOp(() => Toggle(i));
                    items.Add(item);
                }
            }
            Select(index);
        }

        /// <summary>
        /// The organs' names follow the language.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            var nodes = new List<CsvSkillNode>(CsvManager.Instance.GetCsvSkillNodes().Values);
            for (int k = 0; k < items.Count; k++)
            {
                // Find returns the first row with the id, which is the same row the button was
                // built from.
                items[k].GetComponent<Text>().text = nodes.Find(n => n.basic_id == organs[k]).name;
            }
        }

        private void Select(int i)
        {
            if (items.Count == 0)
            {
                return;
            }
            // Indices wrap around: with 5 items, Select(-1) gives 4 and Select(5) gives 0.
            index = (i + items.Count) % items.Count;
            // The marks are read back from GameData, not from local state, so they show what is
            // actually stored.
            var banned = GameData.GetData().GetFunModeAllBannedOrgans();
            for (int k = 0; k < items.Count; k++)
            {
                items[k].transform.Find("SelectedObj").gameObject.SetActive(k == index);
                items[k].transform.Find("BannedObj").gameObject.SetActive(banned.Contains(organs[k]));
            }
        }

        private void Toggle(int i)
        {
            if (i < 0 || i >= organs.Count)
            {
                return;
            }
            var data = GameData.GetData();
            // Both lists are copied, changed, and then handed to SetFunModeBannedOrgans together.
            var trigger = new List<int>(data.GetFunModeTriggers());
            var effector = new List<int>(data.GetFunModeEffectors());
            var list = triggers.Contains(organs[i]) ? trigger : effector;
            // A successful Remove means the organ was banned, so it is now allowed; otherwise it
            // is added and becomes banned.
            if (!list.Remove(organs[i]))
            {
                list.Add(organs[i]);
            }
            data.SetFunModeBannedOrgans(trigger, effector);
            // Clicking an item also moves the highlight onto it.
            Select(i);
        }
    }
}
