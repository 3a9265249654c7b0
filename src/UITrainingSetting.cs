/*
 * Lets the player choose two training options, enemy HP and spawn frequency, each stepping through
 * every value of its enum with a PageUpDown. Each pager's callback writes its new value straight
 * into GameData and redraws, so the labels always read GameData rather than the pagers. ShowUI
 * must run before any Step, because it creates the pagers at GameData's current values and puts
 * the cursor on the HP row.
 */
using EnumExt;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Training map options, kept in GameData: up/down pick the row (enemy HP, spawn frequency), left/right
    /// change it; Return/Escape closes.
    /// </summary>
    public class UITrainingSetting : UIMain
    {
        [SerializeField] private Text HPText;
        [SerializeField] private Text FrequencyText;
        [SerializeField] private GameObject HPSelObj;
        [SerializeField] private GameObject FrequencySelObj;
        [SerializeField] private Button ReturnBtn;

        private PageUpDown<TrainHPOption> hp;
        private PageUpDown<TrainFrequencyOption> frequency;
        private bool onFrequency;

        protected override void Awake()
        {
            base.Awake();
            ReturnBtn.AddClickOp(CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
            // With only two rows, both Up and Down simply flip the cursor to the other row.
            AddHotkeyButtonOp(HotkeyDefine.MoveUp, ToggleRow);
            AddHotkeyButtonOp(HotkeyDefine.MoveDown, ToggleRow);
            AddHotkeyButtonOp(HotkeyDefine.MoveLeft, () => Step(false));
            AddHotkeyButtonOp(HotkeyDefine.MoveRight, () => Step(true));
            // On the direction input, Left and Right step the value and any other direction flips
            // the row.
            AddHotkeyDirctionInput(HotkeyDefine.DirectionMove, dir =>
            {
                if (dir == InputDirection.Left || dir == InputDirection.Right)
                {
                    Step(dir == InputDirection.Right);
                }
                else
                {
                    ToggleRow();
                }
            });
        }

        public void ShowUI()
        {
            var gd = GameData.GetData();
            // Both pagers start at the stored values, so reopening the panel shows the saved
            // choices.
            hp = new PageUpDown<TrainHPOption>(Utils.EnumArray<TrainHPOption>(), v => { GameData.GetData().TrainHPOption = v; Refresh(); }, true, gd.TrainHPOption);
            frequency = new PageUpDown<TrainFrequencyOption>(Utils.EnumArray<TrainFrequencyOption>(), v => { GameData.GetData().TrainFrequencyOption = v; Refresh(); }, true, gd.TrainFrequencyOption);
            // The cursor is put back on the HP row each time the panel opens.
            onFrequency = false;
            Refresh();
        }

        private void ToggleRow()
        {
            onFrequency = !onFrequency;
            Refresh();
        }

        private void Step(bool up)
        {
            // Only the pager for the highlighted row moves; its callback then saves the value and
            // refreshes.
            if (onFrequency)
            {
                if (up)
                {
                    frequency.PageUp();
                }
                else
                {
                    frequency.PageDown();
                }
            }
            else
            {
                if (up)
                {
                    hp.PageUp();
                }
                else
                {
                    hp.PageDown();
                }
            }
        }

        /// <summary>
        /// The option rows follow the language.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            Refresh();
        }

        private void Refresh()
        {
            var gd = GameData.GetData();
            // the options' names are keys 训练<option>
            HPText.text = "生命".Localize() + " " + ("训练" + gd.TrainHPOption).Localize();
            FrequencyText.text = "刷新频率".Localize() + " " + ("训练" + gd.TrainFrequencyOption).Localize();
            // Exactly one selection marker is shown, matching the row that Step will change.
            HPSelObj.SetActive(!onFrequency);
            FrequencySelObj.SetActive(onFrequency);
        }
    }
}
