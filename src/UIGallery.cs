/*
 * Writes one line per character from the character table into a single text. Locked characters
 * show as "? ? ?". Unlocked ones show their name, followed by the name of the highest difficulty
 * cleared when GameData marks them as cleared. The whole text is rebuilt on every show.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// The collection: each character with its unlock and best clear; Return/Escape closes.
    /// </summary>
    public class UIGallery : UIMain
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
            var lines = new List<string>();
            foreach (var csv in CsvManager.Instance.GetCsvCharacters().Values)
            {
                if (!gd.IsCharacterUnlocked(csv.id))
                {
                    lines.Add("? ? ?");
                    continue;
                }
                var data = gd.GetCharacterData(csv.id);
                // ClearMax is cast to an int to look up the difficulty table; a missing row leaves
                // only the name and two trailing spaces.
                lines.Add(data != null && data.Cleared ? $"{csv.name}  {CsvManager.Instance.GetCsvDifficulty((int)data.ClearMax)?.name}" : csv.name);
            }
            InfoText.text = string.Join("\n", lines);
        }

        /// <summary>
        /// The list is rebuilt in the current language.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            // Names come from the tables, so the full list is rebuilt in the new language.
            ShowUI();
        }
    }
}
