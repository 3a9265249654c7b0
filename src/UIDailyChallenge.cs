/*
 * Shows the day's challenge (date, character name and seed) and starts it on Confirm. ShowUI must
 * receive the content before any redraw, because both the text and Confirm read it. Confirm closes
 * this panel, hides UIStartGame, and creates a new game with Daily difficulty and this content
 * passed through.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Today's challenge: Confirm starts the daily run (the day's character and seed), Return/Escape closes.
    /// </summary>
    public class UIDailyChallenge : UIMain
    {
        [SerializeField] private Text InfoText;
        [SerializeField] private Button ConfirmBtn;
        [SerializeField] private Button ReturnBtn;

        private DailyChallengeContent content;

        protected override void Awake()
        {
            base.Awake();
            ConfirmBtn.AddClickOp(OnClickConfirm);
            ReturnBtn.AddClickOp(CloseUI);
            AddHotkeyButtonOp(HotkeyDefine.Confirm, OnClickConfirm);
            AddHotkeyButtonOp(HotkeyDefine.Escape, CloseUI);
        }

        public void ShowUI(DailyChallengeContent content)
        {
            this.content = content;
            // The text is filled through the same override that handles language updates, so both
            // paths produce identical text.
            TranslatableTextContentDisplay();
        }

        /// <summary>
        /// Today's challenge in the current language.
        /// </summary>
        protected override void TranslatableTextContentDisplay()
        {
            base.TranslatableTextContentDisplay();
            var csv = CsvManager.Instance.GetCsvCharacter(content.CharacterID);
            // A character ID missing from the table leaves the name blank instead of throwing.
            InfoText.text = $"{content.Date}  {csv?.name}  {"种子".Localize()} {content.Seed}";
        }

        private void OnClickConfirm()
        {
            CloseUI();
            UIManager.Instance.HideUIContent<UIStartGame>();
            UISelectDifficulty.CreateNewGame(content.CharacterID, Difficulty.Daily, false, false, true, content);
        }
    }
}
